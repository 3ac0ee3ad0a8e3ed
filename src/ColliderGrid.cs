/*
 * Builds a grid of gridObj copies under allColliders, in the editor as well as at runtime.
 * Whenever gridIsReady is false, Update destroys every existing child, lays out 17 rows of 10
 * columns stepping gridSize from the top-left corner (startX, startY), and then sets the flag so
 * the rebuild runs once until the flag is cleared again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

[ExecuteInEditMode]

public class ColliderGrid : MonoBehaviour
{   
    //Grid settings
    [SerializeField] private GameObject gridObj;
    [SerializeField] private GameObject allColliders;
    [Header("Rebuild Grid")]
    [SerializeField] private bool gridIsReady;
    float startX = -2.11f;
    float startY = 3.83f;    
    [SerializeField] public float gridSize = 0.469f;
    int columns = 10;
    int rows = 17;

    void Update()
    {
        if (gridObj == null)
            Debug.Log("No grid object!");

        if (gridObj != null && !gridIsReady)
        {
            // The loop runs backwards because DestroyImmediate removes each child at once and
            // shifts the indexes that follow it.
            for (int i = allColliders.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(allColliders.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    GameObject newGridObj = Instantiate(gridObj);
                    // Row 1, column 2 lands at x = -2.11 + 2 * 0.469 = -1.172 and y = 3.83 - 0.469
                    // = 3.361; rounding keeps three decimals.
                    newGridObj.transform.position = new Vector2(
                                Mathf.Round((startX + j * gridSize) * 1000) / 1000,
                                Mathf.Round((startY - i * gridSize) * 1000) / 1000);
                    newGridObj.transform.SetParent(allColliders.transform);
                }
            }

            gridIsReady = true;
        }
    }
    
}

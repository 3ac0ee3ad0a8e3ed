/*
 * Moves this object's label to y 0 or y 10 on its RectTransform, but only while the linked button
 * is interactable, so a disabled button's label stays where it is.
 */
using UnityEngine;
using UnityEngine.UI;


public class LevelNoTxt : MonoBehaviour
{
    [SerializeField] private Button btn;

    public void MoveDown()
    {

        if (btn.IsInteractable())
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
        }


    }
    public void MoveUp()
    {
        if (btn.IsInteractable())
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 10, 0);
        }

    }
}

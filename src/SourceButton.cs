/*
 * Tints the sprite from its ButtonInfo colour on Start and adds itself to GameManager.buttonList,
 * where Timer.DeleteLine finds it by line index.
 */
using UnityEngine;

public class SourceButton : MonoBehaviour
{
    public ListManager.ButtonInfo myButtonInfo;

    public bool isCompleted = false;

    public bool hasSpeeder;
    public GameObject speeder;

    // Start is called before the first frame update
    void Start()
    {
        ActiveColor();

        GameManager.buttonList.Add(this);
    }

    public void ActiveColor()
    {
        GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToColor(myButtonInfo.color);
    }
}

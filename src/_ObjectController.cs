/*
 * Picks the clock sprite for the target timer once, in Start. The grandchild at child 0 of child 0
 * of targetTimer gets clock_dynamic when timerIsDynamic is true and clock_static otherwise.
 * ChangeTimerSprite is private and called only from Start, so changing timerIsDynamic later has no
 * effect.
 */
using UnityEngine;

public class _ObjectController : MonoBehaviour
{
    public static _ObjectController objectController;

    public bool timerIsDynamic = true;

    [SerializeField]
    private GameObject targetTimer;

    [SerializeField]
    private Sprite clock_static;
    [SerializeField]
    private Sprite clock_dynamic;
    // Start is called before the first frame update
    void Start()
    {
        objectController = this;
        ChangeTimerSprite();
    }

    void ChangeTimerSprite()
    {
        if (timerIsDynamic)
        {
            targetTimer.transform.GetChild(0).transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = clock_dynamic;
        }
        else
        {
            targetTimer.transform.GetChild(0).transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = clock_static;
        }
    }
}

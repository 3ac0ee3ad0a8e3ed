/*
 * Lays out and animates the tunnel, tile and reset buttons according to how many buffs are shown,
 * from 0 to 2. Start registers the instance in a static field and fills the slot positions.
 * BuffMode snaps the buttons into a layout at once, while BuffAnim slides them with SelfAnimation
 * and shows the arrow after a one-second coroutine. Both write numOfBuffs and call ActivateBuffs
 * and ActivateBuffAmountTexts, which toggle the buttons and their first child. The tutorial calls
 * BuffMode with the old count right before BuffAnim with the new one, so the animation starts from
 * the layout BuffMode just set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuffControl : MonoBehaviour
{
    public GameObject tunnelButton;
    public GameObject speedButton;
    public GameObject tileButton;
    public GameObject resetButton;
    public GameObject arrow;
    /// <summary>
    /// Static count of buffs in the current layout, written by both BuffAnim and BuffMode; it is
    /// shared by every instance.
    /// </summary>
    public static int numOfBuffs = 0;
    /// <summary>
    /// Assigned in Start, so calls made through it before this object's Start runs find it null.
    /// </summary>
    public static BuffControl buffControl;

    /// <summary>
    /// Slot tables indexed by buff count, so reset_pos[n] is the reset button's slot when n buffs
    /// are shown. Entries that Start does not fill stay at Vector3.zero.
    /// </summary>
    Vector3[] reset_pos = new Vector3[4];
    Vector3[] tunnel_pos = new Vector3[4];
    Vector3[] speed_pos = new Vector3[4];
    Vector3[] tile_pos = new Vector3[4];



    // Start is called before the first frame update
    void Start()
    {
        buffControl = this;

        reset_pos[0] = new Vector3(-85, 90, 0);
        reset_pos[1] = new Vector3(20, 90, 0);
        reset_pos[2] = new Vector3(125, 90, 0);

        tunnel_pos[1] = new Vector3(-190, 90, 0);
        tunnel_pos[2] = new Vector3(-295, 90, 0);

        tile_pos[2] = new Vector3(-85, 90, 0);
        tile_pos[3] = new Vector3(-190, 90, 0);
    }

    /// <summary>
    /// Only 1 and 2 are handled. The reset button and the tunnel button get the slots for the new
    /// count and the old count, and the newly shown button gets its first slot and a point below
    /// the bar, with 900 and 0.5f in place of 400 and 0.
    /// </summary>
    public void BuffAnim(int buffNo)
    {
        Debug.Log("BuffAnim: " + buffNo);
        switch (buffNo)
        {
            case 1:
                numOfBuffs = 1;
                ActivateBuffs(numOfBuffs);
                // The count texts stay hidden during the slide; only BuffMode turns them on, with
                // state true.
                ActivateBuffAmountTexts(1, false);
                resetButton.GetComponent<SelfAnimation>().MoveButton(reset_pos[1], reset_pos[0], 400, 0);
                tunnelButton.GetComponent<SelfAnimation>().MoveButton(tunnel_pos[1], new Vector3(-190, -140, 0), 900, 0.5f);
                // The arrow's x differs per case (-105 for one buff, 0 for two) and is applied
                // after the coroutine's one-second wait.
                StartCoroutine(ActivateArrow(-105));
                break;
            case 2:
                numOfBuffs = 2;
                ActivateBuffs(numOfBuffs);
                ActivateBuffAmountTexts(2, false);
                resetButton.GetComponent<SelfAnimation>().MoveButton(reset_pos[2], reset_pos[1], 400, 0);
                tunnelButton.GetComponent<SelfAnimation>().MoveButton(tunnel_pos[2], tunnel_pos[1], 400, 0);
                tileButton.GetComponent<SelfAnimation>().MoveButton(tile_pos[2], new Vector3(-85, -140, 0), 900, 0.5f);
                StartCoroutine(ActivateArrow(0));
                break;
            default:
                Debug.Log("Wrong number is entered for buff animation.");
                break;
        }

    }


    /// <summary>
    /// Places the buttons instantly through anchoredPosition, with no animation. A value outside 0
    /// to 2 only logs and leaves numOfBuffs unchanged.
    /// </summary>
    public void BuffMode(int buffAmount)
    {

        Debug.Log("BuffMode: " + buffAmount);
        switch (buffAmount)
        {
            case 0:
                ActivateBuffs(0);
                ActivateBuffAmountTexts(0, true);
                resetButton.GetComponent<RectTransform>().anchoredPosition = reset_pos[0];
                // With no buffs, the tunnel and tile buttons are hidden by ActivateBuffs(0) and
                // parked at fixed points below the bar.
                tunnelButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-400, -140, 0);
                tileButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-190, -140, 0);
                numOfBuffs = 0;
                break;
            case 1:
                ActivateBuffs(1);
                ActivateBuffAmountTexts(1, true);
                tunnelButton.GetComponent<RectTransform>().anchoredPosition = tunnel_pos[1];
                resetButton.GetComponent<RectTransform>().anchoredPosition = reset_pos[1];
                tileButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-190, -140, 0);
                numOfBuffs = 1;
                break;
            case 2:
                ActivateBuffs(2);
                ActivateBuffAmountTexts(2, true);
                tunnelButton.GetComponent<RectTransform>().anchoredPosition = tunnel_pos[2];
                tileButton.GetComponent<RectTransform>().anchoredPosition = tile_pos[2];
                resetButton.GetComponent<RectTransform>().anchoredPosition = reset_pos[2];
                numOfBuffs = 2;
                break;
            default:
                Debug.Log("Wrong number of buffs are given!");
                break;
        }
    }


    /// <summary>
    /// 0 hides both buttons, 1 shows only the tunnel button and 2 shows both; the reset button is
    /// never toggled here.
    /// </summary>
    void ActivateBuffs(int buffAmount)
    {
        switch (buffAmount)
        {
            case 0:
                tunnelButton.SetActive(false);
                tileButton.SetActive(false);
                break;
            case 1:
                tunnelButton.SetActive(true);
                tileButton.SetActive(false);
                break;
            case 2:
                tunnelButton.SetActive(true);
                tileButton.SetActive(true);
                break;
            default:
                Debug.Log("Wrong number of buffs are tried to activate!");
                break;

        }
    }

    /// <summary>
    /// Child 0 of each button within the count is set to state, and child 0 of each button beyond
    /// it is forced off; case 0 ignores state. Each button needs at least one child, or GetChild
    /// throws.
    /// </summary>
    void ActivateBuffAmountTexts(int buffAmount, bool state)
    {
        switch (buffAmount)
        {
            case 0:
                tunnelButton.transform.GetChild(0).gameObject.SetActive(false);
                tileButton.transform.GetChild(0).gameObject.SetActive(false);
                break;
            case 1:
                tunnelButton.transform.GetChild(0).gameObject.SetActive(state);
                tileButton.transform.GetChild(0).gameObject.SetActive(false);
                break;
            case 2:
                tunnelButton.transform.GetChild(0).gameObject.SetActive(state);
                tileButton.transform.GetChild(0).gameObject.SetActive(state);
                break;
            default:
                Debug.Log("Wrong number of buff amount texts are tried to activate!");
                break;

        }
    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, so the one-second delay stretches if Time.timeScale is
    /// lowered.
    /// </summary>
    IEnumerator ActivateArrow(int x)
    {
        yield return new WaitForSeconds(1f);
        arrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, 0, 0);
        arrow.transform.GetChild(0).gameObject.SetActive(true);

    }
}

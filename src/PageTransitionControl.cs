/*
 * Switches between the home, level and in-level pages by toggling canvases or calling UIAnimation,
 * and records the page name in currentPage. Turning a canvas on also pops up its menu through
 * UIControl. Turning one off only deactivates it, and TurnOffInLevelCanvas leaves currentPage
 * unchanged.
 */
using UnityEngine;

public class PageTransitionControl : MonoBehaviour
{
    public GameObject levelCanvas, homeCanvas;

    public string currentPage = "HomePage";

    public void TurnOnInLevelCanvas()
    {
        currentPage = "InLevelPage";
        GetComponent<UIAnimation>().MoveInMenu();
    }

    public void TurnOffInLevelCanvas()
    {
        GetComponent<UIAnimation>().MoveOutMenu(); ;
    }

    public void TurnOnLevelCanvas()
    {
        levelCanvas.SetActive(true);
        currentPage = "LevelPage";
        UIControl.control.stageList.GetComponent<SelfAnimation>().AnimatePopUp(true);
    }

    public void TurnOffLevelCanvas()
    {
        levelCanvas.SetActive(false);
    }

    public void TurnOnHomeCanvas()
    {
        homeCanvas.SetActive(true);
        currentPage = "HomePage";
        UIControl.control.mainMenu.GetComponent<SelfAnimation>().AnimatePopUp(true);
    }

    public void TurnOffHomeCanvas()
    {
        homeCanvas.SetActive(false);
    }
}

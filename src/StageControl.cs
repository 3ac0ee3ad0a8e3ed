/*
 * Builds the level-select grid from a template button, numbering and enabling buttons up to the
 * saved passed-level count and showing each level's saved stars. Pressing a button starts
 * UIAnimation's fade, waits fadeTime, switches canvases and asks LevelCreationManager to load that
 * level. UnlockStage and UpdateStageStars refresh single buttons by child index. RestoreContent
 * resets the scroll view; SelfAnimation calls it after pop-up and progress animations.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageControl : MonoBehaviour
{
    public int maxLevel;

    /// <summary>
    /// Highest level whose button is interactable; buttons above it stay as the template left them.
    /// </summary>
    public int maxPassedLevel;

    [SerializeField]
    private GameObject stageButton;

    [SerializeField]
    private GameObject content;

    private bool stagesCreated;

    /// <summary>
    /// 0 means no stage is pending; PressStage sets it and InvokePressStage clears it.
    /// </summary>
    private int currentStage;

    public static StageControl stageControl;

    void Start()
    {
        stageControl = this;

        maxPassedLevel = DataSave.GetLevelCount();

        if (!stagesCreated)
        {
            CreateStageContent();
        }
        stagesCreated = true;
    }

    private void CreateStageContent()
    {
        var stageBtnX = stageButton.GetComponent<RectTransform>().anchoredPosition.x;
        var stageBtnY = stageButton.GetComponent<RectTransform>().anchoredPosition.y;

        var rowNo = 4;
        // Rows are ceil(maxLevel / 4): 10 levels give 2 full rows plus a partial third. Buttons
        // are laid out 288 units apart on both axes from the template's position.
        var rowTotal = maxLevel / rowNo;
        var remainder = maxLevel - (rowTotal * rowNo);
        if (remainder > 0)
        {
            rowTotal++;
        }

        var levelCount = 0;
        for (int i = 0; i < rowTotal; i++)
        {
            for (int j = 0; j < rowNo; j++)
            {
                if (levelCount < maxLevel)
                {
                    var clone = Instantiate(stageButton);
                    clone.transform.SetParent(stageButton.transform.parent);

                    clone.GetComponent<RectTransform>().anchoredPosition = new Vector3(stageBtnX + 288 * j, stageBtnY - 288 * i, 1f);
                    // SetParent keeps world size by default, which can change local scale, so the
                    // clone is reset to 1.
                    clone.GetComponent<RectTransform>().transform.localScale = Vector3.one;

                    clone.gameObject.SetActive(true);
                    levelCount++;
                    // levelCount is incremented first, so levels are numbered from 1.
                    StarState(clone, levelCount);
                }
            }
        }

        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        // The height leaves room for one extra row; for example, 3 rows give 4 * 288 = 1152.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(1204, (rowTotal + 1) * 288f);
    }

    public void UnlockStage(int index)
    {
        if (index <= maxLevel)
        {
            // maxPassedLevel rises before StarState, so the button at index becomes interactable
            // when index is the next level.
            maxPassedLevel++;
            DataSave.SetLevelCount(1);

            // GetChild with a 1-based level assumes the template sits at child 0 of content, ahead
            // of the clones.
            GameObject stageBtn = content.transform.GetChild(index).gameObject;

            StarState(stageBtn, index);
        }
    }

    public void UpdateStageStars(int lvlNo)
    {

        GameObject stageBtn = content.transform.GetChild(lvlNo).gameObject; //lvlNo - 1 + 1

        StarNum(stageBtn, lvlNo);
    }

    private int GetStars(int index)
    {
        return DataSave.JsonLoad(index).star;
    }

    private void PressStage(int stageNo)
    {
        GetComponent<UIAnimation>().TransitionAsFade();
        currentStage = stageNo;
        // fadeTime is 0.75 s. Fade reaches full cover in about 0.67 s and holds it until about 0.9
        // s, so the canvas switch happens while the screen is covered.
        this.Invoke("InvokePressStage", UIAnimation.fadeTime);
        

        Debug.Log("Stage No: " + stageNo + " is pressed. - DEBUG WILL BE REMOVED -");
    }

    private void InvokePressStage()
    {
        if (currentStage == 0)
        {
            Debug.Log("Current stage is ZERO!");
            return;
        }

        GetComponent<PageTransitionControl>().TurnOffHomeCanvas();
        GetComponent<PageTransitionControl>().TurnOffLevelCanvas();
        GetComponent<PageTransitionControl>().TurnOnInLevelCanvas();


        LevelCreationManager.levelCreationManager.LoadLevel(currentStage);
        // Resets the sentinel so a stray later call does nothing.
        currentStage = 0;
    }

    private void StarState(GameObject stageBtn, int index)
    {
        if (index <= maxPassedLevel)
        {
            stageBtn.GetComponent<Button>().interactable = true;

            stageBtn.transform.GetChild(0).GetComponent<Text>().text = index.ToString();
            stageBtn.transform.GetChild(0).gameObject.SetActive(true);

            // The click listener captures this local, so each button passes its own level number.
            int stageNo = int.Parse(stageBtn.transform.GetChild(0).GetComponent<Text>().text);

            // Clearing first keeps a button refreshed through UnlockStage from firing PressStage
            // twice.
            stageBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            stageBtn.GetComponent<Button>().onClick.AddListener(() => PressStage(stageNo));

            StarNum(stageBtn, index);
        }
    }

    private void StarNum(GameObject stageBtn, int index)
    {
        // Only 1 to 3 stars change anything; any other value leaves the star children as they are,
        // and none are ever hidden here.
        switch (GetStars(index))
        {
            case 1:
                stageBtn.transform.GetChild(1).gameObject.SetActive(true);
                break;
            case 2:
                stageBtn.transform.GetChild(1).gameObject.SetActive(true);
                stageBtn.transform.GetChild(2).gameObject.SetActive(true);
                break;
            case 3:
                stageBtn.transform.GetChild(1).gameObject.SetActive(true);
                stageBtn.transform.GetChild(2).gameObject.SetActive(true);
                stageBtn.transform.GetChild(3).gameObject.SetActive(true);
                break;
        }

    }

    public void RestoreContent()
    {
        content.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 1f);

        // Inertia is off for 0.1 s so leftover scroll velocity is dropped and the reset position
        // holds; the ScrollRect sits two levels above content.
        content.transform.parent.transform.parent.GetComponent<ScrollRect>().inertia = false;

        this.Invoke("InvokeInertia", 0.1f);
    }

    private void InvokeInertia()
    {
        content.transform.parent.transform.parent.GetComponent<ScrollRect>().inertia = true;
    }
}

/*
 * Drives scripted tutorials. LoadLevel reads a JSON TextAsset from Resources into parallel lists
 * of actions, descriptions, line paths and wait times. StartTutorial starts the first action, and
 * NextAction, which Wait and Description also call themselves, checks a reported action against
 * the expected one, finishes it and starts the next. Each list keeps its own index, so the JSON's
 * descriptions, paths and wait times must be in the order their actions appear in actionList. The
 * speed, tunel and tile flags stay true while their buff step is pending.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// JsonUtility maps tutorial files onto this shape, so its field names must match the JSON keys.
/// </summary>
[System.Serializable]
public class LevelTutorialData
{
    public List<TutorialManager.TutorialAction> actionList = new List<TutorialManager.TutorialAction>();
    public List<string> descriptionList = new List<string>();
    public List<DrawLinePositionList> drawLinePositions = new List<DrawLinePositionList>();
    public List<float> waitTimeList = new List<float>();
    public int level;
}

/// <summary>
/// JsonUtility cannot deserialize a list of lists, so each path is wrapped in this class.
/// </summary>
[System.Serializable]
public class DrawLinePositionList
{
    public List<Vector3> list = new List<Vector3>();
}

public class TutorialManager : MonoBehaviour
{
    public int level;
    public TutorialAction action;
    public string description;
    public int waitTime;
    
    public List<Vector3> drawLinePositions;
    /// <summary>
    /// Paths from the loaded file; each DrawLine action takes the next one.
    /// </summary>
    private List<DrawLinePositionList> drawLinePositionsListList = new List<DrawLinePositionList>();
    public List<string> descriptionList;

    public List<TutorialAction> actionList;

    private List<float> waitTimeList = new List<float>();

    public static TutorialManager tutorialManager;

    private int currentLevel;

    private TutorialAction expectedTutorialAction;

    /// <summary>
    /// Cursors into the lists; LoadLevel resets all four to 0.
    /// </summary>
    private int actionIndex;
    private int drawLineIndex;
    private int waitTimeIndex;
    private int descriptionIndex;
    public bool speed = false;
    public bool tunel = false;
    public bool tile = false;

    public TextMeshPro descriptionText;

    /// <summary>
    /// JsonUtility stores enums as integers, so reordering or inserting members changes the meaning
    /// of existing tutorial files.
    /// </summary>
    public enum TutorialAction
    {
        DrawLine,
        FailLine,
        Wait,
        UseTunnelBuff,
        UseSpeedBuff,
        UseTileBuff,
        DestroyLine,
        Description,

        /// <summary>
        /// NextAction starts nothing for this member, and StartTutorial has no case for it.
        /// </summary>
        DrawingStop
    }

    void Start()
    {
        tutorialManager = this;
    }

    /// <summary>
    /// Pressing Q reloads the current level's tutorial data and replays its first line path,
    /// without starting the action sequence.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            level = LevelManager.manager.currentLevel;
            LoadLevel();
            DrawLine();
        }

    }
    /// <summary>
    /// Clears the buff flags. If no tutorial file exists for the level nothing else happens; a
    /// loaded file needs at least one action, or actionList[0] throws.
    /// </summary>
    public void StartTutorial(int level)
    {
        this.level = level;
        speed = false;
        tunel = false;
        tile = false;
        if (LoadLevel())
        {
            expectedTutorialAction = actionList[actionIndex++];
            switch (expectedTutorialAction)
            {
                case TutorialAction.DrawLine:
                    DrawLine();
                    break;
                // Nothing is started here; the step waits for NextAction(FailLine).
                case TutorialAction.FailLine:                    
                    break;
                case TutorialAction.Wait:
                    Wait(waitTimeList[waitTimeIndex++]);
                    break;
                case TutorialAction.UseTunnelBuff:
                    UseTunnelBuff();
                    break;
                case TutorialAction.UseSpeedBuff:
                    UseSpeedBuff();
                    break;
                case TutorialAction.UseTileBuff:
                    UseTileBuff();
                    break;
                case TutorialAction.DestroyLine:
                    DestroyLine();
                    break;
                case TutorialAction.Description:
                    Description();
                    break;
            }
        }        
    }

    /// <summary>
    /// A mismatched action is only logged and the tutorial stays on the expected step. After the
    /// last action, expectedTutorialAction keeps its final value.
    /// </summary>
    public void NextAction(TutorialAction completedAction)
    {
        if (completedAction == expectedTutorialAction)
        {            
            Debug.Log("expected action " + expectedTutorialAction + "is received.");
            switch (completedAction)
            {
                case TutorialAction.DrawLine:
                    DrawLineCompleted();
                    break;
                case TutorialAction.FailLine:
                    FailLineCompleted();
                    break;
                case TutorialAction.Wait:
                    WaitCompleted();
                    break;
                case TutorialAction.UseTunnelBuff:
                    UseTunnelBuffCompleted();
                    break;
                case TutorialAction.UseSpeedBuff:
                    UseSpeedBuffCompleted();
                    break;
                case TutorialAction.UseTileBuff:
                    UseTileBuffCompleted();
                    break;
                case TutorialAction.DestroyLine:
                    DestroyLineCompleted();
                    break;
                case TutorialAction.Description:
                    DescriptionCompleted();
                    break;                
            }
            
            // Trace with actions [DrawLine, Wait]: StartTutorial sets DrawLine and index 1;
            // NextAction(DrawLine) clears the hand, 2 > 1 starts Wait with waitTimeList[0], and
            // its coroutine's NextAction(Wait) finds 2 > 2 false and stops.
            if (actionList.Count > actionIndex)
            {
                expectedTutorialAction = actionList[actionIndex++];
                switch (expectedTutorialAction)
                {
                    case TutorialAction.DrawLine:
                        DrawLine();
                        break;
                    case TutorialAction.FailLine:
                        break;
                    case TutorialAction.Wait:
                        Wait(waitTimeList[waitTimeIndex++]);
                        break;
                    case TutorialAction.UseTunnelBuff:
                        UseTunnelBuff();
                        break;
                    case TutorialAction.UseSpeedBuff:
                        UseSpeedBuff();
                        break;
                    case TutorialAction.UseTileBuff:
                        UseTileBuff();
                        break;
                    case TutorialAction.DestroyLine:
                        DestroyLine();
                        break;
                    case TutorialAction.Description:
                        Description();
                        break;
                    case TutorialAction.DrawingStop:                        
                        break;
                }
            }
                       
        }
        else
        {
            Debug.Log("expected action was " + expectedTutorialAction + ", but " + completedAction + " is received.");
        }
    }

    private void DestroyLine()
    {
        HandMove.handMove.StartDoubleClick();
    }

    private void DrawLine()
    {
        // Besides advancing the cursor, this replaces the public drawLinePositions reference with
        // the new path.
        drawLinePositions = drawLinePositionsListList[drawLineIndex++].list;
        HandMove.handMove.SetList(drawLinePositions);        
    }

    private void Wait(float time)
    {
        StartCoroutine(WaitCoroutine(time));
    }

    IEnumerator WaitCoroutine(float time)
    {
        // The wait is divided by timerCarScale, so at scale 2 a 4-second wait lasts 2 seconds.
        yield return new WaitForSeconds(time/GameManager.manager.timerCarScale);
        NextAction(TutorialAction.Wait);
    }

    private void UseTunnelBuff()
    {
        // Setting timeZero stops every Timer.Update countdown while the buff step runs.
        LevelManager.timeZero = true;
        tunel = true;
        // BuffMode snaps the old layout, BuffAnim animates to the new one, and DataSave is given
        // the new count.
        BuffControl.buffControl.BuffMode(0);
        BuffControl.buffControl.BuffAnim(1);
        DataSave.SetBuffButtonCount(1);
    }

    private void UseSpeedBuff()
    {
        LevelManager.timeZero = true;
        speed = true;
        // The speed and tile steps use the same two-buff layout and animation.
        BuffControl.buffControl.BuffMode(1);
        BuffControl.buffControl.BuffAnim(2);
        DataSave.SetBuffButtonCount(2);
    }

    private void UseTileBuff()
    {
        LevelManager.timeZero = true;
        tile = true;
        BuffControl.buffControl.BuffMode(1);
        BuffControl.buffControl.BuffAnim(2);
        DataSave.SetBuffButtonCount(2);
    }

    /// <summary>
    /// Reports completion at once, so the next action starts inside this call; a following
    /// Description then runs before this one's coroutine and both draw texts from descriptionList
    /// in turn. The text shrinks, moves 2 units above the progress bar, and after 0.2 s shows the
    /// next entry and grows back.
    /// </summary>
    private void Description()
    {
        // Exact compare: the shrink runs only when the text is fully enlarged.
        if(descriptionText.GetComponent<RectTransform>().localScale.x == 1){
            descriptionText.GetComponent<RectTransform>().DOScale(new Vector3(0f, 0f, 1f), 0.2f);
        }
        descriptionText.transform.position = ProgressBar.progressBar.progressBarParent.transform.position + new Vector3(0, 2, 0);
        NextAction(TutorialAction.Description);
        StartCoroutine(DescriptionEnlargeCoroutine());
    }

    IEnumerator DescriptionEnlargeCoroutine()
    {
        yield return new WaitForSeconds(0.2f);
        descriptionText.text = descriptionList[descriptionIndex++];
        descriptionText.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f);
    }

    private void DrawLineCompleted()
    {
        HandMove.handMove.ClearList();
    }

    private void FailLineCompleted()
    {
    }

    private void WaitCompleted()
    {
    }

    /// <summary>
    /// Each buff completion clears its flag and stops the hand's double-click hint.
    /// </summary>
    private void UseTunnelBuffCompleted()
    {
        tunel = false;
        HandMove.handMove.StopDoubleClick();
    }

    private void UseSpeedBuffCompleted()
    {
        speed = false;
        HandMove.handMove.StopDoubleClick();
    }

    private void UseTileBuffCompleted()
    {
        tile = false;
        HandMove.handMove.StopDoubleClick();
    }

    private void DestroyLineCompleted()
    {
        HandMove.handMove.StopDoubleClick();
    }

    private void DescriptionCompleted()
    {
    }

    /// <summary>
    /// Clears the lists and cursors before loading, so a missing file leaves the tutorial empty and
    /// returns false.
    /// </summary>
    public bool LoadLevel()
    {
        descriptionList.Clear();
        actionList.Clear();
        drawLinePositions.Clear();
        waitTimeList.Clear();
        drawLineIndex = 0;
        actionIndex = 0;
        descriptionIndex = 0;
        waitTimeIndex = 0;
        // For example, level 3 loads the resource named tutorial3.
        TextAsset file = Resources.Load("tutorial" + level) as TextAsset;
        if (file != null)
        {          
            string jsonText = file.ToString();
            LevelTutorialData levelTutorialData = JsonUtility.FromJson<LevelTutorialData>(jsonText);

            descriptionList = levelTutorialData.descriptionList;
            actionList = levelTutorialData.actionList;
            drawLinePositionsListList = levelTutorialData.drawLinePositions;
            waitTimeList = levelTutorialData.waitTimeList;

            // A loaded tutorial sets both the shown stars and calcStar to 3.
            UIControl.control.SetStar(3);
            UIControl.control.calcStar = 3;
            return true;
        }
        else{
            return false;
        }
    }
}

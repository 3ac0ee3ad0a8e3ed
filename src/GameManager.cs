/*
 * Holds the level's shared static state (timers, source buttons, car-arrival indexes and line
 * counters) and drives a level from input to completion. ControlSourceUpdate marks buttons
 * completed, and once all are, AllLineComplete restores the positions recorded by RealPosAdd and
 * spawns one car per button. Each car reaching a timer reports through CarGoTimer; when every
 * timer has reported, analytics are logged and FinishGame saves progress and opens the passed
 * popup. ResetLists and AllTimerFalseFinish clear this state for a new level or a retry, and the
 * static manager must be set in Start before AllCarTimerStart runs.
 */
using System.Collections.Generic;
using SACBC;
using DG.Tweening;
using UnityEngine;
using System;
using SAL;

public class GameManager : MonoBehaviour
{
    public enum _colorState
    {
        Yellow,
        Green,
        Blue,
        Red,
        DarkBlue,
        Pink,
        Orange,
        Purple,
        Brown,
        White,
        Tutorial,
        Tutorial2,
        BlueGlow,
        GreenGlow,
        RedGlow,
        YellowGlow
    }

    /// <summary>
    /// ButtonState reads this list by index minus one, so it is expected in the ascending index
    /// order that Sort produces.
    /// </summary>
    public static List<Timer> timerList = new List<Timer>();
    public static List<SourceButton> buttonList = new List<SourceButton>();
    public static List<GameObject> tempLineList = new List<GameObject>();
    /// <summary>
    /// Counters are kept as floats but cast to int when logged, and ResetLists sets them back to
    /// zero.
    /// </summary>
    public static float deleteLineCount;
    public static float failLineCount;

    [SerializeField] public static bool isFinish;

    /// <summary>
    /// Indexes of timers whose car has already reported through CarGoTimer, used to ignore repeat
    /// reports and to detect when all timers are done.
    /// </summary>
    public static List<int> carGoTimer = new List<int>();
    /// <summary>
    /// Set in Start, not Awake, so static code that uses it (AllCarTimerStart) works only after
    /// this component's Start has run.
    /// </summary>
    public static GameManager manager;

    public float timerCarScale;

    private void Awake()
    {
        isFinish = false;
    }

    private void Start()
    {
        manager = this;
    }

    /// <summary>
    /// Rebuilds timerList in ascending index order by sorting the indexes, then collecting the
    /// matching timers for each one. For indexes 3, 1, 2 the result holds the timers numbered 1, 2,
    /// 3. When two timers share an index, each is added once per matching index, so both appear
    /// twice.
    /// </summary>
    public static void Sort()
    {
        var numbers = new List<int>();
        foreach (var timer in timerList)
            numbers.Add(timer.index);
        numbers.Sort();
        var returnList = new List<Timer>();

        foreach (int index in numbers)
        foreach (var timer in timerList)
            if (index == timer.index)
                returnList.Add(timer);

        timerList = returnList;
    }

    /// <summary>
    /// Enables (state true) or disables the colliders of every button whose index list contains
    /// index. On disabling, a button feeding several lines is left as it is unless all of its
    /// lines' timers have targetIsTouched; when they all do, its collider is turned off through
    /// CloseColAndArrow.
    /// </summary>
    public static void ButtonState(int index, bool state)
    {
        for (var i = 0; i < buttonList.Count; i++)
        {
            var button = buttonList[i];
            for (var k = 0; k < button.myButtonInfo.index.Count; k++)
                if (state)
                {
                    if (index == button.myButtonInfo.index[k] && button != null)
                        ChangeButtonState(button.gameObject, state);
                }
                else
                {
                    if (index == button.myButtonInfo.index[k])
                    {
                        if (button.myButtonInfo.index.Count > 1)
                        {
                            var activeLines = true;

                            // The timer lookup treats the index as a 1-based position, so index 2
                            // reads timerList[1].
                            for (var j = 0; j < button.myButtonInfo.index.Count; j++)
                                if (!timerList[button.myButtonInfo.index[j] - 1].targetIsTouched)
                                    activeLines = false;

                            if (!activeLines)
                                break;

                            // This is reached only when every listed timer is touched, so the scan
                            // finds a touched one and the collider is closed.
                            var closeButton = true;
                            for (var j = 0; j < button.myButtonInfo.index.Count; j++)
                                if (timerList[button.myButtonInfo.index[j] - 1].targetIsTouched)
                                    closeButton = false;
                            if (!closeButton)
                            {
                                CloseColAndArrow(button.gameObject);
                                break;
                            }
                        }

                        if (button != null)
                        {
                            ChangeButtonState(button.gameObject, state);
                            break;
                        }
                    }
                }
        }
    }

    /// <summary>
    /// Enabling also restores the button's active color, while disabling only turns off the
    /// collider.
    /// </summary>
    private static void ChangeButtonState(GameObject button, bool state)
    {
        if (state)
        {
            button.GetComponent<SourceButton>().ActiveColor();
            button.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            button.GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    private static void CloseColAndArrow(GameObject button)
    {
        button.GetComponent<BoxCollider2D>().enabled = false;
    }

    public void DeactivateAnim()
    {
        foreach (var button in buttonList)
            button.speeder.SetActive(false);
    }

    /// <summary>
    /// Clears the per-level lists and counters here and in other managers, clears UI gems and
    /// stars, stops the hand hint's double click and restarts the play timer that
    /// FinishAnalyticsEvent later reads.
    /// </summary>
    public static void ResetLists()
    {
        timerList.Clear();
        buttonList.Clear();
        TouchManager.touch.crossRoadList.Clear();
        TouchManager.touch.crossroads.Clear();
        TouchManager.touch.speedList.Clear();
        TouchManager.touch.touchGridList.Clear();
        TouchManager.touch.tunnelList.Clear();
        ListManager.lines.Clear();
        ListManager.gemIndexList.Clear();
        isFinish = false;

        carGoTimer.Clear();
        deleteLineCount = 0;
        failLineCount = 0;
        UIControl.control.ClearGemsAndStars();
        HandMove.handMove.StopDoubleClick();
        PlayerData.StartTime();
    }

    /// <summary>
    /// Returns at the first button not yet completed; with no buttons at all the loop passes and
    /// the finish sequence starts.
    /// </summary>
    public static void AllLineComplete()
    {
        foreach (var button in buttonList)
            if (!button.isCompleted)
                return;
        isFinish = true;
        AllCarTimerStart();
    }

    /// <summary>
    /// Records the current world positions of buttons and timers, matched by list position, for
    /// AllCarTimerStart to restore. The fifth child of each button moves to the button's parent, so
    /// it keeps its world position but no longer follows the button.
    /// </summary>
    public void RealPosAdd()
    {
        realButtonPos.Clear();
        for (var i = 0; i < buttonList.Count; i++)
        {
            var button = buttonList[i];
            realButtonPos.Add(button.transform.position);
            button.transform.GetChild(4).parent = button.transform.parent;
        }

        realTimerPos.Clear();
        for (var i = 0; i < timerList.Count; i++)
        {
            var timer = timerList[i];
            realTimerPos.Add(timer.transform.position);
        }
    }

    /// <summary>
    /// Moves buttons and timers back to the recorded positions, so RealPosAdd must have run on the
    /// same list order. It copies those positions, with z set to 0, into the level creation lists,
    /// fixes the lines, then spawns one car per button on the line of its first index, in the
    /// button's color.
    /// </summary>
    private static void AllCarTimerStart()
    {
        LevelCreationManager.levelCreationManager.buttons.Clear();
        LevelCreationManager.levelCreationManager.targets.Clear();
        for (var i = 0; i < buttonList.Count; i++)
        {
            var button = buttonList[i];
            button.transform.position = manager.realButtonPos[i];
            LevelCreationManager.levelCreationManager.buttons.Add(button.transform.position.ChangeZ(0f));
        }

        for (var i = 0; i < timerList.Count; i++)
        {
            var timer = timerList[i];
            timer.transform.position = manager.realTimerPos[i];
            LevelCreationManager.levelCreationManager.targets.Add(timer.transform.position.ChangeZ(0f));
        }

        ListManager.LineFix();
        foreach (var button in buttonList)
        {
            var line = ListManager.ListReturnList(button.myButtonInfo.index[0]);
            var color = ColorTemplate.EnumToColor(button.myButtonInfo.color);
            TouchManager.touch.MultipleCarCreate(line, 1, color);
            ListManager.AllButtonSpeedUp();
        }
    }

    /// <summary>
    /// A source counts as completed once lineCounter reaches its index count: with 2 indexes, a
    /// lineCounter of 1 leaves it incomplete, and 2 or more completes it.
    /// </summary>
    public static void ControlSourceUpdate()
    {
        foreach (var source in buttonList)
            if (source.myButtonInfo.index.Count > source.myButtonInfo.lineCounter)
                source.isCompleted = false;
            else
                source.isCompleted = true;
    }

    /// <summary>
    /// Records a timer's car arrival only after the finish phase has started, and only once per
    /// index. With three timers, the third distinct index triggers the analytics and schedules
    /// FinishGame 0.2 s later.
    /// </summary>
    public void CarGoTimer(int index)
    {
        if (isFinish && !carGoTimer.Contains(index))
        {
            carGoTimer.Add(index);

            foreach (var timer in timerList)
                if (timer.index == index)
                {
                    timer.isFinish = true;
                    ProgressBar.ActivateTick(index);
                }

            if (carGoTimer.Count == timerList.Count)
            {
                ClickManager.isFinish = true;
                FinishAnalyticsEvent();
                Invoke(nameof(FinishGame), 0.2f);
            }
        }
    }

    private void FinishAnalyticsEvent()
    {
        print(PlayerData.FinishTime());
        // Time is rounded to the nearest multiple of 2: 7.4 becomes 3.7, rounds to 4, and is
        // logged as 8.
        AnalyticsManager.LogIn_level_timeEvent(LevelManager.manager.currentLevel,Mathf.RoundToInt(PlayerData.FinishTime() / 2) * 2);
        AnalyticsManager.LogLevel_starEvent(LevelManager.manager.currentLevel,UIControl.control.calcStar);
        AnalyticsManager.LogLevel_gemEvent(LevelManager.manager.currentLevel,UIControl.control.calcGem);
        AnalyticsManager.LogLine_deleteEvent(LevelManager.manager.currentLevel,(int)deleteLineCount);
        AnalyticsManager.LogLine_failEvent(LevelManager.manager.currentLevel,(int)failLineCount);
    }
    

    /// <summary>
    /// Undoes the finish phase for a retry, so the same indexes can be counted again by CarGoTimer.
    /// </summary>
    public static void AllTimerFalseFinish()
    {
        carGoTimer.Clear();
        isFinish = false;
        ClickManager.isFinish = false;
        foreach (var timer in timerList)
        {
            ProgressBar.DisableTick(timer.index);
            timer.isFinish = false;
            timer.ResetTimer();
            timer.LabelState(timer.index, true);
        }

        ListManager.DeactivateAllCars();
        ListManager.StarAndGemReset();
    }

    /// <summary>
    /// Runs after the delay set in CarGoTimer. It saves first, then unlocks the stage after the
    /// current level and refreshes the current level's stars.
    /// </summary>
    private void FinishGame()
    {
        AdsManager.manager.AdsShow(0.6f);
        ListManager.DeactivateAllCars();
        isFinish = false;
        SaveLevelData();
        UIControl.control.OpenLevelPassedPopUp();
        GetComponent<StageControl>().UnlockStage(LevelManager.manager.currentLevel + 1);
        TutorialManager.tutorialManager.descriptionText.text = string.Empty;
        StageControl.stageControl.UpdateStageStars(LevelManager.manager.currentLevel);
    }

    public void SaveLevelData()
    {
        DataSave.JsonSave(LevelManager.manager.currentLevel,UIControl.control.calcStar,ListManager.gemIndexList);
    }

    /// <summary>
    /// Draws a wider, semi-transparent copy of the line at index. Points and gradient are copied,
    /// the width is set to 0.52, and both ends take the start color's RGB with alpha 170 of 255.
    /// Each copy is parented under levelObjects and kept in tempLineList.
    /// </summary>
    public void NeonLineCreate(int index)
    {
        var line = ListManager.ListReturnList(index);
        var neon = Instantiate(TouchManager.touch.Line);
        neon.transform.SetParent(TouchManager.touch.levelObjects.transform);
        neon.GetComponent<LineRenderer>().colorGradient = line.lineObject.GetComponent<LineRenderer>().colorGradient;
        neon.GetComponent<LineRenderer>().positionCount = line.line.Count;
        neon.GetComponent<LineRenderer>().SetPositions(line.line.ToArray());
        neon.GetComponent<LineRenderer>().startWidth = 0.52f;
        neon.GetComponent<LineRenderer>().endWidth = 0.52f;
        Color32 startColor = neon.GetComponent<LineRenderer>().startColor;
        neon.GetComponent<LineRenderer>().startColor = new Color32(startColor.r,startColor.g,startColor.b,170);
        neon.GetComponent<LineRenderer>().endColor = new Color32(startColor.r,startColor.g,startColor.b,170);
        neon.GetComponent<LineRenderer>().sortingOrder = 2;
        tempLineList.Add(neon);
    }

    /// <summary>
    /// Compares only x and y with Unity's Vector2 equality, which allows tiny differences, and
    /// returns the first matching timer or null.
    /// </summary>
    public Timer PosToTimer(Vector2 pos)
    {
        foreach (var timer in timerList)
            if ((Vector2) timer.gameObject.transform.position == pos)
                return timer;
        return null;
    }

    /// <summary>
    /// Parallel to timerList and buttonList as they were when RealPosAdd ran.
    /// </summary>
    public List<Vector3> realTimerPos = new List<Vector3>();
    public List<Vector3> realButtonPos = new List<Vector3>();
}

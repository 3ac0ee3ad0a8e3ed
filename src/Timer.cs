/*
 * Runs the countdown at a line's target. A car reaching the last point of its line starts the
 * timer, and if the counter reaches zero the line is deleted with its cars, crossroads and button
 * count. Each Timer joins GameManager.timerList on Start and shows its label 0.1 s later. Update
 * lowers the counter only while targetIsTouched is true and LevelManager.timeZero is false, and
 * drives the circular bar's _Cutoff shader value. Several methods loop over timerList to act on
 * every timer that shares an index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Timer : MonoBehaviour
{
    [Header("Time Settings")]
    [SerializeField]
    public float maxTime;
    public float counter;

    [Header("Line Fails Settings")]
    [SerializeField]
    public bool targetIsTouched = false;
    public bool isFinish = false;

    [Header("Target setting")]
    public int index = 0;
    public ListManager.Color color;

    public GameObject timeLabel;

    [SerializeField]
    public GameObject circularBar;
    [SerializeField]
    private GameObject topColor;

    public GameObject clock;

    public GameObject completeTimer;

    void Start()
    {
        isFinish = false;
        GameManager.timerList.Add(this);
        RefreshCounter();
        GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToColor(color);
        topColor.GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToColor(color);
        timeLabel.transform.GetChild(1).GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToColor(color);

        GameManager.Sort();
        // Invoke finds FirstRun by its name string, so renaming the method silently stops the
        // timer from being enabled.
        Invoke("FirstRun", 0.1f);
    }

    void FirstRun()
    {
        EnableTimer();
    }

    public void EnableTimer()
    {
        LabelState(index, true);
        ChangeColorAndCollider(index, true);
        GameManager.ButtonState(index, true);
    }

    void Update()
    {
        // Once the counter is at or below zero, CheckGameOver deletes the line and returns true,
        // so the counter is not lowered further. isFinish set true refills it every frame.
        if (targetIsTouched && !LevelManager.timeZero)
        {
            if (!CheckGameOver())
            {
                CounterDecrease();
                // The label is hidden while the countdown runs and shown again by CheckGameOver
                // when it expires.
                if (timeLabel.activeSelf)
                    LabelState(index, false);
            }            
            if(isFinish)
            {
                RefreshCounter();
            }
        }
    }

    public void RefreshCounter()
    {
        counter = maxTime;
        completeTimer.SetActive(true);
    }

    void CounterDecrease()
    {
        // With timerCarScale 2 the counter falls twice as fast as real time.
        counter -= Time.deltaTime * GameManager.manager.timerCarScale;
        StartTimer(counter);
        completeTimer.SetActive(false);
    }

    bool CheckGameOver()
    {
        bool isGameOver = false;
        if (counter <= 0)
        {
            isGameOver = true;
            DeleteLine(index);
            LabelState(index, true);
        }
        return isGameOver;
    }

    void StartTimer(float timeCounter)
    {
        if (timeCounter >= 0)
        {
            // Fraction of time elapsed: with maxTime 10 and counter 7.5, (2.5 % 10) / 10 = 0.25.
            // At counter 0 the modulo makes it 0 rather than 1.
            float cutOff = ((maxTime - timeCounter) % maxTime) / maxTime;
            // Capped at 0.99, so counter 0.05 of 10 gives 0.99 instead of 0.995.
            if(cutOff >= .99)
            {
                cutOff = .99f;
            }
            circularBar.GetComponent<Renderer>().material.SetFloat("_Cutoff", cutOff);
        }
    }

    public void TargetIsTouched()
    {
        targetIsTouched = true;
        circularBar.SetActive(true);
    }

    /// <summary>
    /// Stops the countdown, hides and empties the bar, and refills the counter to maxTime.
    /// </summary>
    public void ResetTimer()
    {
        targetIsTouched = false;
        circularBar.SetActive(false);
        circularBar.GetComponent<Renderer>().material.SetFloat("_Cutoff", 0);
        RefreshCounter();
    }    

    void OnTriggerEnter2D(Collider2D collision)
    {
        // The trigger fires only for a Car on this timer's line whose next point index is the last
        // point of that line.
        if (collision.gameObject.tag == "Car" &&
             this.index == collision.gameObject.GetComponent<Car>().myLine.index &&
             collision.gameObject.GetComponent<Car>().nextPositionIndex == collision.gameObject.GetComponent<Car>().myLine.line.Count - 1)
        {
            // ResetTimer runs before TargetIsTouched, so every qualifying car restarts the
            // countdown from maxTime.
            ResetTimer();
            TargetIsTouched();
            GameManager.manager.CarGoTimer(this.index);
            collision.gameObject.GetComponent<Car>().CloseRenderer();
        }
    }

    /// <summary>
    /// Returns early, doing nothing, when the line's point list is null.
    /// </summary>
    public void DeleteLine(int index)
    {
        GameObject car = null;
        ListManager.Line deleteLine = ListManager.ListReturnList(index);
        if (deleteLine.line == null)
            return;

        // Iterates backwards because each car is removed from the list being walked.
        for (int i = deleteLine.cars.Count - 1; i >= 0; i--)
        {
            car = deleteLine.cars[i];
            deleteLine.cars.Remove(car);
            Destroy(car);
        }

        Destroy(deleteLine.lineObject);
        ListManager.Remove(index);
        DeleteCross(index);

        // Only the first button whose index list holds this line has its lineCounter lowered.
        bool found = false;
        foreach (SourceButton button in GameManager.buttonList)
        {
            foreach (int buttonIndex in button.myButtonInfo.index)
            {
                if (buttonIndex == index)
                {
                    button.myButtonInfo.lineCounter--;
                    found = true;
                    break;
                }
            }
            if (found)
                break;
        }

        // Every timer with this index is reset, including this one.
        foreach (Timer timer in GameManager.timerList)
        {
            if (timer.index == index)
            {
                timer.ResetTimer();
            }
        }
        GameManager.AllTimerFalseFinish();

        TouchManager.touch.DeleteLine();
    }

    /// <summary>
    /// A crossroad with fewer than 3 lines is destroyed, its stopped cars are resumed and it is
    /// removed at the same position from crossroads and crossRoadList. Otherwise only this line's
    /// index is dropped from it. The i-- after a removal rechecks the crossroad that shifted into
    /// slot i.
    /// </summary>
    void DeleteCross(int index)
    {
        bool removed = false;

        for (int i = 0; i < TouchManager.touch.crossroads.Count; i++)
        {
            Crossroad traverseCross = TouchManager.touch.crossroads[i];

            for (int j = 0; j < traverseCross.lineIndexes.Count; j++)
            {
                int traverseIndex = traverseCross.lineIndexes[j];

                if (traverseIndex == index)
                {
                    if (traverseCross.lineIndexes.Count < 3)
                    {
                        Destroy(traverseCross.CrossGameObject);
                        TouchManager.touch.crossroads[i].ResumeStoppedCars();
                        TouchManager.touch.crossroads.RemoveAt(i);
                        TouchManager.touch.crossRoadList.RemoveAt(i);
                        removed = true;
                    }
                    else
                    {
                        traverseCross.lineIndexes.RemoveAt(j);
                    }
                }

            }

            if (removed == true)
            {
                removed = false;

                i--;
            }
        }

        

    }
    /// <summary>
    /// Applies to every timer with this index. Showing the label also restarts its clock animation
    /// with that timer's maxTime.
    /// </summary>
    public void LabelState(int index, bool state)
    {
        foreach (Timer timer in GameManager.timerList)
        {
            if (timer.index == index)
            {
                timer.timeLabel.SetActive(state);
                if (state)
                {
                    timer.clock.GetComponent<SelfAnimation>().StartClock(timer.maxTime);
                }
            }
        }
    }

    /// <summary>
    /// Recolours only the first timer with this index, using this timer's colour. With state false
    /// it returns without changes.
    /// </summary>
    void ChangeColorAndCollider(int index, bool state)
    {
        foreach (Timer timer in GameManager.timerList)
        {
            if (timer.index == index)
            {
                if (state)
                {
                    timer.GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToColor(this.color);
                }
                return;
            }
        }
    }
}

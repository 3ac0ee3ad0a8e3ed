/*
 * Detects a double tap on a line and deletes that line. A tap counts when it hits the same node of
 * the same line within 0.3 seconds of the previous tap, while play is running and no buff is
 * pressed. The line is removed through the first timer, the deletion is counted, and the tutorial
 * is told.
 */
using UnityEngine;

public class ClickManager : MonoBehaviour
{
    public static bool isFinish;

    private float doubleTapTime = 0.3f;
    private float lastTapTime;
    private int lastLineIndex = -1;
    private int lastNodeIndex = -1;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            point.z = 0;

            int lineIndex = -1;
            int nodeIndex = -1;
            foreach (ListManager.Line line in ListManager.lines)
            {
                nodeIndex = ListManager.IndexElements(line.line, point);
                if (nodeIndex != -1)
                {
                    lineIndex = line.index;
                    break;
                }
            }

            // Taps that miss every line record -1, so a double tap needs a hit; a double tap that
            // is blocked still becomes the new first tap.
            if (lineIndex != -1 && lineIndex == lastLineIndex && nodeIndex == lastNodeIndex && Time.time - lastTapTime < doubleTapTime &&
                !isFinish && !LevelManager.timeZero && !UIControl.control.GetBuffPressed)
            {
                GameManager.timerList[0].DeleteLine(lineIndex);
                GameManager.deleteLineCount++;
                TutorialManager.tutorialManager.NextAction(TutorialManager.TutorialAction.DestroyLine);
            }
            else
            {
                lastTapTime = Time.time;
                lastLineIndex = lineIndex;
                lastNodeIndex = nodeIndex;
            }
        }
    }
}

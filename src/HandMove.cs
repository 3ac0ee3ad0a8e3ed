/*
 * Drives a tutorial hand along a path of points. SetList shows the hand and places it at the first
 * point; Update then moves it toward one point at a time, at speed units per second. On the first
 * pass, LineCreateAndMove creates a trail tinted from the timer at the path's end, or at its
 * start, and grows that trail behind the hand. After the last point, the hand jumps back to the
 * start and keeps looping without growing the trail. ClearList hides the hand and removes the
 * trail, while StartDoubleClick and StartBuff show an animated child instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HandMove : MonoBehaviour
{
    public List<Vector3> moveList;
    public int speed;
    public GameObject lineRenderer;
    GameObject tempLine;
    /// <summary>
    /// Set in Start, so it refers to whichever HandMove started last.
    /// </summary>
    public static HandMove handMove;

    bool firstStep;
    int step;
    Vector3 lastPosition;


    void Start()
    {
        moveList = new List<Vector3>();
        step = 0;
        firstStep = true;
        handMove = this;
    }

    void Update()
    {
        if (moveList.Count > 0)
            MoveHand();
    }
    public void StartDoubleClick()
    {
        ClearList();
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(0).GetComponent<Animator>().SetBool("DoubleClick", true);
        // lastPosition survives ClearList, so the double-click hint appears where the last path
        // ended.
        transform.position = lastPosition;
    }
    public void StartBuff()
    {
        // The tunnel check runs first, so if both match the current level, only the hint at (0,
        // -1) is shown.
        if(LevelManager.manager.tunnel == LevelManager.manager.currentLevel)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(0).GetComponent<Animator>().SetBool("Click", true);
            transform.position = new Vector3(0, -1, 0);
        }
        else if(LevelManager.manager.tile == LevelManager.manager.currentLevel)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(0).GetComponent<Animator>().SetBool("Click", true);
            transform.position = new Vector3(0, 1, 0);
        }
    }
    public void StopDoubleClick()
    {
        if (Application.isPlaying)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    void MoveHand()
    {           
        if(firstStep)
        {
            LineCreateAndMove();           
        }
            
        if(CheckNextTargetReach())
        {
            if (step < moveList.Count - 1)
            {
                // Each point reached is written into the trail as the hand passes it, before the
                // step index moves on.
                if (tempLine.GetComponent<LineRenderer>().positionCount <= moveList.Count)
                {
                    tempLine.GetComponent<LineRenderer>().SetPosition(step, moveList[step]);
                }
                step++;
            }
            else
            {
                // The pass is done: the hand restarts at point 0, and firstStep false keeps the
                // trail from growing again.
                step = 0;
                firstStep = false;
                transform.position = moveList[0];
            }
        }
        
        // Runs every frame after the step check, including right after a reset to point 0.
        GoToPosition(moveList[step]);
    }
    void GoToPosition(Vector3 targetPosition)
    {
        Vector2 direction = (targetPosition - transform.position).normalized;
        transform.Translate(direction * speed * Time.deltaTime);
    }

    bool CheckNextTargetReach()
    {
        // This uses the same half-step arrival tolerance as Car, but is based on Time.deltaTime.
        return Vector2.Distance(transform.position, moveList[step]) <
            speed * Time.deltaTime / 2;
    }

    public void LineCreateAndMove()
    {
        //Instantiate for movement
            if (step == 0)
            {
                tempLine = Instantiate(lineRenderer);
            
                Timer clearTimer;
                // The trail takes its color from the timer at the path's last point, or else from
                // the one at its first point, at alpha 200 of 255.
                if (GameManager.manager.PosToTimer(moveList.Last()) != null)
                {
                    clearTimer = GameManager.manager.PosToTimer(moveList.Last());
                }
                else
                {
                    clearTimer = GameManager.manager.PosToTimer(moveList.First());
                }
                Color32 tempColor = ColorTemplate.EnumToColor(clearTimer.color);
                tempColor.a = 200;
                tempLine.GetComponent<LineRenderer>().startColor = tempColor;
                tempLine.GetComponent<LineRenderer>().endColor = tempColor;            

            }
            else
            {
                // The vertex count grows by one each frame of the pass, and the newest vertex
                // follows the hand's current position.
                tempLine.GetComponent<LineRenderer>().positionCount = step + 1;
                tempLine.GetComponent<LineRenderer>().SetPosition(step, transform.position);
            }
    }

    /// <summary>
    /// Points are appended to any already stored, and the hand is set fully opaque; with nothing
    /// stored, an empty list throws at moveList[0].
    /// </summary>
    public void SetList(List<Vector3> list)
    {
        Color color = GetComponent<SpriteRenderer>().color;
        color.a = 1;
        GetComponent<SpriteRenderer>().color = color;

        foreach (Vector3 item in list)
        {
            moveList.Add(item);
        }
        transform.position = moveList[0];

        lastPosition = moveList.Last();
    }

    public void ClearList()
    {
        Color color = GetComponent<SpriteRenderer>().color;
        color.a = 0;
        GetComponent<SpriteRenderer>().color = color;

        moveList.Clear();
        step = 0;
        firstStep = true;
        if(tempLine != null)
            Destroy(tempLine);
    }

    /// <summary>
    /// Sets the hand's alpha only while a path is loaded. If the first pass is still running and a
    /// trail exists, the whole path is written into the trail at once and the pass ends.
    /// </summary>
    public void ColorAlpha(int a)
    {
        if (moveList.Count > 0)
        {
            Color color = GetComponent<SpriteRenderer>().color;
            color.a = a;
            GetComponent<SpriteRenderer>().color = color;
        }

        if (firstStep)
        {
            if (tempLine != null)
            {
                tempLine.GetComponent<LineRenderer>().positionCount = moveList.Count;
                tempLine.GetComponent<LineRenderer>().SetPositions(moveList.ToArray());
                firstStep = false;
            }                      
        }
    }
}

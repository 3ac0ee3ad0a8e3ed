/*
 * Turns mouse or touch input into grid paths drawn from a source button to its matching target,
 * and handles three one-shot power-ups: tunnel, speed and tile. Each frame Update raycasts the
 * pointer; while the button is held, TouchToPosition decides by the hit object's tag whether to
 * start, extend, trim or restart the path in touchGridList. On release, SuccessLine or FailLine
 * settles the path. Far jumps are bridged by a greedy search (AIListAdd, LoopAdd,
 * GetDistanceNeighbor, OpenNode) that shares the fields newList, lookNode, last and lastLine.
 * SetLine copies the path into the LineRenderer, and other methods spawn spaced cars, crossroads
 * and the pause state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PELNOTEC;
using UnityEngine;
public class TouchManager : MonoBehaviour
{
    #region Line Variables
    [Header("Line Settings")]
    public GameObject Line;
    public GameObject crossRoad;
    public GameObject tunnelGameObject, speedGameObject;
    /// <summary>
    /// When any of these flags is true, Update sends presses to AddTunnel, AddSpeed or AddTile
    /// instead of drawing. Each of those methods clears its own flag after one successful
    /// placement.
    /// </summary>
    public bool tunnel, speed, tile;
    /// <summary>
    /// State of the line being drawn. It is captured when a source button starts the line and is
    /// consumed by SuccessLine; tempTarget is set only once the path's last node is a target.
    /// </summary>
    GameObject tempLine, tempTarget, tempButton;
    bool tempType;
    ListManager.Color tempColor;
    int tempIndex, tempCarsCount;
    #endregion

    #region Car Variables
    [Header("Car Settings")]
    public GameObject carPrefab;
    public float carDistance, carSpeed, carSpeedUpSpeed;
    [HideInInspector]
    public float gridSize;
    #endregion

    #region Crossroad Variables
    [HideInInspector]
    public List<Vector3> crossRoadList, tunnelList, speedList;
    [HideInInspector]
    public List<Crossroad> crossroads ;
    #endregion

    /// <summary>
    /// Static access point for other classes, assigned in Start.
    /// </summary>
    public static TouchManager touch;
    #region Finger Variables
    [Header("Finger")]
    public GameObject fingerFollower;
    /// <summary>
    /// Colour of the finger follower. LineColorChange sets its RGB to the line colour, and only its
    /// alpha is changed afterwards to show, dim or hide the follower.
    /// </summary>
    Color color;
    #endregion
    /// <summary>
    /// Grid positions of the line in progress, with z flattened to 0. The first entry is the source
    /// button it started from.
    /// </summary>
    public List<Vector3> touchGridList = new List<Vector3>();
    /// <summary>
    /// Scratch state of the path search: newList is the route being built, lookNode holds every
    /// node already visited, lastLine receives a finished route, and last is the node the search is
    /// heading for.
    /// </summary>
    List<Vector3> newList = new List<Vector3>(), lookNode = new List<Vector3>(), lastLine = new List<Vector3>();
    List<GameObject> dirList;
    public GameObject levelObjects;
    public bool isTouch;
    Vector3 last;
    /// <summary>
    /// Lists are created here, and touch, gridSize and isTouch are reset, each time the component
    /// starts.
    /// </summary>
    void Start()
    {
        crossroads = new List<Crossroad>();
        crossRoadList = new List<Vector3>();
        dirList = new List<GameObject>();
        touch = this;
        gridSize = 1;
        isTouch = false;
    }
    /// <summary>
    /// Drawing input is taken only when no power-up mode is active and LevelManager.timeZero is
    /// false.
    /// </summary>
    void Update()
    {
        // Input Mouse Down

        if (Input.GetMouseButton(0) && !tunnel && !speed && !tile && !LevelManager.timeZero)
            TouchToPosition(Input.mousePosition);

        // Input Mouse Up
        if (touchGridList.Count > 0)
        {
            // A release only matters while a path exists. It counts as a success only if
            // tempTarget was set and the last node sits on a target position; every other release
            // goes to FailLine.
            if (Input.GetMouseButtonUp(0))
            {
                if (tempTarget != null && ListManager.CompareElements(touchGridList.Last(), LevelCreationManager.levelCreationManager.targets))
                {
                    SuccessLine();
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    FailLine();
                }
            }
        }

        // Touches
        if (tunnel && Input.GetMouseButton(0))
            AddTunnel(Input.mousePosition);
        // The power-up handlers run on every frame the button is held, until one of them succeeds
        // and clears its flag.
        if (speed && Input.GetMouseButton(0))
            AddSpeed(Input.mousePosition);
        if (tile && Input.GetMouseButton(0))
            AddTile(Input.mousePosition);
    }
    /// <summary>
    /// Order matters here. ListManager first registers crossroads and the finished line from
    /// touchGridList and tempLine, and SetLine runs before tempLine is dropped. Only then are the
    /// path and the button reference cleared, and the source button's lineCounter is raised by one.
    /// </summary>
    void SuccessLine()
    {
        ListManager listManager = new ListManager();
        listManager.CrossRoad(touchGridList, tempIndex);
        listManager.ListAdd(touchGridList, tempIndex, tempCarsCount, tempType, tempColor, tempLine);
        SetLine();
        DirectionReset();
        tempLine = null;
        touchGridList.Clear();
        tempButton.GetComponent<SourceButton>().myButtonInfo.lineCounter++;
        GameManager.ControlSourceUpdate();
        tempButton = null;
        ListManager.AllButtonSpeedUp();
        GameManager.AllLineComplete();
        TutorialManager.tutorialManager.NextAction(TutorialManager.TutorialAction.DrawLine);
        FingerFollowInvis();
        isTouch = false;
    }
    /// <summary>
    /// Finds the Timer whose index equals the line's tempIndex. If that target was not touched,
    /// LabelState is called on it. The drawn line and touchGridList are left as they are.
    /// </summary>
    void FailLine()
    {
        Timer timer = new Timer();
        foreach (var item in GameManager.timerList)
        {
            if (item.index == tempIndex)
            {
                timer = item;
                break;
            }
        }
        if (timer.targetIsTouched == false)
            timer.LabelState(tempIndex, true);
        DirectionReset();
        HandMove.handMove.ColorAlpha(1);
        TutorialManager.tutorialManager.NextAction(TutorialManager.TutorialAction.DrawingStop);
        FingerFollowInvis();
        isTouch = false;
        GameManager.ControlSourceUpdate();
    }
    /// <summary>
    /// isTouch is re-armed only once the path holds at least two nodes. While it is true, the
    /// target-swap branch in TouchToPosition cannot run.
    /// </summary>
    void ContinueLine()
    {
        if (touchGridList.Count > 1)
        {
            isTouch = true;
        }
    }
    /// <summary>
    /// Destroys the line object and clears the path only when a line exists. ControlSourceUpdate
    /// runs in both cases.
    /// </summary>
    public void DeleteLine()
    {

        if (tempLine != null)
        {
            Destroy(tempLine);
            tempLine = null;
            touchGridList.Clear();
            FingerFollowInvis();
        }
        GameManager.ControlSourceUpdate();
    }
    /// <summary>
    /// Hides the follower by zeroing alpha, so the line colour is kept for the next time it is
    /// shown.
    /// </summary>
    public void FingerFollowInvis()
    {
        color.a = 0;
        fingerFollower.GetComponent<SpriteRenderer>().color = color;

    }
    public void AddTunnel(Vector3 touchPosition)
    {

        // A raycast with a zero direction acts as a point hit test at the pointer's world
        // position.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touchPosition), Vector2.zero);
        if (hit.collider != null)
        {
            // Only a crossroad position that is not already tunnelled is accepted. The match
            // against crossRoadList gives the index i used to reach the same crossroad in
            // crossroads.
            if (!tunnelList.Contains((Vector2)hit.collider.transform.position))
            {
                for (int i = 0; i < crossRoadList.Count; i++)
                {
                    Vector2 tempCross = crossRoadList[i];
                    if (tempCross == (Vector2)hit.collider.transform.position)
                    {
                        DataSave.SetTunnelCount(-1);
                        TutorialManager.tutorialManager.NextAction(TutorialManager.TutorialAction.UseTunnelBuff);
                        GetComponent<UIControl>().ExitBuffButton();
                        GameObject tunnelObject = Instantiate(tunnelGameObject);
                        tunnelObject.transform.position = tempCross;
                        tunnel = false;
                        tunnelList.Add(tempCross);
                        // The tunnelled crossroad loses its collider. The loop below then hides
                        // the sprite of every crossroad, and cars stopped at this one are
                        // released.
                        crossroads[i].gameObject.GetComponent<Collider2D>().enabled = false;
                        tunnelObject.transform.SetParent (crossroads[i].transform.parent);
                        foreach (var item in crossroads)
                        {
                            item.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                        }
                        crossroads[i].ResumeStoppedCars();
                        AnalyticsManager.LogUse_tunnelEvent(LevelManager.manager.currentLevel);
                        // Returns after the first match, so one press places at most one tunnel.
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// The hit must be tagged Button. Its position is matched against the level's button list by
    /// exact x and y, skipping buttons already in speedList, so each button takes one speeder.
    /// </summary>
    public void AddSpeed(Vector3 touchPosition)
    {

        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touchPosition), Vector2.zero);

        if (hit.collider != null && hit.collider.tag == "Button")
        {
            for (int i = 0; i < LevelCreationManager.levelCreationManager.buttons.Count; i++)
            {
                Vector3 tempPos = LevelCreationManager.levelCreationManager.buttons[i];
                if (!speedList.Contains(tempPos))
                {
                    if (tempPos.x == hit.collider.transform.position.x)
                    {
                        if (tempPos.y == hit.collider.transform.position.y)
                        {
                            TutorialManager.tutorialManager.NextAction(TutorialManager.TutorialAction.UseSpeedBuff);
                            DataSave.SetSpeedCount(-1);
                            GetComponent<UIControl>().ExitBuffButton();
                            GameObject speedUp = Instantiate(speedGameObject);
                            speedUp.transform.position = tempPos;
                            speed = false;
                            speedList.Add(tempPos);
                            ListManager.SpeedUpButtonsLines(hit.collider.gameObject);
                            speedUp.transform.SetParent(hit.transform);
                            hit.transform.GetComponent<SourceButton>().hasSpeeder = true;

                            GetComponent<GameManager>().DeactivateAnim();
                            // The analytics event receives the matched button's index in
                            // LevelCreationManager's list.
                            AnalyticsManager.LogUse_speedEvent(LevelManager.manager.currentLevel, i);
                            return;

                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// The hit must be tagged AvailableTile.
    /// </summary>
    public void AddTile(Vector3 touchPosition)
    {

        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touchPosition), Vector2.zero);
        if (hit.collider != null && hit.collider.tag == "AvailableTile")
        {
            TutorialManager.tutorialManager.NextAction(TutorialManager.TutorialAction.UseTileBuff);
            Vector3 tempVector = hit.collider.transform.position;
            DataSave.SetTileCount(-1);
            // Converts world position to grid indices as row = round(x + 4) and column = round(6 -
            // y). For example, a tile at (-1, 2) gives rowIndex 3 and columnIndex 4.
            int rowIndex = Mathf.RoundToInt(tempVector.x + 4);
            int columnIndex = Mathf.RoundToInt(6 - tempVector.y);
            TileGenerationManager.tileGenerationManager.PutTile(rowIndex, columnIndex);
            tile = false;
            GetComponent<UIControl>().ExitBuffButton();
            AnalyticsManager.LogUse_tileEvent(LevelManager.manager.currentLevel);
        }
    }
    /// <summary>
    /// Dispatches one held-pointer sample by the tag of the object under it: Node extends the path,
    /// Target either swaps places with its source or ends the path, and Button starts or restarts a
    /// path. Afterwards the follower's alpha is set to show whether the hovered node could be used.
    /// </summary>
    void TouchToPosition(Vector3 touchPosition)
    {
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touchPosition), Vector2.zero);
        if (hit.collider != null && hit.collider.tag != "Star" && hit.collider.tag != "Gem")
        {

            // z is flattened to 0 so the position compares equal to entries in the path, button
            // and target lists.
            Vector3 tempVector = new Vector3(hit.transform.position.x, hit.transform.position.y, 0);

            // DRAW LINE START
            if (
                hit.collider.tag == "Node" && touchGridList.Count != 0
             )
            {
                // Button and target positions are never added through this branch, even when a
                // Node collider sits on them.
                ContinueLine();
                if (!ListManager.CompareElements(tempVector, LevelCreationManager.levelCreationManager.buttons) &&
                !ListManager.CompareElements(tempVector, LevelCreationManager.levelCreationManager.targets)
                )
                {

                    AddList(tempVector);
                }

            }
            // If ----> Target 
            else if (hit.collider.tag == "Target" && !isTouch)
            {

                // Passable Target
                if (!hit.transform.GetComponent<Timer>().targetIsTouched)
                {
                    // Change Target
                    if (touchGridList.Count == 0 ||
                        tempColor != hit.transform.GetComponent<Timer>().color ||
                        Vector2.Distance(touchGridList.Last(), hit.transform.position) > 1.1f)
                    {
                        // Reached when no path exists, or the target's colour differs, or it lies
                        // more than 1.1 units from the last node. The target is then swapped with
                        // the source whose first index matches it, unless that source is already
                        // completed.
                        int targetIndex = hit.transform.GetComponent<Timer>().index;
                        foreach (var item in GameManager.buttonList)
                        {
                            if (item.myButtonInfo.index[0] == targetIndex)
                            {
                                if (item.isCompleted)
                                    return;
                                // The path and line are discarded before the swap, because the
                                // source they started from is about to move.
                                touchGridList.Clear();
                                DeleteLine();
								Vector3 buttonPosition = item.transform.position;
								item.transform.position = hit.transform.position;
								hit.transform.position = buttonPosition;
                                // The position lists are rebuilt from every source and timer, with
                                // z set to 0, so later comparisons see the swapped layout.
                                LevelCreationManager.levelCreationManager.buttons.Clear();
								LevelCreationManager.levelCreationManager.targets.Clear();                          
                                foreach (var source in GameManager.buttonList) {
									LevelCreationManager.levelCreationManager.buttons.Add(source.transform.position.ChangeZ(0));
                                }
								foreach (var timer in GameManager.timerList) {
									LevelCreationManager.levelCreationManager.targets.Add(timer.transform.position.ChangeZ(0));
                                }
								
								hit.transform.GetComponent<Timer>().timeLabel.GetComponent<SelfAnimation>().TimerAnim();
                                return;
                            }
                        }

                    }
                    else if (touchGridList.Count > 0 && tempIndex == hit.transform.GetComponent<Timer>().index)
                    {
                        // AddList may refuse the node, so tempTarget is set only if the target
                        // really became the last node.
                        AddList(tempVector);
                        if (touchGridList[touchGridList.Count - 1] == tempVector)
                        {
                            tempTarget = hit.transform.gameObject;
                        }
                    }
                }

            }
            // If ----> Button
            else if (hit.collider.tag == "Target" && touchGridList.Count != 0)
            {
                // Reached when a Target is hit while isTouch is true and a path exists. It uses
                // the same append-and-check as above, without any swap.
                if (touchGridList.Count > 0 && tempIndex == hit.transform.GetComponent<Timer>().index)
                {
                    AddList(tempVector);
                    if (touchGridList[touchGridList.Count - 1] == tempVector)
                    {
                        tempTarget = hit.transform.gameObject;
                    }
                }
            }

            else if (hit.collider.tag == "Button" && touchGridList.Count == 0)
            {
                // Starts a path from the first of the button's indexes for which
                // ListManager.ListReturnBool returns false. If it returns true for all of them,
                // nothing starts.
                SourceButton button = hit.transform.GetComponent<SourceButton>();

                foreach (int i in button.myButtonInfo.index)
                {
                    if (!ListManager.ListReturnBool(i))
                    {
                        HandMove.handMove.ColorAlpha(0);
                        tempLine = Instantiate(Line);
                        // New lines are parented under child 6 of levelObjects.
                        tempLine.transform.SetParent(levelObjects.transform.GetChild(6));
                        touchGridList.Add(tempVector);
                        tempIndex = i;
                        tempColor = button.myButtonInfo.color;
                        tempType = button.myButtonInfo.type;
                        tempCarsCount = button.myButtonInfo.Count;
                        LineColorChange();
                        tempButton = hit.transform.gameObject;
                        isTouch = true;
                        break;
                    }
                }
            }
            else if (hit.collider.tag == "Button" && touchGridList.Count > 0)
            {
                // While drawing for another index, touching a different source is ignored.
                // Otherwise the path restarts at this button and reuses the existing tempLine
                // instead of creating a new one.
                if (isTouch && tempIndex != hit.transform.GetComponent<SourceButton>().myButtonInfo.index[0])
                {

                }
                else
                {
                    SourceButton button = hit.transform.GetComponent<SourceButton>();
                    foreach (int i in button.myButtonInfo.index)
                    {
                        if (!ListManager.ListReturnBool(i))
                        {
                            HandMove.handMove.ColorAlpha(0);
                            touchGridList.Clear();
                            touchGridList.Add(tempVector);
                            tempIndex = i;
                            tempColor = button.myButtonInfo.color;
                            tempType = button.myButtonInfo.type;
                            tempCarsCount = button.myButtonInfo.Count;

                            tempButton = hit.transform.gameObject;
                            LineColorChange();
                            SetLine();
                            isTouch = true;
                            break;
                        }

                    }

                }

            }

            // DRAW LINE END

            if (tempLine != null)
            {
                // FINGER FOLLOWER COLOR ----> ENABLE  
                if (OpenNode(hit.transform.position.ToVector2()) && Vector2.Distance(tempVector, touchGridList[touchGridList.Count - 1]) < .5f
                    && (!ListInTarget(touchGridList) || touchGridList.Contains(tempVector)))
                {
                    // Full visibility (0.7) needs three things: the hovered node is open, it is
                    // within 0.5 of the last node (on a unit grid, the last node itself), and the
                    // path has not reached a target or already contains the node. Otherwise alpha
                    // 0.25 is used as a dimmed cue.
                    color.a = .7f;
                    fingerFollower.GetComponent<SpriteRenderer>().color = color;
                    fingerFollower.transform.position = hit.point;
                }
                // FINGER FOLLOWER COLOR ----> DISABLE
                else
                {
                    color.a = .25f;
                    fingerFollower.GetComponent<SpriteRenderer>().color = color;
                    fingerFollower.transform.position = hit.point;
                }
            }
        }
        // FINGER FOLLOWER COLOR ----> INVIS
        else
        {
            FingerFollowInvis();
        }
    }
    /// <summary>
    /// Handles three cases. A new orthogonal neighbour (distance 1; diagonals at about 1.41 fail
    /// the 1.1 test) is appended. A new farther node is reached by path search. A node already on
    /// the path trims the path back to it.
    /// </summary>
    void AddList(Vector3 node)
    {
        if (touchGridList.Count > 0)
        {
            // DRAW ----> FIRST
            if (!ListManager.CompareElements(node, touchGridList))
            {
                // CHECK LAST - NEW NODES DISTANCE
                if (Vector2.Distance(node, touchGridList[touchGridList.Count - 1]) < 1.1f)
                {
                    // The step is rejected if its segment crosses any obstacle line, or, while a
                    // hand-guide move list is active, if the node is not in it.
                    foreach (var item in LevelCreationManager.levelCreationManager.obsLine)
                    {
                        if (LineIntersect.Intersect(item, new Vector2[] { node, touchGridList[touchGridList.Count - 1] }))
                            return;
                    }
                    if (HandMove.handMove != null && HandMove.handMove.moveList.Count > 0 && !HandMove.handMove.moveList.Contains(node))
                        return;
                    // The node is appended only if the step does not cross existing lines and the
                    // path has not yet reached a target. SetLine runs either way.
                    if (!ListManager.LineCrossTwo(touchGridList.Last(), node) && !ListInTarget(touchGridList))
                        touchGridList.Add(node);
                    SetLine();
                }
                else
                {

                    // Once the path contains a target it is frozen, so no search is run.
                    if (!ListInTarget(touchGridList))
                        AIListAdd(node);
                    SetLine();
                }
            }
            else
            {

                // Trims the path after the first occurrence of the node. For path A, B, C, D and a
                // touch on B, i is 1 and the resize to i + 1 leaves A, B. The last node is
                // excluded from the loop, so hovering it changes nothing.
                if (touchGridList.Count > 1)
                {
                    for (int i = 0; i < touchGridList.Count - 1; i++)
                    {
                        if (touchGridList[i] == node)
                        {
                            Vector3[] arrayIndex = touchGridList.ToArray();
                            System.Array.Resize(ref arrayIndex, i + 1);
                            touchGridList = arrayIndex.ToList();
                            SetLine();
                            break;
                        }
                    }
                }

            }

        }
    }
    /// <summary>
    /// Returns true if any node of the list sits on a target position.
    /// </summary>
    bool ListInTarget(List<Vector3> temp)
    {
        foreach (var item in temp)
        {
            if (ListManager.CompareElements(item, LevelCreationManager.levelCreationManager.targets))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Starts one coroutine per car. Each car is spawned at once; the coroutines only decide when
    /// it starts moving.
    /// </summary>
    public void MultipleCarCreate(ListManager.Line newLine, int count, Color32 color)
    {
        for (int i = 0; i < count; i++)
        {
            StartCoroutine(CarCreateEnumerator(newLine, color));
        }
    }
    /// <summary>
    /// Spawns a car at the line's first point under child 8 of levelObjects, copies the colour and
    /// spacing settings into it, and adds it to newLine.cars, which CarCreateEnumerator reads to
    /// space the cars.
    /// </summary>
    GameObject SingleCarCreate(float speed, ListManager.Line newLine, Color32 color)
    {
        GameObject newCar = Instantiate(carPrefab, newLine.line[0], Quaternion.identity);
        newCar.transform.SetParent(levelObjects.transform.GetChild(8));
        newCar.GetComponent<Car>().carSpeed = speed;
        newCar.GetComponent<Car>().speedUpSpeed = carSpeedUpSpeed;
        newCar.GetComponent<Car>().myLine = newLine;
        newCar.GetComponent<SpriteRenderer>().color = color;
        newCar.transform.GetChild(1).GetComponent<SpriteRenderer>().color = color;
        newCar.GetComponent<Car>().distFrontCar = carDistance;
        newLine.cars.Add(newCar);
        return newCar;
    }
    /// <summary>
    /// Every car is created with speed 0. The first car on the line is released immediately at
    /// carSpeed. Each later car waits frame by frame until the car ahead of it in the list is at
    /// least carDistance away, then takes its speeds from cars[0] so the whole line keeps a shared,
    /// possibly boosted speed.
    /// </summary>
    IEnumerator CarCreateEnumerator(ListManager.Line newLine, Color32 color)
    {
        GameObject newCar = SingleCarCreate(0, newLine, color);
        bool carSent = false;
        if (newCar.GetComponent<Car>().CarIndex() == 0)
        {
            newCar.GetComponent<Car>().carSent = true;
            newCar.GetComponent<Car>().originalCarSpeed = carSpeed;
            newCar.GetComponent<Car>().carSpeed = carSpeed;
        }

        else
        {
            // The loop also ends if the new car is destroyed while it waits.
            while (!carSent && newCar != null)
            {
                // A destroyed car ahead of it counts as not yet clear, so this car keeps waiting.
                if (newLine.cars[newCar.GetComponent<Car>().CarIndex() - 1] != null)
                {
                    if (Vector2.Distance(newCar.transform.position, newLine.cars[newCar.GetComponent<Car>().CarIndex() - 1].transform.position) >= carDistance)
                    {
                        if (newCar.GetComponent<Car>().CarIndex() > 0)
                        {
                            newCar.GetComponent<Car>().originalCarSpeed = newCar.GetComponent<Car>().myLine.cars[0].GetComponent<Car>().originalCarSpeed;
                            newCar.GetComponent<Car>().carSpeed = newCar.GetComponent<Car>().myLine.cars[0].GetComponent<Car>().carSpeed;
                        }
                        else
                        {
                            newCar.GetComponent<Car>().originalCarSpeed = carSpeed;
                            newCar.GetComponent<Car>().carSpeed = carSpeed;
                        }
                        carSent = true;
                        newCar.GetComponent<Car>().carSent = true;
                    }
                    else
                    {
                        yield return null;
                    }

                }
                else
                {
                    yield return null;
                }

            }
        }


    }
    /// <summary>
    /// Merges a route found by the search into touchGridList. For each route node already on the
    /// path, it records the route index and cuts the path before that node's earlier occurrence. It
    /// then drops route nodes before the last such index, removes detours and appends new nodes.
    /// For path A, B, C and route C, X, Y, C is the last node and is not cut, so the result is A,
    /// B, C, X, Y.
    /// </summary>
    void ListControlAdd(List<Vector3> tempList)
    {
        int index = -1;
        for (int i = 0; i < tempList.Count; i++)
        {
            Vector3 item = tempList[i];
            if (ListManager.CompareElements(item, touchGridList))
            {
                index = i;
                if (touchGridList.Count > 1)
                {
                    for (int j = 0; j < touchGridList.Count - 1; j++)
                    {
                        if (touchGridList[j] == item)
                        {
                            Vector3[] arrayIndex = touchGridList.ToArray();
                            System.Array.Resize(ref arrayIndex, j);
                            touchGridList = arrayIndex.ToList();
                            break;
                        }
                    }
                }
            }
        }
        // Removes route entries that precede the last node shared with the path.
        for (int i = 0; i < index; i++)
        {
            tempList.Remove(tempList[0]);
        }
        tempList = ListTolerance(tempList);
        for (int i = 0; i < tempList.Count; i++)
        {
            Vector3 temporary = tempList[i];
            if (!touchGridList.Contains(temporary))
                touchGridList.Add(temporary);
        }

    }
    /// <summary>
    /// Repeatedly shortens detours. It finds the first i that has an earlier j which is adjacent
    /// (distance under 1.1) and reachable without crossing existing lines, removes the nodes
    /// strictly between j and i, and starts over; it stops when a pass removes nothing. For P0 to
    /// P4 with P4 adjacent to P1, P2 and P3 are removed, leaving P0, P1, P4.
    /// </summary>
    public List<Vector3> ListTolerance(List<Vector3> tempList)
    {
        while (true)
        {
            List<Vector3> remList = new List<Vector3>();
            for (int i = 0; i < tempList.Count && remList.Count == 0; i++)
            {
                Vector3 node1 = tempList[i];
                for (int j = 0; j < tempList.Count; j++)
                {
                    Vector3 node2 = tempList[j];
                    if (Vector3.Distance(node1, node2) < 1.1f && !ListManager.LineCrossTwo(node1, node2))
                    {
                        for (int v = j + 1; v < i; v++)
                        {
                            remList.Add(tempList[v]);
                        }
                        if (remList.Count > 0)
                            break;
                    }
                }
            }
            foreach (var item in remList)
            {
                tempList.Remove(item);
            }
            if (remList.Count == 0)
                return tempList;
        }

    }
    /// <summary>
    /// Seeds the search from the last path node toward tempNode, which is stored in last so
    /// OpenNode and GetDistanceNeighbor can read it. If no route is found, lastLine stays empty and
    /// ListControlAdd leaves the path unchanged.
    /// </summary>
    public void AIListAdd(Vector3 tempNode)
    {

        newList.Clear();
        lookNode.Clear();
        last = tempNode;
        newList.Add(touchGridList.Last());
        lastLine.Clear();
        lookNode.Add(newList.First());
        LoopAdd(newList.First());
        ListControlAdd(lastLine);
        newList.Clear();
    }
    /// <summary>
    /// A node is open only if all of these hold: it is not a button other than the path's start, it
    /// is not a target other than the path's end or the search goal, some collider exists at that
    /// point, the step from the route's tip crosses no existing line, and it is allowed by any
    /// active hand-guide list.
    /// </summary>
    bool OpenNode(Vector3 i)
    {
        if (
            i != touchGridList.First() && ListManager.CompareElements(i, LevelCreationManager.levelCreationManager.buttons)

        )
        {
            return false;
        }
        if (
            i != touchGridList.Last() && i != last && ListManager.CompareElements(i, LevelCreationManager.levelCreationManager.targets)
        )
        {
            return false;
        }
        if (Physics2D.Raycast(i, Vector2.zero).collider == null)
        {
            return false;
        }
        if (newList.Count > 0 && ListManager.LineCrossTwo(i, newList.Last()))
        {
            return false;
        }
        if ((HandMove.handMove != null && HandMove.handMove.moveList.Count > 0 && !HandMove.handMove.moveList.Contains(i)))
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Greedy depth-first search. It steps from the route's tip to the open, unvisited neighbour
    /// nearest the goal; at a dead end it pops the tip, and visited nodes stay in lookNode so they
    /// are never retried. It ends at the goal (copying the route into lastLine), on an empty route,
    /// or after 1000 passes.
    /// </summary>
    void LoopAdd(Vector3 node)
    {
        int looptime = 0;
        while (true)
        {
            if (looptime == 1000)
                break;
            if (newList.Count == 0)
                break;
            if (last == newList.Last())
            {
                lastLine.Clear();
                foreach (var item in newList)
                {
                    lastLine.Add(item);
                }
                break;
            }
            else
            {
                Vector3 neighbour = GetDistanceNeighbor(newList.Last(), last);
                // (100, 100, 100) is the value GetDistanceNeighbor returns when no neighbour
                // qualifies.
                if (neighbour != new Vector3(100, 100, 100))
                {
                    newList.Add(neighbour);
                    lookNode.Add(neighbour);
                }
                else
                {
                    newList.RemoveAt(newList.Count - 1);
                }


            }
        }
    }

    /// <summary>
    /// Checks the four orthogonal neighbours in the order down, up, left, right, resetting from
    /// node after each one. It keeps the open, unvisited neighbour closest to last; ties keep the
    /// earlier one. For node (0,0) and goal (2,1), the right neighbour (1,0) wins at about 1.41.
    /// </summary>
    public Vector3 GetDistanceNeighbor(Vector3 node, Vector3 target)
    {
        Vector3 neighbour = node;
        Vector3 nearest = new Vector3(100, 100, 100);
        float nearestDistance = 1000;
        for (int i = 0; i < 4; i++)
        {

            if (i == 0)
            {
                neighbour += Vector3.down;
                if (
                    OpenNode(neighbour) && !lookNode.Contains(neighbour))
                {
                    if (nearestDistance > Vector3.Distance(neighbour, last))
                    {
                        nearest = neighbour;
                        nearestDistance = Vector3.Distance(neighbour, last);
                    }
                }

            }
            if (i == 1)
            {
                neighbour += Vector3.up;
                if (OpenNode(neighbour) && !lookNode.Contains(neighbour))
                {
                    if (nearestDistance > Vector3.Distance(neighbour, last))
                    {
                        nearest = neighbour;
                        nearestDistance = Vector3.Distance(neighbour, last);
                    }
                }
            }
            if (i == 2)
            {
                neighbour += Vector3.left;
                if (OpenNode(neighbour) && !lookNode.Contains(neighbour))
                {
                    if (nearestDistance > Vector3.Distance(neighbour, last))
                    {
                        nearest = neighbour;
                        nearestDistance = Vector3.Distance(neighbour, last);
                    }
                }
            }
            if (i == 3)
            {
                neighbour += Vector3.right;
                if (OpenNode(neighbour) && !lookNode.Contains(neighbour))
                {
                    if (nearestDistance > Vector3.Distance(neighbour, last))
                    {
                        nearest = neighbour;
                        nearestDistance = Vector3.Distance(neighbour, last);
                    }
                }
            }
            neighbour = node;

        }
        return nearest;
    }
    /// <summary>
    /// Mirrors the whole path into the renderer. It does nothing when no line exists.
    /// </summary>
    public void SetLine()
    {
        if (tempLine != null)
        {

            tempLine.GetComponent<LineRenderer>().positionCount = touchGridList.Count;
            tempLine.GetComponent<LineRenderer>().SetPositions(touchGridList.ToArray());
        }
    }
    /// <summary>
    /// Ends with the renderer holding exactly touchGridList, as SetLine() does, but requires
    /// tempLine to be non-null.
    /// </summary>
    public void SetLine(Vector3 add)
    {
        tempLine.GetComponent<LineRenderer>().positionCount = tempLine.GetComponent<LineRenderer>().positionCount + 1;
        tempLine.GetComponent<LineRenderer>().positionCount = touchGridList.Count;
        tempLine.GetComponent<LineRenderer>().SetPositions(touchGridList.ToArray());
    }


    /// <summary>
    /// At a new crossing point that is not tunnelled, spawns a crossroad at z -2 under child 7,
    /// records both line indexes, and appends to the index-aligned lists. At an existing,
    /// untunnelled crossing it only adds index2 if it is missing. Tunnelled points are ignored.
    /// </summary>
    public void CrossRoadInstantiate(Vector2 vector2, int index1, int index2)
    {
        Vector3 position = vector2;

        if (!crossRoadList.Contains(position) && !tunnelList.Contains(position))
        {
            GameObject crossroadObject = Instantiate(crossRoad, position + new Vector3(0, 0, -2), Quaternion.identity);
            crossroadObject.transform.SetParent(levelObjects.transform.GetChild(7));
            crossroadObject.GetComponent<Crossroad>().lineIndexes.Add(index1);
            crossroadObject.GetComponent<Crossroad>().lineIndexes.Add(index2);



            crossRoadList.Add(position);
            crossroads.Add(crossroadObject.GetComponent<Crossroad>());

        }
        else if (!tunnelList.Contains(position) && !crossroads[ListManager.IndexElements(crossRoadList, position)].lineIndexes.Contains(index2))
        {
            crossroads[ListManager.IndexElements(crossRoadList, position)].lineIndexes.Add(index2);
        }

    }

    /// <summary>
    /// Both ends of the line get the same colour, and the follower takes it too.
    /// </summary>
    void LineColorChange()
    {
        tempLine.GetComponent<LineRenderer>().startColor = ColorTemplate.EnumToColor(tempColor);
        tempLine.GetComponent<LineRenderer>().endColor = ColorTemplate.EnumToColor(tempColor);
        color = ColorTemplate.EnumToColor(tempColor);

    }

    /// <summary>
    /// Moves every object in dirList to (-5, 0, 0).
    /// </summary>
    void DirectionReset()
    {
        foreach (GameObject item in dirList)
        {
            item.transform.position = new Vector3(-5, 0, 0);
        }
    }

    #region Pause-Resume
    public void PauseGame()
    {
        Time.timeScale = 0;

    }
    public void ResumeGame()
    {
        Time.timeScale = 1;
    }
    /// <summary>
    /// Unity calls this when the application loses or regains focus. Resuming always sets timeScale
    /// back to 1, which undoes any earlier PauseGame.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause) PauseGame();
        else ResumeGame();
    }
    #endregion
}

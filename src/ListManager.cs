/*
 * Keeps the static registry of drawn lines and the cars, stars and gems tied to each, keyed by
 * Line.index. ListAdd copies a path in and activates its progress-bar piece. Remove and
 * StarAndGemReset hand collected stars and gems back to the scene and undo their UIControl counts.
 * The car helpers stop, resume, delete or speed up cars per line or per source button, and
 * CrossRoad, LineCrossTwo and IndexElements test a path against the stored ones. Because Line is a
 * struct, a copy taken from lines still shares its lists, so clearing or reversing them changes
 * the stored line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListManager
{
    #region Lists

    /// <summary>
    /// Stored lines in insertion order; lookups by index return the first match, so a duplicate
    /// index shadows later entries.
    /// </summary>
    public static List<Line> lines = new List<Line>();
    /// <summary>
    /// Gem indices; each returned gem removes one matching entry.
    /// </summary>
    public static List<int> gemIndexList = new List<int>();

    #endregion

    #region enums

    public enum Color
    {
        Blue,
        Red,
        Yellow,
        LightBlue,
        Green,
        Pink,
        Sun,
        Disabled,
        LightBackground,
        DarkBackground,
        LightDots
    }

    #endregion

    #region structs

    /// <summary>
    /// Serializable because ButtonInfo holds a list of Line, and ButtonInfo is saved inside Cell by
    /// SaveLoadManager.
    /// </summary>
    [Serializable]
    public struct Line
    {
        public List<Vector3> line;
        public GameObject lineObject;
        public bool type;
        public int CarsCount;
        public int index;
        public Color color;
        public List<GameObject> cars;
        public List<GameObject> collectedStars;
        public List<GameObject> collectedGems;
    }

    /// <summary>
    /// Saved in level files through Cell.buttonInfo; index lists the line indices this button owns,
    /// which SpeedUpButtonsLines matches against Line.index.
    /// </summary>
    [Serializable]
    public struct ButtonInfo
    {
        public bool type;
        public Color color;
        public int Count;
        public float finishTime;
        public List<int> index;
        public List<Line> buttonsLines;
        public int lineCounter;
    }

    #endregion

    /// <summary>
    /// Linear scan; call before ListReturnList, which cannot signal a miss.
    /// </summary>
    public static bool ListReturnBool(int index)
    {
        foreach (Line myLine in lines)
        {
            if (myLine.index == index)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first line whose index matches, or a default Line whose lists are null when none
    /// does, so callers that touch its lists need ListReturnBool first.
    /// </summary>
    public static Line ListReturnList(int index)
    {
        foreach (Line myLine in lines)
        {
            if (myLine.index == index)
            {
                return myLine;
            }
        }

        return new Line();
    }

    public static void StarAndGemReset()
    {
        GameObject managerObject = GameManager.manager.gameObject;
        // Each Line copy shares its lists with the stored one, so the removals below reach the
        // registry.
        for (int index = 0; index < lines.Count; index++)
        {
            Line myLine = lines[index];

            // Stars are taken from the front until none remain, because removing inside a foreach
            // over the same list would throw.
            while (myLine.collectedStars.Count > 0)
            {
                GameObject gameObject = myLine.collectedStars[0];
                /// if our star or gem is running it causes problem so we should check it
                /// if it is running we should Disable this animation
                if (gameObject.GetComponent<SelfAnimation>().GetIsRunning)
                {
                    gameObject.GetComponent<SelfAnimation>().doNotDisable = true;
                }

                gameObject.SetActive(true);
                myLine.collectedStars.Remove(gameObject);
                // Both UIControl methods are called once with -1 for every returned star.
                managerObject.GetComponent<UIControl>().SetStar(-1);
                managerObject.GetComponent<UIControl>().CalculateStar(-1);
            }


            // Gems are walked without removal and the list is cleared after the loop, again
            // avoiding a change during enumeration.
            foreach (GameObject gemsObject in myLine.collectedGems)
            {
                if (gemsObject.GetComponent<SelfAnimation>().GetIsRunning)
                {
                    gemsObject.GetComponent<SelfAnimation>().doNotDisable = true;
                }

                gemsObject.SetActive(true);
                // List.Remove drops only the first matching gem index and does nothing if it is
                // absent.
                gemIndexList.Remove(gemsObject.GetComponent<Item>().gemIndex);
                managerObject.GetComponent<UIControl>().SetGem(-1);
                managerObject.GetComponent<UIControl>().CalculateGem(-1);
            }
            myLine.collectedGems.Clear();
        }
    }

    /// <summary>
    /// Removes the line with this index, disables its progress piece and returns its stars and gems
    /// with the same counter updates as StarAndGemReset, but leaves that line's own star and gem
    /// lists as they are.
    /// </summary>
    public static void Remove(int index)
    {
        GameObject managerObject = GameManager.manager.gameObject;
        for (int i = 0; i < lines.Count; i++)
        {
            Line myLine = lines[i];
            if (myLine.index == index)
            {
                lines.RemoveAt(i);
                ProgressBar.DisablePiece(index);
                foreach (GameObject gameObject in myLine.collectedStars)
                {
                    if (gameObject.GetComponent<SelfAnimation>().GetIsRunning)
                    {
                        gameObject.GetComponent<SelfAnimation>().doNotDisable = true;
                    }

                    gameObject.SetActive(true);
                    managerObject.GetComponent<UIControl>().SetStar(-1);
                    managerObject.GetComponent<UIControl>().CalculateStar(-1);
                }

                foreach (GameObject gemsObject in myLine.collectedGems)
                {
                    if (gemsObject.GetComponent<SelfAnimation>().GetIsRunning)
                    {
                        gemsObject.GetComponent<SelfAnimation>().doNotDisable = true;
                    }

                    gemsObject.SetActive(true);
                    gemIndexList.Remove(gemsObject.GetComponent<Item>().gemIndex);
                    managerObject.GetComponent<UIControl>().SetGem(-1);
                    managerObject.GetComponent<UIControl>().CalculateGem(-1);
                }
            }
        }
    }

    /// <summary>
    /// Instance method that writes to the static registry; positions are copied into a fresh list,
    /// so later edits to the caller's list do not reach the stored line.
    /// </summary>
    public void ListAdd(List<Vector3> list, int index, int carsCount, bool type, Color color, GameObject lineObject)
    {
        /// Set currentLine items
        Line currentLine = new Line();
        currentLine.lineObject = lineObject;
        currentLine.index = index;
        currentLine.color = color;
        currentLine.CarsCount = carsCount;
        currentLine.type = type;
        currentLine.cars = new List<GameObject>();
        currentLine.line = new List<Vector3>();
        currentLine.collectedStars = new List<GameObject>();
        currentLine.collectedGems = new List<GameObject>();

        /// activate A Piece of Finish progress bar
        ProgressBar.ActivatePiece(index);

        /// add all elements to line
        foreach (Vector3 position in list)
        {
            currentLine.line.Add(position);
        }

        /// add line to lines
        lines.Add(currentLine);
    }

    public static void StopAllCars()
    {
        foreach (Line myLine in lines)
        {
            StopAllCarsAtLine(myLine);
        }
    }

    /// <summary>
    /// Line arrives by value, but cars is a shared list, so the flag reaches the real Car
    /// components.
    /// </summary>
    public static void StopAllCarsAtLine(Line line)
    {
        foreach (GameObject myCar in line.cars)
        {
            myCar.GetComponent<Car>().carStop = true;
        }
    }

    /// <summary>
    /// Calls DeleteCar on every car, then empties each shared cars list so later stop or resume
    /// calls find nothing.
    /// </summary>
    public static void DeactivateAllCars()
    {
        foreach (Line myLine in lines)
        {
            foreach (GameObject myCar in myLine.cars)
            {
                myCar.GetComponent<Car>().DeleteCar();
            }

            myLine.cars.Clear();
        }
    }

    public static void ResumeAllCarsAtLine(Line line)
    {
        foreach (GameObject myCar in line.cars)
        {
            myCar.GetComponent<Car>().carStop = false;
        }
    }

    /// <summary>
    /// Sets both originalCarSpeed and carSpeed to TouchManager's speed-up value.
    /// </summary>
    private static void SpeedUpALine(Line theLine)
    {
        foreach (var myCar in theLine.cars)
        {
            myCar.GetComponent<Car>().originalCarSpeed = TouchManager.touch.carSpeedUpSpeed;
            myCar.GetComponent<Car>().carSpeed = TouchManager.touch.carSpeedUpSpeed;
        }
    }

    /// <summary>
    /// Speeds up every line whose index is in the button's ButtonInfo.index list; the object must
    /// carry a SourceButton.
    /// </summary>
    public static void SpeedUpButtonsLines(GameObject button)
    {
        foreach (Line myLine in lines)
        {
            if (button.GetComponent<SourceButton>().myButtonInfo.index.Contains(myLine.index))
            {
                SpeedUpALine(myLine);
            }
        }
    }

    /// <summary>
    /// Only buttons with hasSpeeder set are boosted.
    /// </summary>
    public static void AllButtonSpeedUp()
    {
        foreach (var myButton in GameManager.buttonList)
        {
            if (myButton.hasSpeeder)
            {
                SpeedUpButtonsLines(myButton.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the position of the first node closer than 0.37 units, or -1; for node (1,0,0) and
    /// line [(0,0,0), (1.2,0,0)] the distances are 1 and 0.2, so it returns 1.
    /// </summary>
    public static int IndexElements(List<Vector3> line, Vector3 node)
    {
        int counter = 0;
        foreach (Vector3 nodes in line)
        {
            float distance = Vector3.Distance(node, nodes);
            if (distance < 0.37f)
            {
                return counter;
            }

            counter++;
        }

        return -1;
    }

    /// <summary>
    /// For each segment of every stored line, a start point also found in lastLine gets a crossroad
    /// there; otherwise every lastLine segment is tested for intersection in 2D, z dropped by the
    /// Vector2 conversion, and a hit places a crossroad at that lastLine segment's midpoint.
    /// </summary>
    public void CrossRoad(List<Vector3> lastLine, int index)
    {
        for (int j = 0; j < lines.Count; j++)
        {
            for (var i = 0; i < lines[j].line.Count - 1; i++)
            {
                if (CompareElements(lines[j].line[i], lastLine))
                {
                    // A match at the stored line's first point produces no crossroad.
                    if (i != 0)
                    {
                        TouchManager.touch.CrossRoadInstantiate(lines[j].line[i], lines[j].index, index);
                    }
                }
                else
                {
                    for (int ii = 0; ii < lastLine.Count - 1; ii++)
                    {
                        Vector2[] segment = new Vector2[2];
                        segment[0] = lines[j].line[i];
                        segment[1] = lines[j].line[i + 1];
                        Vector2[] lastSegment = new Vector2[2];
                        lastSegment[0] = lastLine[ii];
                        lastSegment[1] = lastLine[ii + 1];
                        if (LineIntersect.Intersect(segment, lastSegment))
                        {
                            // -(a - b) / 2 + a equals (a + b) / 2; for a = (0,0) and b = (2,0) it
                            // gives (1,0).
                            var vector = -(lastLine[ii] - lastLine[ii + 1]) / 2 + lastLine[ii];
                            TouchManager.touch.CrossRoadInstantiate(vector, lines[j].index, index);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when both vectors match points of one stored line at indices at most one apart, so they
    /// form one of its segments; equal inputs also pass because i == k is allowed.
    /// </summary>
    public static bool LineCrossTwo(Vector3 vector1, Vector3 vector2)
    {
        for (int j = 0; j < lines.Count; j++)
        {
            for (var i = 0; i < lines[j].line.Count; i++)
            {
                if (vector1 == lines[j].line[i])
                {
                    for (var k = 0; k < lines[j].line.Count; k++)
                    {
                        if (vector2 == lines[j].line[k] && Mathf.Abs(i - k) <= 1)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Uses Unity's Vector3 ==, which tolerates only tiny float differences, so nearby but distinct
    /// points do not match.
    /// </summary>
    public static bool CompareElements(Vector3 v, List<Vector3> list)
    {
        foreach (Vector3 vector in list)
        {
            if (vector == v)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Expects both indices registered with at least one car; the first car of each line plays the
    /// crash along its own direction.
    /// </summary>
    public static void AnimateCarCrash(int index1, int index2)
    {
        var firstCar = ListReturnList(index1).cars[0];
        var secondCar = ListReturnList(index2).cars[0];
        firstCar.GetComponent<CarCrash>().AnimateCrash(firstCar.GetComponent<Car>().direction);
        secondCar.GetComponent<CarCrash>().AnimateCrash(secondCar.GetComponent<Car>().direction);
    }

    /// <summary>
    /// Reverses in place any line whose first point sits on a target, making that target its last
    /// point; each line needs at least one point.
    /// </summary>
    public static void LineFix()
    {
        foreach (Line myLine in lines)
        {
            if (CompareElements(myLine.line[0], LevelCreationManager.levelCreationManager.targets))
            {
                myLine.line.Reverse();
            }
        }
    }

    public enum TileColor
    {
        LightBackground,
        DarkBackground,
        LightDots,
    }
}

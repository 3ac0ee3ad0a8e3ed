/*
 * Turns the edited scene into level files and reads them back. Save rebuilds obstacle segments
 * with TempAdd, walks the items under levelObjects into Cells keyed by grid position, merging
 * items that share a cell, and writes pretty-printed JSON as levelN.txt under the project's
 * Resources folder. Load clears the level through LevelCreationManager, reads that file as a
 * TextAsset, appends its obstacle segments to obsLine and returns the cells for the caller to
 * build. Start must run first, since it creates obsLine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SaveLoadManager : MonoBehaviour
{
    public static SaveLoadManager saveLoadManager;
    public InputField levelInputField;
    public GameObject levelObjects;
    /// <summary>
    /// Obstacle segments as point pairs; TempAdd replaces the list before each save, while Load
    /// itself only appends.
    /// </summary>
    public List<Vector2[]> obsLine;

    private List<GameObject> obstacle;

    private void Start()
    {
        saveLoadManager = this;
        obsLine = new List<Vector2[]>();
    }

    /// <summary>
    /// Keyboard shortcuts: A saves and S loads level 33.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            Save(33);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            Load(33);
        }
    }

    public void SaveButton()
    {
        // int.Parse throws on empty or non-numeric text.
        Save(int.Parse(levelInputField.text));
    }

    public void LoadButton()
    {
        LevelCreationManager.levelCreationManager.LoadLevel(int.Parse(levelInputField.text));
        Debug.Log("level " + int.Parse(levelInputField.text) + " is loaded.");
    }

    public void Save(int level)
    {
        LevelData levelData = new LevelData();
        levelData.level = level;
        TempAdd();
        #region lineSave

        foreach (Vector2[] line in obsLine)
        {
            LineVector myLine = new LineVector();
            myLine.vector = line;
            levelData.obsLine.Add(myLine);
        }

        #endregion

        // Only the first five children of levelObjects are scanned, and each must exist or
        // GetChild throws; their children are the items.
        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < levelObjects.transform.GetChild(j).childCount; i++)
            {
                bool addToList = true;
                Cell myCell = new Cell();
                myCell.filled = true;
                // -1 marks a cell with no source or target.
                myCell.sourceIndex = -1;
                myCell.targetIndex = -1;

                var matrix = RealPositionToMatrixPosition(levelObjects.transform.GetChild(j).GetChild(i).gameObject);

                myCell.matrixPosition.row = matrix.row;
                myCell.matrixPosition.column = matrix.column;

                // Cell is a class, so reusing the stored one merges items: a tile and a star at
                // one position become a single cell with filled and hasStar set.
                foreach (Cell cell in levelData.cellList)
                {
                    if (cell.matrixPosition.row == matrix.row && cell.matrixPosition.column == matrix.column)
                    {
                        myCell = cell;
                        addToList = false;
                        break;
                    }
                }

                switch (levelObjects.transform.GetChild(j).GetChild(i).GetComponent<Item>().itemType)
                {
                    case Manager.ItemType.Tile:
                        break;
                    case Manager.ItemType.Source:
                        myCell.hasSource = true;
                        myCell.sourceIndex = levelObjects.transform.GetChild(j).GetChild(i).GetComponent<Item>().sourceIndex;
                        myCell.buttonInfo = levelObjects.transform.GetChild(j).GetChild(i).GetComponent<SourceButton>().myButtonInfo;
                        break;
                    case Manager.ItemType.Target:
                        myCell.hasTarget = true;
                        myCell.targetIndex = levelObjects.transform.GetChild(j).GetChild(i).GetComponent<Item>().targetIndex;
                        GameObject target = levelObjects.transform.GetChild(j).GetChild(i).gameObject;
                        TimerInfo newInfo = new TimerInfo();
                        newInfo.index = target.GetComponent<Timer>().index;
                        newInfo.maxTime = target.GetComponent<Timer>().maxTime;
                        newInfo.color = target.GetComponent<Timer>().color;
                        myCell.timerInfo = newInfo;
                        break;
                    case Manager.ItemType.Star:
                        myCell.hasStar = true;
                        break;
                    case Manager.ItemType.Gem:
                        myCell.hasGem = true;
                        break;
                }
                // negativeColor is copied only from objects whose tag starts with LevelGround.
                if (levelObjects.transform.GetChild(j).GetChild(i).tag.StartsWith("LevelGround"))
                {
                    myCell.negativeColor = levelObjects.transform.GetChild(j).GetChild(i).GetComponent<Item>().negativeColor;
                }

                if (addToList)
                {
                    levelData.cellList.Add(myCell);
                }
            }
        }

        string json = JsonUtility.ToJson(levelData, true);
        // In the editor dataPath is the Assets folder, so the file lands in Assets/Resources,
        // where Load's Resources.Load finds it; FileMode.Create overwrites an existing file.
        string savePath = Path.Combine(Application.dataPath, "Resources");
        savePath = Path.Combine(savePath, "level" + level + ".txt");
        using (FileStream fileStream = new FileStream(savePath, FileMode.Create))
        using (StreamWriter writer = new StreamWriter(fileStream))
        {
            writer.Write(json);
        }

        Debug.Log("level " + level + " saved");
    }

    public List<Cell> Load(int level)
    {
        LevelCreationManager.levelCreationManager.ClearAll();
        // Resources paths omit the extension; with no such asset, file is null and the next line
        // throws.
        var file = Resources.Load("level" + level) as TextAsset;
        LevelData loadedData = JsonUtility.FromJson<LevelData>(file.ToString());
        foreach (LineVector line in loadedData.obsLine)
        {
            obsLine.Add(line.vector);
        }


        return loadedData.cellList;
    }

    /// <summary>
    /// Maps world x to row as x + 4 and world y to column as 6 - y after rounding; position (-2.1,
    /// 3.4) gives row 2, column 3.
    /// </summary>
    private MatrixPosition RealPositionToMatrixPosition(GameObject gameObject)
    {
        MatrixPosition myPosition = new MatrixPosition();
        myPosition.row = Mathf.RoundToInt(gameObject.transform.position.x) + 4;
        myPosition.column = 6 - Mathf.RoundToInt(gameObject.transform.position.y);
        return myPosition;
    }

    /// <summary>
    /// For every object tagged Obs, pairs each child position with every child, both orders and
    /// itself included, so three children give nine segments; z is dropped in the Vector2
    /// conversion.
    /// </summary>
    public void TempAdd()
    {
        obsLine = new List<Vector2[]>();
        obstacle = GameObject.FindGameObjectsWithTag("Obs").ToList();
        foreach (GameObject go in obstacle)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                for (int j = 0; j < go.transform.childCount; j++)
                {
                    Vector2[] line = new Vector2[2];
                    line[0] = go.transform.GetChild(i).position;
                    line[1] = go.transform.GetChild(j).position;
                    obsLine.Add(line);
                }
            }
        }
    }
}

/// <summary>
/// Root object for JsonUtility; its lists start empty so Save can add to them.
/// </summary>
[Serializable]
public class LevelData
{
    public int level;
    public List<Cell> cellList = new List<Cell>();
    public List<LineVector> obsLine = new List<LineVector>();
}

[Serializable]
public class Cell
{
    public MatrixPosition matrixPosition;
    public bool filled;
    public bool hasSource;
    public bool hasTarget;
    public bool hasStar;
    public bool hasGem;
    public bool negativeColor;
    public int sourceIndex;
    public int targetIndex;
    public ListManager.ButtonInfo buttonInfo = new ListManager.ButtonInfo();
    public TimerInfo timerInfo = new TimerInfo();
}

[Serializable]
public struct MatrixPosition
{
    public int row;
    public int column;

    public MatrixPosition(int row, int column)
    {
        this.row = row;
        this.column = column;
    }
}

[Serializable]
public class TimerInfo
{
    public float maxTime;
    public int index;
    public ListManager.Color color;
}

/// <summary>
/// Wraps the array because Unity's JSON serializer does not handle a list of arrays directly.
/// </summary>
[Serializable]
public class LineVector
{
    public Vector2[] vector;
}

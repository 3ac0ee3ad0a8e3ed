/*
 * Builds a playfield from a saved list of cells on an 8 by 13 grid. LoadLevel fetches the cells,
 * records the level number and sets up UI, analytics, tutorial and buffs. CreateLevel clears the
 * old scene objects, places a tile for each cell along with its source, target, star and
 * uncollected gem, and centres the camera on the tiles' bounds. SetEdges then reshapes each ground
 * tile by its occupied neighbours and fills concave gaps in empty cells. The static
 * levelTileMatrix is the shared state every pass reads and rewrites, and TileIsEmpty lets other
 * code query it by world position.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class LevelCreationManager : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Start so other components can reach this instance; it stays null until
    /// Start has run.
    /// </summary>
    public static LevelCreationManager levelCreationManager;
    /// <summary>
    /// Cells of the level being built; LoadLevel replaces the list and CreateLevel walks it once
    /// per cell.
    /// </summary>
    public static List<Cell> levelCreationList = new List<Cell>();
    /// <summary>
    /// Placed ground objects indexed [row, column], where rows 0..7 map to x -4..3 and columns
    /// 0..12 map to y 6..-6; null marks an empty cell. SetEdges swaps entries in place when it
    /// reshapes tiles.
    /// </summary>
    public static GameObject[,] levelTileMatrix = new GameObject[8, 13];

    /// <summary>
    /// Tile bounds in world units: [0] highest y plus 2, [1] highest x, [2] lowest y, [3] lowest x.
    /// CreateLevel fills it and SetProgressBarPosition reads it again.
    /// </summary>
    public static List<float> outerObjects = new List<float>();

    /// <summary>
    /// Parent whose children group spawned objects by index: 0 ground tiles, 1 sources, 2 targets,
    /// 3 stars, 4 gems, 5 corner fills. The code needs at least six children in this order.
    /// </summary>
    public GameObject levelObjects;
    public GameObject tilePrefab;
    public GameObject cornerPrefab;
    public GameObject bumpPrefab;
    public GameObject cornerFillPrefab;
    /// <summary>
    /// The n-prefixed prefabs are the negativeColor variants of the four ground shapes above;
    /// SetEdges picks between each pair by the tile's Item.negativeColor.
    /// </summary>
    public GameObject nTilePrefab;
    public GameObject nCornerPrefab;
    public GameObject nBumpPrefab;
    public GameObject nCornerFillPrefab;
    public GameObject sourcePrefab;
    public GameObject targetPrefab;
    public GameObject starPrefab;
    public GameObject gemPrefab;
    /// <summary>
    /// World positions collected as pieces are placed. CreateLevel and TempAdd append without
    /// clearing, and ClearAll empties them.
    /// </summary>
    public List<Vector3> targets;
    public List<Vector3> buttons;
    /// <summary>
    /// Pairs of points describing obstacle segments. CreateLevel points it at the list held by
    /// SaveLoadManager, while TempAdd rebuilds it from scene objects.
    /// </summary>
    public List<Vector2[]> obsLine;

    /// <summary>
    /// When set, Start collects targets, buttons and obstacle lines from objects already in the
    /// scene through TempAdd.
    /// </summary>
    public bool test;

    /// <summary>
    /// The handle and fresh lists are set before the optional scene scan, because TempAdd appends
    /// to targets and buttons.
    /// </summary>
    private void Start()
    {
        levelCreationManager = this;

        targets = new List<Vector3>();
        buttons = new List<Vector3>();
        obsLine = new List<Vector2[]>();

        if (test) TempAdd();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
            LoadLevel(33);
    }

    /// <summary>
    /// Loads the saved cells for the level, builds it, then resets the related UI. currentLevel
    /// must be set before CreateLevel, because CreateLevel reads saved progress for currentLevel,
    /// and the delayed TutorialStart reads it again 0.7 seconds later.
    /// </summary>
    public void LoadLevel(int level)
    {
        levelObjects.SetActive(true);
        // The tutorial description is shrunk to zero scale only in play mode; in edit mode this
        // step is skipped.
        if (Application.isPlaying)
        {
            TutorialManager.tutorialManager.descriptionText.GetComponent<RectTransform>().localScale =
                new Vector3(0, 0, 0);
        }

        levelCreationList = SaveLoadManager.saveLoadManager.Load(level);
        LevelManager.manager.currentLevel = level;
        CreateLevel();
        AnalyticsManager.LogLevel_startEvent(level);

        UIControl.control.ChangeLevelNoText(level);

        LevelManager.timeZero = false;

        UIControl.control.CameraZoom(true);
        UIControl.control.StopAllCoroutines();
        UIControl.control.DisablePassedStars();
        UIControl.control.UpdateGemAmount();

        // Invoke looks these methods up by name, so they must keep these names; the real-position
        // step runs 0.1 s and the tutorial 0.7 s after the level is built.
        Invoke("TutorialStart", 0.7f);
        Invoke("RealPosAdd", 0.1f);

        // The tunnel level forces buff mode 0 and the tile level mode 1; other levels use the
        // saved buff button count. If tunnel and tile hold the same number, the tunnel branch
        // wins.
        if (level == LevelManager.manager.tunnel)
            BuffControl.buffControl.BuffMode(0);
        else if (level == LevelManager.manager.tile)
            BuffControl.buffControl.BuffMode(1);
        else
            BuffControl.buffControl.BuffMode(DataSave.GetBuffButtonCount());

        HandMove.handMove.ClearList();
    }

    private void TutorialStart()
    {
        TutorialManager.tutorialManager.StartTutorial(LevelManager.manager.currentLevel);
    }

    private void RealPosAdd()
    {
        GameManager.manager.RealPosAdd();
    }

    /// <summary>
    /// Rebuilds all scene objects for levelCreationList, then calls SetEdges. At least one cell is
    /// expected, because the camera step indexes outerObjects and that list stays empty when there
    /// are no cells.
    /// </summary>
    public void CreateLevel()
    {
        GameManager.ResetLists();

        // Saved progress for the level; its diamond array lists the indexes of gems already
        // collected.
        DataSave.LevelSaveData data = DataSave.JsonLoad(LevelManager.manager.currentLevel);

        outerObjects.Clear();
        // Counts gem cells in list order, so each gem keeps the same index across reloads whether
        // or not it is spawned.
        int diamondIndex = 0;

        // Destroys every grandchild of levelObjects, which empties each group but keeps the group
        // parents. Destroy takes effect at the end of the frame, so the old objects still exist
        // while the new ones are placed.
        for (int i = 0; i < levelObjects.transform.childCount; i++)
        {
            for (int j = 0; j < levelObjects.transform.GetChild(i).childCount; j++)
            {
                Destroy(levelObjects.transform.GetChild(i).GetChild(j).gameObject);
            }
        }

        // Clearing the matrix separately makes SetEdges see only this level's tiles.
        for (int i = 0; i < 8; i++)
        for (int j = 0; j < 13; j++)
            levelTileMatrix[i, j] = null;


        foreach (Cell cell in levelCreationList)
        {
            // Every cell first gets a plain tile whatever its colour; SetEdges later swaps it for
            // the right shape and colour variant. Example: the cell at row 5, column 2 goes to
            // world (1, 4).
            GameObject newTile = Instantiate(tilePrefab);
            newTile.transform.position = MatrixPositionToRealPosition(cell.matrixPosition);
            newTile.transform.parent = levelObjects.transform.GetChild(0);
            newTile.GetComponent<Item>().negativeColor = cell.negativeColor;
            levelTileMatrix[cell.matrixPosition.row, cell.matrixPosition.column] = newTile;
            if (cell.hasSource)
            {
                GameObject source = Instantiate(sourcePrefab);
                // Sources and targets sit at z -1, in front of the tiles; stars and gems below use
                // z 1.
                source.transform.position = new Vector3(
                    MatrixPositionToRealPosition(cell.matrixPosition).x,
                    MatrixPositionToRealPosition(cell.matrixPosition).y, -1
                );
                source.transform.parent = levelObjects.transform.GetChild(1);
              
                source.GetComponent<SourceButton>().myButtonInfo = cell.buttonInfo;

                // The cast to Vector2 drops z, so the stored button position has z 0, the same as
                // positions stored by TempAdd.
                buttons.Add((Vector2)source.transform.position);
            }

            if (cell.hasTarget)
            {
                GameObject target = Instantiate(targetPrefab);
                target.transform.position = new Vector3(
                    MatrixPositionToRealPosition(cell.matrixPosition).x,
                    MatrixPositionToRealPosition(cell.matrixPosition).y, -1
                );
                target.transform.parent = levelObjects.transform.GetChild(2);
                // Timer index, maximum time and colour come straight from the cell's saved timer
                // data.
                TimerInfo timerInfo = cell.timerInfo;
                target.GetComponent<Timer>().index = timerInfo.index;
                target.GetComponent<Timer>().maxTime = timerInfo.maxTime;
                target.GetComponent<Timer>().color = timerInfo.color;

                targets.Add((Vector2)target.transform.position);
            }

            if (cell.hasStar)
            {
                GameObject star = Instantiate(starPrefab);
                star.transform.position = new Vector3(
                    MatrixPositionToRealPosition(cell.matrixPosition).x,
                    MatrixPositionToRealPosition(cell.matrixPosition).y, 1
                );
                star.transform.parent = levelObjects.transform.GetChild(3);
            }

            if (cell.hasGem)
            {
                bool collected = false;
                // Linear search of the collected indexes; a match means the gem was already picked
                // up, so no gem object is spawned for it.
                foreach (int index in data.diamond)
                {
                    if (index == diamondIndex)
                    {
                        collected = true;
                        break;
                    }
                }

                if (!collected)
                {
                    GameObject gem = Instantiate(gemPrefab);
                    gem.transform.position = new Vector3(
                        MatrixPositionToRealPosition(cell.matrixPosition).x,
                        MatrixPositionToRealPosition(cell.matrixPosition).y, 1
                    );
                    gem.transform.parent = levelObjects.transform.GetChild(4);

                    // The gem carries the same list-order index that data.diamond is compared
                    // against above.
                    gem.GetComponent<Item>().gemIndex = diamondIndex;
                }

                // Incremented for every gem cell, collected or not, which keeps later indexes
                // stable.
                diamondIndex++;
            }

            // Reassigned for every cell to the list SaveLoadManager holds at that moment; with no
            // cells it is not assigned at all.
            obsLine = SaveLoadManager.saveLoadManager.obsLine;

            // The first tile seeds all four bounds and each later tile only widens them. Example:
            // tiles spanning x -1..2 and y 0..3 give [5, 2, 0, -1].
            if (outerObjects.Count == 0)
            {
                outerObjects.Add(newTile.transform.position.y + 2);
                outerObjects.Add(newTile.transform.position.x);
                outerObjects.Add(newTile.transform.position.y);
                outerObjects.Add(newTile.transform.position.x);
            }
            else
            {
                if (outerObjects[0] < newTile.transform.position.y + 2) outerObjects[0] = newTile.transform.position.y + 2;
                if (outerObjects[1] < newTile.transform.position.x) outerObjects[1] = newTile.transform.position.x;
                if (outerObjects[2] > newTile.transform.position.y) outerObjects[2] = newTile.transform.position.y;
                if (outerObjects[3] > newTile.transform.position.x) outerObjects[3] = newTile.transform.position.x;
            }
        }
        // Centres the camera on the middle of the bounds, so [5, 2, 0, -1] gives (0.5, 2.5, -10).
        // Because [0] includes the extra 2, the centre sits one unit above the tiles' own middle.
        Camera.main.transform.position = new Vector3((outerObjects[1] + outerObjects[3]) / 2, (outerObjects[0] + outerObjects[2]) / 2, -10);

        // Deferred through Invoke rather than called directly; it reads the bounds computed above.
        Invoke("SetProgressBarPosition", 0);
        SetEdges();
    }

    /// <summary>
    /// Centres the progress bar horizontally over the tiles, half a unit above the top bound, so
    /// [5, 2, 0, -1] gives (0.5, 5.5).
    /// </summary>
    void SetProgressBarPosition()
    {
        ProgressBar.progressBar.CreateProgressBar(new Vector2((outerObjects[1] + outerObjects[3]) / 2,
            outerObjects[0] + 0.5f));
    }

    /// <summary>
    /// Makes three passes over levelTileMatrix. The first replaces each ground tile with a shape
    /// chosen by how many of its four neighbours are occupied. The second and third place corner
    /// fills in empty cells next to normal-colour and negative-colour tiles respectively. It must
    /// run after the matrix is filled.
    /// </summary>
    public void SetEdges()
    {
        for (int row = 0; row < 8; row++)
        {
            for (int column = 0; column < 13; column++)
            {
                if (levelTileMatrix[row, column] != null)
                {
                    // Only objects tagged with a LevelGround prefix are reshaped; any other entry
                    // is logged and left as it is.
                    if (!levelTileMatrix[row, column].tag.StartsWith("LevelGround"))
                    {
                        Debug.Log(levelTileMatrix[row, column].tag);
                        continue;
                    }

                    // Neighbours are read in screen terms: column - 1 is one unit up (top), row +
                    // 1 right, column + 1 down (bottom) and row - 1 left. A neighbour counts
                    // whatever its colour. Replacements made earlier in the scan stay non-null, so
                    // later cells count them the same way.
                    int count = 0;
                    bool top = false;
                    bool right = false;
                    bool bottom = false;
                    bool left = false;
                    bool negativeColor = levelTileMatrix[row, column].GetComponent<Item>().negativeColor;
                    if (column > 0 && levelTileMatrix[row, column - 1] != null)
                    {
                        count++;
                        top = true;
                        levelTileMatrix[row, column].GetComponent<Item>().top = true;
                    }

                    if (row < 7 && levelTileMatrix[row + 1, column] != null)
                    {
                        count++;
                        right = true;
                        levelTileMatrix[row, column].GetComponent<Item>().right = true;
                    }

                    if (column < 12 && levelTileMatrix[row, column + 1] != null)
                    {
                        count++;
                        bottom = true;
                        levelTileMatrix[row, column].GetComponent<Item>().bottom = true;
                    }

                    if (row > 0 && levelTileMatrix[row - 1, column] != null)
                    {
                        count++;
                        left = true;
                        levelTileMatrix[row, column].GetComponent<Item>().left = true;
                    }

                    // One neighbour gives a bump. The old tile is destroyed immediately so its
                    // matrix slot can take the new object in this same pass, and its addedByUser
                    // flag is read first so the flag survives the swap.
                    if (count == 1)
                    {
                        bool addedByUser = levelTileMatrix[row, column].GetComponent<Item>().addedByUser;

                        Vector2 pos = levelTileMatrix[row, column].transform.position;
                        DestroyImmediate(levelTileMatrix[row, column]);
                        GameObject newBump;

                        if (!negativeColor)
                        {
                            newBump = Instantiate(bumpPrefab);
                        }
                        else
                        {
                            newBump = Instantiate(nBumpPrefab);
                        }

                        // Rotation starts from the prefab's own angle: top adds 180, right 90 and
                        // left 270, while bottom adds nothing. Only children 1 and 2 are turned;
                        // the root keeps its rotation.
                        Vector3 eulerAngles = newBump.transform.rotation.eulerAngles;
                        if (top) eulerAngles += new Vector3(0, 0, 180);
                        if (right) eulerAngles += new Vector3(0, 0, 90);
                        if (left) eulerAngles += new Vector3(0, 0, 270);

                        newBump.transform.position = pos;
                        newBump.transform.parent = levelObjects.transform.GetChild(0);
                        newBump.transform.GetChild(1).rotation = Quaternion.Euler(eulerAngles);
                        newBump.transform.GetChild(2).rotation = Quaternion.Euler(eulerAngles);

                        levelTileMatrix[row, column] = newBump;
                        // The neighbour flags found above are copied over, since the destroyed
                        // tile held them.
                        newBump.GetComponent<Item>().top = top;
                        newBump.GetComponent<Item>().right = right;
                        newBump.GetComponent<Item>().bottom = bottom;
                        newBump.GetComponent<Item>().left = left;
                        newBump.GetComponent<Item>().addedByUser = addedByUser;
                    }
                    else if (count == 2)
                    {
                        // Two neighbours give a straight tile when they are on opposite sides and
                        // a corner when they are on adjacent sides.
                        bool addedByUser = levelTileMatrix[row, column].GetComponent<Item>().addedByUser;

                        Vector2 pos = levelTileMatrix[row, column].transform.position;
                        DestroyImmediate(levelTileMatrix[row, column]);

                        // Top with bottom, or right with left, is a straight run, so a plain tile
                        // of the right colour is placed and continue skips the corner code.
                        if ((top && bottom) || (right && left))
                        {
                            GameObject newTile;
                            if (!negativeColor)
                            {
                                newTile = Instantiate(tilePrefab);
                            }
                            else
                            {
                                newTile = Instantiate(nTilePrefab);
                            }

                            newTile.transform.position = pos;
                            newTile.transform.parent = levelObjects.transform.GetChild(0);
                            levelTileMatrix[row, column] = newTile;
                            newTile.GetComponent<Item>().top = top;
                            newTile.GetComponent<Item>().right = right;
                            newTile.GetComponent<Item>().bottom = bottom;
                            newTile.GetComponent<Item>().left = left;
                            newTile.GetComponent<Item>().addedByUser = addedByUser;

                            continue;
                        }

                        GameObject newCorner;

                        if (!negativeColor)
                        {
                            newCorner = Instantiate(cornerPrefab);
                        }
                        else
                        {
                            newCorner = Instantiate(nCornerPrefab);
                        }

                        // Corner angle from the prefab's base: top-right adds 90, top-left 180 and
                        // bottom-left 270, while bottom-right keeps the base angle.
                        Vector3 eulerAngles = newCorner.transform.rotation.eulerAngles;
                        if (top && right) eulerAngles += new Vector3(0, 0, 90);
                        if (top && left) eulerAngles += new Vector3(0, 0, 180);
                        if (bottom && left) eulerAngles += new Vector3(0, 0, 270);

                        newCorner.transform.position = pos;
                        newCorner.transform.parent = levelObjects.transform.GetChild(0);
                        newCorner.transform.GetChild(1).rotation = Quaternion.Euler(eulerAngles);
                        newCorner.transform.GetChild(2).rotation = Quaternion.Euler(eulerAngles);
                        levelTileMatrix[row, column] = newCorner;
                        newCorner.GetComponent<Item>().top = top;
                        newCorner.GetComponent<Item>().right = right;
                        newCorner.GetComponent<Item>().bottom = bottom;
                        newCorner.GetComponent<Item>().left = left;
                        newCorner.GetComponent<Item>().addedByUser = addedByUser;
                    }
                    else if (count > 2)
                    {
                        // Three or four neighbours give a plain tile of the tile's colour. A tile
                        // with no neighbours is kept as it was placed.
                        bool addedByUser = levelTileMatrix[row, column].GetComponent<Item>().addedByUser;

                        Vector2 pos = levelTileMatrix[row, column].transform.position;
                        DestroyImmediate(levelTileMatrix[row, column]);
                        GameObject newTile;
                        if (!negativeColor)
                        {
                            newTile = Instantiate(tilePrefab);
                        }
                        else
                        {
                            newTile = Instantiate(nTilePrefab);
                        }

                        newTile.transform.position = pos;
                        newTile.transform.parent = levelObjects.transform.GetChild(0);
                        levelTileMatrix[row, column] = newTile;
                        newTile.GetComponent<Item>().top = top;
                        newTile.GetComponent<Item>().right = right;
                        newTile.GetComponent<Item>().bottom = bottom;
                        newTile.GetComponent<Item>().left = left;
                        newTile.GetComponent<Item>().addedByUser = addedByUser;
                    }
                }
            }
        }


        // Second pass: for each empty cell it checks the four sides and four diagonals for
        // normal-colour tiles. topRight is row + 1, column - 1, which is one unit right and one
        // up, and the other diagonals follow the same mapping.
        for (int row = 0; row < 8; row++)
        {
            for (int column = 0; column < 13; column++)
            {
                if (levelTileMatrix[row, column] == null)
                {
                    bool top = false;
                    bool right = false;
                    bool bottom = false;
                    bool left = false;

                    bool topRight = false;
                    bool topLeft = false;
                    bool bottomRight = false;
                    bool bottomLeft = false;

                    int count = 0;

                    if (column > 0 && levelTileMatrix[row, column - 1] != null &&
                        levelTileMatrix[row, column - 1].GetComponent<Item>().negativeColor == false)
                    {
                        count++;
                        top = true;
                    }

                    if (row < 7 && levelTileMatrix[row + 1, column] != null &&
                        levelTileMatrix[row + 1, column].GetComponent<Item>().negativeColor == false)
                    {
                        count++;
                        right = true;
                    }

                    if (column < 12 && levelTileMatrix[row, column + 1] != null &&
                        levelTileMatrix[row, column + 1].GetComponent<Item>().negativeColor == false)
                    {
                        count++;
                        bottom = true;
                    }

                    if (row > 0 && levelTileMatrix[row - 1, column] != null &&
                        levelTileMatrix[row - 1, column].GetComponent<Item>().negativeColor == false)
                    {
                        count++;
                        left = true;
                    }

                    if (row < 7 && column > 0 && levelTileMatrix[row + 1, column - 1] != null &&
                        levelTileMatrix[row + 1, column - 1].GetComponent<Item>().negativeColor == false)
                    {
                        topRight = true;
                    }

                    if (row > 0 && column > 0 && levelTileMatrix[row - 1, column - 1] != null &&
                        levelTileMatrix[row - 1, column - 1].GetComponent<Item>().negativeColor == false)
                    {
                        topLeft = true;
                    }

                    if (row < 7 && column < 12 && levelTileMatrix[row + 1, column + 1] != null &&
                        levelTileMatrix[row + 1, column + 1].GetComponent<Item>().negativeColor == false)
                    {
                        bottomRight = true;
                    }

                    if (row > 0 && column < 12 && levelTileMatrix[row - 1, column + 1] != null &&
                        levelTileMatrix[row - 1, column + 1].GetComponent<Item>().negativeColor == false)
                    {
                        bottomLeft = true;
                    }

                    // A fill is placed for each pair of adjacent sides whose diagonal cell is also
                    // filled, so one empty cell can get up to four fills. The count check only
                    // skips cells that cannot match any pair.
                    if (count >= 2)
                    {
                        if (top && right && topRight)
                        {
                            // The unflipped sprite covers the top-right case. The other cases flip
                            // it on Y, on X or on both; the two bottom cases hide child 0, and the
                            // top-left case flips child 0 on X.
                            GameObject newCornerFill = Instantiate(cornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }

                        if (right && bottom && bottomRight)
                        {
                            GameObject newCornerFill = Instantiate(cornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.GetComponent<SpriteRenderer>().flipY = true;
                            newCornerFill.transform.GetChild(0).gameObject.SetActive(false);
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }

                        if (bottom && left && bottomLeft)
                        {
                            GameObject newCornerFill = Instantiate(cornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.GetComponent<SpriteRenderer>().flipY = true;
                            newCornerFill.GetComponent<SpriteRenderer>().flipX = true;
                            newCornerFill.transform.GetChild(0).gameObject.SetActive(false);
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }

                        if (top && left && topLeft)
                        {
                            GameObject newCornerFill = Instantiate(cornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.GetComponent<SpriteRenderer>().flipX = true;
                            newCornerFill.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().flipX = true;
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }
                    }
                }
            }
        }

        // Third pass: the same test as the second, but only neighbours with negativeColor set
        // count, and the negative fill prefab is used. An empty cell between tiles of both colours
        // can get fills from both passes.
        for (int row = 0; row < 8; row++)
        {
            for (int column = 0; column < 13; column++)
            {
                if (levelTileMatrix[row, column] == null)
                {
                    bool top = false;
                    bool right = false;
                    bool bottom = false;
                    bool left = false;

                    bool topRight = false;
                    bool topLeft = false;
                    bool bottomRight = false;
                    bool bottomLeft = false;

                    int count = 0;

                    if (column > 0 && levelTileMatrix[row, column - 1] != null &&
                        levelTileMatrix[row, column - 1].GetComponent<Item>().negativeColor == true)
                    {
                        count++;
                        top = true;
                    }

                    if (row < 7 && levelTileMatrix[row + 1, column] != null &&
                        levelTileMatrix[row + 1, column].GetComponent<Item>().negativeColor == true)
                    {
                        count++;
                        right = true;
                    }

                    if (column < 12 && levelTileMatrix[row, column + 1] != null &&
                        levelTileMatrix[row, column + 1].GetComponent<Item>().negativeColor == true)
                    {
                        count++;
                        bottom = true;
                    }

                    if (row > 0 && levelTileMatrix[row - 1, column] != null &&
                        levelTileMatrix[row - 1, column].GetComponent<Item>().negativeColor == true)
                    {
                        count++;
                        left = true;
                    }

                    if (row < 7 && column > 0 && levelTileMatrix[row + 1, column - 1] != null &&
                        levelTileMatrix[row + 1, column - 1].GetComponent<Item>().negativeColor == true)
                    {
                        topRight = true;
                    }

                    if (row > 0 && column > 0 && levelTileMatrix[row - 1, column - 1] != null &&
                        levelTileMatrix[row - 1, column - 1].GetComponent<Item>().negativeColor == true)
                    {
                        topLeft = true;
                    }

                    if (row < 7 && column < 12 && levelTileMatrix[row + 1, column + 1] != null &&
                        levelTileMatrix[row + 1, column + 1].GetComponent<Item>().negativeColor == true)
                    {
                        bottomRight = true;
                    }

                    if (row > 0 && column < 12 && levelTileMatrix[row - 1, column + 1] != null &&
                        levelTileMatrix[row - 1, column + 1].GetComponent<Item>().negativeColor == true)
                    {
                        bottomLeft = true;
                    }

                    if (count >= 2)
                    {
                        if (top && right && topRight)
                        {
                            GameObject newCornerFill = Instantiate(nCornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }

                        if (right && bottom && bottomRight)
                        {
                            GameObject newCornerFill = Instantiate(nCornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.GetComponent<SpriteRenderer>().flipY = true;
                            newCornerFill.transform.GetChild(0).gameObject.SetActive(false);
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }

                        if (bottom && left && bottomLeft)
                        {
                            GameObject newCornerFill = Instantiate(nCornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.GetComponent<SpriteRenderer>().flipY = true;
                            newCornerFill.GetComponent<SpriteRenderer>().flipX = true;
                            newCornerFill.transform.GetChild(0).gameObject.SetActive(false);
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }

                        if (top && left && topLeft)
                        {
                            GameObject newCornerFill = Instantiate(nCornerFillPrefab);
                            newCornerFill.transform.position =
                                MatrixPositionToRealPosition(new MatrixPosition(row, column));
                            newCornerFill.GetComponent<SpriteRenderer>().flipX = true;
                            newCornerFill.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().flipX = true;
                            newCornerFill.transform.parent = levelObjects.transform.GetChild(5);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a world position to grid indexes by inverting MatrixPositionToRealPosition with
    /// rounding; anything outside the 8 by 13 grid counts as empty. Example: (3.4, -5.6) rounds to
    /// index [7, 12].
    /// </summary>
    public static bool TileIsEmpty(Vector3 position)
    {
        int x = Mathf.RoundToInt(position.x + 4.0f);
        int y = Mathf.RoundToInt(6.0f - position.y);
        if (x < 0) return true;
        if (x > 7) return true;
        if (y < 0) return true;
        if (y > 12) return true;
        return levelTileMatrix[x, y] == null;
    }

    /// <summary>
    /// Grid to world at one unit per cell: row 0, column 0 is (-4, 6) and row 7, column 12 is (3,
    /// -6), with columns growing downwards.
    /// </summary>
    Vector2 MatrixPositionToRealPosition(MatrixPosition matrixPosition)
    {
        int x = matrixPosition.row - 4;
        int y = 6 - matrixPosition.column;
        return new Vector2(x, y);
    }

    /// <summary>
    /// Empties the collected positions; CreateLevel only appends, so this is what drops a previous
    /// level's entries.
    /// </summary>
    public void ClearAll()
    {
        obsLine.Clear();
        buttons.Clear();
        targets.Clear();
    }

    /// <summary>
    /// Builds targets, buttons and obstacle lines from tagged objects already in the scene instead
    /// of from saved cells. obsLine is replaced, while targets and buttons are appended to.
    /// </summary>
    public void TempAdd()
    {
        obsLine = new List<Vector2[]>();
        List<GameObject> targetArray = GameObject.FindGameObjectsWithTag("Target").ToList();
        List<GameObject> buttonArray = GameObject.FindGameObjectsWithTag("Button").ToList();
        List<GameObject> obsArray = GameObject.FindGameObjectsWithTag("Obs").ToList();

        foreach (GameObject obs in obsArray)
        {
            // Every ordered pair of an obstacle's children becomes a segment, including each child
            // paired with itself and both directions, so three children give nine entries.
            for (int i = 0; i < obs.transform.childCount; i++)
            {
                for (int j = 0; j < obs.transform.childCount; j++)
                {
                    Vector2[] vector2S = new Vector2[2];
                    vector2S[0] = obs.transform.GetChild(i).position;
                    vector2S[1] = obs.transform.GetChild(j).position;
                    obsLine.Add(vector2S);
                }
            }
        }

        foreach (GameObject target in targetArray)
        {
            // Only x and y are kept and z is set to 0, the same as the positions CreateLevel
            // stores.
            Vector3 vector = new Vector3(target.transform.position.x, target.transform.position.y, 0);
            targets.Add(vector);
        }

        foreach (GameObject button in buttonArray)
        {
            Vector3 vector = new Vector3(button.transform.position.x, button.transform.position.y, 0);
            buttons.Add(vector);
        }
    }
}

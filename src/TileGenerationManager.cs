/*
 * Offers and places the single extra tile on an 8 by 13 level grid. CheckAvailableTiles spawns
 * marker objects on empty cells next to a level tile the user did not add, and keeps only those
 * inside the bounds held in LevelCreationManager.outerObjects. When the current level equals
 * LevelManager.manager.tile, it offers only cell (4,5). PutTile clears the markers, spawns the
 * real tile, flags it as user-added, stores it in levelTileMatrix and asks LevelCreationManager to
 * rebuild edges. Cells map to world positions through MatrixPositionToRealPosition.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileGenerationManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start; PutTile and CheckAvailableTiles are reached through it from other scripts.
    /// </summary>
    public static TileGenerationManager tileGenerationManager;
    /// <summary>
    /// Markers currently on screen; ClearAllTiles destroys and empties them.
    /// </summary>
    public List<GameObject> availableTileList = new List<GameObject>();
    public GameObject availableTilePrefab;
    public GameObject tilePrefab;

    private void Start()
    {
        tileGenerationManager = this;
    }

    public void CheckAvailableTiles()
    {
        // On this level a single marker at (4,5) is offered, with no neighbour or bounds check.
        if (LevelManager.manager.currentLevel == LevelManager.manager.tile)
        {
            GameObject availableTile = Instantiate(availableTilePrefab);
            availableTile.transform.position = MatrixPositionToRealPosition(new MatrixPosition(4, 5));
            availableTileList.Add(availableTile);
        }
        else
        {
            // Rows 0 to 7 and columns 0 to 12, which match the neighbour guards i < 7 and j < 12.
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 13; j++)
                {
                    if (LevelCreationManager.levelTileMatrix[i, j] == null)
                    {
                        // Counts the orthogonal neighbours holding a tile not added by the user. A
                        // cell touched only by user tiles scores 0 and gets no marker, so new
                        // tiles cannot be chained off a user tile.
                        int edgeCount = 0;

                        if (j > 0 && LevelCreationManager.levelTileMatrix[i, j - 1] != null && !LevelCreationManager.levelTileMatrix[i, j - 1].GetComponent<Item>().addedByUser)
                        {
                            edgeCount += 1;
                        }
                        if (i < 7 && LevelCreationManager.levelTileMatrix[i + 1, j] != null && !LevelCreationManager.levelTileMatrix[i + 1, j].GetComponent<Item>().addedByUser)
                        {
                            edgeCount += 1;
                        }
                        if (j < 12 && LevelCreationManager.levelTileMatrix[i, j + 1] != null && !LevelCreationManager.levelTileMatrix[i, j + 1].GetComponent<Item>().addedByUser)
                        {
                            edgeCount += 1;
                        }
                        if (i > 0 && LevelCreationManager.levelTileMatrix[i - 1, j] != null && !LevelCreationManager.levelTileMatrix[i - 1, j].GetComponent<Item>().addedByUser)
                        {
                            edgeCount += 1;
                        }

                        if (edgeCount > 0)
                        {
                            GameObject availableTile = Instantiate(availableTilePrefab);
                            availableTile.transform.position = MatrixPositionToRealPosition(new MatrixPosition(i, j));
                            // Index 0 is checked against the top, 1 the right, 2 the bottom and 3
                            // the left edge. A marker past any margin is destroyed at once and
                            // never enters the list.
                            if(availableTile.transform.position.y > LevelCreationManager.outerObjects[0] - 1 || availableTile.transform.position.x > LevelCreationManager.outerObjects[1] + 1 || availableTile.transform.position.y < LevelCreationManager.outerObjects[2] - 1 || availableTile.transform.position.x < LevelCreationManager.outerObjects[3] - 1)
                            {
                                DestroyImmediate(availableTile);
                            }
                            else
                            {
                                availableTileList.Add(availableTile);
                            }                            
                        }
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Rows become x and columns become y: x = row - 4 and y = 6 - column. For example, (4,5) maps
    /// to (0,1) and (7,12) maps to (3,-6).
    /// </summary>
    private Vector2 MatrixPositionToRealPosition(MatrixPosition matrixPosition)
    {
        int realRow = matrixPosition.row - 4;
        int realColumn = 6 - matrixPosition.column;
        return new Vector2(realRow, realColumn);
    }

    public void PutTile(int row, int column)
    {
        // Clears the markers first, so none remain once a tile is placed.
        ClearAllTiles();
        GameObject tile = Instantiate(tilePrefab);
        tile.transform.position = MatrixPositionToRealPosition(new MatrixPosition(row, column));
        // A tile within 2 units of the top bound pushes the progress bar up one unit and puts the
        // tutorial text 2 units above it. Each such placement moves the bar up again.
        if(tile.transform.position.y > LevelCreationManager.outerObjects[0] - 2)
        {
            ProgressBar.progressBar.progressBarParent.transform.position = new Vector3(ProgressBar.progressBar.progressBarParent.transform.position.x, ProgressBar.progressBar.progressBarParent.transform.position.y + 1, 0);
            TutorialManager.tutorialManager.descriptionText.transform.position = ProgressBar.progressBar.progressBarParent.transform.position + new Vector3(0, 2, 0);
        }
        // This flag keeps CheckAvailableTiles from counting the tile as a neighbour on later
        // scans.
        tile.GetComponent<Item>().addedByUser = true;

        // The tile is written into the shared grid before SetEdges runs.
        LevelCreationManager.levelTileMatrix[row, column] = tile;
        LevelCreationManager.levelCreationManager.SetEdges();
    }

    public void ClearAllTiles()
    {        
        // Takes from the front and destroys immediately until the list is empty; an empty list
        // does nothing.
        while(availableTileList.Count != 0)
        {
            GameObject availableTile = availableTileList[0];
            availableTileList.RemoveAt(0);
            DestroyImmediate(availableTile);
        }
    }
}

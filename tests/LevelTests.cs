/*
 * Plays levels through SceneTest's text commands, as BoardTests does, and checks buffs, pop-ups,
 * resets, tutorials, timers and the level editor by searching the returned screen, the log and
 * fields of the game's managers. Shown.Line picks the one line of a screen that starts with a
 * prefix, so an assert can compare that line whole. Some tests build objects by hand (a
 * ColliderGrid, tiles in the level matrix) and step frames with Program.Frames. Others set fields
 * directly, the private ones through Scene.Set or reflection, to reach states the commands alone
 * don't give.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Buffs, pop-ups and resets, tutorials, timers, the level editor, the small components, and the
// rule tests of level building, offered tiles and tutorial order.
static class Shown
{
    /// <summary>The line of a `show` screen that starts with prefix.</summary>
    public static string Line(string screen, string prefix) =>
        screen.Split('\n').FirstOrDefault(l => l.StartsWith(prefix)) ?? "";
}

public class LevelBuffTests : SceneTest
{
    public LevelBuffTests() : base(("levelCount", 3), ("BuffButton", 2)) { }

    [Fact]
    public void BuffsAddATileSpeedUpASourceAndTunnelACrossroad()
    {
        // ExitBuff leaves the buff unused and brings back the buttons and the time labels.
        string screen = Play("tap Play", "wait 2", "tap Speed", "wait 0.5");
        Assert.Contains("buff in use: speed", screen);
        // While the speed buff is chosen, the targets' time labels are hidden.
        Assert.Contains("target 1 Blue at (1,0): 10 s, label hidden", screen);
        screen = Play("tap ExitBuff", "wait 0.5");
        // Leaving the buff spends nothing: each buff still has three uses.
        Assert.Contains("buffs: tunnel x3, speed x3, tile x3", screen);
        Assert.Contains("buff in use: none", screen);
        Assert.DoesNotContain("label hidden", screen);
        // The whole button line is compared, so any extra or missing button fails.
        Assert.Equal("buttons: Pause LevelNo Gem Tunnel Speed Road Reset Save Load", Shown.Line(screen, "buttons:"));

        // Road: a tile on an offered place, joined to its neighbour.
        screen = Play("tap Road", "wait 0.5", "touch 3,0", "wait 0.5");
        Assert.Contains("(2,-1) (3,0)\n", screen);
        // Placing the tile spends one tile buff, from x3 to x2.
        Assert.Contains("tile x2", screen);
        // The matrix holds (x,y) at [x+4, 6-y], so the new tile at (3,0) is [7,6] and its
        // neighbour (2,0) is [6,6].
        Item added = LevelCreationManager.levelTileMatrix[7, 6].GetComponent<Item>();
        // The added tile opens only its left side, toward (2,0), and (2,0) gains an open right
        // side.
        Assert.True(added.addedByUser && added.left && !added.top && !added.bottom);
        Assert.True(LevelCreationManager.levelTileMatrix[6, 6].GetComponent<Item>().right);

        // Speed on source 1, then the straight roads and a tunnel on their crossroad.
        screen = Play("tap Speed", "wait 0.5", "touch -1,0", "wait 0.5",
            "drag -1,0 0,0 1,0", "drag 0,-1 0,0 0,1", "tap Tunnel", "touch 0,0");
        Assert.Contains("source 1 Blue at (-1,0), complete, speeder", screen);
        Assert.Contains("tunnels: (0,0)", screen);
        Assert.Contains("buffs: tunnel x2, speed x2, tile x2", screen);
        // The blue car, from the speeder source, runs at 4 against the red car's 2.
        Assert.Equal(4f, ListManager.ListReturnList(1).cars[0].GetComponent<Car>().carSpeed);
        Assert.Equal(2f, ListManager.ListReturnList(2).cars[0].GetComponent<Car>().carSpeed);

        // With the tunnel in place the cars pass each other and the level is passed.
        Assert.Contains("pop-up: LevelPassedPopUp", Play("wait 3"));
    }

    [Fact]
    public void AnOrdinaryLevelOffersEveryEmptyPlaceBesideALevelTileButNotBesideAnAddedOne()
    {
        // The empty places beside level 3's tiles, in the order the screen lists them.
        string ring = "(-2,1) (-2,0) (-2,-1) (-1,2) (-1,-2) (0,2) (0,-2) (1,2) (1,-2) (2,2) (2,-2) (3,1) (3,0) (3,-1)";
        // tap Road shows the offered places without placing anything yet.
        Assert.Equal("offered tiles: " + ring, Shown.Line(Play("tap Play", "wait 2", "tap Road", "wait 0.5"), "offered"));
        // A tile added at (-2,1) offers nothing more: not (-2,2), inside the board's bounds.
        string screen = Play("touch -2,1", "wait 0.5", "tap Road", "wait 0.5");
        Assert.Equal("offered tiles: " + ring.Replace("(-2,1) ", ""), Shown.Line(screen, "offered"));
    }
}

public class LevelPopUpTests : SceneTest
{
    [Fact]
    public void PauseResetNextAndSoundWorkAndRefuseWhenFinishedOrInALesson()
    {
        // Tapping SoundOn removes that button from the line, and tapping SoundOff brings it back.
        Assert.DoesNotContain("SoundOn", Shown.Line(Play("tap SoundOn"), "buttons:"));
        Assert.Contains("SoundOn", Shown.Line(Play("tap SoundOff"), "buttons:"));

        Assert.Contains("pop-up: PausePopUp", Play("tap Play", "wait 2", "tap Pause", "wait 0.5"));
        Assert.Contains("pop-up: none", Play("tap Resume", "wait 0.5"));
        // Reset clears the drawn road and logs the restart for level 1.
        string screen = Play("drag 0,-1 0,0 0,1", "tap Reset", "wait 1");
        Assert.Contains("roads: none", screen);
        Assert.Contains("level_restart: level=1", log.ToString());

        // Every car arrived: the store, pause and reset refuse until the pop-up.
        Play("drag 0,-1 0,0 0,1");
        // Steps one frame at a time, at most 300, until every car has arrived, so the taps that
        // follow fall before the pop-up.
        for (int i = 0; i < 300 && !ClickManager.isFinish; i++)
            Program.Frames(1);
        screen = Play("tap Gem", "tap Pause", "tap Reset");
        Assert.Contains("pop-up: none", screen);
        // The refused reset leaves the blue road in place.
        Assert.Contains("road 1 Blue", screen);

        // After 3 s the passed pop-up is up; Next opens level 2 with no roads.
        screen = Play("wait 3", "tap Next", "wait 2");
        Assert.Contains("level: #2", screen);
        Assert.Contains("roads: none", screen);

        // The tunnel lesson runs: they refuse again.
        screen = Play("drag -1,-1 0,-1 1,-1", "drag 0,-2 0,-1 0,0", "wait 1", "tap Gem", "tap Pause", "tap Reset",
            "wait 0.5");
        Assert.Contains("pop-up: none", screen);
        Assert.Contains("road 2 Red", screen);
    }
}

public class LevelTutorialTests : SceneTest
{
    /// <summary>
    /// With levelCount 4, stages 1 to 4 can be opened from the stage list.
    /// </summary>
    public LevelTutorialTests() : base(("levelCount", 4)) { }

    [Fact]
    public void TutorialsShowTheRoadTeachTheTileAndTheTunnel()
    {
        // Level 1 teaches drawing: the hand traces the single road and the Road buff is not
        // offered.
        string screen = Play("tap Levels", "wait 2", "stage 1", "wait 2");
        Assert.Contains("tutorial: \"Draw a road from the car to its target\"\n", screen);
        Assert.Contains("hand: draws (0,-1) (0,0) (0,1)", screen);
        Assert.DoesNotContain("Road", Shown.Line(screen, "buttons:"));

        // Level 4 offers the Road buff, and its lesson offers only (0,1) and points there.
        screen = Play("tap LevelNo", "wait 2", "stage 4", "wait 2");
        Assert.Contains("Road", Shown.Line(screen, "buttons:"));
        screen = Play("tap Road", "wait 0.5");
        Assert.Contains("offered tiles: (0,1)\n", screen);
        Assert.Contains("hand: clicks at (0,1)", screen);
        screen = Play("touch 0,1", "wait 0.5");
        // After the tile is placed, the hand draws the road that now runs on to (0,2).
        Assert.Contains("hand: draws (0,-1) (0,0) (0,1) (0,2)", screen);

        // In level 2 the Tunnel button is hidden until the crossroad lesson starts.
        screen = Play("tap LevelNo", "wait 2", "stage 2", "wait 2");
        Assert.Contains("hand: draws (-1,-1) (0,-1) (1,-1)", screen);
        Assert.DoesNotContain("Tunnel", Shown.Line(screen, "buttons:"));
        screen = Play("drag -1,-1 0,-1 1,-1", "drag 0,-2 0,-1 0,0", "wait 1");
        Assert.Contains("tutorial: \"Crossing roads make a crossroad: build a tunnel there\"", screen);
        Assert.Contains("Tunnel", Shown.Line(screen, "buttons:"));
        // The tunnel lesson is running until the tunnel is built.
        Assert.True(Scene.Tutorial.tunel);
        Assert.Contains("hand: clicks at (0,-1)", Play("tap Tunnel", "wait 0.5"));   // on the crossroad
        screen = Play("touch 0,-1", "wait 0.2");
        Assert.Contains("tunnels: (0,-1)", screen);
        Assert.False(Scene.Tutorial.tunel);
    }

    [Fact]
    public void TheTutorialIgnoresAnActionOutOfOrder()
    {
        // tap Play opens level 4, whose lesson expects the tile buff first.
        Play("tap Play", "wait 2");
        // DrawLine comes out of order: it is logged and ignored, and DrawingStop after it changes
        // nothing either.
        Scene.Tutorial.NextAction(TutorialManager.TutorialAction.DrawLine);
        Scene.Tutorial.NextAction(TutorialManager.TutorialAction.DrawingStop);
        Assert.Contains("expected action was UseTileBuff, but DrawLine is received.", log.ToString());
        Assert.True(Scene.Tutorial.tile);
        // The lesson does not move on to drawing while the tile is missing.
        Assert.DoesNotContain("hand: draws", Play("wait 0.5"));

        // Placing the tile ends that step, and the hand then shows the road.
        string screen = Play("tap Road", "wait 0.5", "touch 0,1", "wait 0.5");
        Assert.False(Scene.Tutorial.tile);
        Assert.Contains("hand: draws (0,-1) (0,0) (0,1) (0,2)", screen);
    }
}

public class LevelTimerTests : SceneTest
{
    public LevelTimerTests() : base(("levelCount", 3), ("BuffButton", 1)) { }

    [Fact]
    public void AnArrivedTimerOfAnUnfinishedLevelCountsDownAndDeletesItsRoad()
    {
        // Both straight roads meet at (0,0), and a tunnel there lets the cars pass.
        Play("tap Play", "wait 2", "drag -1,0 0,0 1,0", "drag 0,-1 0,0 0,1", "tap Tunnel", "touch 0,0");
        // Cars only run once every road is drawn, so in levels 1-4 they always reach a finished level
        // (GameManager.isFinish) whose arrived timers keep refreshing; the test unsets the flag to play the other case.
        GameManager.isFinish = false;
        string screen = Play("wait 1.5");
        Timer timer = GameManager.timerList[0];
        // Over the 1.5 s wait, the counter must have fallen by more than 0.5 and less than 1.5
        // seconds.
        Assert.True(timer.counter < timer.maxTime - 0.5f && timer.counter > timer.maxTime - 1.5f);
        Assert.Contains("counting, label hidden", Shown.Line(screen, "target 1 Blue"));
        // The crossroad stays while the timer counts.
        Assert.Contains("crossroads: (0,0)", screen);

        // Both timers reach 0 together: the first deletes its road and resets the other.
        screen = Play("wait 9");
        // Exactly one line starts with "road ": the other road was deleted.
        Assert.Single(screen.Split('\n'), l => l.StartsWith("road "));
        Assert.Contains("crossroads: none", screen);
        // No timer is counting or hiding its label once the reset is done.
        Assert.DoesNotContain("counting", screen);
        Assert.DoesNotContain("label hidden", screen);
    }
}

public class LevelEditorTests : SceneTest
{
    public LevelEditorTests() : base(("levelCount", 3)) { }

    /// <summary>
    /// Keeps only the lines that describe the layout, so a saved board and its reloaded copy can be
    /// compared.
    /// </summary>
    static string Board(string screen) => string.Join("\n", screen.Split('\n').Where(l =>
        l.StartsWith("board:") || l.StartsWith("source ") || l.StartsWith("target ") || l.StartsWith("stars on") ||
        l.StartsWith("gems on")));

    [Fact]
    public void SaveWritesTheBoardLoadAndTheKeysRebuildItAndQReplaysTheHand()
    {
        // Level files are written under Application.dataPath/Resources; the finally block removes
        // every file this test may create.
        string resources = Path.Combine(Application.dataPath, "Resources");
        string level7 = Path.Combine(resources, "level7.txt"), level33 = Path.Combine(resources, "level33.txt");
        string level8 = Path.Combine(resources, "level8.txt");
        try
        {
            string board = Board(Play("tap Play", "wait 2"));
            // The number typed into LevelInput names the file that Save writes, level7.txt.
            Play("type LevelInput 7", "tap Save");
            Assert.Contains("\"level\": 7", File.ReadAllText(level7));
            // The child that each source moved into its group leaves the source's index in the cell.
            Assert.All(JsonUtility.FromJson<LevelData>(File.ReadAllText(level7)).cellList.Where(c => c.hasSource),
                c => Assert.Equal(GameManager.buttonList[0].GetComponent<Item>().sourceIndex, c.sourceIndex));
            // Load rebuilds level 7 from the file, and its layout lines equal those of the board
            // that was saved.
            string screen = Play("tap Load", "wait 2");
            Assert.Contains("level: #7", screen);
            Assert.Equal(board, Board(screen));

            // A saves level 33, C loads it, S reads it and clears the level's sources and targets.
            screen = Play("key A", "key C", "wait 2");
            Assert.True(File.Exists(level33));
            Assert.Contains("level: #33", screen);
            Assert.Equal(board, Board(screen));
            Play("key S");
            // S leaves the level with no sources and no targets.
            Assert.Empty(Scene.LevelCreation.buttons);
            Assert.Empty(Scene.LevelCreation.targets);

            // A board with no target yet loads without a progress bar.
            File.WriteAllText(level8, "{\"cellList\": [{\"matrixPosition\": {\"row\": 4, \"column\": 6}}]}");
            Assert.Contains("board: 1 tiles (0,0)", Play("type LevelInput 8", "tap Load", "wait 2"));

            // Q replays the hand of the level's tutorial.
            screen = Play("tap LevelNo", "wait 2", "stage 1", "wait 2", "drag 0,-1 0,0 0,1");
            Assert.DoesNotContain("hand: draws", screen);
            Assert.Contains("hand: draws (0,-1) (0,0) (0,1)", Play("key Q"));
        }
        finally
        {
            // File.Delete throws no exception for a missing file, so each delete is safe when its
            // file was never made.
            File.Delete(level7);
            File.Delete(level33);
            File.Delete(level8);
        }
    }
}

public class LevelComponentTests : SceneTest
{
    public LevelComponentTests() : base(("levelCount", 3)) { }

    [Fact]
    public void TheColliderGridBuildsItsTenBySeventeenColliders()
    {
        // The cell prefab gets a BoxCollider2D before the grid copies it.
        var cell = Host.Prefab("GridCell");
        cell.AddComponent<BoxCollider2D>();
        var all = new GameObject("AllColliders");
        var grid = new GameObject("ColliderGrid").AddComponent<ColliderGrid>();
        // Scene.Set fills the grid's private fields, as the inspector would.
        Scene.Set(grid, "gridObj", cell);
        Scene.Set(grid, "allColliders", all);
        // Two frames give the grid time to build.
        Program.Frames(2);

        // 10 columns by 17 rows give 170 colliders.
        Assert.Equal(170, all.transform.childCount);
        // The first and last colliders span 4.221 across 9 steps and 7.504 down 16 steps, about
        // 0.469 per cell either way.
        Assert.Equal(new Vector3(-2.11f, 3.83f), all.transform.GetChild(0).position);
        Assert.Equal(new Vector3(2.111f, -3.674f), all.transform.GetChild(169).position);
        // The private flag is read by reflection: the grid marks itself ready after building.
        Assert.True((bool)typeof(ColliderGrid).GetField("gridIsReady", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(grid));

        // Rebuilt: the old colliders all go first.
        Scene.Set(grid, "gridIsReady", false);
        Program.Frames(1);
        // Clearing the flag rebuilds the grid on the next frame, and the count is still 170, not
        // 340.
        Assert.Equal(170, all.transform.childCount);
    }

    [Fact]
    public void SmallComponentsDoTheirPart()
    {
        Play("tap Play", "wait 2");
        // ColorAssignment: light and dark ground pieces (child 1 background, child 2 dots).
        var light = LevelCreationManager.levelTileMatrix[4, 6].transform;
        var dark = LevelCreationManager.levelTileMatrix[3, 5].transform;
        Assert.Equal((Color)ColorTemplate.LightBackground, light.GetChild(1).GetComponent<SpriteRenderer>().color);
        Assert.Equal((Color)ColorTemplate.LightDots, light.GetChild(2).GetComponent<SpriteRenderer>().color);
        Assert.Equal((Color)ColorTemplate.DarkBackground, dark.GetChild(1).GetComponent<SpriteRenderer>().color);
        // The dark piece's dots use the light background colour.
        Assert.Equal((Color)ColorTemplate.LightBackground, dark.GetChild(2).GetComponent<SpriteRenderer>().color);
        // _ObjectController: the dynamic clock on the target template.
        Assert.Equal("clock_dynamic", Scene.TargetPrefab.transform.GetChild(0).GetChild(0)
            .GetComponent<SpriteRenderer>().sprite.name);
        // LevelNoTxt: down and up while its button is interactable.
        var number = Scene.LevelNoText.GetComponent<RectTransform>();
        // MoveDown puts the number at zero and MoveUp lifts it 10 up.
        Scene.LevelNoTxt.MoveDown();
        Assert.Equal(Vector2.zero, number.anchoredPosition);
        Scene.LevelNoTxt.MoveUp();
        Assert.Equal(new Vector2(0, 10), number.anchoredPosition);
        // UIAnimation: the in-level menus moved in.
        Assert.Equal(-125f, Scene.TopMenu.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(140f, Scene.BottomMenu.GetComponent<RectTransform>().anchoredPosition.y);

        // The progress bar: a piece per target, filled by a road, ticked by an arrival.
        var bar = Scene.ProgressBarParent.transform;
        // Level 3 has two targets, so the bar has two pieces.
        Assert.Equal(new[] { "LeftPiece(Clone)", "RightPiece(Clone)" },
            Enumerable.Range(0, bar.childCount).Select(i => bar.GetChild(i).name));
        // Drawing the red road fills the right piece only, which belongs to the red target.
        Play("drag 0,-1 1,-1 2,-1 2,0 2,1 1,1 0,1");
        Assert.True(bar.GetChild(1).GetChild(0).gameObject.activeSelf);
        Assert.False(bar.GetChild(0).GetChild(0).gameObject.activeSelf);
        // After the blue road and 5 s, both cars have arrived and both pieces show their tick.
        Play("drag -1,0 0,0 1,0", "wait 5");
        Assert.True(bar.GetChild(0).GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(bar.GetChild(1).GetChild(0).GetChild(0).gameObject.activeSelf);
        // At the end of the level the top menu moves back out to 125.
        Assert.Equal(125f, Scene.TopMenu.GetComponent<RectTransform>().anchoredPosition.y);
    }
}

public class LevelRuleTests : SceneTest
{
    [Fact]
    public void SetEdgesPicksABumpACornerOrAStraightPieceByTheNeighbours()
    {
        // (-1,0) (0,0) (1,0) (2,0)
        //              (1,1) (2,1) dark
        var matrix = LevelCreationManager.levelTileMatrix;
        void Put(int x, int y, GameObject prefab)
        {
            matrix[x + 4, 6 - y] = Object.Instantiate(prefab);
            matrix[x + 4, 6 - y].transform.position = new Vector3(x, y, 0);
        }
        foreach (var (x, y) in new[] { (-1, 0), (0, 0), (1, 0), (2, 0), (1, 1) })
            Put(x, y, Scene.TilePrefab);
        Put(2, 1, Scene.NTilePrefab);
        // SetEdges chooses each piece from its neighbours, counting the dark tile as one.
        Scene.LevelCreation.SetEdges();

        string Piece(int x, int y)
        {
            var piece = matrix[x + 4, 6 - y].transform;
            // Gives the piece's name without "(Clone)" and the z rotation of its child 1, rounded
            // and taken mod 360.
            return piece.name.Replace("(Clone)", "") + " " + Mathf.RoundToInt(piece.GetChild(1).eulerAngles.z) % 360;
        }
        // (-1,0) has one neighbour and becomes a bump turned 90; (2,0), (1,1) and the dark (2,1)
        // each have two at a right angle and become corners; (0,0), between two, and (1,0), with
        // three, stay plain tiles.
        Assert.Equal(new[] { "Bump 90", "Tile 0", "Tile 0", "Corner 180", "Corner 0", "NCorner 270" },
            new[] { Piece(-1, 0), Piece(0, 0), Piece(1, 0), Piece(2, 0), Piece(1, 1), Piece(2, 1) });
        // All six pieces end up in the first group.
        Assert.Equal(6, Scene.Groups[0].transform.childCount);
    }
}

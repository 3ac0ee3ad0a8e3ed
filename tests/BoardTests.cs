/*
 * Plays the game through SceneTest's Play, which runs text commands (taps, drags through board
 * points, touches, waits in seconds) and returns a text screen that the asserts search; log
 * gathers the game's messages. xUnit builds a new fixture for each test and passes it the named
 * values a constructor gives its base. Each Play in a test carries on from the state the previous
 * one left, so the order of calls is part of every case. BoardRuleTests also call TouchManager,
 * GameManager and ListManager directly, with Hold standing in for a finger that is never lifted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The stage list, drawing roads, swapping, crossroads and crashes, passing and saving a level, deleting a road;
// then the board's rule tests and the saved progress over a restart.
// Level 3: blue (-1,0) -> (1,0), red (0,-1) -> (0,1); stars (0,0) (1,-1) (2,0), gem (2,1).

public class StageListTests : SceneTest
{
    [Fact]
    public void StageListOpensUnlockedStagesWithTheirStars()
    {
        // The stage line lists each stage as open with its stars or as locked, so "1 open 0*, 2
        // locked" means only stage 1 can be played and it has no stars yet.
        string screen = Play("tap Levels", "wait 1");
        Assert.Contains("page: LevelPage", screen);
        Assert.Contains("stages: 1 open 0*, 2 locked", screen);

        // A locked stage only logs a message: the page stays on the list.
        screen = Play("stage 2", "wait 1");
        Assert.Contains("stage 2 is locked", log.ToString());
        Assert.Contains("page: LevelPage", screen);

        // Level 1 needs only the straight road from (0,-1) to (0,1); once it passes, the list
        // shows it with 3 stars, stage 2 open and stage 3 as the first locked one.
        screen = Play("stage 1", "wait 2", "drag 0,-1 0,0 0,1", "wait 5", "tap PassedChapters", "wait 1");
        Assert.Contains("page: LevelPage", screen);
        Assert.Contains("stages: 1 open 3*, 2 open 0*, 3 locked", screen);

        screen = Play("stage 2", "wait 2");
        Assert.Contains("page: InLevelPage", screen);
        Assert.Contains("level: #2", screen);
        // Both ways out of a level, the pause pop-up's chapters button and the level number
        // button, lead back to the stage list, and Back leads home from there.
        Assert.Contains("page: LevelPage", Play("tap Pause", "wait 1", "tap PauseChapters", "wait 1"));
        Assert.Contains("page: LevelPage", Play("stage 2", "wait 2", "tap LevelNo", "wait 1"));
        Assert.Contains("page: HomePage", Play("tap Back", "wait 1"));
    }
}

public class DrawingTests : SceneTest
{
    /// <summary>
    /// With levelCount 3, tap Play lands on level 3, the board the file's header describes.
    /// </summary>
    public DrawingTests() : base(("levelCount", 3)) { }

    [Fact]
    public void RoadRunsFromASourceToItsTargetOnly()
    {
        Play("tap Play", "wait 2");
        string screen = Play("drag 0,-1 1,-1 2,-1");    // released short of the target
        Assert.Contains("roads: none", screen);
        // The trailing \n pins the end of the line: without ", complete" the red source has no
        // finished road.
        Assert.Contains("source 2 Red at (0,-1)\n", screen);

        // A fresh drag; the finger leaves the board after (1,-1) and comes back on (2,1): the path between is filled.
        screen = Play("drag 0,-1 1,-1 1,-2.5 3.5,-2.5 3.5,1 2,1 1,1 0,1");
        // The finger touched only (0,-1), (1,-1), (2,1), (1,1) and (0,1) on the board; (2,-1) and
        // (2,0) come from the fill between (1,-1) and (2,1).
        Assert.Contains("road 2 Red: (0,-1) (1,-1) (2,-1) (2,0) (2,1) (1,1) (0,1)", screen);
        Assert.Contains("source 2 Red at (0,-1), complete", screen);

        // Level 2's tutorial: only the hand's road (the blue one first) can be drawn.
        screen = Play("tap LevelNo", "wait 1", "stage 2", "wait 2", "drag 0,-2 0,-1 0,0");
        Assert.Contains("hand: draws (-1,-1) (0,-1) (1,-1)", screen);
        // The red drag from (0,-2) is refused while the hand shows the blue road.
        Assert.Contains("roads: none", screen);
        Assert.Contains("road 1 Blue: (-1,-1) (0,-1) (1,-1)", Play("drag -1,-1 0,-1 1,-1"));
    }
}

public class SwappingTests : SceneTest
{
    public SwappingTests() : base(("levelCount", 3)) { }

    [Fact]
    public void TappedTargetSwapsWithItsSourceUntilTheCarsStart()
    {
        // Touching the red target at (0,1) swaps it with its source, so the source is now listed
        // at (0,1) and the target at (0,-1).
        string screen = Play("tap Play", "wait 2", "touch 0,1");
        Assert.Contains("source 2 Red at (0,1)", screen);
        Assert.Contains("target 2 Red at (0,-1)", screen);

        screen = Play("drag 0,1 1,1 2,1 2,0 2,-1 1,-1 0,-1", "touch 0,-1");    // once drawn, a tap swaps no more
        Assert.Contains("source 2 Red at (0,1), complete", screen);
        Assert.Contains("target 2 Red at (0,-1)", screen);

        // Once the blue road is drawn as well, the swap is undone: source and target are back
        // where they started, and the red road is listed from (0,-1), the reverse of the order it
        // was drawn in.
        screen = Play("drag -1,0 0,0 1,0");
        Assert.Contains("source 2 Red at (0,-1), complete", screen);
        Assert.Contains("target 2 Red at (0,1)", screen);
        Assert.Contains("road 2 Red: (0,-1) (1,-1) (2,-1) (2,0) (2,1) (1,1) (0,1)", screen);
        // The regex allows x to be 0 or a fraction above it, since car 2 has started from (0,-1)
        // toward (1,-1) at this point.
        Assert.Matches(@"cars: .*2@\(0(\.\d+)?,-1\)", screen);
    }
}

public class CrashTests : SceneTest
{
    public CrashTests() : base(("levelCount", 3)) { }

    [Fact]
    public void CarsMeetingOnACrossroadStopAndLoseTheirRoads()
    {
        // The two straight roads cross at (0,0), which becomes a crossroad; the \n shows it is not
        // yet occupied.
        string screen = Play("tap Play", "wait 2", "drag -1,0 0,0 1,0", "drag 0,-1 0,0 0,1");
        Assert.Contains("crossroads: (0,0)\n", screen);

        screen = Play("wait 0.3");
        Assert.Contains("crossroads: (0,0) occupied", screen);
        // Both cars stop 0.13 short of (0,0), the blue one on its left and the red one below it.
        Assert.Contains("cars: 1@(-0.13,0) stopped, 2@(0,-0.13) stopped", screen);

        // A second later the crash has removed both roads, their crossroad and both cars, and the
        // blue source is no longer complete.
        screen = Play("wait 1");
        Assert.Contains("roads: none", screen);
        Assert.Contains("crossroads: none", screen);
        Assert.Contains("cars: none", screen);
        Assert.Contains("source 1 Blue at (-1,0)\n", screen);
    }
}

public class PassingTests : SceneTest
{
    public PassingTests() : base(("levelCount", 3), ("BuffButton", 2)) { }

    // Progress-bar pieces whose tick (car arrived) shows.
    static int Ticks() => Enumerable.Range(0, Scene.ProgressBarParent.transform.childCount)
        .Count(i => Scene.ProgressBarParent.transform.GetChild(i).GetChild(0).GetChild(0).gameObject.activeSelf);

    [Fact]
    public void DetourPassesWithThreeStarsAndKeepsThemAndTheGem()
    {
        // The red road takes the detour, so it never crosses the blue straight road and no
        // crossroad forms.
        Play("tap Play", "wait 2", "drag 0,-1 1,-1 2,-1 2,0 2,1 1,1 0,1", "drag -1,0 0,0 1,0");
        Assert.Equal(0, Ticks());
        string screen = Play("wait 1.5");
        // The blue car, with a three-node road, arrives first; its target's line shows the 10 s
        // timer counting.
        Assert.Contains("target 1 Blue at (1,0): 10 s, counting, arrived", screen);
        Assert.Equal(1, Ticks());

        // The red car's seven-node road takes longer; after it arrives the level is passed.
        screen = Play("wait 5");
        Assert.Equal(2, Ticks());
        Assert.Contains("pop-up: LevelPassedPopUp", screen);
        // All three stars lie on the roads: (0,0) on the blue one, (1,-1) and (2,0) on the red
        // detour.
        Assert.Contains("stars: level 3, pop-up 3", screen);
        Assert.Contains("motivation: \"PERFECT!\"", screen);
        Assert.Contains("gems: in level x16", screen);
        Assert.Contains("stages: 1 open 0*, 2 open 0*, 3 open 3*, 4 open 0*", screen);

        screen = Play("tap PassedChapters", "wait 1", "stage 3", "wait 2");
        Assert.Contains("level: #3", screen);
        Assert.Contains("stars on board: (0,0) (1,-1) (2,0)", screen);
        // Replaying stage 3 puts the stars back on the board but not the gem taken the first time.
        Assert.Contains("gems on board: none", screen);

        // With straight roads and a tunnel on (0,0), only the star at (0,0) is on a road, so this
        // run earns one star.
        screen = Play("drag -1,0 0,0 1,0", "drag 0,-1 0,0 0,1", "tap Tunnel", "touch 0,0", "wait 6");
        Assert.Contains("stars: level 1, pop-up 1", screen);
        Assert.Contains("motivation: \"GREAT!\"", screen);
        Assert.Contains("gems: in level x16", screen);
        // The stage list and the saved data keep the earlier 3 stars rather than the new 1.
        Assert.Contains("3 open 3*", screen);
        Assert.Equal(3, DataSave.JsonLoad(3).star);
    }
}

public class DeleteRoadTests : SceneTest
{
    public DeleteRoadTests() : base(("levelCount", 3), ("BuffButton", 2)) { }

    [Fact]
    public void DoubleTapDeletesARoadUnlessABuffIsOnOrTheLevelIsDone()
    {
        // The tunnel buff is still chosen, so the double tap on the blue road at (0,0) leaves it
        // in place.
        string screen = Play("tap Play", "wait 2", "drag -1,0 0,0 1,0", "tap Tunnel", "doubletap 0,0");
        Assert.Contains("road 1 Blue", screen);

        screen = Play("tap ExitBuff", "wait 1", "doubletap 0,0");
        Assert.Contains("roads: none", screen);
        Assert.Contains("source 1 Blue at (-1,0)\n", screen);

        // The red car took the gem: deleting the blue road puts it back once, deleting the red one takes no more.
        Play("drag -1,0 0,0 1,0", "drag 0,-1 1,-1 2,-1 2,0 2,1 1,1 0,1", "wait 2.3", "doubletap 0,0");
        // The gem is listed once at (2,1) after both roads are gone.
        Assert.Contains("gems on board: (2,1)", Play("doubletap 1,-1"));
        Assert.DoesNotContain("Number of gems is wrong", log.ToString());

        // Every car arrived, the pop-up is not up yet.
        screen = Play("drag -1,0 0,0 1,0", "drag 0,-1 1,-1 2,-1 2,0 2,1 1,1 0,1", "wait 3.1");
        // Both targets show "arrived", so each car reached its target before the screen was taken.
        Assert.Equal(2, Regex.Matches(screen, "arrived").Count);
        Assert.Contains("pop-up: none", screen);
        // After every car has arrived, a double tap no longer deletes the blue road.
        Assert.Contains("road 1 Blue", Play("doubletap 0,0"));
        // Three roads were deleted earlier in this level (blue twice, red once), and a line_delete
        // entry with count=3 is in the log.
        Assert.Contains("line_delete: level=3, count=3", log.ToString());
        // Two seconds later the screen shows one collected gem, from the red car's last run.
        Assert.Contains("collected: \"x1 COLLECTED\"", Play("wait 2"));
    }
}

public class BoardRuleTests : SceneTest
{
    public BoardRuleTests() : base(("levelCount", 3)) { }

    /// <summary>
    /// z is 0, as in every board point, so Assert.Equal compares these lists element by element
    /// without a tolerance.
    /// </summary>
    static Vector3 V(float x, float y) => new Vector3(x, y, 0);

    // The finger goes (or stays) down through board points, as a drag does before it is lifted; returns the road
    // being drawn.
    static string Hold(string points)
    {
        var list = points.Split(' ').Select(Program.Point).ToList();
        Vector3 from = list[0];
        // The first iteration moves from the first point to itself, so the start point goes
        // through MoveFinger like the others.
        foreach (Vector3 to in list)
        {
            Program.MoveFinger(from, to);
            from = to;
        }
        // Reads the road still being drawn; Hold never lifts the finger, so later calls continue
        // the same road.
        return string.Join(" ", TouchManager.touch.touchGridList.Select(Program.Pos));
    }

    [Fact]
    public void PathIsFilledAroundClosedNodesAndCutWhereTheFingerComesBack()
    {
        // The blue straight road is drawn first, so (-1,0), (0,0) and (1,0) are already taken.
        Play("tap Play", "wait 2", "drag -1,0 0,0 1,0");
        // From the red source straight to (1,1): the fill leaves out the targets and the blue source.
        Assert.Equal("(0,-1) (1,-1) (2,-1) (2,0) (2,1) (1,1)", Hold("0,-1 0,-2.5 3.5,-2.5 3.5,2.5 1,2.5 1,1"));
        // The same touch goes on: the finger coming back to (2,0) cuts the road after that node.
        Assert.Equal("(0,-1) (1,-1) (2,-1) (2,0)", Hold("2,1 2,0"));
        // Leaving the board and coming back in at (1,-1) cuts the road back to (1,-1).
        Assert.Equal("(0,-1) (1,-1)", Hold("3.5,0 3.5,-2.5 1,-2.5 1,-1"));

        // A loop is cut short where two of its nodes are neighbours, unless a road already runs between them.
        var loop = new List<Vector3> { V(2, 1), V(2, 0), V(2, -1), V(1, -1), V(1, 0), V(1, 1) };
        // (2,1) and (1,1) are neighbours, so the four nodes between them are dropped, leaving two.
        Assert.Equal(new List<Vector3> { V(2, 1), V(1, 1) }, TouchManager.touch.ListTolerance(loop));
        var alongBlue = new List<Vector3> { V(0, 0), V(0, 1), V(1, 1), V(1, 0) };
        // (0,0) and (1,0) are neighbours, but the blue road already runs between them, so all four
        // nodes stay.
        Assert.Equal(4, TouchManager.touch.ListTolerance(alongBlue).Count);
    }

    [Fact]
    public void NoStepAcrossAnObstacleOrAlongAnotherRoad()
    {
        Play("tap Play", "wait 2");
        var obstacles = LevelCreationManager.levelCreationManager.obsLine;
        obstacles.Add(new[] { new Vector2(1.5f, -1.5f), new Vector2(1.5f, -0.5f) });    // between (1,-1) and (2,-1)
        // The step from (1,-1) to (2,-1) crosses the obstacle segment, so the road stops at
        // (1,-1).
        Assert.Equal("(0,-1) (1,-1)", Hold("0,-1 1,-1 2,-1"));
        Play("drag 2,-1 2,-2");
        obstacles.Clear();

        // No level has two roads that can meet on a segment: one is laid along (1,-1)-(2,-1).
        ListManager.lines.Add(new ListManager.Line { index = 9, line = new List<Vector3> { V(1, -1), V(2, -1) } });
        Assert.Equal("(0,-1) (1,-1)", Hold("0,-1 1,-1 2,-1"));
        // The finger stays down: a fill from (1,-1) to (2,0) would have to step along the laid
        // segment, so the road stays at (1,-1).
        Assert.Equal("(0,-1) (1,-1)", Hold("2,-2 3,-2 3,0 2,0"));    // nor a fill through it
    }

    [Fact]
    public void SourceWithTwoTargetsClosesOnlyWhenBothAreReached()
    {
        Play("tap Play", "wait 2");
        SourceButton blue = GameManager.buttonList.Single(b => b.myButtonInfo.index[0] == 1);
        SourceButton red = GameManager.buttonList.Single(b => b.myButtonInfo.index[0] == 2);
        // The blue source is given both targets, 1 and 2.
        blue.myButtonInfo.index = new List<int> { 1, 2 };
        Collider2D blueCollider = blue.GetComponent<Collider2D>(), redCollider = red.GetComponent<Collider2D>();

        // Turning off sources for index 2 disables only red: blue still waits for its other
        // target.
        GameManager.ButtonState(2, false);
        Assert.True(blueCollider.enabled);
        Assert.False(redCollider.enabled);
        GameManager.timerList[1].targetIsTouched = true;
        // With only the second timer touched, blue keeps its collider enabled.
        GameManager.ButtonState(1, false);
        Assert.True(blueCollider.enabled);
        GameManager.timerList[0].targetIsTouched = true;
        // With both timers touched, blue's collider is disabled.
        GameManager.ButtonState(1, false);
        Assert.False(blueCollider.enabled);

        // Turning index 2 back on enables every source that lists it, blue and red alike.
        GameManager.ButtonState(2, true);
        Assert.True(blueCollider.enabled && redCollider.enabled);
    }
}

public class SavedProgressTests : SceneTest
{
    [Fact]
    public void PassedLevelIsStillPassedAfterARestart()
    {
        // A unique file per run keeps this test's progress apart from any other.
        string file = Path.Combine(Path.GetTempPath(), "board-tests-" + Guid.NewGuid().ToString("N") + ".json");
        try
        {
            // Restart with the same file both times, so the second start reads what the first run
            // saved.
            Restart(file);
            // Passing level 1 opens level 2, which tap Play loads after the restart.
            Play("tap Play", "wait 2", "drag 0,-1 0,0 0,1", "wait 5");
            Restart(file);
            string screen = Play("tap Play", "wait 2");
            Assert.Contains("level: #2", screen);
            Assert.Contains("stages: 1 open 3*, 2 open 0*, 3 locked", screen);
        }
        finally
        {
            // Runs even when an assert fails, so no progress file is left in the temp folder.
            File.Delete(file);
        }
    }
}

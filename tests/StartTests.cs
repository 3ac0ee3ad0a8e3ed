/*
 * Plays level one from its tutorial to the passed pop-up, then moves to level two.
 */
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void LevelOnePlaysToTheLevelPassedPopUp()
    {
        string screen = Play("tap Play", "wait 2");
        Assert.Contains("tutorial: \"Draw a road from the car to its target\"", screen);

        screen = Play("drag 0,-1 0,0 0,1", "wait 5");
        Assert.Contains("pop-up: LevelPassedPopUp", screen);
        Assert.Contains("stars: level 3, pop-up 3", screen);
        Assert.Contains("motivation: \"PERFECT!\"", screen);
        Assert.Contains("header: \"#1 COMPLETED\"", screen);
        // Three stars on stage 1 open stage 2, while stage 3 stays locked.
        Assert.Contains("stages: 1 open 3*, 2 open 0*, 3 locked", screen);

        screen = Play("tap Next", "wait 2");
        Assert.Contains("level: #2", screen);
        // Level two starts on a fresh board with none of level one's roads.
        Assert.Contains("board: 5 tiles", screen);
        Assert.Contains("roads: none", screen);
    }
}

/*
 * Checks saved-progress rules and road geometry directly, with no scene; this state is static, so
 * tests run one at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    public RuleTests()
    {
        // Runs before each test, clearing saved values and roads left by the last.
        Host.Reset();
        ListManager.lines.Clear();
    }

    [Fact]
    public void FirstRunGivesThreeOfEachBuffAndFifteenGems()
    {
        Assert.Equal(new[] { 3, 3, 3, 15 },
            new[] { DataSave.GetTunnelCount(), DataSave.GetSpeedCount(), DataSave.GetTileCount(), DataSave.GetGemCount() });
    }

    [Fact]
    public void BuffCountStopsAtZero()
    {
        // The setter adds a change: 3 - 3 = 0, then 0 - 1 is held at 0.
        DataSave.SetTunnelCount(-3);
        DataSave.SetTunnelCount(-1);
        Assert.Equal(0, DataSave.GetTunnelCount());
    }

    [Fact]
    public void TotalStarCountOnlyGrows()
    {
        DataSave.SetTotalStarCount(5);
        // A lower total does not replace a higher one.
        DataSave.SetTotalStarCount(2);
        Assert.Equal(5, DataSave.GetTotalStarCount());
    }

    [Fact]
    public void JsonSaveKeepsTheBestStarAndAddsGems()
    {
        DataSave.JsonSave(1, 2, new List<int> { 0 });
        // Replaying with one star keeps the best, 2, merges gem indices, and the total counts 2,
        // not 2 + 1.
        DataSave.JsonSave(1, 1, new List<int> { 1 });
        DataSave.LevelSaveData data = DataSave.JsonLoad(1);
        Assert.Equal(2, data.star);
        Assert.Equal(new List<int> { 0, 1 }, data.diamond);
        Assert.Equal(2, DataSave.GetTotalStarCount());
    }

    [Fact]
    public void SegmentsIntersectOnlyWhenTheyCross()
    {
        Vector2[] vertical = { new Vector2(0, -1), new Vector2(0, 1) };
        Assert.True(LineIntersect.Intersect(vertical, new[] { new Vector2(-1, 0), new Vector2(1, 0) }));
        // Touching only at the endpoint (0,1) is no crossing.
        Assert.False(LineIntersect.Intersect(vertical, new[] { new Vector2(0, 1), new Vector2(1, 1) }));
        Assert.False(LineIntersect.Intersect(vertical, new[] { new Vector2(1, -1), new Vector2(1, 1) }));
    }

    [Fact]
    public void RoadsShareNodesButNotSegments()
    {
        ListManager.lines.Add(new ListManager.Line { line = new List<Vector3> { new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0) } });
        // Retracing an existing segment counts; branching from a node or joining non-neighbour
        // nodes does not.
        Assert.True(ListManager.LineCrossTwo(new Vector3(1, 0), new Vector3(0, 0)));
        Assert.False(ListManager.LineCrossTwo(new Vector3(1, 0), new Vector3(1, 1)));
        Assert.False(ListManager.LineCrossTwo(new Vector3(0, 0), new Vector3(2, 0)));
    }

    [Fact]
    public void NodesAreFoundWithinTolerance()
    {
        List<Vector3> road = new List<Vector3> { new Vector3(0, 0), new Vector3(1, 0) };
        // (1.3, 0.1) is near enough to node 1; (0.5, 0), midway between nodes, matches none.
        Assert.Equal(1, ListManager.IndexElements(road, new Vector3(1.3f, 0.1f)));
        Assert.Equal(-1, ListManager.IndexElements(road, new Vector3(0.5f, 0)));
        Assert.True(ListManager.CompareElements(new Vector3(1, 0), road));
        // CompareElements is stricter: an offset of 0.1 already fails.
        Assert.False(ListManager.CompareElements(new Vector3(1, 0.1f), road));
    }
}

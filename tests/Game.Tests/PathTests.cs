/*
 * Checks PathManager.FindPath on small waypoint graphs given as link strings such as "0-1-2-3
 * 0-4-3". Route turns a found path back into waypoint indices so routes compare as int arrays, and
 * Rock occupies a waypoint to make an obstacle. The cases cover the shortest route, detours and
 * barriers, a path walked backwards, and unreachable targets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 1: path finding over the level's waypoints.</summary>
public class PathTests : LevelFixture
{
    private int[] Route(PathCollection path)
    {
        // IndexOf maps each path waypoint to its place in Levels.Points; a point not in that array
        // gives -1.
        return Enumerable.Range(0, path.GetLength()).Select(i => System.Array.IndexOf(Levels.Points, path.GetWayPoint(i))).ToArray();
    }

    private GameObject Rock(int at) { return Levels.Put(Levels.Clickable("Rock" + at, Levels.Constructions, "spot"), at); }

    [Fact]
    public void FindPathTakesTheShortestRoute()
    {
        GameObject wood = null;
        // Both branches reach 3, and the expected route is 0-4-3, the one with fewer links, with
        // no barrier.
        LoadLevel("0-1-2-3 0-4-3", () => wood = Levels.Resource(3, ResourceManager.ResourceType.WOOD, 5));
        PathCollection path = PathManager.GetInstance().FindPath(Levels.Main, wood);
        Assert.Equal(new[] { 0, 4, 3 }, Route(path));
        Assert.False(path.HasBarrier());
        NoErrors();
    }

    [Fact]
    public void AnOccupiedWaypointIsGoneAroundOrReportedAsTheFirstBarrier()
    {
        GameObject wood = null;
        LoadLevel("0-1-2-3 0-4-3", () => wood = Levels.Resource(3, ResourceManager.ResourceType.WOOD, 5));
        GameObject rock = Rock(4);
        PathCollection path = PathManager.GetInstance().FindPath(Levels.Main, wood);
        Assert.Equal(new[] { 0, 1, 2, 3 }, Route(path));
        Assert.False(path.HasBarrier());

        // With 1 and 2 also blocked, no free route is left. FindPath returns 0-4-3 and reports the
        // rock on 4 as its barrier, and passing false as the third argument returns the same
        // route.
        Rock(1);
        Rock(2);
        path = PathManager.GetInstance().FindPath(Levels.Main, wood);
        Assert.True(path.HasBarrier());
        Assert.Same(rock, path.GetBarrier());
        Assert.Equal(new[] { 0, 4, 3 }, Route(path));
        Assert.Equal(new[] { 0, 4, 3 }, Route(PathManager.GetInstance().FindPath(Levels.Main, wood, false)));
    }

    [Fact]
    public void APathWalkedBackwardsEndsOnItsFirstWaypoint()
    {
        // mainAt -1 places no main building; the walker starts on 3, follows a 0-to-3 path with
        // the last flag true, and must end idle within 1 unit of waypoint 0.
        LoadLevel("0-1-2-3", mainAt: -1);
        GameObject walker = (GameObject)Object.Instantiate(Init.WorkerPrefab);
        walker.transform.position = Levels.Points[3].transform.position;
        PathCollection path = PathManager.GetInstance().FindPath(Levels.Points[0], Levels.Points[3], false);
        walker.GetComponent<BotBehaviour>().AddSubGoal(new Goal_FollowPath(walker, path, false, true));
        Assert.True(Until(() => walker.GetComponent<BotBehaviour>().IsIdle(), 10));
        Assert.True(Near(walker, Levels.Points[0].transform.position, 1));
        NoErrors();
    }

    [Fact]
    public void AnUnreachableTargetGivesAnEmptyPath()
    {
        GameObject wood = null;
        LoadLevel("0-1 2-3", () => wood = Levels.Resource(3, ResourceManager.ResourceType.WOOD, 5));
        // Links 0-1 and 2-3 leave 3 unreachable, which gives a path of length 0, while a target on
        // no waypoint gives null.
        Assert.Equal(0, PathManager.GetInstance().FindPath(Levels.Main, wood).GetLength());
        Assert.Null(PathManager.GetInstance().FindPath(Levels.Main, new GameObject("Nowhere")));
    }
}

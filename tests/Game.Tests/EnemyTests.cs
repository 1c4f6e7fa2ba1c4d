/*
 * Each test loads a level from a waypoint graph string, in which "0-1-2-3 2-4" lists the chains of
 * linked waypoints. In the build callback it places constructions and raiders and hands them to
 * EnemyManager under a sending type. The tests then poll with Until(condition, seconds) and check
 * positions with Near. They look at spawn timing, raids on buildings, respawning and the trip to
 * the end and back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Type = BuildingManager.ConstructionType;

/// <summary>Enemy raids: EnemyManager spawns and sends the enemies, each EnemyBrain raids its
/// targets' buildings and walks to its end and back.</summary>
public class EnemyTests : LevelFixture
{
    [Fact]
    public void AnEnemyBombsAndBreaksTheHovelItRaidsThenWalksToItsEndAndBack()
    {
        GameObject hovel = null;
        // 4 (start) - 2 - 3 (the hovel), and 2 - 1 (the end).
        LoadLevel("0-1-2-3 2-4", () =>
        {
            hovel = Levels.Construction(3, Type.HOVEL);
            // Starts on 4 and ends on 1, raiding the hovel on 3; IsNeedToReturn sends it back to 4
            // after reaching the end.
            Enemy bandit = Levels.Raider(EnemyManager.EnemyType.BANDIT, 4, 1, Levels.Raid(3, Type.HOVEL));
            bandit.IsNeedToReturn = true;
            Levels.Enemies(EnemyManager.SendingType.ON_START, bandit);
        }, mainAt: -1);
        GameObject enemy = GameObject.Find("Bandit(Clone)1");
        // The spawned bandit is the only object in the level's taskDestroyObjects goal.
        Assert.Equal(new[] { enemy }, Manager.taskDestroyObjects.gameObjects);

        // The bomb appears within 3 s, reaches the hovel within 1 s more, and the hovel is
        // destroyed within 6 s.
        Assert.True(Until(() => GameObject.Find("Bomb(Clone)") != null, 3));
        GameObject bomb = GameObject.Find("Bomb(Clone)");
        Assert.True(Until(() => Near(bomb, hovel.transform.position, 1), 1));
        Assert.True(Until(() => hovel == null, 6));
        GameObject ruin = GameObject.Find("HOVEL_BROKEN(Clone)");
        Assert.NotNull(ruin);
        // The ruin takes the hovel's place on waypoint 3 and carries a Dust child.
        Assert.True(Levels.Points[3].HasGameObject(ruin));
        Assert.NotNull(ruin.transform.FindChild("Dust(Clone)"));

        Assert.True(Until(() => Levels.Points[1].HasGameObject(enemy), 8));
        // At its end the enemy stands 40 units left of the waypoint.
        Assert.True(Near(enemy, Levels.Points[1].transform.position - new Vector3(40, 0, 0)));
        Assert.True(Until(() => Levels.Points[4].HasGameObject(enemy), 8));
        Assert.True(Near(enemy, Levels.Points[4].transform.position));
        // Leaving the end waypoint takes the enemy off it.
        Assert.False(Levels.Points[1].HasGameObject(enemy));
        NoErrors();
    }

    [Fact]
    public void OnStartEnemiesLeaveInTurnDelayBetweenEnemiesApartAndAreNotRespawned()
    {
        // Both start on 3 and end on 0, with 2 s between departures.
        LoadLevel("0-1-2-3", () => Levels.Enemies(EnemyManager.SendingType.ON_START,
            Levels.Raider(EnemyManager.EnemyType.BEAR, 3, 0), Levels.Raider(EnemyManager.EnemyType.SKELETON, 3, 0)).DelayBetweenEnemies = 2f, mainAt: -1);
        GameObject bear = GameObject.Find("Bear(Clone)1"), skeleton = GameObject.Find("Skeleton(Clone)2");
        // The spawn spot is 20 left of and 10 below waypoint 3.
        Vector3 spawn = Levels.Points[3].transform.position - new Vector3(20, 10, 0);

        Run(1f);
        // At 1 s exactly one enemy has left; at 3 s, past the 2 s delay, none is left at the
        // spawn.
        Assert.Equal(1, new[] { bear, skeleton }.Count(e => !Near(e, spawn)));
        Run(2f);
        Assert.Equal(0, new[] { bear, skeleton }.Count(e => Near(e, spawn)));

        Object.Destroy(bear);
        // One frame lets the destroy take effect before the manager is told of it.
        Host.Step();
        Manager.OnEmemyDestroy();
        // Under ON_START the destroyed enemy's slot stays empty and is not refilled.
        Assert.True(Manager.GetEnemyInstances()[0] == null);
        // The ringleader's call home passes over the destroyed one.
        Manager.SendEnemiesToStart();
        Assert.True(Until(() => Levels.Points[3].HasGameObject(skeleton), 8));
        NoErrors();
    }

    [Fact]
    public void AlwaysSendingRespawnsADestroyedEnemyInItsPlaceAndSendsIt()
    {
        // Under ALWAYS, a destroyed enemy is replaced.
        LoadLevel("0-1-2-3", () => Levels.Enemies(EnemyManager.SendingType.ALWAYS, Levels.Raider(EnemyManager.EnemyType.GARGOYLE, 3, 0)), mainAt: -1);
        GameObject first = Manager.GetEnemyInstances()[0];
        Object.Destroy(first);
        Host.Step();
        Manager.OnEmemyDestroy();

        // Slot 0 holds a new object, which then walks to its end on waypoint 0.
        GameObject second = Manager.GetEnemyInstances()[0];
        Assert.True(second != null && second != first);
        Assert.True(Until(() => Levels.Points[0].HasGameObject(second), 8));
        NoErrors();
    }

    [Fact]
    public void ARaidOnASpotWithoutItsBuildingIsSkippedAndABuildingWithoutARuinStandsItsRaid()
    {
        GameObject sawmill = null;
        // Start 3 and end 0, with spurs to 4, 5 and 6 from waypoint 2.
        LoadLevel("0-1-2-3 2-4 2-5 2-6", () =>
        {
            sawmill = Levels.Construction(4, Type.SAWMILL);
            Levels.Construction(6, Type.WINDMILL);
            Levels.Enemies(EnemyManager.SendingType.ON_START,
                Levels.Raider(EnemyManager.EnemyType.BANDIT, 3, 0, Levels.Raid(5, Type.HOVEL), Levels.Raid(6, Type.HOVEL)),
                Levels.Raider(EnemyManager.EnemyType.BEAR, 3, 0, Levels.Raid(4, Type.SAWMILL)));
        }, mainAt: -1);
        GameObject bandit = GameObject.Find("Bandit(Clone)1"), bear = GameObject.Find("Bear(Clone)2");
        bool banditAtEmptySpot = false, bearAtSawmill = false;

        Assert.True(Until(() =>
        {
            // The flags are ORed on every poll, so a pass near a spot at any moment is caught.
            banditAtEmptySpot |= Near(bandit, Levels.Points[5].transform.position) || Near(bandit, Levels.Points[6].transform.position);
            bearAtSawmill |= Near(bear, Levels.Points[4].transform.position);
            return Levels.Points[0].HasGameObject(bandit) && Levels.Points[0].HasGameObject(bear);
        }, 20));
        Assert.False(banditAtEmptySpot);
        Assert.True(bearAtSawmill);
        Assert.True(sawmill != null && Levels.Points[4].HasGameObject(sawmill));
        // The bear left the sawmill's waypoint as it went on.
        Assert.False(Levels.Points[4].HasGameObject(bear));
        NoErrors();
    }
}

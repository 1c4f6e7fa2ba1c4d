/*
 * Drives knight combat through a loaded level: each test builds waypoints with a barrack on 4 and
 * bandits on the given starts, grants soldiers, and clicks an enemy. It then steps frames with
 * Until while checking animation clips, the SOLDIER count and whether objects are destroyed.
 * LevelWithBarrack must run first, since it loads the level and fills both _barrack and the
 * resource store the asserts read. The cases cover one knight and a three-knight enemy, an empty
 * soldier store, and an enemy cut off by a rock. They also cover two queued enemies and a raider
 * stopped on its way.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Res = ResourceManager.ResourceType;
using Type = BuildingManager.ConstructionType;

/// <summary>Knights: a click on an enemy queues a war task, the barrack sends knights that fight
/// and kill it and come back.</summary>
public class KnightTests : LevelFixture
{
    /// <summary>
    /// Set inside the LoadLevel build callback, so it holds a value only after LevelWithBarrack has
    /// run; the barrier test spawns a knight at its position.
    /// </summary>
    private GameObject _barrack;

    /// <summary>A level: main building on 0, the barrack on 4, a bandit waiting on 3 (0-1-2-3, 1-4).</summary>
    private void LevelWithBarrack(int soldiers)
    {
        // The links form a chain 0-1-2-3 from the main building to the bandit, with the barrack
        // branching off waypoint 1; NONE is used here, while the raider test passes ON_START for a
        // bandit that walks.
        LevelWithBarrack(soldiers, "0-1-2-3 1-4", EnemyManager.SendingType.NONE, 3);
    }

    /// <summary>Bandits start on the given waypoints and end on 0; the barrack is on waypoint 4.</summary>
    private void LevelWithBarrack(int soldiers, string links, EnemyManager.SendingType send, params int[] starts)
    {
        // The callback runs while the scene is built, before the briefing is closed; the soldier
        // loop below runs after LoadLevel returns.
        LoadLevel(links, () =>
        {
            _barrack = Levels.Construction(4, Type.BARRACK);
            _barrack.AddComponent<Barrack>();
            // Each start index yields one bandit raider whose target is waypoint 0.
            Levels.Enemies(send, starts.Select(i => Levels.Raider(EnemyManager.EnemyType.BANDIT, i, 0)).ToArray());
        });
        // As the barrack's hire action gives them.
        for (int i = 0; i < soldiers; i++)
        {
            // Both counters rise once per soldier: the knight total and the SOLDIER resource,
            // which the tests watch drop to 0 when knights leave and climb back when they return.
            Store.IncreaseTotalKnights();
            Store.AddResource(Res.SOLDIER, 1);
        }
    }

    [Fact]
    public void AClickedEnemyIsFoughtAndKilledByAKnightWhoThenReturnsToTheBarrack()
    {
        LevelWithBarrack(1);
        GameObject enemy = GameObject.Find("Bandit(Clone)1");

        // The click spawns a knight at once, since the Find right after it succeeds, and takes the
        // one SOLDIER from the store, 1 to 0.
        ClickOn(enemy);
        GameObject knight = GameObject.Find("Soldier(Clone)");
        Assert.NotNull(knight);
        Assert.Equal(0, Store.GetCount(Res.SOLDIER));
        // Until steps frames for at most the given seconds, so 10 bounds the knight's walk from
        // the barrack on 4 through 1 and 2 to the bandit on 3.
        Assert.True(Until(() => Clip(knight).StartsWith("fight_"), 10));
        Assert.Equal("fight_right", Clip(enemy));
        Assert.True(Until(() => Clip(enemy).StartsWith("death_"), 4));
        // After the death clip the object is destroyed, and the enemy manager's first slot then
        // compares equal to null.
        Assert.True(Until(() => enemy == null, 2));
        Assert.True(Manager.GetEnemyInstances()[0] == null);

        // The knight despawns back at the barrack and returns his soldier, so the count goes back
        // to 1.
        Assert.True(Until(() => knight == null, 12));
        Assert.Equal(1, Store.GetCount(Res.SOLDIER));
        NoErrors();
    }

    [Fact]
    public void AnEnemyNeedingThreeKnightsDiesTwoSecondsAfterTheLastHasCome()
    {
        LevelWithBarrack(3);
        GameObject enemy = GameObject.Find("Bandit(Clone)1");
        // WorkerCount 3 makes this bandit need three knights; with three soldiers granted, 0.7
        // seconds is enough for all three to spawn and empty the store.
        enemy.GetComponent<MasterObject>().WorkerCount = 3;

        ClickOn(enemy);
        Run(0.7f);
        GameObject[] knights = GameObject.FindGameObjectsWithTag("Soldier");
        Assert.Equal(3, knights.Length);
        Assert.Equal(0, Store.GetCount(Res.SOLDIER));
        float last = -1, death = -1;
        // The polling lambda records last, the first time all three knights fight, and death, the
        // first frame of the death clip; 14 seconds covers the walk plus the fight.
        Assert.True(Until(() =>
        {
            if (last < 0 && knights.All(k => Clip(k).StartsWith("fight_"))) last = Time.time;
            if (death < 0 && Clip(enemy).StartsWith("death_")) death = Time.time;
            return death > 0;
        }, 14));
        // The enemy must die at least two seconds after the third knight joined: last 6.1 with
        // death 8.2 passes, while death 7.9 fails.
        Assert.True(last > 0 && death - last >= 2f);
        Assert.True(Until(() => enemy == null, 1));
        Assert.True(Until(() => knights.All(k => k == null), 12));
        Assert.Equal(3, Store.GetCount(Res.SOLDIER));
        NoErrors();
    }

    [Fact]
    public void WithoutSoldiersTheWarTaskWaitsQueuedAndNoKnightGoes()
    {
        LevelWithBarrack(0);
        GameObject enemy = GameObject.Find("Bandit(Clone)1");

        ClickOn(enemy);
        // With zero soldiers, three seconds pass without a knight; the enemy stays first in the
        // knight task queue with a check marker, and the log names the shortage.
        Run(3f);
        Assert.Null(GameObject.Find("Soldier(Clone)"));
        Assert.Same(enemy, Selection.GetNextTaskForKnight());
        Assert.Equal("check", MarkerOn(enemy));
        Assert.True(Logged("NOT enough knights"));
    }

    [Fact]
    public void AnEnemyBehindABarrierIsNotQueuedAndCostsNothingAndAKnightWithNoTaskGoesBack()
    {
        LevelWithBarrack(1);
        GameObject enemy = GameObject.Find("Bandit(Clone)1");
        // A price of 5 money on the enemy lets the test prove that a refused click charges
        // nothing.
        enemy.AddComponent<ResourceRequire>().FromDictionary(new System.Collections.Generic.Dictionary<Res, int> { { Res.MONEY, 5 } });
        // A rock on waypoint 2 cuts the only route from 1 to 3, so the click plays SoundWrong and
        // leaves the knight queue empty.
        Levels.Put(Levels.Clickable("Rock", Levels.Constructions, "spot"), 2);
        int money = Store.GetCount(Res.MONEY);

        ClickOn(enemy);
        Assert.True(Played("SoundWrong"));
        Assert.Null(Selection.GetNextTaskForKnight());
        Assert.Equal(money, Store.GetCount(Res.MONEY));

        // As the barrack spawns him, when his task has left the queue.
        GameObject knight = (GameObject)Object.Instantiate(Init.KnightPrefab);
        // A knight placed by hand at the barrack while the queue is empty must turn back and
        // despawn within 8 seconds.
        knight.transform.position = _barrack.transform.position;
        knight.GetComponent<Knight>().GoToNextTask();
        Assert.True(Until(() => knight == null, 8));
        NoErrors();
    }

    [Fact]
    public void OneKnightFightsTheClickedEnemiesInTurnThenComesBack()
    {
        // Link 2-5 adds a second bandit on waypoint 5. Two clicks queue both bandits, and the
        // single soldier kills them in turn. He goes home only afterwards, so there is never a
        // second knight.
        LevelWithBarrack(1, "0-1-2-3 1-4 2-5", EnemyManager.SendingType.NONE, 3, 5);
        GameObject bandit = GameObject.Find("Bandit(Clone)1"), other = GameObject.Find("Bandit(Clone)2");

        ClickOn(bandit);
        ClickOn(other);
        GameObject knight = GameObject.Find("Soldier(Clone)");
        Assert.True(Until(() => bandit == null, 12));
        Assert.True(other != null);
        Assert.True(Until(() => other == null, 10));
        Assert.Single(GameObject.FindGameObjectsWithTag("Soldier"));
        Assert.True(Until(() => knight == null, 12));
        Assert.Equal(1, Store.GetCount(Res.SOLDIER));
        NoErrors();
    }

    [Fact]
    public void ARaiderClickedOnItsWayStopsWhereItIsAndIsKilledThere()
    {
        // ON_START sends the bandit from 6 toward 0 when the level starts, so at the click he is
        // partway along. The stop point must lie right of waypoint 0 and over 50 units short of
        // waypoint 6. The bandit must die exactly there.
        LevelWithBarrack(1, "0-1-2-3-5-6 1-4", EnemyManager.SendingType.ON_START, 6);
        GameObject bandit = GameObject.Find("Bandit(Clone)1");

        ClickOn(bandit);
        Vector3 stopped = bandit.transform.position;
        Assert.True(stopped.x < Levels.Points[6].transform.position.x - 50 && stopped.x > Levels.Points[0].transform.position.x);
        Assert.True(Until(() => bandit.GetComponent<tk2dAnimatedSprite>().clipName.StartsWith("death_"), 14));
        Assert.Equal(stopped, bandit.transform.position);
        NoErrors();
    }
}

/*
 * Checks the workers and the hero sent from the main building. A click on a resource or quest
 * object sends one out, and the store's WORKER or HERO count drops while it is out and comes back
 * when it is home. Out finds them by tag to see who is outside. Further tests cover the queue of
 * clicked tasks, a marked task taken again once workers are free, and the cheer at the level's
 * end.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;

/// <summary>Job 6, workers gather, job 9, the hero's quest tasks, job 13, the revision of marked tasks, and job 14, the end of level celebration.</summary>
public class WorkerTests : LevelFixture
{
    private static GameObject[] Out(string tag) { return GameObject.FindGameObjectsWithTag(tag); }

    [Fact]
    public void AWorkerWalksToTheResourceGathersItAndCarriesItHome()
    {
        GameObject wood = null;
        LoadLevel("0-1-2-3", () => wood = Levels.Resource(3, Res.WOOD, 5, miningTime: 1));
        ClickOn(wood);
        Run(0.5f);
        GameObject worker = Out("Worker").Single();
        // Sending the worker takes one of the two, so the count goes from 2 to 1.
        Assert.Equal(1, Store.GetCount(Res.WORKER));
        Assert.Equal("walk_right", Clip(worker));
        Run(3.4f);
        // About 3.9 s after the click the worker stands at the wood's x and works it.
        Assert.Equal(wood.transform.position.x, worker.transform.position.x, 1);
        Assert.Equal("interact_right", Clip(worker));
        Run(1.2f);
        Assert.Empty(Levels.Points[3].GetGameObjects());               // taken off its waypoint
        Assert.Equal("walk_left", Clip(worker));
        Assert.Equal(10, Store.GetCount(Res.WOOD));              // carried, not yet home
        Run(4);
        Assert.Equal(15, Store.GetCount(Res.WOOD));
        Assert.Contains("text \"+5\"", Host.Describe());
        // The worker is made inactive rather than removed, and it counts as home again.
        Assert.False(worker.active);
        Assert.Equal(2, Store.GetCount(Res.WORKER));
        NoErrors();
    }

    [Fact]
    public void AResourceForTwoWorkersIsWorkedOnlyOnceBothAreThere()
    {
        GameObject stone = null;
        LoadLevel("0-1-2-3", () => stone = Levels.Resource(3, Res.STONE, 4, workers: 2, miningTime: 1));
        ClickOn(stone);
        Run(3.8f);                                               // the first is there, the second not yet
        // Both workers are sent, so none is left, but the work waits for the second one to arrive
        // and the stone keeps its 4 until then.
        Assert.Equal(0, Store.GetCount(Res.WORKER));
        Assert.Equal(new[] { "interact_right", "walk_right" }, Out("Worker").Select(Clip).OrderBy(c => c));
        Run(1);
        Assert.Equal(4, stone.GetComponent<Resource>().Count);   // they work together from now
        Run(7);
        Assert.Equal(4, Store.GetCount(Res.STONE));
        Assert.Equal(2, Store.GetCount(Res.WORKER));
        NoErrors();
    }

    [Fact]
    public void ANotCarriedResourceIsCreditedAtOnce()
    {
        GameObject money = null;
        LoadLevel("0-1-2", () =>
        {
            money = Levels.Resource(2, Res.MONEY, 7, miningTime: 0.5f);
            money.GetComponent<Resource>().NotCarryToHome = true;
        });
        ClickOn(money);
        Run(3.2f);
        // The money is credited when mining ends (30 + 7) while the worker is still walking home.
        Assert.Equal(37, Store.GetCount(Res.MONEY));
        Assert.True(Out("Worker").Length == 1);                  // still on its way home
        NoErrors();
    }

    [Fact]
    public void AWorkerBackHomeTakesTheNextQueuedTask()
    {
        GameObject[] piles = new GameObject[3];
        LoadLevel("0-1-2 1-3 1-4", () =>
        {
            for (int i = 0; i < 3; i++) piles[i] = Levels.Resource(2 + i, Res.WOOD, 1, miningTime: 0.5f);
        });
        foreach (GameObject pile in piles) ClickOn(pile);
        // Two workers take the first two piles, and the third waits in the queue with its check
        // marker.
        Assert.Equal("check", MarkerOn(piles[2]));
        Assert.NotNull(Selection.GetNextTaskForWorker());
        Run(20);
        // All three piles come in (10 + 1 + 1 + 1 = 13) and no worker is left outside.
        Assert.Equal(13, Store.GetCount(Res.WOOD));
        Assert.Empty(Out("Worker"));
        NoErrors();
    }

    [Fact]
    public void TheHeroTakesAQuestWithItsPriceAndComesHome()
    {
        GameObject well = null;
        LoadLevel("0-1-2", () =>
        {
            well = Quest(2);
            well.AddComponent<ResourceRequire>().FromDictionary(new System.Collections.Generic.Dictionary<Res, int> { { Res.WOOD, 3 } });
        });
        Store.AddResource(Res.HERO, 1);
        ClickOn(well);
        // The quest's price is taken on the click: wood goes from 10 - 3 = 7 and the hero leaves
        // the store.
        Assert.Equal(7, Store.GetCount(Res.WOOD));
        Assert.Equal(0, Store.GetCount(Res.HERO));
        Run(3.5f);
        Assert.Contains("OnInteract", well.GetComponent<Recorder>().Got);
        Assert.Contains("OnActionDone", well.GetComponent<Recorder>().Got);
        Run(3);
        Assert.Equal(1, Store.GetCount(Res.HERO));
        Assert.Empty(Out("Hero"));
        // The hero comes back to the store, but the wood spent is not returned.
        Assert.Equal(7, Store.GetCount(Res.WOOD));
        NoErrors();
    }

    /// <summary>A quest object the hero is sent to, on waypoint at.</summary>
    private GameObject Quest(int at)
    {
        // Makes a clickable object on waypoint at into a quest through MasterObject with a short
        // mining time, and the recorder keeps the messages the hero sends it.
        GameObject well = Levels.Put(Levels.Clickable("Well" + at, Levels.Constructions, "spot"), at);
        MasterObject quest = well.AddComponent<MasterObject>();
        quest.IsQuest = true;
        quest.miningTime = 0.5f;
        well.AddComponent<Recorder>();
        return well;
    }

    [Fact]
    public void QuestsClickedWhileTheHeroIsOutAreDoneInTurn()
    {
        GameObject first = null, second = null, third = null;
        LoadLevel("0-1-2 1-3 1-4", () => { first = Quest(2); second = Quest(3); third = Quest(4); });
        Store.AddResource(Res.HERO, 1);
        // Quests clicked while the hero is out are done in turn: the second while it walks to the
        // first, the third while it walks home.
        ClickOn(first);
        ClickOn(second);                                         // while it walks to the first
        Run(8.5f);
        ClickOn(third);                                          // while it walks home
        Run(15);
        Assert.All(new[] { first, second, third }, q => Assert.Contains("OnInteract", q.GetComponent<Recorder>().Got));
        Assert.Equal(1, Store.GetCount(Res.HERO));
        Assert.Empty(Out("Hero"));
        NoErrors();
    }

    [Fact]
    public void OnceAllWorkersAreHomeAMarkedTaskOutOfTheQueueIsTakenAgain()
    {
        GameObject stone = null, wood = null;
        LoadLevel("0-1-2-3 1-4", () =>
        {
            stone = Levels.Resource(3, Res.STONE, 4, workers: 2, miningTime: 1);
            wood = Levels.Resource(4, Res.WOOD, 5, miningTime: 0.5f);
        });
        ClickOn(stone);
        Run(1);
        ClickOn(wood);                                           // no worker is free for it
        // The wood leaves the queue but stays marked, and once both workers are home from the
        // stone, one goes out for it.
        Selection.RemoveFromQueue(wood, false);                  // out of the queue, still marked
        Assert.Equal("check", MarkerOn(wood));
        Run(11);
        Assert.Equal(4, Store.GetCount(Res.STONE));
        // One worker is out for the wood, so the count is 1, and 8 s later wood is 10 + 5 = 15.
        Assert.Equal(1, Store.GetCount(Res.WORKER));             // one went out for it once both were home
        Run(8);
        Assert.Equal(15, Store.GetCount(Res.WOOD));
        NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AtTheLevelsEndTheWorkersCheerOnFreeWaypointsOrAtTheEndPointWithTheHero(bool endPoint)
    {
        LoadLevel("0-1-2-3 1-4", () =>
        {
            ProfileSystem.GetInstance().AddProfile("Ann");
            Levels.Resource(1, Res.WOOD, 5);
            // Without an end point the workers cheer on free waypoints from index 2 on. With one,
            // waypoint 4 is named WayPointEnd and returnToMain is off, so the hero stays there
            // too.
            if (!endPoint) return;
            Levels.Points[4].name = "WayPointEnd";
            Levels.Main.GetComponent<MainBuilding>().returnToMain = false;
        });
        // Ends the level directly, and 7 s later both workers stand at a target with the happiness
        // clip and the salute sound has played.
        TaskManager.GetInstance().FinishLevel();
        Run(7);
        WayPoint[] to = endPoint ? new[] { Levels.Points[4] } : Levels.Points.Skip(2).ToArray();
        Assert.Equal(2, Out("Worker").Length);
        Assert.All(Out("Worker"), w => Assert.True(to.Any(p => Near(w, p.transform.position)) && Clip(w) == "happiness"));
        Assert.Equal(endPoint, Out("Hero").Any(h => Near(h, Levels.Points[4].transform.position)));
        Assert.True(Played("SoundSalut"));
        NoErrors();
    }
}

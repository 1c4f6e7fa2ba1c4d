/*
 * Drives construction on a level through its action icons: building a hovel on a spot, improving
 * and destroying it, and hiring workers at the main building and soldiers at a barrack. Each test
 * loads a small level of linked waypoints, clicks an icon with ClickOn and runs time while a
 * worker goes and works. It then checks the store counts, the icons and their prices, and which
 * objects sit at the waypoint.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;
using Kind = BuildingManager.ConstructionType;

/// <summary>Job 7, build, improve and destruct, and job 8, hiring workers and soldiers.</summary>
public class BuildingTests : LevelFixture
{
    /// <summary>
    /// Loads a three-point level with a build spot at point 2, clicks its build icon and runs six
    /// seconds so the finished hovel can be found; the spot is handed back through the out
    /// parameter.
    /// </summary>
    private GameObject BuildHovel(out GameObject spot)
    {
        GameObject s = null;
        LoadLevel("0-1-2", () => s = Levels.Spawn("Constructions/SPOT_BUILDS", 2));
        spot = s;
        ClickOn(Icon(spot, "build"));
        Run(6);
        return GameObject.Find("HOVEL(Clone)");
    }

    [Fact]
    public void ABuildTurnsTheSpotIntoAHovel()
    {
        GameObject spot = null;
        LoadLevel("0-1-2", () => spot = Levels.Spawn("Constructions/SPOT_BUILDS", 2));
        ClickOn(Icon(spot, "build"));
        // The build's price takes all the wood the level starts with.
        Assert.Equal(0, Store.GetCount(Res.WOOD));
        Run(3.5f);                                               // the worker is there and works
        Assert.True(spot.transform.Find("Build").gameObject.active);
        Assert.Contains("ProgressBar", Host.Describe());
        Run(2.5f);
        GameObject hovel = GameObject.Find("HOVEL(Clone)");
        Assert.NotNull(hovel);
        // The hovel takes the spot's place at point 2 while the spot is only deactivated, which
        // lets a destruct bring it back.
        Assert.False(spot.active);
        Assert.Same(Levels.Points[2], PathManager.GetInstance().FindGameObjectWayPoint(hovel));
        Assert.Equal(new[] { "improve", "destruct" }, Icons(hovel).Select(i => i.GetComponent<tk2dSprite>().spriteName));
        Assert.DoesNotContain("ProgressBar", Host.Describe());
        NoErrors();
    }

    [Fact]
    public void AnImproveRaisesTheLevelAndThePrice()
    {
        GameObject spot;
        GameObject hovel = BuildHovel(out spot);
        Store.AddResource(Res.WOOD, 4);
        // The 4 wood added is exactly the first improve's price, so the click empties the store
        // again; at level 2 the price rises to 8.
        Assert.Equal(4, Price(Icon(hovel, "improve"), Res.WOOD));
        ClickOn(Icon(hovel, "improve"));
        Assert.Equal(0, Store.GetCount(Res.WOOD));
        Run(6);
        Assert.Equal(2, hovel.GetComponent<BaseBehaviour>().UpgradeLevel);
        Assert.Equal(8, Price(Icon(hovel, "improve"), Res.WOOD));
        Assert.False(hovel.GetComponent<BaseBehaviour>().IsObjectLocked());
        NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ADestructBringsTheSpotBackAndRefundsAPartOfThePrice(bool hovelListedFirst)
    {
        GameObject spot;
        GameObject hovel = BuildHovel(out spot);
        Run(4);
        if (hovelListedFirst)
        {
            // Detaching and reattaching the spot reorders the objects listed at point 2, so the
            // destruct is tried with either object listed first.
            Levels.Points[2].DetachGameObject(spot);
            Levels.Points[2].AttachGameObject(spot);
        }
        ClickOn(Icon(hovel, "destruct"));
        Run(8);
        Assert.True(hovel == null);
        Assert.True(spot.active);
        Assert.Equal(3, Store.GetCount(Res.WOOD));               // 30 per cent of 10
        // Apart from icon buttons and empty entries, only the spot is left at point 2.
        Assert.Equal(new[] { spot }, Levels.Points[2].GetGameObjects().Where(g => g != null && g.GetComponent<IconButton>() == null));
        Assert.True(Icon(spot, "build").active);             // it can be built on again
        Assert.False(spot.transform.Find("Build").gameObject.active);
        NoErrors();
    }

    [Fact]
    public void TheHireIconAddsAWorkerAtTheNextTiersPriceAndHidesPastItsLimit()
    {
        LoadLevel("0-1");
        Store.AddResource(Res.FOOD, 20);
        // Hire prices rise one tier per hire: 35 food left after adding 20 means the first hire
        // cost 5, the next two cost 10 and 15 and leave 10, and past 5 workers the icon is gone.
        GameObject hire = Icon(Levels.Main, "hire_worker");
        ClickOn(hire);
        Assert.Equal(35, Store.GetCount(Res.FOOD));
        Run(2);
        Assert.Contains("ProgressBar", Host.Describe());
        Run(2.5f);
        Assert.Equal(3, Store.GetCount(Res.WORKER));
        Assert.Equal(3, Store.GetCount(Res.TOTAL_WORKER));
        Assert.Equal(10, Price(Icon(Levels.Main, "hire_worker"), Res.FOOD));

        ClickOn(Icon(Levels.Main, "hire_worker"));
        Run(4.5f);
        ClickOn(Icon(Levels.Main, "hire_worker"));
        Run(4.5f);
        Assert.Equal(5, Store.GetCount(Res.WORKER));
        Assert.Equal(10, Store.GetCount(Res.FOOD));
        Assert.Empty(Icons(Levels.Main));
        Assert.Empty(BaseBehaviour.GetBaseBehaviour(Levels.Main).GetIconButtons());
        NoErrors();
    }

    private GameObject Barrack(int at)
    {
        // A construction at the given point whose one hire action yields a soldier; the added
        // Barrack component makes it a barrack.
        GameObject barrack = Levels.Construction(at, Kind.BARRACK, Levels.Action<SellBuyAction>("actions.hire", Kind.DEFAULT, "hire_soldier",
            new Dictionary<Res, int> { { Res.SOLDIER, 1 } }));
        barrack.AddComponent<Barrack>();
        return barrack;
    }

    [Fact]
    public void TheBarracksIconAddsASoldierWhoFightsAWarTarget()
    {
        GameObject barrack = null, bandit = null;
        LoadLevel("0-1-2 1-3", () =>
        {
            barrack = Barrack(2);
            bandit = Levels.Spawn("Enemies/Bandit", 3);
        });
        // The level's 30 money pays 10 for the first soldier, leaving 20, and the next soldier
        // costs 20.
        Assert.Equal(10, Price(Icon(barrack, "hire_soldier"), Res.MONEY));
        ClickOn(Icon(barrack, "hire_soldier"));
        Run(4.5f);
        Assert.Equal(1, Store.GetCount(Res.SOLDIER));
        Assert.Equal(20, Store.GetCount(Res.MONEY));
        Assert.Equal(20, Price(Icon(barrack, "hire_soldier"), Res.MONEY));

        // Clicking the bandit sends the waiting soldier out, so the soldier count drops to 0 and a
        // Soldier clone enters the scene.
        ClickOn(bandit);
        Assert.Equal("check", MarkerOn(bandit));
        Run(0.5f);
        Assert.Equal(0, Store.GetCount(Res.SOLDIER));
        Assert.NotNull(GameObject.Find("Soldier(Clone)"));
        NoErrors();
    }

    [Fact]
    public void NoSoldierIsHiredWithoutAPathToTheBarrack()
    {
        GameObject barrack = null;
        LoadLevel("0-1-2", () =>
        {
            // A rock at point 1, the middle of the chain 0-1-2, blocks the way to the barrack, so
            // the hire is refused with a cross and the 30 money stays.
            Levels.Put(Levels.Clickable("Rock", Levels.Constructions, "spot"), 1);
            barrack = Barrack(2);
        });
        GameObject hire = Icon(barrack, "hire_soldier");
        ClickOn(hire);
        Assert.Equal("cross", MarkerOn(hire));
        Run(4.5f);
        Assert.Equal(0, Store.GetCount(Res.SOLDIER));
        Assert.Equal(30, Store.GetCount(Res.MONEY));
        NoErrors();
    }
}

/*
 * Checks the resource store and the main building's view of it, resource emitters, and resources
 * that credit at once or behave specially. The main building reads and writes the same counts as
 * the store, so a change made through one shows in the other. A level loaded under a configured
 * name starts from that config, while level99 falls back to two workers and 1000 of each other
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Res = ResourceManager.ResourceType;
using Kind = BuildingManager.ConstructionType;

/// <summary>Job 2, the resource store, job 10, resource emitters, and job 11, instant and special resources.</summary>
public class ResourceTests : LevelFixture
{
    [Fact]
    public void TheStoreStartsWithTheLevelsConfigAndTheMainBuildingAgrees()
    {
        LoadLevel("0-1");
        // Select maps each type to its count in order: worker 2, food 20, wood 10, money 30, stone
        // 0.
        Assert.Equal(new[] { 2, 20, 10, 30, 0 }, new[] { Res.WORKER, Res.FOOD, Res.WOOD, Res.MONEY, Res.STONE }.Select(Store.GetCount));
        Assert.Equal(2, Store.GetCount(Res.TOTAL_WORKER));

        // These are taken through the main building and seen in the store: wood 10 - 4 = 6 and
        // food 20 - 5 = 15.
        Building.GetResources(new Dictionary<Res, int> { { Res.WOOD, 4 }, { Res.FOOD, 5 } });
        Building.AddResource(Res.STONE, 3);
        Assert.Equal(6, Building.GetResourceCount(Res.WOOD));
        Assert.Equal(15, Store.GetCount(Res.FOOD));
        Assert.True(Building.HasResources(new Dictionary<Res, int> { { Res.WOOD, 6 }, { Res.STONE, 3 } }));
        // Stone is 3 after the add, so asking for 4 fails even though the wood part is met.
        Assert.False(Building.HasResources(new Dictionary<Res, int> { { Res.WOOD, 6 }, { Res.STONE, 4 } }));
        NoErrors();
    }

    [Fact]
    public void ShortAmountsWorkersAndArtefactsAreNotTaken()
    {
        LoadLevel("0-1");
        Store.AddResource(Res.AX, 1);
        // None of the three counts moves; 31 money is one more than the 30 held.
        Building.GetResources(new Dictionary<Res, int> { { Res.MONEY, 31 }, { Res.WORKER, 1 }, { Res.AX, 1 } });
        Assert.Equal(30, Store.GetCount(Res.MONEY));
        Assert.Equal(2, Store.GetCount(Res.WORKER));
        Assert.Equal(1, Store.GetCount(Res.AX));
    }

    [Fact]
    public void ALevelWithoutConfigStartsWithTwoWorkersAndAThousandOfEach()
    {
        LoadLevel("0-1", name: "level99");
        Assert.Equal(new[] { 2, 1000, 1000, 1000, 1000 }, new[] { Res.WORKER, Res.FOOD, Res.WOOD, Res.MONEY, Res.STONE }.Select(Store.GetCount));
    }

    [Fact]
    public void AnEmitterMakesItsResourceAndTheNextOnceItIsTaken()
    {
        ResourceEmitter emitter = null;
        LoadLevel("0-1-2", () =>
        {
            GameObject mill = Levels.Construction(2, Kind.WINDMILL);
            mill.transform.position += new Vector3(0, 100, 0);      // it stands behind its waypoint
            GameObject part = new GameObject("building_animation");
            part.transform.parent = mill.transform;
            part.AddComponent<tk2dAnimatedSprite>().anim = Levels.Load<tk2dSpriteAnimation>("Constructions/EmitterAnimation");
            emitter = mill.AddComponent<ResourceEmitter>();
            emitter.type = Res.FOOD;
            emitter.amount = 3;
        });
        // After one second the emitter has made 3 food on waypoint 2. Only x is compared because
        // the mill stands 100 above its waypoint.
        Run(1);
        GameObject food = emitter.GetEmmitedResource();
        Assert.Equal(3, food.GetComponent<Resource>().Count);
        Assert.Same(Levels.Points[2], PathManager.GetInstance().FindGameObjectWayPoint(food));
        Assert.Equal(Levels.Points[2].transform.position.x, food.transform.position.x, 1);
        Assert.Equal("idle_building", emitter.transform.Find("building_animation").GetComponent<tk2dAnimatedSprite>().clipName);

        ClickOn(food);
        // A worker takes the food home (20 + 3 = 23). The emitter then starts its next cycle, with
        // its progress bar partly filled and no resource out until 10 s later.
        Run(8);
        Assert.True(food == null);
        Assert.Equal(23, Store.GetCount(Res.FOOD));
        Assert.Equal("moving_day", emitter.transform.Find("building_animation").GetComponent<tk2dAnimatedSprite>().clipName);
        Assert.Null(emitter.GetEmmitedResource());
        Assert.InRange(emitter.GetProgressBar().transform.Find("Fill").GetComponent<tk2dSprite>().ProgressValue, 0.01f, 0.5f);
        Run(10);
        Assert.NotNull(emitter.GetEmmitedResource());
        NoErrors();
    }

    [Fact]
    public void InstantResourcesCreditAtOnceTheGoblinTakesItsTimeOffAndTheTreeLeavesItsStumpAndDust()
    {
        GameObject coins = null, goblin = null, tree = null;
        LoadLevel("0-1-2 0-3 0-4", () =>
        {
            coins = Levels.Resource(4, Res.MONEY, 7);
            // Credited on the click without sending a worker: money goes to 30 + 7 = 37 and the
            // workers stay at 2.
            coins.GetComponent<Resource>().CollectImmediatly = true;
            goblin = Levels.Resource(2, Res.TIME, 30);
            goblin.GetComponent<Resource>().actName = "resource.act.goblin";
            goblin.AddComponent<Goblin>();
            tree = Levels.Resource(3, Res.WOOD, 5, miningTime: 1);
            tree.AddComponent<Tree>();
            tree.AddComponent<DustResource>();
            Levels.Sprite<tk2dSprite>(Levels.Child(tree, "Dust"), "Effects/EffectsCollection", "dust");
        });
        tk2dSprite gold = ActionMenu.GetInstance().transform.Find("Progress_gold").GetComponent<tk2dSprite>();
        // The clock reads (1 - scale.x) × 360 seconds off the gold progress sprite, so a scale of
        // 0.9 reads 36. It holds play time plus any pending goblin time.
        System.Func<float> clock = () => (1 - gold.scale.x) * 360;
        Assert.InRange(clock(), 30, 32);                         // the goblin's time is on the clock
        ClickOn(coins);
        Assert.Equal(37, Store.GetCount(Res.MONEY));
        Assert.Equal(2, Store.GetCount(Res.WORKER));
        Run(0.1f);
        Assert.True(coins == null);

        ClickOn(goblin);
        ClickOn(tree);
        Run(4);
        // The tree's Dust child turns on while the tree is worked, and 1.5 s later a CuttedTree
        // clone stands at the tree's x.
        Assert.True(tree.transform.Find("Dust").gameObject.active);
        Assert.InRange(clock(), 5, 7);                           // the goblin is caught: its 30 s are off
        Run(1.5f);
        Assert.Equal(tree.transform.position.x, GameObject.Find("CuttedTree(Clone)").transform.position.x);
        Run(3);
        Assert.True(goblin == null && tree == null);
        Assert.InRange(clock(), 9.5f, 11);
        NoErrors();
    }
}

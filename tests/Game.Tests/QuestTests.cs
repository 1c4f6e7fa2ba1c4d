/*
 * Checks quest characters. Each test builds a small level through LoadLevel, whose callback places
 * NPCs, their TaskNpc components, resources and task groups. The test then drives the level with
 * ClickOn, Run and SkipTalk and reads spoken lines, store counts, completion flags and removed
 * objects. Some tests call a task's Do, or the elder's active task, directly and skip the hero's
 * walk, to see what each task changes on its own. The With and Trader helpers build the named
 * objects and the resource lists that those tasks act on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;
using Kind = BuildingManager.ConstructionType;

/// <summary>NPC quests: the hero reaching a quest character runs its active TaskNpc.</summary>
public class QuestTests : LevelFixture
{
    [Fact]
    public void TheHeroTalksTheOgreOffTheRoadWhichCompletesTheGoalAndCallsTheTutorial()
    {
        // Declared outside the setup callback so that the callback can fill them and the
        // assertions can read them once LoadLevel returns.
        Ogr1 ogr = null;
        TaskNpcCompleter goal = null;
        GameObject wood = null;
        LoadLevel("0-1-2-3 1-4", () =>
        {
            ogr = Levels.Npc<Ogr1>("Ogr", new[] { "level1.npc.ogr" }, "level1.hero.ogr");
            // Index 0 picks the one tutorial task given to Levels.Tutorial below, the one aimed at
            // the wood, and the arrow check after the talk depends on it.
            ogr.indexTutorialTask = 0;
            Levels.Put(ogr.gameObject, 2);
            ogr.gameObject.AddComponent<BotBehaviour>().walkAnimPrefix = "walk_";
            // After its talk the ogre walks toward waypoint 3 and is removed there, which the last
            // null check waits for.
            ogr.gameObject.AddComponent<EscapeNPC>().endPoint = Levels.Points[3];
            goal = Levels.Atom<TaskNpcCompleter>("Atom1", "level1.goal.4");
            // Links the goal to the ogre: the ogre's completion completes and removes the goal,
            // and Group2 then becomes the current group.
            goal.npc = ogr.gameObject.AddComponent<TaskCompleterObject>();
            Levels.Tasks(Levels.Group("Group1", goal), Levels.Group("Group2", Levels.Atom<TaskAtom>("Atom1", "level1.goal.1")));
            wood = Levels.Resource(4, Res.WOOD, 5);
            LevelPlay.Frame();
            Levels.Tutorial(Levels.Task("level1.tutorial.1:wood"));
        });
        SkipTalk();
        Store.AddResource(Res.HERO, 1);

        // The click sends the hero added just above to the ogre on waypoint 2, and four seconds
        // cover the walk and the first line of talk.
        ClickOn(ogr.gameObject);
        Run(4f);
        Assert.Equal("left _elder_1: Grr. This is my road. Go around.", LevelPlay.Said());
        Assert.True(ogr.completed);
        Assert.False(Levels.Points[2].HasGameObject(ogr.gameObject));
        // The == operator is used because Unity reports a destroyed object as equal to null while
        // the C# reference is still set, so Assert.Null would not see the removal.
        Assert.True(goal == null);
        Assert.Contains("Atom1: text \"Gather wood\"", Host.Describe());

        // After the talk, the tutorial task the quest names points at the wood.
        for (int i = 0; i < 3; i++) SkipTalk();
        Run(1f);
        Assert.NotNull(wood.transform.Find("TutorialArrow(Clone)"));
        Run(3f);
        Assert.True(ogr == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InLevel2EachVisitOfTheHeroCarriesOutTheEldersNextTask()
    {
        // Level2 comes from its own scene rather than from a LoadLevel callback, so it is loaded
        // by name, and one step lets its objects start before the briefing is closed.
        Levels.Register();
        Host.LoadScene("level2");
        Host.Step();
        CloseBriefing();
        SkipTalk();
        BaseNpc elder = GameObject.Find("Elder").GetComponent<BaseNpc>();

        // The first visit only gives the elder's talk; the second visit carries out the next task,
        // after which two tasks count as completed and the ringleader is gone.
        ClickOn(elder.gameObject);
        Run(3f);
        Assert.Equal("left _elder_1: An ogre sits on the east road. Will you talk him away?", LevelPlay.Said());
        SkipTalk();
        SkipTalk();
        Run(4f);
        ClickOn(elder.gameObject);
        Run(5f);
        Assert.Equal(2, elder.tasks.Count(t => t.completed));
        Assert.Null(GameObject.Find("BanditRingleader"));
        NoErrors();
    }

    /// <summary>A scene object by name, with a hidden child when asked, or a looping clip.</summary>
    private static GameObject With(string name, string child = null, bool flows = false)
    {
        GameObject go = new GameObject(name);
        // The child starts inactive so that a task which turns it on can be checked through
        // transform.Find by the same name.
        if (child != null) new GameObject(child) { active = false }.transform.parent = go.transform;
        // The clip loops under the name flow, so animation.isPlaying stays true once a task plays
        // it.
        if (flows) go.AddComponent<Animation>().AddClip(new AnimationClip { name = "flow", wrapMode = WrapMode.Loop }, "flow");
        return go;
    }

    [Fact]
    public void OneVisitAfterAnotherTheElderCarriesOutEachOpenTaskOnTheObjectsItNames()
    {
        BaseNpc elder = null;
        Recorder mason = null;
        GameObject field = null, mine = null, powder = null, water = null, canal = null;
        LoadLevel("0-1", () =>
        {
            // The NPC comes with its RemoveFog task in the list, and the four added here make five
            // tasks, which the loop of five visits completes one at a time.
            elder = Levels.Npc<RemoveFog>("Elder", new string[0]).GetComponent<BaseNpc>();
            foreach (System.Type t in new[] { typeof(OpenField), typeof(FixMine), typeof(GivePowder), typeof(BuildDum) })
                elder.tasks.Add((TaskNpc)elder.gameObject.AddComponent(t));
            // A task sends Act to this object by its name, and the recorder keeps it for the check
            // that exactly one Act arrived.
            mason = new GameObject("Stonemanson").AddComponent<Recorder>();
            field = With("Field", "Marker");
            mine = With("Mine", "Marker");
            // Both start hidden, so a task has to turn on each object and its Marker child.
            field.active = mine.active = false;
            powder = With("PowderBags");
            powder.transform.position = new Vector3(100, 50, 0);
            water = With("WaterParticlesLevel9", null, true);
            water.AddComponent<ParticleEmitter>().emit = false;
            With("WaterfallLevel9", null, true);
            With("LakeSprite", null, true);
            canal = With("CanalGround", "canal_water_sprite");
            canal.transform.Find("canal_water_sprite").gameObject.AddComponent<tk2dSprite>();
        });

        for (int visit = 1; visit <= 5; visit++)
        {
            // GetActiveTask returns an open task and Do runs it at once, without the hero walking
            // there; each call adds exactly one completed task.
            elder.GetActiveTask().Do();
            Assert.Equal(visit, elder.tasks.Count(t => t.completed));
        }
        Assert.Null(elder.GetActiveTask());
        Assert.Equal(new[] { "Act" }, mason.Got);
        Assert.True(field.active && field.transform.Find("Marker").gameObject.active && mine.active && mine.transform.Find("Marker").gameObject.active);
        Assert.Equal(new Vector3(100, 50, -30), powder.transform.position);
        // The dam is a clone that a task places at a fixed position; the test does not create it.
        GameObject dam = GameObject.Find("DumpFixStone(Clone)");
        Assert.Equal(new Vector3(450, -76, -20), dam.transform.position);
        Assert.True(water.particleEmitter.emit && water.animation.isPlaying && GameObject.Find("LakeSprite").animation.isPlaying);
        Assert.True(canal.transform.Find("canal_water_sprite").gameObject.active);
        Assert.Equal(2, Object.FindObjectsOfType(typeof(ParticleEmitter)).Count(p => p.name == "BuildingEmit(Clone)"));
        // The dam sprite fades in: 0.6 s later its alpha is at least 0.9.
        Run(0.6f);
        Assert.InRange(dam.GetComponent<tk2dSprite>().color.a, 0.9f, 1f);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Builds an NPC task of type T whose ResourceRequire holds wants, the amounts the task checks
    /// against the store.
    /// </summary>
    private static T Trader<T>(string name, Dictionary<Res, int> wants) where T : TaskNpc
    {
        T task = Levels.Npc<T>(name, new string[0]);
        task.gameObject.AddComponent<ResourceRequire>().FromDictionary(wants);
        return task;
    }

    [Fact]
    public void TradingQuestsTakeAndGiveOnlyWhenTheVillageHasWhatTheyAsk()
    {
        ExchangeResources trade = null;
        MonkTakeCristal monk = null;
        SeamaidGetArtefact seamaid = null;
        GameObject monkBody = null, ball = null;
        LoadLevel("0-1-2", () =>
        {
            trade = Trader<ExchangeResources>("Trader", new Dictionary<Res, int> { { Res.FOOD, 5 } });
            trade.gameObject.AddComponent<ResourceGiver>().FromDictionary(new Dictionary<Res, int> { { Res.CRYSTAL, 1 } });
            monk = Trader<MonkTakeCristal>("MonkQuest", new Dictionary<Res, int> { { Res.CRYSTAL, 1 }, { Res.MONEY, 20 } });
            monkBody = Levels.Put(new GameObject("Monk"), 2);
            seamaid = Trader<SeamaidGetArtefact>("Seamaid", new Dictionary<Res, int> { { Res.FOOD, 10 } });
            ball = new GameObject("Magic_ball");
        });

        // Level 1 starts with 20 food, 30 money and no crystal.
        seamaid.Do();
        // The monk needs 1 crystal and 20 money; without a crystal it fails and the 30 money stay.
        monk.Do();
        Assert.False(monk.completed);
        Assert.Equal(30, Store.GetCount(Res.MONEY));
        // The trade takes 5 food and gives 1 crystal, so food goes from 20 to 15.
        trade.Do();
        Assert.True(trade.completed);
        Assert.Equal(15, Store.GetCount(Res.FOOD));
        // With the crystal in the store, the monk takes it and 20 money: crystal goes from 1 to 0
        // and money from 30 to 10, and the monk's body leaves waypoint 2.
        monk.Do();
        Assert.True(monk.completed);
        Assert.Equal(0, Store.GetCount(Res.CRYSTAL));
        Assert.Equal(10, Store.GetCount(Res.MONEY));
        Assert.False(Levels.Points[2].HasGameObject(monkBody));
        // The sea maid only looks at the food: none is taken.
        Assert.True(seamaid.completed);
        Assert.Equal(15, Store.GetCount(Res.FOOD));
        Assert.Equal(-30f, ball.transform.position.z);
        Assert.NotNull(GameObject.Find("StarTrack(Clone)"));
        // Reset so the sea maid can be tried again: taking 10 leaves 5 food, below its 10, so it
        // stays open.
        seamaid.completed = false;
        Building.GetResource(Res.FOOD, 10);
        seamaid.Do();
        Assert.False(seamaid.completed);
    }

    [Fact]
    public void TheRingleaderCallsHisBanditsHomeAndLeaves()
    {
        BanditRingleader boss = null;
        LoadLevel("0-1-2-3 2-4", () =>
        {
            Levels.Construction(3, Kind.HOVEL);
            // The bandit's home is waypoint 4 and it raids the hovel on 3, so the first wait
            // checks that it has left home before the boss is asked.
            Levels.Enemies(EnemyManager.SendingType.ON_START, Levels.Raider(EnemyManager.EnemyType.BANDIT, 4, 1, Levels.Raid(3, Kind.HOVEL)));
            boss = Levels.Npc<BanditRingleader>("BanditRingleader", new string[0]);
        });
        GameObject bandit = GameObject.Find("Bandit(Clone)1");
        Vector3 home = Levels.Points[4].transform.position;
        Assert.True(Until(() => !Near(bandit, home, 30), 5f));

        // Do completes at once and sets sending to NONE; the bandit then walks back to waypoint 4
        // and the boss object is removed.
        boss.Do();
        Assert.True(boss.completed);
        Assert.Equal(EnemyManager.SendingType.NONE, Manager.SendType);
        // Units stop within 50 of a waypoint.
        Assert.True(Until(() => Near(bandit, home, 50), 10f));
        Assert.True(boss == null);
    }
}

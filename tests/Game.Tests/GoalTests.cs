using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Xunit.Abstractions;
using Res = ResourceManager.ResourceType;

/// <summary>
/// The parts of a level scene that the goals, briefing, HUD, dialogs and tutorial need, built in
/// code inside LevelFixture.LoadLevel's build: the TaskManager with its groups and atoms, the HUD
/// (ActionMenu), the DialogManager with its "Dialog" object and the TutorialManager.
/// </summary>
internal static class LevelPlay
{
    private static T Load<T>(string path) where T : Component
    {
        return ((GameObject)Resources.Load(path)).GetComponent<T>();
    }

    /// <summary>The TaskManager holding the groups (children named Group1, Group2 ...).</summary>
    public static TaskManager Tasks(params GameObject[] groups)
    {
        GameObject go = new GameObject("TaskManager");
        foreach (GameObject g in groups) g.transform.parent = go.transform;
        return go.AddComponent<TaskManager>();
    }

    public static GameObject Group(string name, params TaskAtom[] atoms)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<TaskGroup>();
        foreach (TaskAtom a in atoms) a.transform.parent = go.transform;
        return go;
    }

    /// <summary>A goal line: its text and the open/done mark beside it.</summary>
    public static T Atom<T>(string name, string description) where T : TaskAtom
    {
        GameObject go = new GameObject(name);
        go.AddComponent<tk2dTextMesh>();
        GameObject state = new GameObject("state");
        state.transform.parent = go.transform;
        state.transform.localPosition = new Vector3(-20, -10, 0);
        tk2dAnimatedSprite mark = state.AddComponent<tk2dAnimatedSprite>();
        mark.collection = Load<tk2dSpriteCollectionData>("UI/Game/TaskCollection");
        mark.anim = Load<tk2dSpriteAnimation>("UI/Game/TaskAnimation");
        mark.spriteId = 0;
        T atom = go.AddComponent<T>();
        atom.Description = description;
        return atom;
    }

    /// <summary>The HUD under an anchor at the top of the screen (ActionMenu puts itself 710 below
    /// it): level name, the three medal bars with the two mini medals (at the ids the final
    /// briefing shows), the menu button and the tutorial switch, wired to ActionMenu.</summary>
    public static ActionMenu Hud()
    {
        GameObject anchor = new GameObject("Hud");
        anchor.transform.position = new Vector3(0, 380, -50);
        GameObject go = new GameObject("ActionMenu");
        go.transform.parent = anchor.transform;
        tk2dSpriteCollectionData bars = Load<tk2dSpriteCollectionData>("UI/Game/ProgressBarCollection");
        tk2dSpriteCollectionData medals = Load<tk2dSpriteCollectionData>("UI/Briefing/BriefingCollection");
        foreach (string bar in new[] { "Progress_gold", "Progress_silver", "Progress_bronze" })
            Child(go, bar, bars, "progress_fill");
        Child(go, "medal_mini_gold", medals, "gold_medal");
        Child(go, "medal_mini_silver", medals, "silver_medal");
        Child(go, "LevelName", null, null).AddComponent<tk2dTextMesh>().transform.localPosition = new Vector3(-100, 60, -1);
        Button(Child(go, "Button", medals, "button"), go, "ShowMenu");
        GameObject tutorial = Button(Child(go, "Button_s", medals, "button"), go, "SwitchTutorial");
        Child(tutorial, "text", null, null).AddComponent<tk2dTextMesh>();
        return go.AddComponent<ActionMenu>();
    }

    private static GameObject Child(GameObject parent, string name, tk2dSpriteCollectionData collection, string sprite)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        if (collection != null)
        {
            tk2dSprite s = go.AddComponent<tk2dSprite>();
            s.collection = collection;
            s.spriteId = collection.spriteDefinitions.ToList().FindIndex(d => d.name == sprite);
        }
        return go;
    }

    private static GameObject Button(GameObject go, GameObject target, string message)
    {
        go.AddComponent<BoxCollider>().size = new Vector3(200, 60, 1);
        tk2dButton b = go.AddComponent<tk2dButton>();
        b.targetObject = target;
        b.messageName = message;
        return go;
    }

    /// <summary>A quest character: a clickable animated sprite the hero is sent to (MasterObject
    /// IsQuest), its BaseNpc with the elder's portrait, and its task T with its lines.</summary>
    public static T Npc<T>(string name, string[] npcTexts, params string[] heroTexts) where T : TaskNpc
    {
        GameObject go = new GameObject(name);
        tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
        sprite.collection = Load<tk2dSpriteCollectionData>("Units/NpcCollection");
        sprite.anim = Load<tk2dSpriteAnimation>("Units/NpcAnimation");
        sprite.spriteId = 0;
        go.AddComponent<BoxCollider>().size = new Vector3(60, 90, 1);
        go.AddComponent<MasterObject>().IsQuest = true;
        BaseBehaviour bb = go.AddComponent<BaseBehaviour>();
        bb.actions = new BaseAction[0];
        bb.useDefaultAct = true;
        BaseNpc npc = go.AddComponent<BaseNpc>();
        npc.portretSprite = "_elder_1";
        T task = go.AddComponent<T>();
        task.npcTexts = npcTexts;
        task.heroTexts = heroTexts;
        task.isNpcTalkFirst = true;
        npc.tasks.Add(task);
        return task;
    }

    /// <summary>The speech bubbles' manager, enabled, with the scene's "Dialog" object.</summary>
    public static DialogManager Dialogs()
    {
        new GameObject("Dialog").AddComponent<Dialog>();
        GameObject go = new GameObject("DialogManager");
        go.active = false;
        DialogManager dm = go.AddComponent<DialogManager>();
        dm.IsEnabled = true;
        dm.positionOfLeft = new Vector3(-300, 250, -70);
        dm.positionOfRight = new Vector3(300, 250, -70);
        go.active = true;
        return dm;
    }
}

/// <summary>Level goals: the TaskManager's groups and their atoms.</summary>
public class GoalTests : LevelFixture
{
    private readonly ITestOutputHelper _out;
    public GoalTests(ITestOutputHelper o) { _out = o; }

    private static string Mark(TaskAtom atom)
    {
        return atom.GetComponentInChildren<tk2dAnimatedSprite>().spriteName;
    }

    [Fact]
    public void GroupsRunInNameOrderAndAFinishedGoalIsMarkedFadesAndTellsItsRecipient()
    {
        TaskCollect wood = null;
        TaskDestroyObject rockGone = null;
        TaskBuildConstructions hovel = null;
        GameObject rock = null;
        LoadLevel("0-1-2", () =>
        {
            wood = LevelPlay.Atom<TaskCollect>("Atom1", "level1.goal.1");
            wood.resourceStore[Res.WOOD] = 15;
            wood.Serialize();
            rockGone = LevelPlay.Atom<TaskDestroyObject>("Atom2", "level1.goal.2");
            rockGone.go = rock = Put(Clickable("Rock", "Resources/ResourceCollection", "stone"), 2);
            ElderMonolog elder = new GameObject("Elder").AddComponent<ElderMonolog>();
            elder.elderText = "level1.elder.rock";
            rockGone.Recipient = elder.gameObject;
            hovel = LevelPlay.Atom<TaskBuildConstructions>("Atom1", "level1.goal.3");
            hovel.wayPoints = new[] { Points[1] };
            hovel.constructions[BuildingManager.ConstructionType.HOVEL] = 1;
            LevelPlay.Tasks(LevelPlay.Group("Group2", hovel), LevelPlay.Group("Group1", wood, rockGone));
            LevelPlay.Hud();
            LevelPlay.Dialogs();
        });
        ClickOn(GameObject.Find("text_background"));
        Assert.Contains("Atom1: text \"Gather wood (10/15)\"", Host.Describe());
        Assert.Contains("Atom2: text \"Clear the rock\"", Host.Describe());
        Assert.DoesNotContain("Build a hovel", Host.Describe());
        Assert.Equal("task_open", Mark(rockGone));

        Object.Destroy(rock);
        Host.Step(2);
        Assert.Equal("task_done", Mark(rockGone));
        Assert.NotNull(GameObject.Find("StarTrack(Clone)"));
        Assert.Contains("The road is free again!", Host.Describe());
        float x = wood.transform.position.x;
        Run(3.5f);
        Assert.True(rockGone == null);
        Assert.NotEqual(x, wood.transform.position.x);

        Building.AddResource(Res.WOOD, 5);
        Host.Step(2);
        Assert.True(wood == null);
        Assert.Contains("Atom1: text \"Build a hovel\"", Host.Describe());
        Assert.Empty(Host.Errors);
    }

    private static GameObject Thing(string name)
    {
        return new GameObject(name);
    }

    [Fact]
    public void DestroyGoalsCountWhatIsGoneAndAnyOneDoesWithOr()
    {
        GameObject a = Thing("A"), b = Thing("B"), c = Thing("C");
        TaskDestroyObjects all = LevelPlay.Atom<TaskDestroyObjects>("All", "x");
        all.gameObjects = new[] { a, b, c };
        TaskDestroyObjects any = LevelPlay.Atom<TaskDestroyObjects>("Any", "x");
        any.gameObjects = new[] { a, b, c };
        any.OR = true;
        TaskDestroyObject one = LevelPlay.Atom<TaskDestroyObject>("One", "x");
        one.go = c;

        Assert.False(all.IsCompleted() || any.IsCompleted() || one.IsCompleted());
        b.active = false;
        Assert.True(any.IsCompleted());
        Assert.False(all.IsCompleted());
        Assert.Equal("x (1/3)", all.GetComponent<tk2dTextMesh>().text);
        Object.Destroy(a);
        Object.Destroy(c);
        Host.Step();
        Assert.True(all.IsCompleted());
        Assert.True(one.IsCompleted());
        // Once done a goal stays done, even when what was gone comes back.
        b.active = true;
        Assert.True(any.IsCompleted());
    }

    [Fact]
    public void CompleterGoalsWaitForTheirFlagsAndNpcGoalsForTheirQuests()
    {
        TaskCompleterObject door = Thing("Door").AddComponent<TaskCompleterObject>();
        TaskCompleterObject gate = Thing("Gate").AddComponent<TaskCompleterObject>();
        TaskCompleter single = LevelPlay.Atom<TaskCompleter>("Single", "x");
        single.completer = door;
        TaskManyCompleter many = LevelPlay.Atom<TaskManyCompleter>("Many", "x");
        many.completers = new[] { door, gate };
        GameObject monk = Thing("Monk");
        TaskCompleterObject monkFlag = monk.AddComponent<TaskCompleterObject>();
        BaseNpc npc = monk.AddComponent<BaseNpc>();
        TaskNpc first = monk.AddComponent<TaskNpc>(), second = monk.AddComponent<TaskNpc>();
        npc.tasks = new List<TaskNpc> { first, second };
        TaskNpcCompleter quest = LevelPlay.Atom<TaskNpcCompleter>("Quest", "x");
        quest.npc = monkFlag;
        quest.taskIndex = 1;
        TaskManyNPCCompleter quests = LevelPlay.Atom<TaskManyNPCCompleter>("Quests", "x");
        quests.tasks = new[] { first, second };

        door.isComplete = true;
        Assert.True(single.IsCompleted());
        Assert.False(many.IsCompleted());
        gate.isComplete = true;
        Assert.True(many.IsCompleted());

        first.Do();
        Assert.Same(second, npc.GetActiveTask());
        Assert.False(quest.IsCompleted() || quests.IsCompleted());
        second.Do();
        Assert.True(quest.IsCompleted() && quests.IsCompleted());
        Assert.Null(npc.GetActiveTask());

        // What is missing never completes: no flag, a quest index past the list, a missing quest.
        Assert.False(LevelPlay.Atom<TaskCompleter>("None", "x").IsCompleted());
        quest.taskIndex = 2;
        Assert.False(quest.IsCompleted());
        quests.tasks = new[] { first, null };
        Assert.False(quests.IsCompleted());
    }

    [Fact]
    public void BuildGoalsCountTheTypesStandingOnTheirWaypoints()
    {
        WayPoint left = Thing("Left").AddComponent<WayPoint>(), right = Thing("Right").AddComponent<WayPoint>();
        GameObject[] hovels = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            hovels[i] = Thing("Hovel" + i);
            hovels[i].AddComponent<BaseBehaviour>().contructionType = BuildingManager.ConstructionType.HOVEL;
        }
        GameObject garden = Thing("Garden");
        garden.AddComponent<BaseBehaviour>().contructionType = BuildingManager.ConstructionType.GARDEN;
        left.GetGameObjects().AddRange(new[] { hovels[0], garden, Thing("Tree") });
        right.GetGameObjects().Add(hovels[1]);
        TaskBuildConstructions build = LevelPlay.Atom<TaskBuildConstructions>("Build", "x");
        build.wayPoints = new[] { left, right, null };
        build.constructions[BuildingManager.ConstructionType.HOVEL] = 2;
        build.constructions[BuildingManager.ConstructionType.GARDEN] = 1;
        build.constructions[BuildingManager.ConstructionType.TOWER] = 0;
        Host.Step();

        Assert.True(build.IsCompleted());
        Object.Destroy(hovels[1]);
        Host.Step();
        Assert.False(build.IsCompleted());
        right.GetGameObjects().Add(hovels[2]);
        Assert.True(build.IsCompleted());
    }

    private LevelInfo Saved(string level)
    {
        string file = System.IO.Directory.GetFiles(Root, "profiles.xml", System.IO.SearchOption.AllDirectories)[0];
        return ProfileContainer.Load(file).GetCurrentProfile().GetLevelInfo(level);
    }

    [Fact]
    public void TheClockRunsFromTheGoblinTimeStopsForTalkAndTheLevelEndsOnceWithItsTimeSaved()
    {
        GameObject rock = null, goblin = null;
        LoadLevel("0-1-2", () =>
        {
            ProfileSystem.GetInstance().AddProfile("Ann");
            ProfileSystem.GetInstance().GetCurrentProfile().TutorialMode = "EndGame";
            goblin = new GameObject("Goblin");
            Resource time = goblin.AddComponent<Resource>();
            time.Type = Res.TIME;
            time.Count = 30;
            time.actName = "resource.act.goblin";
            goblin.AddComponent<Goblin>();
            TaskDestroyObject rockGone = LevelPlay.Atom<TaskDestroyObject>("Atom1", "level1.goal.2");
            rockGone.go = rock = Put(Clickable("Rock", "Resources/ResourceCollection", "stone"), 2);
            LevelPlay.Tasks(LevelPlay.Group("Group1", rockGone));
            LevelPlay.Hud();
            LevelPlay.Dialogs();
            new GameObject("TutorialManager").AddComponent<TutorialManager>().Tasks = new TutorialTask[0];
        });
        // The clock starts at the goblin's 30 s; the start monolog, a second later, holds it until
        // it is clicked away.
        Run(2f);
        ClickOn(GameObject.Find("text_background"));
        Run(4f);
        // Caught, the goblin gives its time back.
        Object.Destroy(goblin);
        DialogManager.GetInstance().Monolog("gerald_1", "level1.elder.rock");
        Run(2f);
        ClickOn(GameObject.Find("text_background"));
        Object.Destroy(rock);
        Run(5f);

        float best = Saved("level1").BestTime;
        Assert.InRange(best, 5f, 5.5f);
        Assert.Equal("EndGame", ProfileSystem.GetInstance().GetCurrentProfile().TutorialMode);
        Assert.Single(Log, l => l.Contains("LEVEL TOOK"));
        Assert.Contains("text \"Your time: 0:00:05\"", Host.Describe());
        Assert.Empty(Host.Errors);
    }
}

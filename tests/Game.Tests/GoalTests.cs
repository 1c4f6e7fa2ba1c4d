using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;

/// <summary>What a level scene holds for goals, briefing, HUD, dialogs and tutorial, built in code
/// inside LevelFixture.LoadLevel's build.</summary>
internal static class LevelPlay
{
    private static T Load<T>(string path) where T : Component { return ((GameObject)Resources.Load(path)).GetComponent<T>(); }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    private static T Sprite<T>(GameObject go, string collection, string sprite) where T : tk2dBaseSprite
    {
        T s = go.AddComponent<T>();
        s.collection = Load<tk2dSpriteCollectionData>(collection);
        s.spriteId = s.GetSpriteIdByName(sprite);
        return s;
    }

    /// <summary>The TaskManager with its groups (named Group1, Group2 ...).</summary>
    public static TaskManager Tasks(params GameObject[] groups)
    {
        GameObject go = Child(null, "TaskManager");
        foreach (GameObject g in groups) g.transform.parent = go.transform;
        return go.AddComponent<TaskManager>();
    }

    public static GameObject Group(string name, params TaskAtom[] atoms)
    {
        GameObject go = Child(null, name);
        go.AddComponent<TaskGroup>();
        foreach (TaskAtom a in atoms) a.transform.parent = go.transform;
        return go;
    }

    /// <summary>A goal line: its text and, beside it, its open/done mark.</summary>
    public static T Atom<T>(string name, string description) where T : TaskAtom
    {
        GameObject go = Child(null, name);
        go.AddComponent<tk2dTextMesh>();
        GameObject mark = Child(go, "state");
        mark.transform.localPosition = new Vector3(-20, -10, 0);
        Sprite<tk2dAnimatedSprite>(mark, "UI/Game/TaskCollection", "task_open").anim = Load<tk2dSpriteAnimation>("UI/Game/TaskAnimation");
        T atom = go.AddComponent<T>();
        atom.Description = description;
        return atom;
    }

    /// <summary>The HUD under an anchor at the top (ActionMenu puts itself 710 below it), with the
    /// medals at the ids the final briefing shows; and the speech bubbles' manager, speech on.</summary>
    public static void Frame()
    {
        GameObject menu = Child(Child(null, "Hud"), "ActionMenu");
        foreach (string bar in new[] { "Progress_gold", "Progress_silver", "Progress_bronze" })
            Sprite<tk2dSprite>(Child(menu, bar), "UI/Game/ProgressBarCollection", "progress_fill");
        Sprite<tk2dSprite>(Child(menu, "medal_mini_gold"), "UI/Briefing/BriefingCollection", "gold_medal");
        Sprite<tk2dSprite>(Child(menu, "medal_mini_silver"), "UI/Briefing/BriefingCollection", "silver_medal");
        Child(menu, "LevelName").AddComponent<tk2dTextMesh>().transform.localPosition = new Vector3(-100, 60, -1);
        foreach (string button in new[] { "Button:ShowMenu", "Button_s:SwitchTutorial" })
        {
            GameObject go = Child(menu, button.Split(':')[0]);
            Sprite<tk2dSprite>(go, "UI/Briefing/BriefingCollection", "button");
            go.AddComponent<BoxCollider>().size = new Vector3(200, 60, 1);
            tk2dButton b = go.AddComponent<tk2dButton>();
            b.targetObject = menu;
            b.messageName = button.Split(':')[1];
        }
        Child(menu.transform.Find("Button_s").gameObject, "text").AddComponent<tk2dTextMesh>();
        menu.transform.parent.position = new Vector3(0, 380, -50);
        menu.AddComponent<ActionMenu>();
        Dialogs();
    }

    /// <summary>The speech bubbles' manager, speech on, and the scene's "Dialog" object.</summary>
    public static void Dialogs()
    {
        Child(null, "Dialog").AddComponent<Dialog>();
        GameObject dialogs = Child(null, "DialogManager");
        dialogs.active = false;
        DialogManager dm = dialogs.AddComponent<DialogManager>();
        dm.IsEnabled = true;
        dm.positionOfLeft = new Vector3(-300, 250, -70);
        dm.positionOfRight = new Vector3(300, 250, -70);
        dialogs.active = true;
    }

    public static TutorialManager Tutorial(params TutorialTask[] tasks)
    {
        TutorialManager tm = Child(null, "TutorialManager").AddComponent<TutorialManager>();
        tm.Tasks = tasks;
        return tm;
    }

    /// <summary>A tutorial task showing its hints in turn: "text key:object name ...".</summary>
    public static TutorialTask Task(params string[] hints)
    {
        TutorialTask task = ScriptableObject.CreateInstance<TutorialTask>();
        task.Shows = hints.Select(h =>
        {
            TutorialTagText show = ScriptableObject.CreateInstance<TutorialTagText>();
            show.ShowObjectTags = new string[0];
            show.ShowObjectNames = h.Split(':').Skip(1).ToArray();
            show.ShowText = h.Split(':')[0];
            return show;
        }).ToArray();
        task.CountShows = hints.Length;
        task.conditions = ScriptableObject.CreateInstance<TutorialConditions>();
        task.conditions.ObjectsInstances = new TutorialTagCount[0];
        return task;
    }

    /// <summary>A quest character the hero is sent to, with the elder's portrait and its task.</summary>
    public static T Npc<T>(string name, string[] npcTexts, params string[] heroTexts) where T : TaskNpc
    {
        GameObject go = Child(null, name);
        Sprite<tk2dAnimatedSprite>(go, "Units/NpcCollection", "npc").anim = Load<tk2dSpriteAnimation>("Units/NpcAnimation");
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

    /// <summary>A goblin: time the clock starts with, given back when it is caught.</summary>
    public static GameObject Goblin(int seconds)
    {
        GameObject go = Child(null, "Goblin");
        Resource time = go.AddComponent<Resource>();
        time.Type = Res.TIME;
        time.Count = seconds;
        time.actName = "resource.act.goblin";
        go.AddComponent<Goblin>();
        return go;
    }

    /// <summary>The bubble on screen: side, portrait and text; null without one.</summary>
    public static string Said()
    {
        GameObject item = GameObject.Find("DialogItem(Clone)");
        if (item == null) return null;
        return (item.transform.localScale.x > 0 ? "left " : "right ") + item.transform.Find("character").GetComponent<tk2dSprite>().spriteName
            + ": " + item.transform.Find("text_background/text").GetComponent<tk2dTextMesh>().text.Replace("\n", " ");
    }
}

/// <summary>Level goals: the TaskManager's groups and their atoms, the level clock and its end.</summary>
public class GoalTests : LevelFixture
{
    private static string Mark(TaskAtom atom) { return atom.GetComponentInChildren<tk2dSprite>().spriteName; }

    private static void SkipTalk() { ClickOn(GameObject.Find("text_background")); }

    [Fact]
    public void GroupsRunInNameOrderAndAFinishedGoalIsMarkedFadesAndTellsItsRecipient()
    {
        TaskCollect wood = null;
        TaskDestroyObject rockGone = null;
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
            TaskAtom hovel = LevelPlay.Atom<TaskAtom>("Atom1", "level1.goal.3");
            LevelPlay.Tasks(LevelPlay.Group("Group2", hovel), LevelPlay.Group("Group1", wood, rockGone));
            LevelPlay.Frame();
        });
        SkipTalk();
        Assert.Contains("Atom1: text \"Gather wood (10/15)\"", Host.Describe());
        Assert.Contains("Atom2: text \"Clear the rock\"", Host.Describe());
        Assert.DoesNotContain("Build a hovel", Host.Describe());
        Assert.Equal("task_open", Mark(rockGone));

        Object.Destroy(rock);
        Host.Step(2);
        Assert.Equal("task_done", Mark(rockGone));
        Assert.NotNull(GameObject.Find("StarTrack(Clone)"));
        Assert.Equal("left _elder_1: The road is free again!", LevelPlay.Said());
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

    [Fact]
    public void EachKindOfGoalWaitsForItsOwnCondition()
    {
        GameObject a = new GameObject("A"), b = new GameObject("B"), hovel = new GameObject("Hovel");
        TaskDestroyObjects all = LevelPlay.Atom<TaskDestroyObjects>("All", "x"), any = LevelPlay.Atom<TaskDestroyObjects>("Any", "x");
        all.gameObjects = any.gameObjects = new[] { a, b };
        any.OR = true;
        TaskCompleterObject flag = a.AddComponent<TaskCompleterObject>();
        TaskCompleter single = LevelPlay.Atom<TaskCompleter>("Single", "x");
        single.completer = flag;
        TaskManyCompleter many = LevelPlay.Atom<TaskManyCompleter>("Many", "x");
        many.completers = new[] { flag, null };
        BaseNpc npc = b.AddComponent<BaseNpc>();
        npc.tasks = new List<TaskNpc> { b.AddComponent<TaskNpc>(), b.AddComponent<TaskNpc>() };
        TaskNpcCompleter second = LevelPlay.Atom<TaskNpcCompleter>("Second", "x");
        second.npc = b.AddComponent<TaskCompleterObject>();
        second.taskIndex = 1;
        TaskManyNPCCompleter both = LevelPlay.Atom<TaskManyNPCCompleter>("Both", "x");
        both.tasks = npc.tasks.ToArray();
        WayPoint spot = new GameObject("Spot").AddComponent<WayPoint>();
        hovel.AddComponent<BaseBehaviour>().contructionType = BuildingManager.ConstructionType.HOVEL;
        TaskBuildConstructions build = LevelPlay.Atom<TaskBuildConstructions>("Build", "x");
        build.wayPoints = new[] { spot, null };
        build.constructions[BuildingManager.ConstructionType.HOVEL] = 1;
        Host.Step();

        flag.isComplete = true;
        Assert.True(single.IsCompleted());
        Assert.False(many.IsCompleted());
        npc.GetActiveTask().Do();
        Assert.False(second.IsCompleted() || both.IsCompleted());
        npc.GetActiveTask().Do();
        Assert.True(second.IsCompleted() && both.IsCompleted());

        Assert.False(build.IsCompleted());
        spot.GetGameObjects().Add(hovel);
        Assert.True(build.IsCompleted());

        b.active = false;
        Assert.True(any.IsCompleted());
        Assert.False(all.IsCompleted());
        Assert.Equal("x (1/2)", all.GetComponent<tk2dTextMesh>().text);
        Object.Destroy(a);
        Host.Step();
        Assert.True(all.IsCompleted());
        // Once done a goal stays done, even when what was gone comes back.
        b.active = true;
        Assert.True(any.IsCompleted());
    }

    [Fact]
    public void TheClockRunsFromTheGoblinTimeStopsForTalkAndTheLevelEndsOnceWithItsTimeSaved()
    {
        GameObject rock = null, goblin = null;
        LoadLevel("0-1-2", () =>
        {
            ProfileSystem.GetInstance().AddProfile("Ann");
            ProfileSystem.GetInstance().GetCurrentProfile().TutorialMode = "EndGame";
            goblin = LevelPlay.Goblin(30);
            TaskDestroyObject rockGone = LevelPlay.Atom<TaskDestroyObject>("Atom1", "level1.goal.2");
            rockGone.go = rock = Put(Clickable("Rock", "Resources/ResourceCollection", "stone"), 2);
            LevelPlay.Tasks(LevelPlay.Group("Group1", rockGone));
            LevelPlay.Frame();
            LevelPlay.Tutorial();
        });
        // The clock starts at the goblin's 30 s; the start monolog, a second later, holds it until
        // it is clicked away.
        Run(2f);
        SkipTalk();
        Run(4f);
        // Caught, the goblin gives its time back.
        Object.Destroy(goblin);
        DialogManager.GetInstance().Monolog("gerald_1", "level1.elder.rock");
        Run(2f);
        SkipTalk();
        Object.Destroy(rock);
        Run(5f);

        string file = System.IO.Directory.GetFiles(Root, "profiles.xml", System.IO.SearchOption.AllDirectories)[0];
        Profile saved = ProfileContainer.Load(file).GetCurrentProfile();
        Assert.InRange(saved.GetLevelInfo("level1").BestTime, 5f, 5.5f);
        Assert.Equal("EndGame", saved.TutorialMode);
        Assert.Single(Log, l => l.Contains("LEVEL TOOK"));
        Assert.Contains("text \"Your time: 0:00:05\"", Host.Describe());
        Assert.Empty(Host.Errors);
    }
}

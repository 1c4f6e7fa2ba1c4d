using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Res = ResourceManager.ResourceType;
using Object = UnityEngine.Object;

/// <summary>
/// A level scene built in code, as the level tests need it (engine scenes are not written): the
/// services the first scene leaves behind, a camera, a PathManager with linked WayPoint children,
/// the main building with its ResourceManager on a waypoint, and helpers that put resources,
/// buildings and other objects on waypoints, enemies (Enemy and Target assets, the EnemyManager),
/// and waiting for what happens. LoadLevel registers the scene under a level name ("level1" reads
/// the config keys level.1.*), loads it and runs the first frame.
/// </summary>
public abstract class LevelFixture : GameTest
{
    /// <summary>The level's waypoints, by index.</summary>
    protected WayPoint[] Points;
    /// <summary>The main building's object (null when LoadLevel was told not to build one).</summary>
    protected GameObject Main;
    protected EnemyManager Manager;
    protected TaskDestroyObjects Goal;
    private bool _loaded;
    protected const string Constructions = "Constructions/ConstructionCollection";

    protected static MainBuilding Building { get { return MainBuilding.GetInstance(); } }
    protected static ResourceManager Store { get { return ResourceManager.GetInstance(); } }
    protected static SelectionManager Selection { get { return SelectionManager.GetInstance(); } }

    /// <summary>
    /// Builds and loads a level. links are chains of waypoint indexes, e.g. "0-1-2-3 1-4": each
    /// pair in a chain is linked. Waypoint i stands at (-500 + 120 i, -200) unless build moves it
    /// (with At). The main building stands on waypoint mainAt (none when it is negative); build
    /// adds the level's other objects.
    /// </summary>
    protected void LoadLevel(string links, Action build = null, int mainAt = 0, string name = "level1", bool start = true)
    {
        Host.AddScene(name, () => BuildLevel(links, build, mainAt));
        Host.LoadScene(name);
        Host.Step();
        // start false leaves the start briefing open.
        if (Main == null || !start) return;
        // The start briefing covers the level until the player closes it.
        Run(0.6f);
        Xunit.Assert.True(Host.Click("Managers(Clone)/BriefingManager/Briefing/Button"), "no briefing to start the level");
        Flush();
        Run(1.5f);
    }

    /// <summary>
    /// What every level holds beside its map, each made unless build made its own: the task
    /// manager with one open goal (the level goes on), the dialog manager (speech off) with the
    /// "Dialog" object, and the HUD (ActionMenu).
    /// </summary>
    private static void LevelFrame()
    {
        if (Object.FindObjectOfType(typeof(TaskManager)) == null)
            LevelPlay.Tasks(LevelPlay.Group("Group1", LevelPlay.Atom<TaskAtom>("Task1", "level1.task.1")));
        if (Object.FindObjectOfType(typeof(DialogManager)) == null) LevelPlay.Dialogs(false);
        if (Object.FindObjectOfType(typeof(ActionMenu)) == null) LevelPlay.Hud();
    }

    private void BuildLevel(string links, Action build, int mainAt)
    {
        _loaded = false;
        Scenes.Camera();
        Scenes.Services();
        Managers.Init();

        int[][] chains = links.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(c => c.Split('-').Select(int.Parse).ToArray()).ToArray();
        int count = chains.SelectMany(c => c).Max() + 1;
        GameObject root = new GameObject("Path");
        root.active = false;
        Points = new WayPoint[count];
        for (int i = 0; i < count; i++)
        {
            GameObject wp = new GameObject("WayPoint" + i);
            wp.active = false;
            wp.transform.parent = root.transform;
            wp.transform.position = new Vector3(-500 + 120 * i, -200, 0);
            Points[i] = wp.AddComponent<WayPoint>();
            Points[i].gameObjects = new GameObject[0];
        }
        foreach (int[] chain in chains)
            for (int i = 1; i < chain.Length; i++)
            {
                WayPoint a = Points[chain[i - 1]];
                a.wayPoints = (a.wayPoints ?? new WayPoint[0]).Concat(new[] { Points[chain[i]] }).ToArray();
            }

        Main = mainAt >= 0 ? MakeMainBuilding(mainAt) : null;
        if (build != null) build();
        LevelFrame();

        foreach (WayPoint wp in Points) wp.gameObject.active = true;
        root.AddComponent<PathManager>();
        root.active = true;
        _loaded = true;
    }

    /// <summary>Moves waypoint i (before the level is loaded; objects put there follow it).</summary>
    protected void At(int i, float x, float y)
    {
        Points[i].transform.position = new Vector3(x, y, 0);
        foreach (GameObject go in Points[i].gameObjects)
            go.transform.position = new Vector3(x, y, go.transform.position.z);
    }

    /// <summary>Puts an object on waypoint i: placed there and held by it.</summary>
    protected GameObject Put(GameObject go, int i)
    {
        Vector3 p = Points[i].transform.position;
        go.transform.position = new Vector3(p.x, p.y, go.transform.position.z);
        if (_loaded) Points[i].AttachGameObject(go);
        else Points[i].gameObjects = Points[i].gameObjects.Concat(new[] { go }).ToArray();
        return go;
    }

    /// <summary>An instance of a Resources prefab (e.g. "Constructions/SPOT_BUILDS") on waypoint i.</summary>
    protected GameObject Spawn(string prefab, int i)
    {
        return Put((GameObject)Object.Instantiate(Resources.Load(prefab)), i);
    }

    /// <summary>A clickable object with a sprite of no collection.</summary>
    protected static GameObject Clickable(string name, float size = 60)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<tk2dSprite>();
        go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
        return go;
    }

    /// <summary>A clickable object: a sprite of a collection (a Resources path) and a box
    /// collider of the given size.</summary>
    protected static GameObject Clickable(string name, string collection, string sprite, float size = 60)
    {
        GameObject go = new GameObject(name);
        LevelPlay.Sprite<tk2dSprite>(go, collection, sprite);
        go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
        return go;
    }

    /// <summary>A building of a type with its actions (made with Action), on waypoint i.</summary>
    protected GameObject Construction(int i, BuildingManager.ConstructionType type, params BaseAction[] actions)
    {
        GameObject go = Clickable(type.ToString(), Constructions, type.ToString().ToLower(), 100);
        BaseBehaviour bb = go.AddComponent<BaseBehaviour>();
        bb.contructionType = type;
        bb.actions = actions;
        foreach (BaseAction a in actions) a.transform.parent = go.transform;
        return Put(go, i);
    }

    /// <summary>
    /// An action object of type T: tag (the config key's first part, e.g. "actions.build" reads
    /// "actions.build.&lt;type&gt;.require"), its construction type and icon sprite, a ResourceRequire
    /// (price from config) and, when gives is given, a ResourceGiver.
    /// </summary>
    protected static T Action<T>(string tag, BuildingManager.ConstructionType type, string sprite,
        Dictionary<Res, int> gives = null) where T : BaseAction
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.tag = tag;
        go.AddComponent<ResourceRequire>();
        if (gives != null) go.AddComponent<ResourceGiver>().FromDictionary(gives);
        T act = go.AddComponent<T>();
        act.contructionType = type;
        act.spriteId = sprite;
        act.actions = new BaseAction[0];
        return act;
    }

    /// <summary>
    /// A resource the workers gather: Resource, MasterResource (WorkerCount units for miningTime
    /// seconds) and its BaseBehaviour, on waypoint i.
    /// </summary>
    protected GameObject Resource(int i, Res type, int count, int workers = 1, float miningTime = 1f)
    {
        GameObject go = Clickable(type.ToString().ToLower(), "Resources/ResourceCollection", type.ToString().ToLower());
        Resource r = go.AddComponent<Resource>();
        r.Type = type;
        r.Count = count;
        MasterResource m = go.AddComponent<MasterResource>();
        m.WorkerCount = workers;
        m.miningTime = miningTime;
        BaseBehaviour bb = go.AddComponent<BaseBehaviour>();
        bb.useDefaultAct = true;
        bb.contructionType = BuildingManager.ConstructionType.DEFAULT;
        bb.actions = new BaseAction[0];
        return Put(go, i);
    }

    /// <summary>
    /// The main building: MainBuilding with its ResourceManager, whose default action is the hire
    /// worker icon (SellBuyAction giving a WORKER; its price is the config's hire tier).
    /// </summary>
    private GameObject MakeMainBuilding(int i)
    {
        GameObject go = Clickable("MainBuilding", Constructions, "castle", 120);
        go.AddComponent<ResourceManager>();
        SellBuyAction hire = Action<SellBuyAction>("actions.hire", BuildingManager.ConstructionType.DEFAULT, "hire_worker",
            new Dictionary<Res, int> { { Res.WORKER, 1 } });
        hire.transform.parent = go.transform;
        MainBuilding mb = go.AddComponent<MainBuilding>();
        mb.actions = new BaseAction[] { hire };
        mb.useDefaultAct = true;
        mb.contructionType = BuildingManager.ConstructionType.DEFAULT;
        return Put(go, i);
    }

    /// <summary>Whether AudioManager has played the sound (it keeps a source for each one played).</summary>
    protected static bool Played(string sound)
    {
        return AudioManager.GetInstance().transform.FindChild(sound) != null;
    }

    /// <summary>The icons (IconButton children) of a building.</summary>
    protected static IconButton[] Icons(GameObject building)
    {
        return building.GetComponentsInChildren<IconButton>(false);
    }

    /// <summary>A building's icon showing that sprite.</summary>
    protected static GameObject Icon(GameObject building, string sprite)
    {
        return Icons(building).First(i => i.GetComponent<tk2dSprite>().spriteName == sprite).gameObject;
    }

    /// <summary>An icon's price in one resource.</summary>
    protected static int Price(GameObject icon, Res type)
    {
        return icon.GetComponent<ResourceRequire>().needResourceTypeAndAmount[type];
    }

    /// <summary>The clip an animated unit plays.</summary>
    protected static string Clip(GameObject go) { return go.GetComponent<tk2dAnimatedSprite>().clipName; }

    /// <summary>Clicks the speech bubble away.</summary>
    protected static void SkipTalk() { ClickOn(GameObject.Find("text_background")); }

    /// <summary>The marker's sprite over an object ("check", "cross"), or null without one.</summary>
    protected static string MarkerOn(GameObject go)
    {
        Transform m = go.transform.FindChild("Marker(Clone)");
        if (m == null || !m.gameObject.active) return null;
        tk2dSprite s = m.GetComponent<tk2dSprite>();
        return s.collection.spriteDefinitions[s.spriteId].name;
    }

    /// <summary>An Enemy asset: it starts on waypoint start, raids the targets, ends on end.</summary>
    protected Enemy Raider(EnemyManager.EnemyType type, int start, int end, params Target[] targets)
    {
        Enemy e = ScriptableObject.CreateInstance<Enemy>();
        e.enemyType = type;
        e.StartPosition = Points[start].gameObject;
        e.EndPosition = Points[end].gameObject;
        e.Targets = targets;
        e.Delay = 1f;
        return e;
    }

    protected Target Raid(int at, BuildingManager.ConstructionType type)
    {
        Target t = ScriptableObject.CreateInstance<Target>();
        t.TargetPoint = Points[at];
        t.TypeObjects = type;
        return t;
    }

    /// <summary>The level's EnemyManager, with a destroy-them-all goal listing its enemies.</summary>
    protected EnemyManager Enemies(EnemyManager.SendingType send, params Enemy[] enemies)
    {
        Manager = new GameObject("EnemyManager").AddComponent<EnemyManager>();
        Manager.SendType = send;
        Manager.Enemies = enemies;
        Goal = new GameObject("DestroyEnemies").AddComponent<TaskDestroyObjects>();
        Manager.taskDestroyObjects = Goal;
        return Manager;
    }

    protected static bool Near(GameObject go, Vector3 p, float within = 5f)
    {
        return Vector2.Distance(go.transform.position, p) < within;
    }

    /// <summary>Runs frames until the condition holds (true) or the seconds are up (false).</summary>
    protected static bool Until(System.Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += Host.FrameTime)
        {
            if (condition()) return true;
            Host.Step();
        }
        return condition();
    }
}

/// <summary>What a level scene holds for goals, briefing, HUD, dialogs and tutorial, built in code
/// inside LevelFixture.LoadLevel's build.</summary>
internal static class LevelPlay
{
    public static T Load<T>(string path) where T : Component { return ((GameObject)Resources.Load(path)).GetComponent<T>(); }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    public static T Sprite<T>(GameObject go, string collection, string sprite) where T : tk2dBaseSprite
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

    /// <summary>The HUD and the speech bubbles' manager, speech on.</summary>
    public static void Frame()
    {
        Hud();
        Dialogs();
    }

    /// <summary>The HUD under an anchor at the top (ActionMenu puts itself 710 below it), with the
    /// medals at the ids the final briefing shows.</summary>
    public static void Hud()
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
    }

    /// <summary>The speech bubbles' manager, speech on or off, and the scene's "Dialog" object.</summary>
    public static void Dialogs(bool speech = true)
    {
        Child(null, "Dialog").AddComponent<Dialog>();
        GameObject dialogs = Child(null, "DialogManager");
        dialogs.active = false;
        DialogManager dm = dialogs.AddComponent<DialogManager>();
        dm.IsEnabled = speech;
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

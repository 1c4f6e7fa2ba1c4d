// The level scenes the start builds (engine scenes are not written: each is code that creates its
// objects), and the helpers that build them, which the level tests use too.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Res = ResourceManager.ResourceType;
using Object = UnityEngine.Object;

/// <summary>
/// A level scene built in code: the services the first scene leaves behind, a camera, a
/// PathManager with linked WayPoint children, the main building with its ResourceManager on a
/// waypoint, and helpers that put resources, buildings and other objects on waypoints, and that
/// make the level's goals, HUD, dialogs and tutorial.
/// </summary>
public static class Levels
{
    /// <summary>The level's waypoints, by index.</summary>
    public static WayPoint[] Points;
    /// <summary>The main building's object (null when the level has none).</summary>
    public static GameObject Main;
    private static bool _loaded;
    public const string Constructions = "Constructions/ConstructionCollection";

    /// <summary>
    /// Builds a level. links are chains of waypoint indexes, e.g. "0-1-2-3 1-4": each pair in a
    /// chain is linked. Waypoint i stands at (-500 + 120 i, -200) unless build moves it (with At).
    /// The main building stands on waypoint mainAt (none when it is negative); build adds the
    /// level's other objects.
    /// </summary>
    public static void BuildLevel(string links, Action build, int mainAt = 0)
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

    /// <summary>
    /// What every level holds beside its map, each made unless build made its own: the task
    /// manager with one open goal (the level goes on), the dialog manager (speech off) with the
    /// "Dialog" object, and the HUD (ActionMenu).
    /// </summary>
    private static void LevelFrame()
    {
        if (Object.FindObjectOfType(typeof(TaskManager)) == null)
            Tasks(Group("Group1", Atom<TaskAtom>("Task1", "level1.task.1")));
        if (Object.FindObjectOfType(typeof(DialogManager)) == null) Dialogs(false);
        if (Object.FindObjectOfType(typeof(ActionMenu)) == null) Hud();
    }

    /// <summary>Moves waypoint i (before the level is loaded; objects put there follow it).</summary>
    public static void At(int i, float x, float y)
    {
        Points[i].transform.position = new Vector3(x, y, 0);
        foreach (GameObject go in Points[i].gameObjects)
            go.transform.position = new Vector3(x, y, go.transform.position.z);
    }

    /// <summary>Puts an object on waypoint i: placed there and held by it.</summary>
    public static GameObject Put(GameObject go, int i)
    {
        Vector3 p = Points[i].transform.position;
        go.transform.position = new Vector3(p.x, p.y, go.transform.position.z);
        if (_loaded) Points[i].AttachGameObject(go);
        else Points[i].gameObjects = Points[i].gameObjects.Concat(new[] { go }).ToArray();
        return go;
    }

    /// <summary>An instance of a Resources prefab (e.g. "Constructions/SPOT_BUILDS") on waypoint i.</summary>
    public static GameObject Spawn(string prefab, int i)
    {
        return Put((GameObject)Object.Instantiate(Resources.Load(prefab)), i);
    }

    /// <summary>A clickable object with a sprite of no collection.</summary>
    public static GameObject Clickable(string name, float size = 60)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<tk2dSprite>();
        go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
        return go;
    }

    /// <summary>A clickable object: a sprite of a collection (a Resources path) and a box
    /// collider of the given size.</summary>
    public static GameObject Clickable(string name, string collection, string sprite, float size = 60)
    {
        GameObject go = new GameObject(name);
        Sprite<tk2dSprite>(go, collection, sprite);
        go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
        return go;
    }

    /// <summary>A building of a type with its actions (made with Action), on waypoint i.</summary>
    public static GameObject Construction(int i, BuildingManager.ConstructionType type, params BaseAction[] actions)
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
    public static T Action<T>(string tag, BuildingManager.ConstructionType type, string sprite,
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
    public static GameObject Resource(int i, Res type, int count, int workers = 1, float miningTime = 1f)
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
    private static GameObject MakeMainBuilding(int i)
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
}

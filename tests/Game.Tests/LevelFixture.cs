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
/// buildings and other objects on waypoints. LoadLevel registers the scene under a level name
/// ("level1" reads the config keys level.1.*), loads it and runs the first frame.
/// </summary>
public abstract class LevelFixture : GameTest
{
    /// <summary>The level's waypoints, by index.</summary>
    protected WayPoint[] Points;
    /// <summary>The main building's object (null when LoadLevel was told not to build one).</summary>
    protected GameObject Main;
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
        if (Object.FindObjectOfType(typeof(TaskManager)) == null) OpenTask();
        if (Object.FindObjectOfType(typeof(DialogManager)) == null)
        {
            new GameObject("Dialog");
            new GameObject("DialogManager").AddComponent<DialogManager>();
        }
        if (Object.FindObjectOfType(typeof(ActionMenu)) == null) Hud();
    }

    private static void OpenTask()
    {
        GameObject tasks = new GameObject("TaskManager");
        tasks.AddComponent<TaskManager>();
        GameObject group = new GameObject("Group1");
        group.transform.parent = tasks.transform;
        group.AddComponent<TaskGroup>();
        GameObject atom = new GameObject("Task1");
        atom.transform.parent = group.transform;
        atom.AddComponent<tk2dTextMesh>();
        atom.AddComponent<TaskAtom>().Description = "level1.task.1";
    }

    private static void Hud()
    {
        GameObject hud = new GameObject("ActionMenu");
        foreach (string bar in new[] { "Progress_gold", "Progress_silver", "Progress_bronze", "medal_mini_gold", "medal_mini_silver", "Button", "Button_s" })
        {
            GameObject part = new GameObject(bar);
            part.transform.parent = hud.transform;
            tk2dSprite sprite = part.AddComponent<tk2dSprite>();
            sprite.collection = ((GameObject)Resources.Load("UI/Briefing/BriefingCollection")).GetComponent<tk2dSpriteCollectionData>();
        }
        GameObject levelName = new GameObject("LevelName");
        levelName.transform.parent = hud.transform;
        levelName.AddComponent<tk2dTextMesh>();
        hud.AddComponent<ActionMenu>();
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
        tk2dSprite s = go.AddComponent<tk2dSprite>();
        s.collection = ((GameObject)Resources.Load(collection)).GetComponent<tk2dSpriteCollectionData>();
        s.spriteId = s.GetSpriteIdByName(sprite);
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

    /// <summary>Fails with the errors logged, if any.</summary>
    protected static void NoErrors()
    {
        Xunit.Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    /// <summary>The icons (IconButton children) of a building.</summary>
    protected static IconButton[] Icons(GameObject building)
    {
        return building.GetComponentsInChildren<IconButton>(false);
    }

    /// <summary>Clicks an object through the main camera and its collider, as a player does.</summary>
    protected static void ClickOn(GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        Host.ClickAt((Vector2)Camera.main.WorldToScreenPoint(c != null ? c.bounds.center : go.transform.position));
        Flush();
    }

    /// <summary>The marker's sprite over an object ("check", "cross"), or null without one.</summary>
    protected static string MarkerOn(GameObject go)
    {
        Transform m = go.transform.FindChild("Marker(Clone)");
        if (m == null || !m.gameObject.active) return null;
        tk2dSprite s = m.GetComponent<tk2dSprite>();
        return s.collection.spriteDefinitions[s.spriteId].name;
    }
}

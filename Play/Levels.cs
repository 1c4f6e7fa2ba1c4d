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

    /// <summary>The levels the map's markers load, after the comics in build order.</summary>
    public static void Register()
    {
        Host.AddScene("level1", () => BuildLevel("0-1-2-3-4-5-6-13 1-7 2-8 3-9 4-10 5-11 6-12", Level1));
        Host.AddScene("level2", () => BuildLevel("0-1-2-3-4-5-6-7-8 1-9 2-10 3-11 4-12 5-13 6-14 7-15-17 8-16-18 19-20", Level2));
        Host.AddScene("level3", () => BuildLevel("0-1-2-3-4-5-6-7-8 1-9 2-10 3-11 4-12", Level3));
    }

    /// <summary>
    /// The first level: the castle at the left end of a road, gathering off its branches (wood, a
    /// stone for two workers, instant coins, a tree, a goblin), a spot to build a hovel on and a
    /// windmill emitting food; the goals gather wood, then build the hovel; the HUD, speech and two
    /// tutorial hints.
    /// </summary>
    private static void Level1()
    {
        // The road (0-6, 13) along the bottom, a branch up from each of 1-6 (7-12).
        for (int i = 0; i <= 6; i++) At(i, -600 + 160 * i, -300);
        for (int i = 7; i <= 12; i++) At(i, -600 + 160 * (i - 6), -150);
        At(13, 520, -300);
        Resource(7, Res.WOOD, 5, miningTime: 2);
        Resource(8, Res.STONE, 4, workers: 2, miningTime: 2);
        Resource(9, Res.MONEY, 7).GetComponent<Resource>().CollectImmediatly = true;
        GameObject tree = Resource(10, Res.WOOD, 5, miningTime: 2);
        tree.name = "Tree";
        Show(tree, "Resources/ResourceCollection", "tree");
        tree.AddComponent<Tree>();
        tree.AddComponent<DustResource>();
        Sprite<tk2dSprite>(Child(tree, "Dust"), "Effects/EffectsCollection", "dust");
        GameObject goblin = Resource(11, Res.TIME, 30);
        goblin.name = "Goblin";
        Show(goblin, "Resources/ResourceCollection", "goblin");
        goblin.GetComponent<Resource>().actName = "resource.act.goblin";
        goblin.AddComponent<Goblin>();
        Spawn("Constructions/SPOT_BUILDS", 12);
        GameObject mill = Construction(13, BuildingManager.ConstructionType.WINDMILL);
        mill.transform.position += new Vector3(0, 100, 0);
        Sprite<tk2dAnimatedSprite>(Child(mill, "building_animation"), Constructions, "windmill").anim = Load<tk2dSpriteAnimation>("Constructions/EmitterAnimation");
        ResourceEmitter emitter = mill.AddComponent<ResourceEmitter>();
        emitter.type = Res.FOOD;
        emitter.amount = 3;

        TaskCollect wood = Atom<TaskCollect>("Atom1", "level1.goal.1");
        wood.resourceStore[Res.WOOD] = 20;
        wood.Serialize();
        TaskBuildConstructions hovel = Atom<TaskBuildConstructions>("Atom1", "level1.goal.3");
        hovel.wayPoints = new[] { Points[12] };
        hovel.constructions[BuildingManager.ConstructionType.HOVEL] = 1;
        Tasks(Group("Group1", wood), Group("Group2", hovel));
        Hud();
        Dialogs();

        // Both hints are met from the start (as their assets are saved): the first shows at the
        // level's first resource update, the second once the wood of the first goal is in.
        TutorialTask start = Task("level1.tutorial.1:wood", "level1.tutorial.3:MainBuilding");
        start.isSuccess = true;
        TutorialTask build = Task("level1.tutorial.2:SPOT_BUILDS(Clone)");
        build.isSuccess = true;
        build.conditions.UseResourceRequire = true;
        build.conditions.resourceRequire = ScriptableObject.CreateInstance<TutorialResourceRequire>();
        build.conditions.resourceRequire.needResourceKeys = (Res[])ResourceManager.GetAsArray();
        build.conditions.resourceRequire.needResourceAmount[(int)Res.WOOD] = 20;
        Tutorial(start, build);
    }

    /// <summary>
    /// The second level, the quests: the road along the bottom with a branch up from each waypoint
    /// (9-16) and two behind those (17, 18). The elder's tasks, each done by one visit of the hero,
    /// act on the objects they name: the ogre on the road, the bandits' ringleader, the stonemason,
    /// the field, the mine, the powder, the dam, the trader's crystal, the monk in the way and the
    /// sea maid's ball. Workers repair the bridge, turn the rotating bridge, pull the lever that
    /// drops the rock (and brings Gendalf), help Naira, which frees the prisoner, and reach the
    /// crystal spot, which the elder praises. Scenery: fog, a bird, a splash, smoke and a timer.
    /// </summary>
    private static void Level2()
    {
        for (int i = 0; i <= 8; i++) At(i, -620 + 140 * i, -300);
        for (int i = 9; i <= 16; i++) At(i, -620 + 140 * (i - 8), -160);
        At(17, 360, -20);
        At(18, 500, -20);
        At(19, 640, 100);
        At(20, 320, 100);

        BaseNpc elder = Show(Npc<Ogr1>("Elder", new[] { "level2.elder.ogre" }, "level2.hero.ogre").gameObject, "Units/NpcCollection", "elder").GetComponent<BaseNpc>();
        foreach (Type t in new[] { typeof(BanditRingleader), typeof(RemoveFog), typeof(OpenField), typeof(FixMine), typeof(GivePowder),
            typeof(BuildDum), typeof(ExchangeResources), typeof(MonkTakeCristal), typeof(SeamaidGetArtefact) })
            elder.tasks.Add((TaskNpc)elder.gameObject.AddComponent(t));
        foreach (TaskNpc task in elder.tasks)
        {
            task.npcTexts = task.npcTexts ?? new string[0];
            task.heroTexts = task.heroTexts ?? new string[0];
        }
        // What the trader, the monk and the sea maid ask, and what the trader gives for it.
        elder.gameObject.AddComponent<ResourceRequire>().FromDictionary(new Dictionary<Res, int> { { Res.MONEY, 10 } });
        elder.gameObject.AddComponent<ResourceGiver>().FromDictionary(new Dictionary<Res, int> { { Res.CRYSTAL, 1 } });
        elder.gameObject.AddComponent<ElderMonolog>().elderText = "level2.elder.crystal";
        Put(elder.gameObject, 9);
        GameObject ogre = Put(Walker("Ogr", "ogre"), 16);
        ogre.AddComponent<EscapeNPC>().endPoint = Points[8];
        Put(Walker("Stonemanson", "stonemason"), 18).AddComponent<EscapeNPC>().endPoint = Points[8];
        Put(Walker("Monk", "monk"), 15);
        Sprite<tk2dSprite>(Child(null, "BanditRingleader"), "Units/NpcCollection", "ringleader").transform.position = new Vector3(660, 180, 0);
        Enemy bandit = Raider(EnemyManager.EnemyType.BANDIT, 19, 20);
        bandit.IsNeedToReturn = true;
        Enemies(EnemyManager.SendingType.ON_START, bandit);
        foreach (GameObject place in new[] { Scenery("Field", -560, 60), Scenery("Mine", -420, 60) })
        {
            GameObject marker = Scenery("Marker", place.transform.position.x, 100, "flag");
            marker.transform.parent = place.transform;
            place.SetActiveRecursively(false);
        }
        Scenery("PowderBags", -280, 60, "powder_bags").transform.position += new Vector3(0, 0, 10);
        GameObject canal = Scenery("CanalGround", -140, 60, "canal");
        GameObject canalWater = Scenery("canal_water_sprite", -140, 60, "water");
        canalWater.transform.parent = canal.transform;
        canalWater.active = false;
        foreach (string flowing in new[] { "WaterParticlesLevel9:water", "WaterfallLevel9:waterfall", "LakeSprite:lake" })
        {
            GameObject go = Scenery(flowing.Split(':')[0], flowing.StartsWith("Lake") ? 100 : 0, 60, flowing.Split(':')[1]);
            go.AddComponent<Animation>().AddClip(new AnimationClip { name = "flow", wrapMode = WrapMode.Loop }, "flow");
        }
        GameObject.Find("WaterParticlesLevel9").AddComponent<ParticleEmitter>().emit = false;
        Scenery("Magic_ball", 220, 60, "magic_ball").transform.position += new Vector3(0, 0, 10);

        GameObject bridge = Show(Worked<MasterResource>("Bridge", 10, "fix"), "Constructions/WorldCollection", "bridge");
        bridge.AddComponent<Bridge>();
        TaskCompleterObject bridgeFixed = bridge.AddComponent<TaskCompleterObject>();
        Clickable("Dust", "Effects/EffectsCollection", "dust").transform.parent = bridge.transform;
        bridge.transform.Find("Dust").gameObject.active = false;
        GameObject rotating = Show(Worked<MasterObject>("RotatingBridge", 11, "rotation_ToUp", "rotation_ToRight"), "Constructions/WorldCollection", "rotating_bridge");
        RotationBridgeSwitcher switcher = Clickable("Switcher", "Constructions/WorldCollection", "switcher", 40).AddComponent<RotationBridgeSwitcher>();
        switcher.transform.position = new Vector3(-200, -70, 0);
        switcher.enabled = false;
        switcher.architect = rotating;
        rotating.AddComponent<BridgeRotation>().switcher = switcher.gameObject;
        GameObject lever = Show(Worked<MasterObject>("Lever", 12), "Constructions/WorldCollection", "lever");
        GameObject rock = Scenery("Rock", -150, -20, "rock");
        rock.AddComponent<Rockfall>();
        GameObject gendalf = Show(Animated("Gendalf", "stop"), "Units/NpcCollection", "gendalf");
        gendalf.transform.position = new Vector3(0, -20, -5);
        Gendalf g = gendalf.AddComponent<Gendalf>();
        g.spriteId = "gendalf";
        g.monolog = "level1.gendalf";
        lever.AddComponent<StartRockFall>().rock = rock;
        lever.AddComponent<StartRockFall>().rock = gendalf;
        GameObject naira = Show(Worked<MasterObject>("Naira", 13), "Units/NpcCollection", "naira");
        naira.AddComponent<Naira>();
        GameObject prisoner = Put(Walker("Prisoner", "prisoner"), 14);
        prisoner.AddComponent<EscapeNPC>().endPoint = Points[8];
        GameObject crystal = Show(Worked<MasterObject>("CrystalSpot", 17), "Constructions/WorldCollection", "crystal_spot");
        crystal.AddComponent<CrystalSpot>();

        TaskNpcCompleter ogreGone = Atom<TaskNpcCompleter>("Atom1", "level2.goal.1");
        ogreGone.npc = elder.gameObject.AddComponent<TaskCompleterObject>();
        TaskCompleter repaired = Atom<TaskCompleter>("Atom2", "level2.goal.2");
        repaired.completer = bridgeFixed;
        repaired.Recipient = Camera.main.gameObject;
        TaskCompleter freed = Atom<TaskCompleter>("Atom1", "level2.goal.3");
        freed.completer = naira.AddComponent<TaskCompleterObject>();
        freed.Recipient = prisoner;
        TaskCompleter reached = Atom<TaskCompleter>("Atom2", "level2.goal.4");
        reached.completer = crystal.AddComponent<TaskCompleterObject>();
        reached.Recipient = elder.gameObject;
        TaskManyNPCCompleter all = Atom<TaskManyNPCCompleter>("Atom1", "level2.goal.5");
        all.tasks = elder.tasks.ToArray();
        Tasks(Group("Group1", ogreGone, repaired), Group("Group2", freed, reached), Group("Group3", all));
        Hud();
        Dialogs();
        Camera.main.gameObject.AddComponent<CrazyCamera>();

        FogPlanes fog = Child(null, "Fog").AddComponent<FogPlanes>();
        fog.Planes = new[] { Scenery("near", 0, 0, "fog").transform, Scenery("far", 0, 0, "fog").transform };
        foreach (Transform plane in fog.Planes) plane.parent = fog.transform;
        fog.Radiuses = new[] { 20f, 60f };
        fog.StartPosition = new Vector3(-450, 250, 0);
        MoveByPoints flight = Child(null, "BirdPath").AddComponent<MoveByPoints>();
        // From beyond one side of the screen to beyond the other: the bird crosses it each way.
        Child(flight.gameObject, "p1").transform.position = new Vector3(-900, 320, 0);
        Child(flight.gameObject, "p2").transform.position = new Vector3(900, 320, 0);
        flight.MoveObject = Scenery("Bird", -900, 320, "bird").transform;
        Scenery("Splash", -480, -60, "splash").AddComponent<AnimDestructor>().TimeLive = 15;
        GameObject smoke = Child(null, "Smoke");
        smoke.transform.position = new Vector3(-620, -200, 0);
        smoke.AddComponent<ParticleEmitter>().maxEmission = 5;
        smoke.AddComponent<InitParticles>().initialTime = 3;
        GameObject timer = Scenery("Timer", 560, 300, "timer");
        timer.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sounds/SoundClick");
        MainTimer cycle = timer.AddComponent<MainTimer>();
        cycle.TimeLength = 10;
        cycle.MessageReceiver = timer;
        cycle.Message = "OnTimer";
    }

    /// <summary>
    /// The third level, the war: the barrack (its icon hires soldiers) and three hovels off the
    /// road by the castle; a bandit, a bear and a skeleton come in turn from its right end to bomb
    /// the hovels and go back, and the level's goal is to drive them off.
    /// </summary>
    private static void Level3()
    {
        for (int i = 0; i <= 8; i++) At(i, -620 + 160 * i, -300);
        for (int i = 9; i <= 12; i++) At(i, -460 + 160 * (i - 9), -160);
        GameObject barrack = Construction(9, BuildingManager.ConstructionType.BARRACK, Action<SellBuyAction>("actions.hire",
            BuildingManager.ConstructionType.DEFAULT, "hire_soldier", new Dictionary<Res, int> { { Res.SOLDIER, 1 } }));
        barrack.AddComponent<Barrack>();
        for (int i = 10; i <= 12; i++) Spawn("Constructions/HOVEL", i);
        EnemyManager enemies = Enemies(EnemyManager.SendingType.ON_START,
            Raider(EnemyManager.EnemyType.BANDIT, 8, 5, Raid(12, BuildingManager.ConstructionType.HOVEL)),
            Raider(EnemyManager.EnemyType.BEAR, 8, 6, Raid(11, BuildingManager.ConstructionType.HOVEL)),
            Raider(EnemyManager.EnemyType.SKELETON, 8, 7, Raid(10, BuildingManager.ConstructionType.HOVEL)));
        enemies.DelayBetweenEnemies = 3f;
        foreach (Enemy e in enemies.Enemies) e.IsNeedToReturn = true;
        enemies.taskDestroyObjects = Atom<TaskDestroyObjects>("Atom1", "level3.goal.1");
        Tasks(Group("Group1", enemies.taskDestroyObjects));
        Hud();
        Dialogs();
    }

    /// <summary>A character that walks (a BotBehaviour) and shows its sprite.</summary>
    private static GameObject Walker(string name, string sprite)
    {
        GameObject go = Child(null, name);
        Sprite<tk2dAnimatedSprite>(go, "Units/NpcCollection", sprite).anim = Load<tk2dSpriteAnimation>("Units/NpcAnimation");
        go.AddComponent<BotBehaviour>().walkAnimPrefix = "walk_";
        return go;
    }

    /// <summary>A sprite of the world collection (named as the object when sprite is null) at (x, y).</summary>
    private static GameObject Scenery(string name, float x, float y, string sprite = null)
    {
        GameObject go = Child(null, name);
        go.transform.position = new Vector3(x, y, 0);
        Sprite<tk2dSprite>(go, "Constructions/WorldCollection", sprite ?? name.ToLower());
        return go;
    }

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
        // A level loaded on its own (as the tests do) has no first scene to leave the services.
        if (ConfigManager.GetInstance() == null) Scenes.Services();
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

    /// <summary>An animated sprite with the named clips (no frames).</summary>
    public static GameObject Animated(string name, params string[] clips)
    {
        GameObject go = new GameObject(name);
        tk2dAnimatedSprite s = go.AddComponent<tk2dAnimatedSprite>();
        s.anim = new GameObject(name + "Animation").AddComponent<tk2dSpriteAnimation>();
        s.anim.clips = clips.Select(c => new tk2dSpriteAnimationClip { name = c }).ToArray();
        return go;
    }

    /// <summary>An object the workers are sent to work at, on waypoint i: an animated sprite,
    /// a collider, its BaseBehaviour and a master T (one unit, a second's work).</summary>
    public static GameObject Worked<T>(string name, int i, params string[] clips) where T : MasterObject
    {
        GameObject go = Animated(name, clips);
        go.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
        BaseBehaviour bb = go.AddComponent<BaseBehaviour>();
        bb.useDefaultAct = true;
        bb.actions = new BaseAction[0];
        go.AddComponent<T>().miningTime = 1;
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

    /// <summary>Shows a sprite of a collection (a Resources path) on the object's sprite.</summary>
    private static GameObject Show(GameObject go, string collection, string sprite)
    {
        return Sprite<tk2dSprite>(go, collection, sprite).gameObject;
    }

    public static T Load<T>(string path) where T : Component { return ((GameObject)Resources.Load(path)).GetComponent<T>(); }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>A sprite of a collection on the object: its own sprite, or a new one.</summary>
    public static T Sprite<T>(GameObject go, string collection, string sprite) where T : tk2dBaseSprite
    {
        T s = go.GetComponent<T>() ?? go.AddComponent<T>();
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

    /// <summary>An Enemy asset: it starts on waypoint start, raids the targets, ends on end.</summary>
    public static Enemy Raider(EnemyManager.EnemyType type, int start, int end, params Target[] targets)
    {
        Enemy e = ScriptableObject.CreateInstance<Enemy>();
        e.enemyType = type;
        e.StartPosition = Points[start].gameObject;
        e.EndPosition = Points[end].gameObject;
        e.Targets = targets;
        e.Delay = 1f;
        return e;
    }

    public static Target Raid(int at, BuildingManager.ConstructionType type)
    {
        Target t = ScriptableObject.CreateInstance<Target>();
        t.TargetPoint = Points[at];
        t.TypeObjects = type;
        return t;
    }

    /// <summary>The level's EnemyManager, with a destroy-them-all goal listing its enemies.</summary>
    public static EnemyManager Enemies(EnemyManager.SendingType send, params Enemy[] enemies)
    {
        EnemyManager manager = new GameObject("EnemyManager").AddComponent<EnemyManager>();
        manager.SendType = send;
        manager.Enemies = enemies;
        manager.taskDestroyObjects = new GameObject("DestroyEnemies").AddComponent<TaskDestroyObjects>();
        return manager;
    }
}

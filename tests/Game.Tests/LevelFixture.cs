using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Res = ResourceManager.ResourceType;

/// <summary>
/// A level scene built by the start's Levels.BuildLevel, as the level tests need it: enemies
/// (Enemy and Target assets, the EnemyManager), and waiting for what happens. LoadLevel registers
/// the scene under a level name ("level1" reads the config keys level.1.*), loads it and runs the
/// first frame.
/// </summary>
public abstract class LevelFixture : GameTest
{
    protected EnemyManager Manager;
    protected TaskDestroyObjects Goal;
    protected static MainBuilding Building { get { return MainBuilding.GetInstance(); } }
    protected static ResourceManager Store { get { return ResourceManager.GetInstance(); } }
    protected static SelectionManager Selection { get { return SelectionManager.GetInstance(); } }

    /// <summary>Builds (see Levels.BuildLevel) and loads a level.</summary>
    protected void LoadLevel(string links, Action build = null, int mainAt = 0, string name = "level1", bool start = true)
    {
        Host.AddScene(name, () => Levels.BuildLevel(links, build, mainAt));
        Host.LoadScene(name);
        Host.Step();
        // start false leaves the start briefing open.
        if (Levels.Main == null || !start) return;
        // The start briefing covers the level until the player closes it.
        Run(0.6f);
        Xunit.Assert.True(Host.Click("Managers(Clone)/BriefingManager/Briefing/Button"), "no briefing to start the level");
        Flush();
        Run(1.5f);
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
        e.StartPosition = Levels.Points[start].gameObject;
        e.EndPosition = Levels.Points[end].gameObject;
        e.Targets = targets;
        e.Delay = 1f;
        return e;
    }

    protected Target Raid(int at, BuildingManager.ConstructionType type)
    {
        Target t = ScriptableObject.CreateInstance<Target>();
        t.TargetPoint = Levels.Points[at];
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

/// <summary>What the level tests put in a level beside the start's Levels helpers, and the bubble
/// on screen.</summary>
internal static class LevelPlay
{
    /// <summary>The HUD and the speech bubbles' manager, speech on.</summary>
    public static void Frame()
    {
        Levels.Hud();
        Levels.Dialogs();
    }

    /// <summary>A quest character the hero is sent to, with the elder's portrait and its task.</summary>
    public static T Npc<T>(string name, string[] npcTexts, params string[] heroTexts) where T : TaskNpc
    {
        GameObject go = Levels.Child(null, name);
        Levels.Sprite<tk2dAnimatedSprite>(go, "Units/NpcCollection", "npc").anim = Levels.Load<tk2dSpriteAnimation>("Units/NpcAnimation");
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

    /// <summary>The bubble on screen: side, portrait and text; null without one.</summary>
    public static string Said()
    {
        GameObject item = GameObject.Find("DialogItem(Clone)");
        if (item == null) return null;
        return (item.transform.localScale.x > 0 ? "left " : "right ") + item.transform.Find("character").GetComponent<tk2dSprite>().spriteName
            + ": " + item.transform.Find("text_background/text").GetComponent<tk2dTextMesh>().text.Replace("\n", " ");
    }
}

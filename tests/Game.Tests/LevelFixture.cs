using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Res = ResourceManager.ResourceType;

/// <summary>
/// A level scene built by the start's Levels.BuildLevel, as the level tests need it, and waiting
/// for what happens. LoadLevel registers
/// the scene under a level name ("level1" reads the config keys level.1.*), loads it and runs the
/// first frame.
/// </summary>
public abstract class LevelFixture : GameTest
{
    protected static MainBuilding Building { get { return MainBuilding.GetInstance(); } }
    protected static ResourceManager Store { get { return ResourceManager.GetInstance(); } }
    protected static SelectionManager Selection { get { return SelectionManager.GetInstance(); } }
    protected static EnemyManager Manager { get { return EnemyManager.GetInstance(); } }

    /// <summary>Builds (see Levels.BuildLevel) and loads a level.</summary>
    protected void LoadLevel(string links, Action build = null, int mainAt = 0, string name = "level1", bool start = true)
    {
        Host.AddScene(name, () => Levels.BuildLevel(links, build, mainAt));
        Host.LoadScene(name);
        Host.Step();
        // start false leaves the start briefing open.
        if (Levels.Main == null || !start) return;
        CloseBriefing();
    }

    /// <summary>The start briefing covers the level until the player closes it.</summary>
    protected static void CloseBriefing()
    {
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

    /// <summary>The bubble on screen: side, portrait and text; null without one.</summary>
    public static string Said()
    {
        GameObject item = GameObject.Find("DialogItem(Clone)");
        if (item == null) return null;
        return (item.transform.localScale.x > 0 ? "left " : "right ") + item.transform.Find("character").GetComponent<tk2dSprite>().spriteName
            + ": " + item.transform.Find("text_background/text").GetComponent<tk2dTextMesh>().text.Replace("\n", " ");
    }
}

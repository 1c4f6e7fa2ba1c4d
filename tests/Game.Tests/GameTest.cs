using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine world for each test: no objects or scenes, the data folder and the profiles in a
/// folder of the test's own, the log kept for reading.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Root = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();
    /// <summary>Where the game keeps profiles.xml for this test.</summary>
    protected readonly string ProfilesFile;
    /// <summary>The locale, put back after a test that changes it.</summary>
    private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

    /// <summary>The game's writable static fields (singletons, flags, counters) as a fresh process
    /// has them; put back before each test, since each test is a run of its own.</summary>
    private static readonly List<KeyValuePair<FieldInfo, object>> FreshStatics = ReadStatics();

    private static List<KeyValuePair<FieldInfo, object>> ReadStatics()
    {
        List<KeyValuePair<FieldInfo, object>> list = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Type t in typeof(Util).Assembly.GetTypes())
            if (!t.IsGenericTypeDefinition)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) list.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
        return list;
    }

    /// <summary>Ends the run: the game's statics as a fresh process has them and a fresh engine,
    /// on the same data and profiles folders (the next Boot starts the game again).</summary>
    protected void Restart()
    {
        foreach (KeyValuePair<FieldInfo, object> field in FreshStatics) field.Key.SetValue(null, field.Value);
        Host.Reset();
        Host.DataPath = Path.Combine(Root, "Data");
    }

    protected GameTest()
    {
        // Created, since the application-data folder is taken as missing (an empty path) otherwise.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Root, "config")).FullName);
        // ProfileSystem makes the profiles' folders as it wakes, and keeps the path of the file.
        new GameObject("ProfileSystem").AddComponent<ProfileSystem>();
        ProfilesFile = (string)typeof(ProfileSystem).GetField("_profilePath", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Restart();
        // The same draws in every run, so what depends on chance is repeatable.
        UnityEngine.Random.seed = 1;
        Host.Log = (kind, text) => Log.Add(kind + text);
    }

    public virtual void Dispose()
    {
        CultureInfo.CurrentCulture = _culture;
        Host.Reset();
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }

    /// <summary>Registers the start's scenes and loads the first. The logo scene's single-instance
    /// guard would end this process (every test host is named "dotnet"), so the load runs as in the
    /// editor; the guard's own test runs the start as a process of its own.</summary>
    protected static void Boot()
    {
        Scenes.Register();
        Host.Platform = RuntimePlatform.WindowsEditor;
        Host.LoadScene(0);
        Host.Platform = RuntimePlatform.WindowsPlayer;
    }

    /// <summary>Runs frames for that many seconds of game time.</summary>
    protected static void Run(float seconds) { Host.Run(seconds); }

    /// <summary>Feeds the pending input, a frame each.</summary>
    protected static void Flush() { Host.Step(Host.PendingInput); }

    protected bool Logged(string text) { return Log.Exists(l => l.Contains(text)); }

    /// <summary>Fails with the errors logged, if any.</summary>
    protected static void NoErrors() { Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors)); }

    protected static void Key(KeyCode key)
    {
        Host.PressKey(key);
        Flush();
    }

    /// <summary>Clicks an object through the main camera and its collider, as a player does.</summary>
    protected static void ClickOn(GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        Host.ClickAt((Vector2)Camera.main.WorldToScreenPoint(c != null ? c.bounds.center : go.transform.position));
        Flush();
    }

    /// <summary>Registers a scene not built by the start: its camera and, given one, its music theme.</summary>
    protected static void AddScene(string name, string theme = null)
    {
        Host.AddScene(name, () =>
        {
            Scenes.Camera();
            if (theme != null) new GameObject("MusicTheme").AddComponent<MusicTheme>().theme = theme;
        });
    }

    /// <summary>The logo folder with these (empty) files.</summary>
    protected void Logos(params string[] names)
    {
        string logos = Directory.CreateDirectory(Path.Combine(Root, "Logos")).FullName;
        foreach (string name in names) File.WriteAllBytes(Path.Combine(logos, name), new byte[0]);
    }
}

/// <summary>Keeps the messages an object got.</summary>
public class Recorder : MonoBehaviour
{
    public readonly List<string> Got = new List<string>();
    private void OnInteract() { Got.Add("OnInteract"); }
    private void OnActionDone() { Got.Add("OnActionDone"); }
    private void OnPointerDown() { Got.Add("OnPointerDown"); }
    private void OnGlowEnd() { Got.Add("OnGlowEnd"); }
    private void OnFaded() { Got.Add("OnFaded"); }
    private void OnTimer() { Got.Add("OnTimer"); }
    private void Act() { Got.Add("Act"); }
}

using System;
using System.Collections.Generic;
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

    /// <summary>Puts the game's statics back as a fresh process has them.</summary>
    protected static void ResetStatics()
    {
        foreach (KeyValuePair<FieldInfo, object> field in FreshStatics) field.Key.SetValue(null, field.Value);
    }

    protected GameTest()
    {
        ResetStatics();
        Host.Reset();
        // The same draws in every run, so what depends on chance is repeatable.
        UnityEngine.Random.seed = 1;
        Host.Log = (kind, text) => Log.Add(kind + text);
        Host.DataPath = Path.Combine(Root, "Data");
        // Created, since the application-data folder is taken as missing (an empty path) otherwise.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Root, "config")).FullName);
    }

    public virtual void Dispose()
    {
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
}

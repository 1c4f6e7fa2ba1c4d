using System;
using System.Collections.Generic;
using System.IO;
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

    protected GameTest()
    {
        Host.Reset();
        Host.Log = (kind, text) => Log.Add(kind + text);
        Host.DataPath = Path.Combine(Root, "Data");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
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

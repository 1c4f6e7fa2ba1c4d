/*
 * Checks how the start fits the window or full screen to the monitor. A monitor change through
 * Host.Monitor followed by a focus return, a save in the options, or a direct mode switch triggers
 * the check. The outcome shows in Screen, in the messages listed in Shown and in the saved
 * profile. The cursor test follows the game cursor setting from preview to the profiles file. The
 * last test runs the built start as two processes on one profiles folder and reads their output
 * lines to see the second one ended.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Screen = UnityEngine.Screen;

/// <summary>The monitor and window-mode checks, the cursor, and the single-instance guard (the
/// start run as a process of its own).</summary>
public class ScreenTests : MenuTest
{
    /// <summary>Puts back the stand-in's default monitor.</summary>
    public override void Dispose()
    {
        Host.Monitor(1920, 1080, 1040);
        base.Dispose();
    }

    [Fact]
    public void WindowModeTakesTheLargestListedModeTheMonitorHoldsAndKeepsItInTheProfile()
    {
        // The profile asks for a window, so on the default monitor the largest listed mode that
        // fits is 1366 × 768.
        SaveProfiles("name=\"Ann\" current=\"true\" fullScreen=\"false\"");
        BootToMenu();
        Assert.False(Screen.fullScreen);
        Assert.Equal(1366, Screen.width);
        Assert.Equal(768, Screen.height);

        // On a smaller monitor, saving the options refits the window to 1280 × 800.
        Host.Monitor(1280, 1024, 900);
        Press("ButtonOptions");
        Press(Window("OptionsWindow/ButtonSave"));
        Assert.Equal(1280, Screen.width);
        Assert.Equal(800, Screen.height);

        // No listed window mode fits now, so the start switches to full screen, records that in
        // the profile and shows the reason.
        Host.Monitor(1024, 768, 700);
        Press("ButtonOptions");
        Press(Window("OptionsWindow/ButtonSave"));
        Assert.True(Screen.fullScreen);
        Assert.Equal(1920, Screen.width);
        Assert.True(ProfileSystem.GetInstance().GetCurrentProfile().IsFullScreen);
        Assert.Contains("Message: text \"This screen is too small for window mode", Shown);
        NoErrors();
    }

    [Fact]
    public void APortraitWindowBlocksTheStartWithWarning7UntilAKeyQuits()
    {
        Host.SetScreen(800, 1280, true, Screen.resolutions);
        Logos();
        Boot();
        // After fifteen seconds the start is still on the Logo scene, because the warning holds it
        // there with no button to go on.
        Run(15f);
        Assert.Equal("Logo", Application.loadedLevelName);
        Assert.Contains("Message: text \"The game window is taller than it is wide", Shown);
        Assert.DoesNotContain("ButtonSave", Shown);
        Assert.False(ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().IsFullScreen);

        // A click does not end the warning; only a key press asks to quit.
        Host.ClickAt(new Vector2(10, 10));
        Flush();
        Assert.False(Host.QuitRequested);
        Key(KeyCode.Space);
        Assert.True(Host.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void ReturningFocusAfterAMonitorChangeRefitsTheScreenAndSaysWhy()
    {
        BootToMenu();
        // Each monitor change is only noticed when focus returns, and its warning is closed before
        // the next change.
        Host.Monitor(1280, 1024, 984);
        Host.Focus(true);
        Run(0.2f);
        Assert.Contains("Message: text \"The screen settings have changed", Shown);
        Press(Window("MessageWindow/ButtonSave"));

        Host.Monitor(1024, 1280, 1240);
        Host.Focus(true);
        Run(0.2f);
        Assert.Contains("Full screen needs a wider", Shown);
        Assert.False(Screen.fullScreen);
        Press(Window("MessageWindow/ButtonSave"));

        // The monitor is too small for any resolution, so the warning has no button and Return
        // asks to quit.
        Host.Monitor(640, 480, 440);
        Host.Focus(true);
        Run(0.2f);
        Assert.Contains("Message: text \"No screen resolution fits this monitor", Shown);
        Assert.DoesNotContain("ButtonSave", Shown);
        Key(KeyCode.Return);
        Assert.True(Host.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void APortraitMonitorThatNoWindowFitsKeepsTheWindowWithWarning10()
    {
        BootToMenu();
        Host.Monitor(900, 1600, 1560);
        Host.Focus(true);
        Run(0.2f);
        Assert.Contains("Full screen needs a wider", Shown);
        Assert.False(Screen.fullScreen);
        NoErrors();
    }

    [Fact]
    public void AltEnterOutsideTheGameBringsBackTheProfilesModeWithWarning12()
    {
        BootToMenu();
        // Leaving full screen directly, as Alt+Enter would, is undone within 0.2 s back to the
        // profile's full screen.
        Screen.fullScreen = false;
        Run(0.2f);
        Assert.True(Screen.fullScreen);
        Assert.Contains("Message: text \"The window mode was changed", Shown);
        Press(Window("MessageWindow/ButtonSave"));
        Assert.DoesNotContain("MessageWindow", Shown);
        NoErrors();
    }

    [Fact]
    public void TheGameCursorSettingPreviewsAndIsKeptOnSave()
    {
        SaveProfiles("name=\"Ann\" current=\"true\" gameCursor=\"true\"");
        BootToMenu();
        Press("ButtonOptions");
        // Toggling the setting previews it at once, and Close drops the preview and restores the
        // saved value.
        Press(Window("OptionsWindow/GameCursor"));
        Assert.Equal(0, UnityWinUtility.AppliedCursor);
        Press(Window("OptionsWindow/ButtonClose"));
        Assert.Equal(1, UnityWinUtility.AppliedCursor);

        Press("ButtonOptions");
        Press(Window("OptionsWindow/GameCursor"));
        // Toggling and then saving keeps the new value and writes it to the profiles file.
        Press(Window("OptionsWindow/ButtonSave"));
        Assert.Equal(0, UnityWinUtility.AppliedCursor);
        Assert.Contains("gameCursor=\"false\"", File.ReadAllText(ProfilesFile));
        NoErrors();
    }

    // ---- the start as a process of its own ----

    /// <summary>Starts the built start (process name "Play") on this test's profiles folder, its
    /// output lines gathered as they come.</summary>
    private Process StartPlay(BlockingCollection<string> output, BlockingCollection<string> log)
    {
        // The standard streams are redirected so the test can send commands and read lines; .NET
        // needs UseShellExecute false for that.
        ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Play"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = Root
        };
        // Pointing XDG_CONFIG_HOME under Root gives both processes the profiles this test saved.
        info.Environment["XDG_CONFIG_HOME"] = Path.Combine(Root, "config");
        Process p = Process.Start(info);
        // A null line marks the end of that stream and is not added.
        p.OutputDataReceived += (s, e) => { if (e.Data != null) output.Add(e.Data); };
        p.ErrorDataReceived += (s, e) => { if (e.Data != null) log.Add(e.Data); };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        return p;
    }

    private static bool Saw(BlockingCollection<string> lines, string text)
    {
        string line;
        while (lines.TryTake(out line, TimeSpan.FromSeconds(30))) if (line.Contains(text)) return true;
        return false;
    }

    [Fact]
    public void ALoneStartGoesOnWithTheProfilesCursorAndASecondIsEndedByTheGuard()
    {
        BlockingCollection<string> output = new BlockingCollection<string>(), log = new BlockingCollection<string>();
        SaveProfiles("name=\"Ann\" current=\"true\" gameCursor=\"false\"");
        using (Process first = StartPlay(output, log))
        {
            try
            {
                // Two commands go in one write, separated by a newline.
                first.StandardInput.WriteLine("wait 16\nscreen");
                Assert.True(Saw(output, "Welcome, Ann"));
                Assert.True(Saw(log, "Cursor applied: the system arrow"));

                BlockingCollection<string> secondLog = new BlockingCollection<string>();
                // A second start on the same profiles has to exit with a nonzero code and log that
                // an instance exists.
                using (Process second = StartPlay(new BlockingCollection<string>(), secondLog))
                {
                    Assert.True(second.WaitForExit(30000));
                    Assert.NotEqual(0, second.ExitCode);
                    Assert.True(Saw(secondLog, "is already exist"));
                }

                // The first start still answers after the second one has ended, and then it quits
                // with code 0.
                first.StandardInput.WriteLine("screen");
                Assert.True(Saw(output, "Welcome, Ann"));
                first.StandardInput.WriteLine("quit");
                Assert.True(first.WaitForExit(30000));
                Assert.Equal(0, first.ExitCode);
            }
            finally
            {
                // Ends the first process if an assertion failed before it quit, so it does not
                // outlive the test.
                if (!first.HasExited) first.Kill();
            }
        }
    }
}

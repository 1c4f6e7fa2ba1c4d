/*
 * Plays a level's start briefing, its end summary, the HUD's medal bars and the tutorial switch.
 * The Level helper builds a three-point level with a player profile, optional goals in two groups
 * and an optional preset clock, and skips the opening talk when start is set. Tests then click
 * through Host, move time with Run or call ActionMenu and TaskManager directly, and read
 * Host.Describe or the HUD sprites.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>The level's start briefing and final summary, and the HUD's medal timer.</summary>
public class BriefingTests : LevelFixture
{
    /// <summary>
    /// Path prefix of the briefing windows, joined with a window and a button name for Host.Click.
    /// </summary>
    private const string Briefings = "Managers(Clone)/BriefingManager/";

    /// <summary>A level (the player Ann), its goals (or the fixture's one) and the HUD.</summary>
    private void Level(string name = "level1", bool start = true, bool goals = false, int goblin = 0)
    {
        LoadLevel("0-1-2", () =>
        {
            ProfileSystem.GetInstance().AddProfile("Ann");
            LevelPlay.Frame();
            if (goblin > 0) Levels.Goblin(goblin);
            if (!goals) return;
            // The first group holds the wood and rock goals and the second the hovel goal, which
            // the briefing lists as tasks 1 to 3.
            TaskAtom wood = Levels.Atom<TaskAtom>("Atom1", "level1.goal.1"), rock = Levels.Atom<TaskAtom>("Atom2", "level1.goal.2");
            Levels.Tasks(Levels.Group("Group1", wood, rock), Levels.Group("Group2", Levels.Atom<TaskAtom>("Atom1", "level1.goal.3")));
        }, name: name, start: start);
        if (start) SkipTalk();
    }

    private static tk2dSprite Hud(string part) { return ActionMenu.GetInstance().transform.Find(part).GetComponent<tk2dSprite>(); }

    /// <summary>
    /// True only when the part has an animation that is playing LoopBlinking; a part without an
    /// animation never counts as blinking.
    /// </summary>
    private static bool Blinks(string part) { return Hud(part).animation != null && Hud(part).animation.IsPlaying("LoopBlinking"); }

    [Fact]
    public void TheBriefingShowsTheGoalsStartsTheLevelAndTheSummaryLeadsToTheMap()
    {
        Level(start: false, goals: true);
        Run(0.6f);
        string briefing = Host.Describe();
        Assert.Contains("title: text \"Level 1\"", briefing);
        Assert.Contains("task_text: text \"1. Gather wood\\n2. Clear the rock\\n3. Build a hovel", briefing);
        Assert.Contains("text: text \"Finish the tasks\\nbelow.", briefing);

        Assert.True(Host.Click(Briefings + "Briefing/Button"));
        Run(0.7f);
        Assert.DoesNotContain("task_text", Host.Describe());
        // Each goal of the first group gets its star track.
        Assert.Equal(2, Object.FindObjectsOfType(typeof(ParticleEmitter)).Count(p => p.name == "StarTrack(Clone)"));
        Run(0.6f);
        Assert.Equal("left gerald_1: Let's get to work!", LevelPlay.Said());
        SkipTalk();
        Run(1f);

        TaskManager.GetInstance().FinishLevel();
        // Five seconds after FinishLevel the summary shows both times, but its medal sprite only
        // comes three seconds later.
        Run(5f);
        string summary = Host.Describe();
        Assert.Contains("BriefingFinal: sprite briefing_window", summary);
        Assert.Contains("text_your_time: text \"Your time: 0:00:02\"", summary);
        Assert.Contains("text_best_time: text \"Best time: 0:00:02\"", summary);
        Assert.Matches("advice_text: text \"[A-Z]", summary);
        Assert.DoesNotContain("medal: sprite", summary);
        Run(3f);
        Assert.Contains("medal: sprite gold_medal", Host.Describe());
        AddScene("MainMap");
        Assert.True(Host.Click(Briefings + "BriefingFinal/Button"));
        Run(5f);
        Assert.Equal("MainMap", Application.loadedLevelName);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLastLevelsSummaryKeepsTheBetterTimeAndLeadsToTheNextScene()
    {
        Level("level55");
        AddScene("Ending");
        // A saved best of 1 s beats this run, so the summary shows 0:00:01 as the best time and
        // the profile keeps 1 s.
        ProfileSystem.GetInstance().SaveProgress(ProfileSystem.GetInstance().GetCurrentProfile(), "level55", 1f, ActionMenu.RegDisabledTutorial.None);
        TaskManager.GetInstance().FinishLevel();
        Run(5f);
        Assert.Contains("title: text \"Level 55\"", Host.Describe());
        Assert.Contains("text_best_time: text \"Best time: 0:00:01\"", Host.Describe());
        // Closed before the medal comes, the summary shows none.
        Assert.True(Host.Click(Briefings + "BriefingFinal/Button"));
        Run(3f);
        Assert.DoesNotContain("medal: sprite", Host.Describe());
        Assert.Equal(1f, ProfileSystem.GetInstance().GetCurrentProfile().GetLevelInfo("level55").BestTime);
        Run(3f);
        Assert.Equal("Ending", Application.loadedLevelName);
    }

    [Fact]
    public void TheHudsMedalBarsFollowTheClockBlinkBeforeEachDeadlineAndStepDownAfter()
    {
        // The clock starts at 88 s: two seconds before the gold deadline (120 s) starts to blink.
        Level(goblin: 88);
        Assert.Contains("LevelName: text \"Level 1\"", Host.Describe());
        // Near 89 to 90 s on the clock, the gold bar's scale lies between 1 - 90/360 ≈ 0.750 and 1
        // - 89/360 ≈ 0.753.
        Assert.InRange(Hud("Progress_gold").scale.x, 1 - 90f / 360, 1 - 89f / 360);
        Assert.False(Blinks("Progress_gold"));
        Assert.Equal(0, ActionMenu.GetInstance().GetMedal());

        Run(2f);
        Assert.True(Blinks("Progress_gold") && Blinks("medal_mini_gold"));
        // Ten-times speed moves the clock past the gold deadline; afterwards the gold bar is
        // empty, its mini medal is hidden and the silver bar reads about 0.667 to 0.656.
        Time.timeScale = 10;
        Run(3f);
        Time.timeScale = 1;
        Assert.Equal(0f, Hud("Progress_gold").scale.x);
        Assert.False(Hud("medal_mini_gold").gameObject.active);
        Assert.NotNull(GameObject.Find("SoundTimeOut"));
        Assert.InRange(Hud("Progress_silver").scale.x, 1 - 124f / 360, 1 - 120f / 360);
        Assert.False(Blinks("Progress_silver"));
        Assert.Equal(1, ActionMenu.GetInstance().GetMedal());

        // The menu button pauses the level behind the pause window.
        Assert.True(Host.Click("Hud/ActionMenu/Button"));
        Run(0.3f);
        // A timeScale of 0 is how the pause is seen here.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("PauseWindow", Host.Describe());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BelowAPassedDeadlineTheMedalComesBackAndPastTheLastBarNothingMoves()
    {
        // A level the config has no times for: gold up to 250 s, silver up to 400, bronze to 650.
        // The start monolog, left on screen, holds the level clock.
        LoadLevel("0-1", LevelPlay.Frame, name: "level7");
        ActionMenu menu = ActionMenu.GetInstance();
        // At 260 s, past gold's 250 s, GetMedal gives 1; going back to 200 s returns it to 0 and
        // shows the gold mini medal again.
        menu.UpdateLevelTime(260);
        Assert.Equal(1, menu.GetMedal());
        menu.UpdateLevelTime(200);
        Assert.Equal(0, menu.GetMedal());
        Assert.True(Hud("medal_mini_gold").gameObject.active);
        // At 200 s the silver bar reads 1 - 250/650 ≈ 0.615, checked to three decimals.
        Assert.Equal(1 - 250f / 650, Hud("Progress_silver").scale.x, 3);
        // At 420 s, past silver's 400 s, the medal becomes 2; at 800 s, past bronze's 650 s, the
        // bronze bar stays at 1 - 420/650 ≈ 0.354 from the last time inside its span.
        menu.UpdateLevelTime(420);
        menu.UpdateLevelTime(420);
        Assert.Equal(2, menu.GetMedal());
        menu.UpdateLevelTime(800);
        Assert.Equal(1 - 420f / 650, Hud("Progress_bronze").scale.x, 3);
    }

    [Fact]
    public void TheTutorialSwitchCyclesItsModesAndOffForThisLevelEndsWithTheLevel()
    {
        TutorialManager tutorial = null;
        LoadLevel("0-1", () => { ProfileSystem.GetInstance().AddProfile("Ann"); LevelPlay.Frame(); tutorial = Levels.Tutorial(); });
        tk2dTextMesh text = GameObject.Find("Hud/ActionMenu/Button_s/text").GetComponent<tk2dTextMesh>();
        Assert.Equal("Tutorial: on", text.text);
        string[] seen = new string[3];
        // Three clicks starting from on cover the whole cycle, off for this level, then off, then
        // on again, and both off modes disable the tutorial.
        for (int i = 0; i < 3; i++)
        {
            Host.Click("Hud/ActionMenu/Button_s");
            Run(0.3f);
            seen[i] = text.text + (tutorial.enable ? "" : " (tutorial off)");
        }
        Assert.Equal(new[] { "Tutorial: off for this level (tutorial off)", "Tutorial: off (tutorial off)", "Tutorial: on" }, seen);

        // A fourth click sets off for this level again; finishing the level must turn the mode
        // back to None and re-enable the tutorial.
        Host.Click("Hud/ActionMenu/Button_s");
        Run(0.3f);
        TaskManager.GetInstance().FinishLevel();
        Run(0.1f);
        Assert.Equal("None", ProfileSystem.GetInstance().GetCurrentProfile().TutorialMode);
        Assert.True(tutorial.enable);
    }
}

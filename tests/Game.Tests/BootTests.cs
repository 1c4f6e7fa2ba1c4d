/*
 * Runs the game's start through its logo slideshow, the preloader and the main menu, in a Root
 * folder that each test fills with logo files and a config.txt. A test lays out files, calls Boot,
 * moves time on with Host.Step or Run, then reads Host.Describe, the Log lines or the loaded level
 * name. The last tests check which logo names a file mask picks and how an external config file is
 * read.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>The boot job: logo slideshow, the preloader's load of the main menu.</summary>
public class BootTests : GameTest
{
    [Fact]
    public void LogosShowInTurnThenThePreloaderLoadsTheMainMenu()
    {
        Logos("first.png", "second.png");
        // A file in the logo folder that is not an image must never be shown, as the
        // DoesNotContain check below confirms.
        File.WriteAllText(Path.Combine(Root, "Logos", "notes.txt"), "not a logo");
        Boot();

        Host.Step();
        string first = Host.Describe();
        Run(3.5f);
        string second = Host.Describe();
        Assert.Contains("image ", first);
        Assert.Contains("image ", second);
        // Exactly one of the two snapshots names first.png, so the test proves the logo changed
        // without fixing which one comes first.
        Assert.NotEqual(first.Contains("first.png"), second.Contains("first.png"));
        Assert.DoesNotContain("notes.txt", first + second);

        // Two six-second runs carry the boot from the preloader's progress bar to the loaded main
        // menu.
        Run(6f);
        Assert.Contains("ProgressBar", Host.Describe());
        Run(6f);
        Assert.Equal("MainScreen", Application.loadedLevelName);
        Assert.NotNull(MainScreen.GetInstance());
        Assert.Contains("text \"Create a player\"", Host.Describe());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AKeyOrAClickOnTheLogoSkipsItAndAfterTheLastTheMenuLoads()
    {
        Logos("a.png", "b.png", "c.png", "d.png", "e.png");
        Boot();
        Host.Step();
        Assert.Contains("logo0: image", Host.Describe());
        Host.PressKey(KeyCode.Space);
        Host.Step(2);
        Assert.DoesNotContain("logo0: image", Host.Describe());
        Assert.Contains("logo1: image", Host.Describe());

        Run(1.2f);
        Assert.True(Host.Click("logo1"));
        Host.Step(2);
        Assert.DoesNotContain("logo1: image", Host.Describe());
        Run(1.2f);
        // These three presses skip the three logos left after logo1, one by one, so the menu loads
        // within the nine seconds that follow.
        for (int i = 0; i < 3; i++)
        {
            Host.PressKey(KeyCode.Space);
            Run(1.2f);
        }
        Run(9f);
        Assert.Equal("MainScreen", Application.loadedLevelName);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("*logo?.png", "logo1.png xlogo2.png")]
    [InlineData("logo*.png", "logo1.png logo12.png")]
    [InlineData("logo*", "logo1.png logo12.png logo3.jpg")]
    public void TheLogoMaskMatchesTheNameFromItsEnd(string mask, string matched)
    {
        // In every case LOGO5.png and a.png match nothing, so the match is case sensitive; with
        // "*logo?.png", logo12.png fails because ? takes one character, while xlogo2.png passes
        // through the leading star.
        Logos("logo1.png", "logo12.png", "xlogo2.png", "logo3.jpg", "LOGO5.png", "a.png");
        File.WriteAllText(Path.Combine(Root, "config.txt"), "game.logo.folder=Logos\ngame.logo.file.mask=" + mask + "\ngame.logo.delay=3\n");
        Boot();
        Host.Step();
        // Each "logo file=" log line is cut to its file name and sorted ordinally, so the expected
        // names are written in that order.
        Assert.Equal(matched.Split(' '), Log.Where(l => l.StartsWith("logo file=")).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
    }

    [Fact]
    public void WithoutTheLogoFolderTheMenuStillLoads()
    {
        Boot();
        Run(16f);
        Assert.Equal("MainScreen", Application.loadedLevelName);
    }

    [Fact]
    public void ConfigBesideTheDataFolderWinsOverTheBuiltInOneAndBadLinesAreSkipped()
    {
        // Numbers are read the same under a locale whose decimal separator is a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Comment, blank, separator-less and double-separator lines sit among the good ones; the
        // asserts below show that only the good lines take effect.
        File.WriteAllText(Path.Combine(Root, "config.txt"), string.Join("\n",
            "# a comment=1", "", "game.logo.delay=7.5", "game.logo.folder=Logos", "game.logo.file.mask=*.png", "no separator", "game.bad=a=b",
            "game.scale.unit=1,2,1.5", "level.3.main.wood=40", "level.3.main.WORKER=2", "level.3.time.gold=120.5",
            "level.3.time.silver=200", "actions.hire.worker=money:5, food:2"));
        Logos();
        Boot();
        Host.Step();
        Assert.Equal(7.5f, LogoManager.GetInstance().Delay);
        ConfigManager config = ConfigManager.GetInstance();
        Assert.Null(config.GetGameParam("game.bad"));
        // The built-in config has this key, as the end of the test shows, so its absence here
        // means the external file replaces the built-in one rather than merging with it.
        Assert.Null(config.GetString("game.sound.theme.credits"));
        Assert.Equal(new Vector3(1, 2, 1.5f), config.GetVector3GameParam("game.scale.unit"));
        LevelConfig level = config.GetLevel("level3");
        Assert.Equal(40, level.MainBuildingResources[ResourceManager.ResourceType.WOOD]);
        Assert.Equal(2, level.MainBuildingResources[ResourceManager.ResourceType.WORKER]);
        Assert.Equal(120.5f, level.GoldTime);
        Assert.Equal(200f, level.SilverTime);
        Assert.Equal(5, config.GetActionConfig("actions.hire.worker")[ResourceManager.ResourceType.MONEY]);
        Assert.Equal(2, config.GetActionConfig("actions.hire.worker")[ResourceManager.ResourceType.FOOD]);

        File.Delete(Path.Combine(Root, "config.txt"));
        // With the external file gone, a restart and a new boot fall back on the built-in config.
        Restart();
        Boot();
        Assert.Equal("ThemeCredits", ConfigManager.GetInstance().GetString("game.sound.theme.credits"));
    }
}

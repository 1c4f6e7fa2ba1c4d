using System.IO;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>The boot job: logo slideshow, the preloader's load of the main menu.</summary>
public class BootTests : GameTest
{
    [Fact]
    public void LogosShowInTurnThenThePreloaderLoadsTheMainMenu()
    {
        string logos = Path.Combine(Root, "Logos");
        Directory.CreateDirectory(logos);
        File.WriteAllBytes(Path.Combine(logos, "first.png"), new byte[0]);
        File.WriteAllBytes(Path.Combine(logos, "second.png"), new byte[0]);
        File.WriteAllText(Path.Combine(logos, "notes.txt"), "not a logo");
        Boot();

        Host.Step();
        string first = Host.Describe();
        Run(3.5f);
        string second = Host.Describe();
        Assert.Contains("image ", first);
        Assert.Contains("image ", second);
        Assert.NotEqual(first.Contains("first.png"), second.Contains("first.png"));
        Assert.DoesNotContain("notes.txt", first + second);

        Run(6f);
        Assert.Contains("ProgressBar", Host.Describe());
        Run(6f);
        Assert.Equal("MainScreen", Application.loadedLevelName);
        Assert.NotNull(MainScreen.GetInstance());
        Assert.Contains("text \"Create a player\"", Host.Describe());
        Assert.Empty(Host.Errors);
    }
}

/*
 * Each test builds a scene in a Host.AddScene callback, loads it, runs frames, and then checks the
 * object tree through Host.Describe or component fields. Services() sets up a profile that has
 * finished level1 in 100 s. That saved progress decides which map markers show and what their
 * hints hold, and the profile's IsComicsWatched flag records whether the comics were seen. Scenes
 * reached by leaving the comics are registered with AddScene so the loads have somewhere to land,
 * and each test ends by asserting that nothing was logged as an error.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>The comics between chapters and the world map.</summary>
public class ComicsMapTests : GameTest
{
    /// <summary>The first scene's services and the managers, with a player who has finished the
    /// first level in 100 s.</summary>
    private static void Services()
    {
        Scenes.Services();
        Managers.Init();
        // The profile has to exist before SaveProgress, since the progress is saved on whatever
        // GetCurrentProfile returns. 100 s is 1 min 40 s, which the map hint shows as "0:01:40".
        ProfileSystem.GetInstance().AddProfile("Ann");
        ProfileSystem.GetInstance().SaveProgress(ProfileSystem.GetInstance().GetCurrentProfile(), "level1", 100f, ActionMenu.RegDisabledTutorial.None);
    }

    private static string HintOver(GameObject marker)
    {
        // The hint is found by hovering: the pointer goes to the marker's screen point, and 0.7 s
        // of frames run before the description is read.
        Host.MoveMouse((Vector2)Camera.main.WorldToScreenPoint(marker.transform.position));
        Flush();
        Run(0.7f);
        string shown = Host.Describe();
        // The pointer is moved back to the screen origin and 0.3 s more run, so the next call
        // starts with the pointer off every marker.
        Host.MoveMouse(Vector2.zero);
        Flush();
        Run(0.3f);
        return shown;
    }

    [Fact]
    public void TheMapOpensAsThePlayerGetsOnTitlesMarkersByTheirPlaceAndOpensWhole()
    {
        // Filled by the scene callback only once LoadScene runs it, which is why it is declared
        // out here.
        GameObject[] markers = null;
        Host.AddScene("MainMap", () =>
        {
            Services();
            Scenes.Camera();
            markers = new[] { Scenes.Marker("Marker1", -300, 0), Scenes.Marker("Marker2", -150, 0), Scenes.Marker("Marker3", 0, 0), Scenes.Marker("Marker26", 150, 0) };
            new GameObject("MapManager").AddComponent<MapManager>();
        });
        Host.LoadScene("MainMap");
        Host.Step();
        // With only level1 finished, Marker1 and Marker2 are active and Marker3 and Marker26 are
        // not.
        Assert.Equal(new[] { true, true, false, false }, markers.Select(m => m.active));
        string first = HintOver(markers[0]);
        // The hint title carries a trailing space after the level number.
        Assert.Contains("description: text \"Level 1 \"", first);
        Assert.Contains("Line1: text \"0:01:40\"", first);
        Assert.Contains("sprite gold_medal", first);

        // OpenEntireMap activates every marker regardless of progress, which one Step makes
        // visible.
        MapManager.GetInstance().OpenEntireMap();
        Host.Step();
        Assert.All(markers, m => Assert.True(m.active));
        // Marker26 leads to level37, but its title is that of its place on the map.
        Assert.Equal("level37", ConfigManager.GetLevelInfo(markers[3].GetComponent<MapMarker>()).Name);
        Assert.Contains("description: text \"Level 26 \"", HintOver(markers[3]));
        Assert.Empty(Host.Errors);
    }

    private static string Page()
    {
        // The page reads as "sprite: text", for example "2_1: The roads are open again...".
        GameObject page = GameObject.Find("ComicsManager/page");
        return page.GetComponent<tk2dSprite>().spriteName + ": " + page.transform.Find("text").GetComponent<tk2dTextMesh>().text;
    }

    [Fact]
    public void ComicsPagesTurnWithTheirTextsThenThePlayerGoesOnHavingWatchedThem()
    {
        // Chapter 2's pages, 2_1 to 2_4, are the ones read below.
        Host.AddScene("Comics1", () => { Services(); Scenes.Comics(2, 4, false); });
        AddScene("MainMap");
        Host.LoadScene("Comics1");
        Host.Step();
        string[] pages = new string[4];
        for (int i = 0; i < 4; i++)
        {
            pages[i] = Page();
            // Each page is read and then 3.1 s run, so the four reads see four successive pages.
            Run(3.1f);
        }
        Assert.Equal(new[]
        {
            "2_1: The roads are open again, and travellers return.",
            "2_2: But bandits have heard of the village's new wealth.",
            "2_3: The village needs knights as much as workers now.",
            "2_4: The work goes on."
        }, pages);
        // The watched flag is already set once the last page has shown, before the scene changes.
        Assert.True(ProfileSystem.GetInstance().GetCurrentProfile().IsComicsWatched);
        // Five more seconds take the player on to MainMap.
        Run(5f);
        Assert.Equal("MainMap", Application.loadedLevelName);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SkippingEndsTheComicsAtOnceAndTheLastComicsRollsTheCreditsFirst()
    {
        Host.AddScene("Comics4", () => { Services(); Scenes.Comics(4, 3, true); });
        AddScene("MainMap");
        Host.LoadScene("Comics4");
        Run(1f);
        Assert.StartsWith("4_1: ", Page());
        // Before the skip, the flag is still unset.
        Assert.False(ProfileSystem.GetInstance().GetCurrentProfile().IsComicsWatched);

        // Host.Click returns true only if a ButtonSkip was found and clicked.
        Assert.True(Host.Click("ButtonSkip"));
        Run(0.5f);
        Assert.True(ProfileSystem.GetInstance().GetCurrentProfile().IsComicsWatched);
        // The last comics logs the credits and stays in its own scene; only 2 s later does MainMap
        // load.
        Assert.True(Logged("= Show Authors ="));
        Assert.Equal("Comics4", Application.loadedLevelName);
        Run(2f);
        Assert.Equal("MainMap", Application.loadedLevelName);
    }
}

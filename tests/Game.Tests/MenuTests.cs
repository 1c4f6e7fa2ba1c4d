/*
 * Tests the menu layer end to end by booting the game in a host, pressing named objects and
 * reading the host's text description of the scene. MenuTest holds the shared steps: SaveProfiles
 * writes the profiles file before a boot, and BootToMenu boots past the logos to MainScreen. Press
 * and PressAt each click and then step frames, so the reaction shows in Shown. MenuTests walks the
 * main menu, preloader, credits, quit, cheat and resolution words, pause choices, map markers and
 * scene buttons. CheatKeyTests tries the debug keys inside a level and on the map.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;

/// <summary>What the menu jobs share: a boot with no logos straight to the main menu, the profiles
/// file of the test's own folder, clicks on named objects.</summary>
public abstract class MenuTest : GameTest
{
    /// <summary>Writes profiles.xml as a former run left it: profiles given as XML attributes lines.</summary>
    protected void SaveProfiles(params string[] profiles)
    {
        // The folder is created first because WriteAllText does not create directories. Each
        // argument is raw attribute text inside one Profile element, so "name=\"Ann\"
        // current=\"true\"" becomes <Profile name="Ann" current="true" />.
        Directory.CreateDirectory(Path.GetDirectoryName(ProfilesFile));
        File.WriteAllText(ProfilesFile, "<ProfileContainer><Profiles>"
            + string.Concat(Array.ConvertAll(profiles, p => "<Profile " + p + " />")) + "</Profiles></ProfileContainer>");
    }

    /// <summary>Boots with an empty logo folder and the title image, and runs until the preloader has
    /// shown the main menu.</summary>
    protected void BootToMenu()
    {
        Logos();
        // The title image is an empty file under Root/Name; the tests only check that its name
        // appears on screen.
        File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(Root, "Name")).FullName, "gamename.png"), new byte[0]);
        Boot();
        // Ten seconds of frames cover the preloader's fades before the loaded scene name is
        // checked.
        Run(10f);
        Assert.Equal("MainScreen", Application.loadedLevelName);
    }

    /// <summary>Clicks the active object at that name or path and lets its button answer.</summary>
    protected static void Press(string name)
    {
        // Flush and then 0.2 seconds of frames let the button's handler react before the caller
        // reads Shown.
        Assert.True(Host.Click(name), "nothing to click at " + name);
        Flush();
        Run(0.2f);
    }

    /// <summary>Clicks dx world units right of an active object's centre (a slider's point).</summary>
    protected static void PressAt(string name, float dx)
    {
        // The target is dx world units off the object's centre, turned into screen coordinates
        // through the main camera, so a positive dx lands right of a slider's middle.
        Host.ClickAt(Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position + new Vector3(dx, 0, 0)));
        Flush();
        Run(0.2f);
    }

    /// <summary>
    /// Carriage returns are dropped, so asserts can match line breaks as \n alone.
    /// </summary>
    protected static string Shown { get { return Host.Describe().Replace("\r", ""); } }

    /// <summary>
    /// Windows sit under WindowManager(Clone), so Window("MessageWindow/ButtonSave") gives the full
    /// path that Press needs.
    /// </summary>
    protected static string Window(string name) { return "WindowManager(Clone)/" + name; }
}

/// <summary>The main menu, the scene loads, credits, quit, message window, pause, cheat word and
/// resolution picker.</summary>
public class MenuTests : MenuTest
{
    [Fact]
    public void MainMenuGreetsThePlayerAndPlayGoesToTheProfilesComicsOrMap()
    {
        BootToMenu();
        Assert.Contains("GameNameTextureObject: image gamename.png", Shown);
        Assert.Contains("text \"Create a player\"", Shown);
        Press("ButtonPlay");
        Assert.Contains("inputTitle: text \"Players\"", Shown);

        // A restart and a new boot with one current profile change the greeting, and Play then
        // leads to the first comic.
        SaveProfiles("name=\"Ann\" current=\"true\"");
        Restart();
        BootToMenu();
        Assert.Contains("text \"Welcome, Ann\"", Shown);
        Assert.Contains("text \"Change player\"", Shown);
        Press("ButtonPlay");
        Run(6.5f);
        Assert.Equal("Comics1", Application.loadedLevelName);
        // Marking the comic as watched and reopening the main menu makes the next Play load
        // MainMap instead.
        ProfileSystem.GetInstance().GetCurrentProfile().IsComicsWatched = true;
        Preloader.GetInstance().ShowMainMenu();
        Run(6.5f);
        Press("ButtonPlay");
        Run(6.5f);
        Assert.Equal("MainMap", Application.loadedLevelName);
        NoErrors();
    }

    [Fact]
    public void PreloaderFadesShowsTheLoaderFillsTheBarAndPlaysTheScenesTheme()
    {
        BootToMenu();
        // Level gets ThemeLevel as its theme clip; the asserts expect that clip to be playing once
        // Level is loaded.
        AddScene("Level", "ThemeLevel");
        AddScene("Other");
        Preloader preloader = Preloader.GetInstance();
        preloader.LoadLevel("Level");
        Run(1f);
        Assert.Contains("Fade: overlay alpha", Shown);
        Run(2.7f);
        string loading = Shown;
        Assert.Matches("Sprite: sprite back[123]\\r?\\n", loading);
        Assert.Matches("Fill: sprite progress_fill fill 0\\.[0-9]+", loading);
        // A second load is issued right after the first. Half a second later Level is still the
        // loaded scene and the fill sprite carries no value.
        preloader.LoadLevel("Other");
        Run(0.5f);
        Assert.Equal("Level", Application.loadedLevelName);
        Assert.Contains("Fill: sprite progress_fill\n", Shown);
        Assert.Equal("ThemeLevel", AudioManager.GetInstance().CurrentClip);

        Run(2.5f);
        Assert.DoesNotContain("LoaderScreen", Shown);
        Assert.DoesNotContain("overlay", Shown);
        // A load by index -1 leaves Level as the loaded scene even nine seconds later.
        preloader.LoadLevel(-1);
        Run(9f);
        Assert.Equal("Level", Application.loadedLevelName);
        NoErrors();
    }

    [Fact]
    public void CreditsRollInTwoColumnsToTheirThemeUntilAKey()
    {
        BootToMenu();
        Press("ButtonCredits");
        Run(3f);
        Assert.Contains("LeftText: text \"Game design\\n\\nProgramming\\n\\nArt", Shown);
        Assert.Contains("RightText: text \"The design team\\n\\nThe programming team", Shown);
        Assert.Equal("ThemeCredits", AudioManager.GetInstance().CurrentClip);

        // Space ends the two-column credits; the overlay and the text go away and the main screen
        // theme plays again.
        Key(KeyCode.Space);
        Run(1.5f);
        Assert.DoesNotContain("TextShower", Shown);
        Assert.DoesNotContain("overlay", Shown);
        Assert.Equal("ThemeMainScreen", AudioManager.GetInstance().CurrentClip);
        NoErrors();
    }

    [Fact]
    public void QuitAsksFirstAndOnlyYesEndsTheGame()
    {
        BootToMenu();
        Press("ButtonQuit");
        Assert.Contains("Message: text \"Do you really want to quit the game?\"", Shown);
        // Close dismisses the question without quitting; only ButtonSave, the yes answer, sets
        // QuitRequested.
        Press(Window("MessageWindow/ButtonClose"));
        Assert.DoesNotContain("MessageWindow", Shown);
        Assert.False(Host.QuitRequested);

        Press("ButtonQuit");
        Press(Window("MessageWindow/ButtonSave"));
        Assert.True(Host.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void CheatWordTurnsOnTheDebugKeys()
    {
        SaveProfiles("name=\"Ann\" current=\"true\"");
        BootToMenu();
        // With one letter of the word still missing, F12 leaves timeScale at 1; typing the final e
        // enables the cheat on the current profile.
        Host.Type("easygam");
        Key(KeyCode.F12);
        Assert.Equal(1f, Time.timeScale);

        Host.Type("e");
        Flush();
        Assert.True(ProfileSystem.GetInstance().GetCurrentProfile().IsCheatEnabled());
        Assert.NotNull(GameObject.Find("StarTrack(Clone)"));
        // With the cheat on, F12 toggles timeScale between 10 and 1, N loads the map and M the
        // main screen.
        Key(KeyCode.F12);
        Assert.Equal(10f, Time.timeScale);
        Key(KeyCode.F12);
        Assert.Equal(1f, Time.timeScale);
        Key(KeyCode.N);
        Assert.Equal("MainMap", Application.loadedLevelName);
        Key(KeyCode.M);
        Assert.Equal("MainScreen", Application.loadedLevelName);
        NoErrors();
    }

    [Fact]
    public void ResolutionWordListsTheModesAndAPickSetsIt()
    {
        BootToMenu();
        Host.Type("getresol");
        Flush();
        Assert.Contains("GUI SelectionGrid cell 1: 1024x 768 60Hertz", Shown);
        Assert.Contains("GUI SelectionGrid cell 4 [selected]: 1920x 1080 60Hertz", Shown);
        // The point is 25 + width * 0.8 / 5 * 1.5 across and 75 down; on a 1920 wide screen that
        // gives 485.8, which is expected to hit the 1024x768 cell.
        Host.ClickGui(new Vector2(25 + UnityEngine.Screen.width * 0.8f / 5 * 1.5f, 75));
        Flush();
        Assert.Equal(1024, UnityEngine.Screen.width);
        Assert.Equal(768, UnityEngine.Screen.height);
        NoErrors();
    }

    [Fact]
    public void EscapePausesALevelAndEachPauseChoiceDoesItsPart()
    {
        SaveProfiles("name=\"Ann\" current=\"true\"");
        BootToMenu();
        Preloader.GetInstance().LoadLevel("level1");
        Run(6.5f);
        StartLevel();

        // Escape freezes time at 0 and shows the pause window; Resume brings back 1, and losing
        // focus pauses again on the next frame.
        Key(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("title: text \"Pause\"", Shown);
        Press(Window("PauseWindow/ButtonOptions"));
        Assert.Contains("title: text \"Options\"", Shown);
        Press(Window("OptionsWindow/ButtonClose"));
        Press(Window("PauseWindow/ButtonResume"));
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("PauseWindow", Shown);
        Host.Focus(false);
        Host.Step();
        Assert.Equal(0f, Time.timeScale);
        Press(Window("PauseWindow/ButtonResume"));

        Key(KeyCode.Escape);
        // Restart asks first, and after yes time runs again and the task text of a fresh start
        // shows.
        Confirm("PauseWindow/ButtonRestart", "Restart the level?");
        Assert.Equal(1f, Time.timeScale);
        Run(1f);
        Assert.Contains("task_text", Shown);                    // the level starts again
        StartLevel();
        Key(KeyCode.Escape);
        Confirm("PauseWindow/ButtonMap", "Leave the level for the map?");
        Run(6.5f);
        Assert.Equal("MainMap", Application.loadedLevelName);

        Preloader.GetInstance().LoadLevel("level1");
        Run(6.5f);
        StartLevel();
        Key(KeyCode.Escape);
        Confirm("PauseWindow/ButtonMainMenu", "Leave the level for the main menu?");
        Run(6.5f);
        Assert.Equal("MainScreen", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void AMapMarkerLoadsItsLevelWhoseClicksTheFirstScenesServicesRoute()
    {
        // comicsWatched lets Play go straight to the map, where Marker1 loads level1.
        SaveProfiles("name=\"Ann\" current=\"true\" comicsWatched=\"true\"");
        BootToMenu();
        Press("ButtonPlay");
        Run(7f);
        Press("Marker1");
        Run(7f);
        Assert.Equal("level1", Application.loadedLevelName);
        Assert.Contains("task_text: text \"1. Gather wood\\n2. Build a hovel", Shown);
        StartLevel();
        Assert.Contains("Click the wood", Shown);               // the tutorial's first hint
        Press("text_background");
        // The loaded level must hold a single SelectionManager, and a click on the wood must send
        // exactly one Worker.
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(SelectionManager)));
        Press("wood");
        Run(1f);
        Assert.Single(GameObject.FindGameObjectsWithTag("Worker"));
        NoErrors();
    }

    /// <summary>Closes the start briefing (which turns pause on) and the start monolog.</summary>
    private static void StartLevel()
    {
        // The 1.5 seconds let the briefing close before the start monolog's text background is
        // clicked away.
        Press("Managers(Clone)/BriefingManager/Briefing/Button");
        Run(1.5f);
        Press("text_background");
    }

    /// <summary>Presses a button that asks, checks the question, and says yes.</summary>
    private static void Confirm(string button, string question)
    {
        // The question is matched by its start, and ButtonSave answers yes.
        Press(Window(button));
        Assert.Contains("Message: text \"" + question, Shown);
        Press(Window("MessageWindow/ButtonSave"));
    }

    [Fact]
    public void ButtonsShowTheirKeysTextInTheMenuFontAndASceneButtonLoadsItsScene()
    {
        BootToMenu();
        SceneLoadButton map = null;
        Host.AddScene("Extras", () =>
        {
            Scenes.Camera();
            // The Extras scene builds one button by hand: a collider to take clicks, a tk2dButton
            // that sends OnButtonClick to itself, a UIButton holding a text key, a SceneLoadButton
            // and a child text mesh. The asserts expect the key's text "Map", the shared menu font
            // and the click sound to be filled in at load.
            GameObject button = new GameObject("MapButton");
            button.AddComponent<BoxCollider>().size = new Vector3(200, 60, 1);
            tk2dButton tk2d = button.AddComponent<tk2dButton>();
            tk2d.targetObject = button;
            tk2d.messageName = "OnButtonClick";
            button.AddComponent<UIButton>().Key = "main.menu.buttons.map";
            map = button.AddComponent<SceneLoadButton>();
            GameObject text = new GameObject("text");
            text.transform.parent = button.transform;
            text.AddComponent<tk2dTextMesh>();
        });
        Preloader.GetInstance().LoadLevel("Extras");
        Run(6.5f);
        Assert.Contains("MapButton\n  text: text \"Map\"", Shown);
        Assert.NotNull(Init.GetPrefabButtonTextMesh().font);
        Assert.Same(Init.GetPrefabButtonTextMesh().font, GameObject.Find("MapButton/text").GetComponent<tk2dTextMesh>().font);
        Assert.Equal("SoundClick", GameObject.Find("MapButton").GetComponent<tk2dButton>().buttonPressedSound.name);

        // Before SceneName is set, a press leaves Extras loaded; once it is MainMap, the same
        // press loads the map.
        Press("MapButton");
        Run(6.5f);
        Assert.Equal("Extras", Application.loadedLevelName);
        map.SceneName = "MainMap";
        Press("MapButton");
        Run(6.5f);
        Assert.Equal("MainMap", Application.loadedLevelName);
        NoErrors();
    }
}

/// <summary>The cheat's debug keys where they act: in a level and on the map.</summary>
public class CheatKeyTests : LevelFixture
{
    [Fact]
    public void DebugKeysAddResourcesWorkersSoldiersAndOpenTheWholeMap()
    {
        LoadLevel("0-1");
        // SetCheatEnabled turns the debug keys on without typing the word: R adds 1000 wood and
        // 1000 money, W adds one worker and S one knight.
        LevelSwitcher.GetInstance().SetCheatEnabled(true);
        int wood = Store.GetCount(Res.WOOD), money = Store.GetCount(Res.MONEY), workers = Store.GetTotalWorkerCount();
        Key(KeyCode.R);
        Assert.Equal(wood + 1000, Store.GetCount(Res.WOOD));
        Assert.Equal(money + 1000, Store.GetCount(Res.MONEY));
        Key(KeyCode.W);
        Assert.Equal(workers + 1, Store.GetTotalWorkerCount());
        Key(KeyCode.S);
        Assert.Equal(1, Store.GetTotalKnightCount());

        // The map is loaded straight through the host; Marker2 is absent until A opens the whole
        // map.
        Host.AddScene("MainMap", Scenes.BuildMainMap);
        Host.LoadScene("MainMap");
        Host.Step();
        Assert.Null(GameObject.Find("Marker2"));
        Key(KeyCode.A);
        Assert.NotNull(GameObject.Find("Marker2"));
        Assert.Empty(Host.Errors);
    }
}

/*
 * Tests the profile windows and profiles.xml through the same boot and press steps as the menu
 * tests. TypeName types into the create window after clearing it, and PressProfile clicks the list
 * button whose text matches. The cases cover creating, selecting and removing profiles and their
 * return after a restart. They also cover the name rule's warning, the six-profile limit with
 * duplicate names, stored settings, and the options window's preview, cancel and save.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>The profile list and create windows, profiles.xml, and the options window.</summary>
public class ProfileTests : MenuTest
{
    /// <summary>Types a name into the create window's field, over what it kept from before.</summary>
    private static void TypeName(string name, string end = "\n")
    {
        // Ten backspaces clear up to ten kept characters, such as "Bob" left from before; the
        // default end "\n" submits with Enter, while "" leaves the window open for its Create
        // button.
        Host.Type(new string('\b', 10) + name + end);
        Flush();
    }

    /// <summary>Clicks the list's button of that profile.</summary>
    private static void PressProfile(string name)
    {
        // Every list button whose text equals the name is clicked, and then 0.2 seconds let the
        // list redraw.
        foreach (Transform button in GameObject.Find(Window("ProfileWindow/ProfileButtonsContainer")).transform)
            if (button.FindChild("text").GetComponent<tk2dTextMesh>().text == name)
                ClickOn(button.gameObject);
        Run(0.2f);
    }

    [Fact]
    public void ProfilesAreCreatedSelectedRemovedAndComeBackAtTheNextStart()
    {
        BootToMenu();
        Press("ButtonPlay");
        Press(Window("ProfileWindow/ButtonCreate"));
        TypeName("Bob");
        Assert.Contains("text \"Welcome, Bob\"", Shown);
        Press(Window("ProfileWindow/ButtonCreate"));
        TypeName("Amy", "");
        Press(Window("ProfileCreateWindow/ButtonCreate"));
        Assert.Contains("text \"Welcome, Amy\"", Shown);
        // The selected profile's button uses sprite button2, and the others use button2_inactive.
        Assert.Contains("Button(Clone): sprite button2_inactive\n        text: text \"Bob\"", Shown);
        Assert.Contains("Button(Clone): sprite button2\n        text: text \"Amy\"", Shown);

        PressProfile("Bob");
        Assert.Contains("Button(Clone): sprite button2\n        text: text \"Bob\"", Shown);
        // Removing asks first; after yes and Close, Bob is gone from the list and from
        // profiles.xml, and the restart greets Amy.
        Press(Window("ProfileWindow/ButtonRemove"));
        Assert.Contains("Message: text \"Do you really want to remove this player?\"", Shown);
        Press(Window("MessageWindow/ButtonSave"));
        Assert.DoesNotContain("text \"Bob\"", Shown);
        Press(Window("ProfileWindow/ButtonClose"));
        Assert.DoesNotContain("name=\"Bob\"", File.ReadAllText(ProfilesFile));

        Restart();
        BootToMenu();
        Assert.Contains("text \"Welcome, Amy\"", Shown);
        NoErrors();
    }

    [Fact]
    public void ANameOutsideTheRuleGetsAnOkOnlyWarningThatReopensTheCreateWindow()
    {
        BootToMenu();
        Press("ButtonChangePlayer");
        Press(Window("ProfileWindow/ButtonCreate"));
        // A space breaks the name rule and brings a warning with only an OK button, which reopens
        // the create window. An empty name is refused and no profile is made, while a Cyrillic
        // name with a digit is accepted.
        TypeName("Ann Lee");
        Assert.Contains("Message: text \"A player name is up to 10 letters or", Shown);
        Assert.Contains("ButtonSave: sprite button\n      text: text \"OK\"", Shown);
        Assert.DoesNotContain("ButtonClose", Shown.Substring(Shown.IndexOf("MessageWindow")));
        Press(Window("MessageWindow/ButtonSave"));
        Assert.Contains("title: text \"New player\"", Shown);
        Press(Window("ProfileCreateWindow/ButtonClose"));
        Press(Window("ProfileWindow/ButtonCreate"));
        TypeName("", "");
        Press(Window("ProfileCreateWindow/ButtonCreate"));
        Assert.Contains("title: text \"New player\"", Shown);
        Assert.Empty(ProfileSystem.GetInstance().GetProfiles());

        TypeName("Юля7");
        Assert.Contains("text \"Welcome, Юля7\"", Shown);
        NoErrors();
    }

    [Fact]
    public void TheListTakesSixProfilesAndANameOnlyOnce()
    {
        SaveProfiles("name=\"P1\"", "name=\"P2\"", "name=\"P3\"", "name=\"P4\"", "name=\"P5\" current=\"true\"");
        BootToMenu();
        Press("ButtonChangePlayer");
        Press(Window("ProfileWindow/ButtonCreate"));
        // With five stored profiles, a second P2 is refused and the count stays 5; P6 makes six
        // and the Create button disappears.
        TypeName("P2");
        Assert.Equal(5, ProfileSystem.GetInstance().GetProfiles().Count);
        Press(Window("ProfileWindow/ButtonCreate"));
        TypeName("P6");
        Assert.Equal(6, ProfileSystem.GetInstance().GetProfiles().Count);
        Assert.Null(GameObject.Find(Window("ProfileWindow/ButtonCreate")));
        NoErrors();
    }

    [Fact]
    public void ASavedProfileComesBackWithItsSettingsBestTimesAndTutorialMode()
    {
        // The file is written by hand because the nested levelInfos element cannot come from
        // SaveProfiles' self-closing elements. Only Bob has fullScreen, so the screen turns full
        // just after switching to him.
        Directory.CreateDirectory(Path.GetDirectoryName(ProfilesFile));
        File.WriteAllText(ProfilesFile, "<ProfileContainer><Profiles>"
            + "<Profile name=\"Ann\" current=\"true\" comicsWatched=\"true\" musicVolume=\"0.3\" soundValue=\"0.1\" muteSound=\"true\" tutorialMode=\"EndLevel\">"
            + "<levelInfos><LevelInfo levelName=\"level1\" bestTime=\"95\" /></levelInfos></Profile>"
            + "<Profile name=\"Bob\" fullScreen=\"true\" /></Profiles></ProfileContainer>");
        BootToMenu();
        Assert.Contains("text \"Welcome, Ann\"", Shown);
        AudioSource music = GameObject.Find("Managers(Clone)/AudioManager").GetComponent<AudioSource>();
        Assert.Equal(0.3f, music.volume);
        Assert.True(music.mute);
        Assert.False(UnityEngine.Screen.fullScreen);

        Press("ButtonChangePlayer");
        PressProfile("Bob");
        Press(Window("ProfileWindow/ButtonClose"));
        Assert.Contains("text \"Welcome, Bob\"", Shown);
        Assert.True(UnityEngine.Screen.fullScreen);
        Restart();
        BootToMenu();
        Assert.Contains("text \"Welcome, Bob\"", Shown);
        Profile ann = ProfileSystem.GetInstance().GetProfileContainer().GetProfileByName("Ann");
        // After the restart, Ann's best time, tutorial mode, comics flag and sound value are all
        // still in her profile.
        Assert.Equal(95f, ProfileSystem.GetInstance().GetSavedLevelInfo("Ann", "level1").BestTime);
        Assert.Equal("EndLevel", ann.TutorialMode);
        Assert.True(ann.IsComicsWatched);
        Assert.Equal(0.1f, ann.SoundValue);
        NoErrors();
    }

    [Fact]
    public void OptionsPreviewLiveCloseTakesThemBackAndSaveKeepsThemInTheProfile()
    {
        SaveProfiles("name=\"Ann\" current=\"true\" fullScreen=\"true\" gameCursor=\"true\" musicVolume=\"0.5\" slaiderMusicValue=\"0.5\" soundValue=\"0.2\" slaiderSoundValue=\"0.2\"");
        BootToMenu();
        AudioSource music = GameObject.Find("Managers(Clone)/AudioManager").GetComponent<AudioSource>();
        Press("ButtonOptions");
        Assert.Contains("Mute: sprite checkbox_off\n    FullScreen: sprite checkbox_on\n    GameCursor: sprite checkbox_on", Shown);
        Press(Window("OptionsWindow/Mute"));
        Assert.True(music.mute);
        // The asserts expect a click 50 units right of centre to move music from 0.5 to 0.75 and
        // to clear the mute set just before; Close then restores 0.5.
        PressAt(Window("OptionsWindow/Music"), 50);
        Assert.False(music.mute);
        Assert.Equal(0.75f, music.volume, 3);
        Assert.Contains("Mute: sprite checkbox_off", Shown);
        Press(Window("OptionsWindow/ButtonClose"));
        Assert.Equal(0.5f, music.volume, 3);

        Press("ButtonOptions");
        // Sound clicked 50 units left of centre is expected to give 0.25 for both SoundValue and
        // SlaiderSoundValue once saved.
        PressAt(Window("OptionsWindow/Sound"), -50);
        // Pressing FullScreen leaves the screen full until Save. After Save, the profile, the
        // screen and profiles.xml all read false.
        Press(Window("OptionsWindow/FullScreen"));
        Assert.True(UnityEngine.Screen.fullScreen);
        Press(Window("OptionsWindow/ButtonSave"));
        Assert.DoesNotContain("OptionsWindow", Shown);
        Profile ann = ProfileSystem.GetInstance().GetCurrentProfile();
        Assert.Equal(0.25f, ann.SoundValue, 3);
        Assert.Equal(0.25f, ann.SlaiderSoundValue, 3);
        Assert.False(ann.IsFullScreen);
        Assert.False(UnityEngine.Screen.fullScreen);
        Assert.Contains("fullScreen=\"false\"", File.ReadAllText(ProfilesFile));
        NoErrors();
    }
}

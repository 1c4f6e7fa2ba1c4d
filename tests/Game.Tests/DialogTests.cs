/*
 * Each test loads a three-waypoint level with a Monk TaskNpc on waypoint 2 and instantiates a hero
 * on waypoint 1. It then talks through DialogManager, reading each bubble with LevelPlay.Said and
 * moving on with SkipTalk.
 */
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>Speech bubbles: monologs and the hero's dialogs with quest characters.</summary>
public class DialogTests : LevelFixture
{
    private TaskNpc _monk;
    private GameObject _hero;

    private void Level(params string[] npcTexts)
    {
        LoadLevel("0-1-2", () =>
        {
            LevelPlay.Frame();
            _monk = Levels.Npc<TaskNpc>("Monk", npcTexts, "level1.hero.1");
            Levels.Put(_monk.gameObject, 2);
        });
        // Clears whatever talk the level opens with, so the test's own dialog is the first bubble
        // read.
        SkipTalk();
        _hero = (GameObject)Object.Instantiate(Init.HeroPrefab, Levels.Points[1].transform.position, Quaternion.identity);
    }

    [Fact]
    public void TheHeroAndAQuestCharacterTakeTurnsThenAQueuedMonologFollows()
    {
        Level("level1.npc.1", "level1.npc.2");
        GameObject marker = (GameObject)Object.Instantiate(Init.ActionMarkerPrefab);
        // An action marker under the monk; after the dialog it is gone.
        marker.transform.parent = _monk.transform;

        DialogManager.GetInstance().Dialog(_hero, _monk.gameObject);
        // Queued behind the running dialog, so it plays only after the dialog's last line.
        DialogManager.GetInstance().Monolog("gerald_1", "level1.elder.rock");
        Host.Step();
        // The hero takes the right-hand talking clip while the monk plays its plain talk clip.
        Assert.Equal("talk_right", _hero.GetComponent<tk2dAnimatedSprite>().clipName);
        Assert.Equal("talk_", _monk.GetComponent<tk2dAnimatedSprite>().clipName);
        // Long lines are broken for the bubble.
        Assert.Contains("text: text \"Who goes there? Nobody\\ncrosses this old bridge\\nwithout a\\nword.\"", Host.Describe());
        string[] lines = new string[4];
        // Three dialog lines and then the queued monolog, each read before SkipTalk moves on.
        for (int i = 0; i < 4; i++)
        {
            lines[i] = LevelPlay.Said();
            SkipTalk();
        }
        Assert.Equal(new[]
        {
            "left _elder_1: Who goes there? Nobody crosses this old bridge without a word.",
            "right gerald_1: A friend of the village.",
            "left _elder_1: Then bring me wood, and the way is yours.",
            "left gerald_1: The road is free again!"
        }, lines);
        // With the queue empty, nothing is shown.
        Assert.Null(LevelPlay.Said());
        Assert.True(_monk.transform.Find("Marker(Clone)") == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NoBubbleShowsForACharacterWithNothingLeftToSayOrWithSpeechOff()
    {
        Level("level1.npc.1");
        // A completed TaskNpc has nothing left to say, so the dialog gives no bubble even though
        // the monk still plays "talk_".
        _monk.completed = true;
        DialogManager dialogs = DialogManager.GetInstance();

        dialogs.Dialog(_hero, _monk.gameObject);
        Host.Step();
        Assert.Equal("talk_", _monk.GetComponent<tk2dAnimatedSprite>().clipName);
        Assert.Null(LevelPlay.Said());
        Assert.False(dialogs.IsStillTalking());

        // With IsEnabled off, a monolog request shows nothing.
        dialogs.IsEnabled = false;
        dialogs.Monolog("gerald_1", "level1.elder.rock");
        Host.Step();
        Assert.Null(LevelPlay.Said());
        Assert.Empty(Host.Errors);
    }
}

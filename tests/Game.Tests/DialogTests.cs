using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Xunit.Abstractions;

/// <summary>Speech bubbles: monologs and the hero's dialogs with quest characters.</summary>
public class DialogTests : LevelFixture
{
    private readonly ITestOutputHelper _out;
    public DialogTests(ITestOutputHelper o) { _out = o; }

    /// <summary>The bubble on screen: its side, portrait and text.</summary>
    private static string Bubble()
    {
        GameObject item = GameObject.Find("DialogItem(Clone)");
        if (item == null) return null;
        string side = item.transform.localScale.x > 0 ? "left" : "right";
        string who = item.transform.Find("character").GetComponent<tk2dSprite>().spriteName;
        return side + " " + who + ": " + item.transform.Find("text_background/text").GetComponent<tk2dTextMesh>().text;
    }

    private static void ClickBubble()
    {
        ClickOn(GameObject.Find("text_background"));
    }

    [Fact]
    public void TheHeroAndAQuestCharacterTakeTurnsThenAQueuedMonologFollows()
    {
        TaskNpc talk = null;
        LoadLevel("0-1-2", () =>
        {
            LevelPlay.Hud();
            LevelPlay.Dialogs();
            talk = LevelPlay.Npc<TaskNpc>("Monk", new[] { "level1.npc.1", "level1.npc.2" }, "level1.hero.1");
            Put(talk.gameObject, 2);
        });
        ClickBubble();
        GameObject hero = (GameObject)Object.Instantiate(Init.HeroPrefab, Points[1].transform.position, Quaternion.identity);
        GameObject marker = (GameObject)Object.Instantiate(Init.ActionMarkerPrefab);
        marker.transform.parent = talk.transform;

        DialogManager.GetInstance().Dialog(hero, talk.gameObject);
        DialogManager.GetInstance().Monolog("gerald_1", "level1.elder.rock");
        Host.Step();
        Assert.Equal("talk_right", hero.GetComponent<tk2dAnimatedSprite>().clipName);
        Assert.Equal("talk_", talk.GetComponent<tk2dAnimatedSprite>().clipName);
        string[] lines = new string[4];
        for (int i = 0; i < 4; i++)
        {
            lines[i] = Bubble();
            ClickBubble();
        }
        Assert.Equal(new[]
        {
            "left _elder_1: Who goes there? Nobody\ncrosses this old bridge without a\nword.",
            "right gerald_1: A friend of the village.",
            "left _elder_1: Then bring me wood, and the\nway is yours.",
            "left gerald_1: The road is free again!"
        }, lines);
        Assert.Null(Bubble());
        Assert.True(talk.transform.Find("Marker(Clone)") == null);
        Assert.Empty(Host.Errors);
    }
}

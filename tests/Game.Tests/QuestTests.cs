using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Xunit.Abstractions;
using Res = ResourceManager.ResourceType;

/// <summary>NPC quests: the hero reaching a quest character runs its active TaskNpc.</summary>
public class QuestTests : LevelFixture
{
    private readonly ITestOutputHelper _out;
    public QuestTests(ITestOutputHelper o) { _out = o; }

    /// <summary>A tutorial task with one hint pointing at the named objects.</summary>
    internal static TutorialTask Hint(string text, params string[] names)
    {
        TutorialTagText show = ScriptableObject.CreateInstance<TutorialTagText>();
        show.ShowObjectTags = new string[0];
        show.ShowObjectNames = names;
        show.ShowText = text;
        TutorialTask task = ScriptableObject.CreateInstance<TutorialTask>();
        task.Shows = new[] { show };
        task.conditions = ScriptableObject.CreateInstance<TutorialConditions>();
        task.conditions.ObjectsInstances = new TutorialTagCount[0];
        return task;
    }

    [Fact]
    public void TheHeroTalksTheOgreOffTheRoadWhichCompletesTheGoalAndCallsTheTutorial()
    {
        Ogr1 ogr = null;
        TaskNpcCompleter goal = null;
        GameObject wood = null;
        LoadLevel("0-1-2-3 1-4", () =>
        {
            ogr = LevelPlay.Npc<Ogr1>("Ogr", new[] { "level1.npc.ogr" }, "level1.hero.ogr");
            ogr.indexTutorialTask = 0;
            Put(ogr.gameObject, 2);
            ogr.gameObject.AddComponent<BotBehaviour>().walkAnimPrefix = "walk_";
            ogr.gameObject.AddComponent<EscapeNPC>().endPoint = Points[3];
            goal = LevelPlay.Atom<TaskNpcCompleter>("Atom1", "level1.goal.4");
            goal.npc = ogr.gameObject.AddComponent<TaskCompleterObject>();
            LevelPlay.Tasks(LevelPlay.Group("Group1", goal), LevelPlay.Group("Group2", LevelPlay.Atom<TaskAtom>("Atom1", "level1.goal.1")));
            wood = Resource(4, Res.WOOD, 5);
            LevelPlay.Hud();
            LevelPlay.Dialogs();
            new GameObject("TutorialManager").AddComponent<TutorialManager>().Tasks = new[] { Hint("level1.tutorial.1", "wood") };
        });
        ClickOn(GameObject.Find("text_background"));
        Store.AddResource(Res.HERO, 1);

        ClickOn(ogr.gameObject);
        Run(4f);
        Assert.Contains("text: text \"Grr. This is my road. Go\\naround.\"", Host.Describe());
        Assert.True(ogr.completed);
        Assert.False(Points[2].HasGameObject(ogr.gameObject));
        Assert.True(goal == null);
        Assert.Contains("Atom1: text \"Gather wood\"", Host.Describe());

        for (int i = 0; i < 3; i++) ClickOn(GameObject.Find("text_background"));
        Run(1f);
        _out.WriteLine(Host.Describe());
        Assert.NotNull(wood.transform.Find("TutorialArrow(Clone)"));
        Run(3f);
        Assert.True(ogr == null);
        Assert.Empty(Host.Errors);
    }
}

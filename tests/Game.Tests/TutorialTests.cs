/*
 * Checks tutorial hints. Level loads a level with the profile's tutorial mode, wood on waypoint 2
 * and a TutorialManager built from the given tasks, and keeps the wood and the manager in fields
 * for the test body. A task talks first, then puts an arrow over its target, and clicking that
 * target moves on to the next hint.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;

/// <summary>The tutorial: hints as monologs, then arrows over what they point at.</summary>
public class TutorialTests : LevelFixture
{
    private GameObject _wood;
    private TutorialManager _tutorial;

    private void Level(string mode, params TutorialTask[] tasks)
    {
        LoadLevel("0-1-2 1-3", () =>
        {
            ProfileSystem.GetInstance().AddProfile("Ann");
            ProfileSystem.GetInstance().GetCurrentProfile().TutorialMode = mode;
            _wood = Levels.Resource(2, Res.WOOD, 5);
            LevelPlay.Frame();
            _tutorial = Levels.Tutorial(tasks);
        });
        SkipTalk();
    }

    /// <summary>
    /// Searches every descendant, so an arrow placed as a child of the object counts.
    /// </summary>
    private static bool Arrow(GameObject over) { return over.GetComponentsInChildren<Transform>().Any(t => t.name == "TutorialArrow(Clone)"); }

    [Fact]
    public void AHintTalksThenPointsAndClickingItsTargetLeadsToTheNextHint()
    {
        TutorialTask start = Levels.Task("level1.tutorial.1:wood", "level1.tutorial.3:MainBuilding");
        // Met from the start: the level's first resource update shows it.
        start.isSuccess = true;
        Level("none", start);
        // The talk comes first, and the arrow appears only after the talk is skipped.
        Assert.Equal("left gerald_1: Click the wood: a worker goes to fetch it.", LevelPlay.Said());
        Assert.False(Arrow(_wood));
        SkipTalk();
        Assert.True(Arrow(_wood));
        // A click elsewhere does nothing while the arrow waits for its target.
        ClickOn(Icon(Levels.Main, "hire_worker"));
        Assert.True(Arrow(_wood));
        // The hire click is ignored while the arrow waits, so food stays at 20.
        Assert.Equal(20, Store.GetCount(Res.FOOD));

        ClickOn(_wood);
        // One step is enough to remove the arrow once its target has been clicked.
        Host.Step();
        Assert.False(Arrow(_wood));
        Run(1f);
        Assert.Equal("left gerald_1: More hands work faster: hire a worker at the castle.", LevelPlay.Said());
        SkipTalk();
        // The castle's hire icon gets the arrow.
        Assert.True(Arrow(Icon(Levels.Main, "hire_worker")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHintWaitsForItsObjectsAndItsResourcesAndShowsOnce()
    {
        TutorialTask build = Levels.Task("level1.tutorial.2:Spot");
        TutorialTagCount hovel = ScriptableObject.CreateInstance<TutorialTagCount>();
        hovel.ObjectName = "Hovel";
        hovel.CountObjectsInScene = 1;
        build.conditions.ObjectsInstances = new[] { hovel };
        build.conditions.CountTagInstances = 1;
        build.conditions.UseResourceRequire = true;
        // The asset lists every type once, in order, with its amount.
        build.conditions.resourceRequire = ScriptableObject.CreateInstance<TutorialResourceRequire>();
        build.conditions.resourceRequire.needResourceKeys = (Res[])ResourceManager.GetAsArray();
        // The amounts are indexed by the enum's int value, so wood needs 15 and every other type
        // needs 0.
        build.conditions.resourceRequire.needResourceAmount[(int)Res.WOOD] = 15;
        Level("none", build);

        // No Hovel exists yet, so the object condition fails.
        _tutorial.SendMessage("OnReplaceObject");
        Run(0.6f);
        Assert.False(build.isSuccess);
        new GameObject("Hovel");
        _tutorial.SendMessage("OnChangeObjectState", true);
        Run(0.6f);
        // The hovel stands, but 10 wood is short of 15, until 5 more come in.
        Assert.True(build.isSuccess);
        // The conditions are met, but the hint waits and Said stays null until wood reaches 15.
        Assert.Null(LevelPlay.Said());
        Store.AddResource(Res.WOOD, 5);
        Assert.Equal("left gerald_1: The wood is in. Now click the hovel's icon to build it.", LevelPlay.Said());

        SkipTalk();
        // A second check and more wood show nothing, because the hint is shown only once.
        _tutorial.SendMessage("OnChangeObjectState", true);
        Run(0.6f);
        Store.AddResource(Res.WOOD, 5);
        Assert.Null(LevelPlay.Said());
    }

    [Fact]
    public void WithTheTutorialOffHintsAreMarkedShownWithoutShowing()
    {
        TutorialTask start = Levels.Task("level1.tutorial.1:wood");
        start.isSuccess = true;
        // In this mode the hint is marked shown and the task is deleted, with no talk and no
        // arrow.
        Level("EndGame", start);
        Assert.Null(LevelPlay.Said());
        Assert.False(Arrow(_wood));
        Assert.True(start.Shows[0].isShowed && start.isDeleted);
    }
}

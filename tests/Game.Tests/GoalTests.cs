/*
 * These tests check level goals built as TaskAtoms inside named TaskManager groups, along with the
 * level clock and how the level ends. The first test follows goals from shown and open to done,
 * faded and removed, and then to the next group's goal taking the free slot. The second checks
 * atom by atom what each kind of goal's IsCompleted needs, outside any level. The third plays a
 * level through to its end and reads the saved best time back from profiles.xml.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;

/// <summary>Level goals: the TaskManager's groups and their atoms, the level clock and its end.</summary>
public class GoalTests : LevelFixture
{
    /// <summary>
    /// The sprite of the goal's first child sprite, which reads "task_open" or "task_done".
    /// </summary>
    private static string Mark(TaskAtom atom) { return atom.GetComponentInChildren<tk2dSprite>().spriteName; }

    [Fact]
    public void GroupsRunInNameOrderAndAFinishedGoalIsMarkedFadesAndTellsItsRecipient()
    {
        TaskCollect wood = null;
        TaskDestroyObject rockGone = null;
        GameObject rock = null;
        LoadLevel("0-1-2", () =>
        {
            wood = Levels.Atom<TaskCollect>("Atom1", "level1.goal.1");
            // Needs 15 wood; Serialize runs after the store is set. The goal reads 10/15 at the
            // start, so the 5 wood added later makes 15 and completes it.
            wood.resourceStore[Res.WOOD] = 15;
            wood.Serialize();
            rockGone = Levels.Atom<TaskDestroyObject>("Atom2", "level1.goal.2");
            rockGone.go = rock = Levels.Put(Levels.Clickable("Rock", "Resources/ResourceCollection", "stone"), 2);
            ElderMonolog elder = new GameObject("Elder").AddComponent<ElderMonolog>();
            elder.elderText = "level1.elder.rock";
            // The elder is told when the rock is gone, which makes him say his line.
            rockGone.Recipient = elder.gameObject;
            TaskAtom hovel = Levels.Atom<TaskAtom>("Atom1", "level1.goal.3");
            // Group2 is passed first, but Group1 runs first by name, and Group2's hovel goal stays
            // hidden until Group1 is done.
            Levels.Tasks(Levels.Group("Group2", hovel), Levels.Group("Group1", wood, rockGone));
            LevelPlay.Frame();
        });
        SkipTalk();
        Assert.Contains("Atom1: text \"Gather wood (10/15)\"", Host.Describe());
        Assert.Contains("Atom2: text \"Clear the rock\"", Host.Describe());
        Assert.DoesNotContain("Build a hovel", Host.Describe());
        Assert.Equal("task_open", Mark(rockGone));

        Object.Destroy(rock);
        // Two frames run after the destroy before the mark is read.
        Host.Step(2);
        Assert.Equal("task_done", Mark(rockGone));
        Assert.NotNull(GameObject.Find("StarTrack(Clone)"));
        Assert.Equal("left _elder_1: The road is free again!", LevelPlay.Said());
        float x = wood.transform.position.x;
        // Within 3.5 s the done goal has faded and been destroyed, and the wood goal has moved to
        // a new x.
        Run(3.5f);
        Assert.True(rockGone == null);
        Assert.NotEqual(x, wood.transform.position.x);

        Building.AddResource(Res.WOOD, 5);
        Host.Step(2);
        Assert.True(wood == null);
        // The next group's goal takes the free Atom1 slot.
        Assert.Contains("Atom1: text \"Build a hovel\"", Host.Describe());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EachKindOfGoalWaitsForItsOwnCondition()
    {
        GameObject a = new GameObject("A"), b = new GameObject("B"), hovel = new GameObject("Hovel");
        TaskDestroyObjects all = Levels.Atom<TaskDestroyObjects>("All", "x"), any = Levels.Atom<TaskDestroyObjects>("Any", "x");
        all.gameObjects = any.gameObjects = new[] { a, b };
        any.OR = true;
        TaskCompleterObject flag = a.AddComponent<TaskCompleterObject>();
        TaskCompleter single = Levels.Atom<TaskCompleter>("Single", "x");
        single.completer = flag;
        TaskManyCompleter many = Levels.Atom<TaskManyCompleter>("Many", "x");
        // A null entry keeps the goal unfinished even though the one real completer is done.
        many.completers = new[] { flag, null };
        BaseNpc npc = b.AddComponent<BaseNpc>();
        npc.tasks = new List<TaskNpc> { b.AddComponent<TaskNpc>(), b.AddComponent<TaskNpc>() };
        TaskNpcCompleter second = Levels.Atom<TaskNpcCompleter>("Second", "x");
        second.npc = b.AddComponent<TaskCompleterObject>();
        // Index 1 is the NPC's second task, so this goal needs two Do calls, and "Both" needs both
        // tasks done.
        second.taskIndex = 1;
        TaskManyNPCCompleter both = Levels.Atom<TaskManyNPCCompleter>("Both", "x");
        both.tasks = npc.tasks.ToArray();
        WayPoint spot = new GameObject("Spot").AddComponent<WayPoint>();
        hovel.AddComponent<BaseBehaviour>().contructionType = BuildingManager.ConstructionType.HOVEL;
        TaskBuildConstructions build = Levels.Atom<TaskBuildConstructions>("Build", "x");
        // The null entry does not stop the goal: a hovel on the one real waypoint is enough.
        build.wayPoints = new[] { spot, null };
        build.constructions[BuildingManager.ConstructionType.HOVEL] = 1;
        Host.Step();

        flag.isComplete = true;
        Assert.True(single.IsCompleted());
        Assert.False(many.IsCompleted());
        npc.GetActiveTask().Do();
        Assert.False(second.IsCompleted() || both.IsCompleted());
        npc.GetActiveTask().Do();
        Assert.True(second.IsCompleted() && both.IsCompleted());

        Assert.False(build.IsCompleted());
        spot.GetGameObjects().Add(hovel);
        Assert.True(build.IsCompleted());

        // An inactive object counts as gone: "any" is done, and "all" shows 1 of 2.
        b.active = false;
        Assert.True(any.IsCompleted());
        Assert.False(all.IsCompleted());
        Assert.Equal("x (1/2)", all.GetComponent<tk2dTextMesh>().text);
        Object.Destroy(a);
        Host.Step();
        Assert.True(all.IsCompleted());
        // Once done a goal stays done, even when what was gone comes back.
        b.active = true;
        Assert.True(any.IsCompleted());
    }

    [Fact]
    public void TheClockRunsFromTheGoblinTimeStopsForTalkAndTheLevelEndsOnceWithItsTimeSaved()
    {
        GameObject rock = null, goblin = null;
        LoadLevel("0-1-2", () =>
        {
            ProfileSystem.GetInstance().AddProfile("Ann");
            // The tutorial mode must survive the end-of-level save.
            ProfileSystem.GetInstance().GetCurrentProfile().TutorialMode = "EndGame";
            goblin = Levels.Goblin(30);
            TaskDestroyObject rockGone = Levels.Atom<TaskDestroyObject>("Atom1", "level1.goal.2");
            rockGone.go = rock = Levels.Put(Levels.Clickable("Rock", "Resources/ResourceCollection", "stone"), 2);
            Levels.Tasks(Levels.Group("Group1", rockGone));
            LevelPlay.Frame();
            Levels.Tutorial();
        });
        // The clock starts at the goblin's 30 s; the start monolog, a second later, holds it until
        // it is clicked away.
        Run(2f);
        SkipTalk();
        Run(4f);
        // Caught, the goblin gives its time back.
        Object.Destroy(goblin);
        DialogManager.GetInstance().Monolog("gerald_1", "level1.elder.rock");
        Run(2f);
        SkipTalk();
        Object.Destroy(rock);
        Run(5f);

        // Loaded from the file on disk, so the test checks what was written and not just what is
        // in memory.
        Profile saved = ProfileContainer.Load(ProfilesFile).GetCurrentProfile();
        Assert.InRange(saved.GetLevelInfo("level1").BestTime, 5f, 5.5f);
        Assert.Equal("EndGame", saved.TutorialMode);
        // The end is logged only once, even though frames keep running after it.
        Assert.Single(Log, l => l.Contains("LEVEL TOOK"));
        Assert.Contains("text \"Your time: 0:00:05\"", Host.Describe());
        Assert.Empty(Host.Errors);
    }
}

/*
 * Tests that build small levels and drive their objects as a player would. Each scene test passes
 * LoadLevel a layout string and a setup callback that creates the objects. It then clicks, polls
 * with Until against a time limit, or advances time with Run and Host.Step. Results are checked
 * through transforms, animation clips, sounds heard (Played) and the text of Host.Describe. Most
 * scene tests end with NoErrors; the scenery tests build plain objects without loading a level.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>World objects of a level: scenery, rockfall and Gendalf, bridges, the escaping NPC,
/// the elder, Naira and the crystal spot.</summary>
public class WorldObjectTests : LevelFixture
{
    /// <summary>The level's goals: the completer goal of flag, telling recipient, and an open one after it.</summary>
    private static TaskCompleterObject GoalOf(GameObject flagOwner, GameObject recipient)
    {
        // Builds the goal atom and adds its TaskCompleterObject to flagOwner, so tests can later
        // read isComplete through GetComponent on that object. The second group holds an open
        // goal, so completing this one has a goal to come after it.
        TaskCompleter goal = Levels.Atom<TaskCompleter>("Goal", "level1.goal.2");
        goal.completer = flagOwner.AddComponent<TaskCompleterObject>();
        goal.Recipient = recipient;
        Levels.Tasks(Levels.Group("Group1", goal), Levels.Group("Group2", Levels.Atom<TaskAtom>("Open", "level1.goal.3")));
        return goal.completer;
    }

    // ---- rockfall and Gendalf ----

    [Fact]
    public void WorkingTheRockfallLeverDropsTheRockWithSoundShakeFallingStonesAndDust()
    {
        // Captured locals start as null because they are only assigned inside the setup callback,
        // which runs during LoadLevel.
        GameObject rock = null, lever = null;
        LoadLevel("0-1-2", () =>
        {
            rock = new GameObject("Rock");
            rock.transform.position = new Vector3(0, 100, -5);
            rock.AddComponent<Rockfall>();
            lever = Levels.Worked<MasterObject>("Lever", 2);
            lever.AddComponent<StartRockFall>().rock = rock;
        });
        // The rock was placed at y 100, yet it reads 500 after loading, so the rockfall lifts it
        // up to wait for its drop.
        Assert.Equal(500f, rock.transform.position.y);

        ClickOn(lever);
        // The first wait covers the lever being worked until the rock starts to fall. The second
        // then needs it to land exactly on its placed height within two seconds.
        Assert.True(Until(() => rock.transform.position.y < 500, 10));
        Assert.True(Until(() => rock.transform.position.y == 100, 2));
        // One more step after landing, so the landing's sounds and effects have a frame to appear
        // before they are checked.
        Host.Step();
        Assert.True(Played("pick") && Played("destruction") && Played("work_in_mine"));
        ParticleEmitter stones = GameObject.Find("RockfallEmitter(Clone)").particleEmitter;
        Assert.True(stones.emit);
        Assert.NotNull(rock.transform.FindChild("Dust(Clone)"));
        // Casting to Vector2 drops z, so only a sideways or vertical camera offset counts as the
        // shake starting.
        Assert.True(Until(() => (Vector2)Camera.main.transform.position != Vector2.zero, 0.5f));
        // A second on, the shake and the falling stones are over.
        Assert.True(Until(() => Camera.main.transform.position == new Vector3(0, 0, -100) && !stones.emit, 1.5f));
        NoErrors();
    }

    [Fact]
    public void GendalfAppearsInTeleportDustAndSpeaksHisMonolog()
    {
        GameObject gendalf = null, lever = null;
        LoadLevel("0-1-2", () =>
        {
            Levels.Dialogs();
            gendalf = Levels.Animated("Gendalf", "stop");
            gendalf.transform.position = new Vector3(0, 50, -5);
            Gendalf g = gendalf.AddComponent<Gendalf>();
            g.spriteId = "gendalf";
            g.monolog = "level1.gendalf";
            lever = Levels.Worked<MasterObject>("Lever", 2);
            lever.AddComponent<StartRockFall>().rock = gendalf;
        });
        // Like the rock, Gendalf is lifted from 50 to 420 and stays hidden until the lever is
        // worked.
        Assert.Equal(420f, gendalf.transform.position.y);
        Assert.False(gendalf.renderer.enabled);

        ClickOn(lever);
        Assert.True(Until(() => gendalf.transform.position.y == 50, 10));
        Assert.NotNull(GameObject.Find("ElectroEmitter(Clone)"));
        // On landing only the teleport emitter shows; the sprite turns visible within about two
        // seconds after that.
        Assert.False(gendalf.renderer.enabled);
        Assert.True(Until(() => gendalf.renderer.enabled, 2.1f));
        Assert.Equal("stop", Clip(gendalf));
        Assert.NotNull(gendalf.transform.FindChild("Dust(Clone)"));
        string screen = Host.Describe();
        Assert.Contains("sprite gendalf", screen);
        Assert.Contains("The road is open again.", screen);
        NoErrors();
    }

    // ---- bridges ----

    [Fact]
    public void RepairingABridgePlaysItsFixInDustThenCompletesItAndTakesNoMoreClicks()
    {
        GameObject bridge = null, dust = null;
        LoadLevel("0-1-2", () =>
        {
            bridge = Levels.Worked<MasterResource>("Bridge", 2, "fix");
            bridge.AddComponent<Bridge>();
            bridge.AddComponent<TaskCompleterObject>();
            dust = Levels.Clickable("Dust", "Effects/EffectsCollection", "dust");
            dust.transform.parent = bridge.transform;
        });
        // The dust child begins inactive and is switched on only while the fix plays.
        Assert.False(dust.active);

        ClickOn(bridge);
        Assert.True(Until(() => Clip(bridge) == "fix", 10));
        Assert.True(dust.active);
        Assert.True(Played("SoundBuild") && Played("SoundHammer"));
        Assert.True(Until(() => bridge.GetComponent<TaskCompleterObject>().isComplete, 3));
        // The disabled collider is what stops further clicks on the finished bridge.
        Assert.False(bridge.collider.enabled);
        Assert.True(Played("SoundBuildFinal"));
        Assert.NotNull(GameObject.Find("BuildingEmit(Clone)"));
        // The dust is turned off again within a second of completion.
        Assert.True(Until(() => !dust.active, 1));
        NoErrors();
    }

    [Fact]
    public void TheRotatingBridgesSwitcherTurnsItOnceWorkedThereFirstUpThenRight()
    {
        GameObject bridge = null;
        RotationBridgeSwitcher switcher = null;
        LoadLevel("0-1-2", () =>
        {
            bridge = Levels.Worked<MasterObject>("RotatingBridge", 2, "rotation_ToUp", "rotation_ToRight");
            switcher = Levels.Clickable("Switcher", Levels.Constructions, "spot").AddComponent<RotationBridgeSwitcher>();
            switcher.transform.position = new Vector3(200, 100, 0);
            // Starting disabled means the first click on the switcher must leave the bridge clip
            // empty.
            switcher.enabled = false;
            switcher.architect = bridge;
            bridge.AddComponent<BridgeRotation>().switcher = switcher.gameObject;
        });

        ClickOn(switcher.gameObject);
        Assert.Equal("", Clip(bridge));
        ClickOn(bridge);
        // Working the bridge is what enables the switcher.
        Assert.True(Until(() => switcher.enabled, 10));
        ClickOn(switcher.gameObject);
        // Each later click plays the next rotation clip in turn: up, then right.
        Assert.Equal("rotation_ToUp", Clip(bridge));
        ClickOn(switcher.gameObject);
        Assert.Equal("rotation_ToRight", Clip(bridge));
        NoErrors();
    }

    // ---- the escaping NPC, the elder, Naira and the crystal spot ----

    [Fact]
    public void WorkingNairaCompletesHerGoalThenTheEscapingNpcRunsToItsEndAndIsGone()
    {
        GameObject naira = null;
        EscapeNPC npc = null;
        LoadLevel("0-1-2-3 1-4 2-5", () =>
        {
            naira = Levels.Worked<MasterObject>("Naira", 5);
            naira.AddComponent<Naira>();
            GameObject prisoner = Levels.Put(Levels.Animated("Prisoner", "idle_down"), 3);
            prisoner.GetComponent<tk2dAnimatedSprite>().anim = Levels.Load<tk2dSpriteAnimation>("Units/NpcAnimation");
            prisoner.AddComponent<BotBehaviour>();
            npc = prisoner.AddComponent<EscapeNPC>();
            npc.endPoint = Levels.Points[4];
            GoalOf(naira, prisoner);
        });
        Vector3 start = npc.transform.position;

        ClickOn(naira);
        Assert.True(Until(() => naira.GetComponent<TaskCompleterObject>().isComplete, 10));
        // After the goal completes, the NPC holds its place for at least 1.5 seconds before
        // escaping.
        Run(1.5f);
        Assert.Equal(start, npc.transform.position);
        bool atEnd = false;
        Assert.True(Until(() =>
        {
            // Proximity is OR-accumulated on every poll, because the NPC is destroyed on arrival.
            // Once destroyed it compares equal to null under Unity's overloaded equality, which
            // ends the wait.
            if (npc != null) atEnd |= Near(npc.gameObject, Levels.Points[4].transform.position, 1);
            return npc == null;
        }, 8));
        Assert.True(atEnd);
        NoErrors();
    }

    [Fact]
    public void AUnitReachingTheCrystalSpotCompletesItsGoalAndTheElderSpeaksHisMonolog()
    {
        GameObject spot = null;
        LoadLevel("0-1-2", () =>
        {
            Levels.Dialogs();
            spot = Levels.Worked<MasterObject>("CrystalSpot", 2);
            spot.AddComponent<CrystalSpot>();
            GameObject elder = new GameObject("Elder");
            elder.AddComponent<ElderMonolog>().elderText = "level1.elder.rock";
            GoalOf(spot, elder);
        });

        ClickOn(spot);
        Assert.True(Until(() => spot.GetComponent<TaskCompleterObject>().isComplete, 10));
        // The elder's line appears within a second of the goal completing, along with the sprite
        // checked next.
        Assert.True(Until(() => Host.Describe().Contains("The road is free again!"), 1));
        Assert.Contains("sprite _elder_1", Host.Describe());
        NoErrors();
    }

    // ---- scenery ----

    [Fact]
    public void FogPlanesCircleTheirCentreAtTheirRadiiAndWobbleInDepth()
    {
        FogPlanes fog = new GameObject("Fog").AddComponent<FogPlanes>();
        Transform near = Levels.Child(fog.gameObject, "near").transform, far = Levels.Child(fog.gameObject, "far").transform;
        fog.Planes = new[] { near, far };
        fog.Radiuses = new[] { 20f, 60f };
        fog.StartPosition = new Vector3(5, 5, 0);

        Run(1f);
        Vector3 a = far.localPosition;
        Run(1f);
        Vector3 b = far.localPosition;

        // The fog object itself stays at StartPosition; only the child planes move.
        Assert.Equal(new Vector3(5, 5, 0), fog.transform.position);
        // The radius is measured in the xy plane, so the depth wobble does not affect it.
        Assert.Equal(20f, ((Vector2)near.localPosition).magnitude, 3);
        Assert.Equal(60f, ((Vector2)b).magnitude, 3);
        // A chord longer than 20 on a circle of radius 60 needs 2·60·sin(θ/2) > 20. That gives θ >
        // about 19.2 degrees of travel in one second.
        Assert.True(Vector2.Distance(a, b) > 20f);
        // The far plane's depth stays near -30 while its xy position circles.
        Assert.InRange(b.z, -31f, -29f);
    }

    [Fact]
    public void MoveByPointsLeadsItsObjectToEachChildPointInTurnThenBackToTheFirst()
    {
        MoveByPoints path = new GameObject("Path").AddComponent<MoveByPoints>();
        Levels.Child(path.gameObject, "p1").transform.position = new Vector3(100, 0, 0);
        Levels.Child(path.gameObject, "p2").transform.position = new Vector3(100, 100, 0);
        path.MoveObject = new GameObject("Bird").transform;
        path.MoveObject.position = new Vector3(0, 0, -7);
        path.MoveSpeed = 3f;

        // The points it comes within a unit of, in order.
        string visits = "";
        // 240 frames are enough for two full laps between the child points.
        for (int i = 0; i < 240; i++)
        {
            Host.Step();
            // Distances are taken at z -7 because the object keeps its own depth while moving
            // toward points that lie at z 0.
            string at = Vector3.Distance(path.MoveObject.position, new Vector3(100, 0, -7)) < 1f ? "1" :
                Vector3.Distance(path.MoveObject.position, new Vector3(100, 100, -7)) < 1f ? "2" : "";
            // Only a change of point is appended, so "1212" means p1, p2, then back to p1 and p2
            // again.
            if (at != "" && !visits.EndsWith(at)) visits += at;
        }
        Assert.Equal("1212", visits);
        // The object's depth is left untouched by the movement.
        Assert.Equal(-7f, path.MoveObject.position.z);
    }

    [Fact]
    public void AnimDestructorDestroysItsObjectAfterTimeLiveOrWithAFlareHidesItAndEmits()
    {
        AnimDestructor plain = new GameObject("Splash").AddComponent<AnimDestructor>();
        AnimDestructor flare = new GameObject("Flare").AddComponent<AnimDestructor>();
        flare.gameObject.AddComponent<MeshRenderer>();
        flare.gameObject.AddComponent<ParticleEmitter>().emit = false;
        flare.ShowFlare = true;
        // Without an emitter to flare, it is destroyed after all.
        AnimDestructor bare = new GameObject("Bare").AddComponent<AnimDestructor>();
        bare.ShowFlare = true;

        // At 0.9 seconds the plain object is still alive. By 1.1 seconds it is gone, so the
        // default lifetime falls between the two.
        Run(0.9f);
        Assert.True(plain.gameObject != null && !flare.particleEmitter.emit);
        Run(0.2f);
        // The bare object asked for a flare but has no emitter, so it is destroyed like the plain
        // one.
        Assert.True(plain.gameObject == null && bare.gameObject == null);
        Assert.True(flare.gameObject != null);
        // The flare object survives with its renderer hidden and its emitter turned on.
        Assert.False(flare.renderer.enabled);
        Assert.True(flare.particleEmitter.emit);
    }

    [Fact]
    public void InitParticlesPrewarmsItsParticlesOneSecondStepAtATime()
    {
        GameObject smoke = new GameObject("Smoke");
        smoke.AddComponent<ParticleEmitter>().maxEmission = 5;
        smoke.AddComponent<InitParticles>().initialTime = 3;

        Host.Step();

        // Three one-second steps at five particles each give 15 particles after a single frame.
        Assert.Equal(15, smoke.particleEmitter.particleCount);
    }
}

/*
 * These tests check the effects that AnimationEffects puts up on a prepared first scene. They
 * cover clips that send a message when they end, fades, rising income and outcome texts, particle
 * emitters and the path display. Effects() builds the camera, services and managers and runs one
 * frame before fetching the singleton. Each test starts several effects, runs game time and looks
 * up the spawned objects by their "(Clone)" names. Timing is checked at a few points, for example
 * after 0.6 s and 1.6 s in the first test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;

/// <summary>The effects service (AnimationEffects) as the first scene leaves it.</summary>
public class EffectsTests : GameTest
{
    private static AnimationEffects Effects()
    {
        Scenes.Camera();
        Scenes.Services();
        Managers.Init();
        // One frame runs before the instance is fetched.
        Host.Step();
        return AnimationEffects.GetInstance();
    }

    /// <summary>An object showing a sprite of the icon collection.</summary>
    private static GameObject Sprite(string name, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        Levels.Sprite<tk2dSprite>(go, "UI/Game/IconCollection", "icon");
        return go;
    }

    /// <summary>
    /// Collects every found Transform's object with that exact name, in the order FindObjectsOfType
    /// returns them.
    /// </summary>
    private static GameObject[] Named(string name) { return Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToArray(); }

    [Fact]
    public void ClipsEndWithTheirMessageFadesNotifyIncomeRisesWithItsIconAndSparksGo()
    {
        AnimationEffects fx = Effects();
        Recorder receiver = new GameObject("Receiver").AddComponent<Recorder>();
        GameObject house = Sprite("House", new Vector3(100, 0, 0));

        // All five effects are started in the same frame, so their timings below are measured from
        // one point.
        fx.PlayClipOn(house, "Glow", "OnGlowEnd", receiver.gameObject);
        fx.MakeBuildingEmit(house.transform.position);
        fx.ShowIncomeText(house.transform.position, Res.WOOD, 50);
        fx.FadeChangeSpiteAndText(0, 1, 0, Color.white, Color.clear, 1, house, "OnFaded", receiver.gameObject, true);
        fx.ShowElectro(new Vector3(100, 0, 0), new Vector3(100, 500, 0), 1f);
        Host.Step();
        // The lightning's 200 sparks run from its start to (about) its end.
        Particle[] zig = Named("ElectroEmitter(Clone)")[0].particleEmitter.particles;
        Assert.Equal(new Vector3(100, 0, 0), zig[0].position);
        Assert.InRange(zig[199].position.y, 400f, 560f);
        Assert.True(house.animation.IsPlaying("Glow"));
        Assert.Contains("icon: sprite wood", Host.Describe());
        Assert.Contains("text \"+50\"", Host.Describe());
        Assert.True(Named("BuildingEmit(Clone)")[0].particleEmitter.emit);

        GameObject income = Named("IncomeText(Clone)")[0];
        // Income texts sit at depth -71.
        Assert.Equal(-71f, income.transform.position.z);
        float from = income.transform.position.y;
        // After 0.6 s the Glow clip has ended and its message has reached the receiver, and the
        // income text has risen by 5 to 50 units.
        Run(0.6f);
        Assert.Equal(new[] { "OnGlowEnd" }, receiver.Got);
        Assert.InRange(income.transform.position.y - from, 5f, 50f);
        Assert.Contains("sprite icon alpha", Host.Describe());
        Run(1f);
        // By 1.6 s the fade has finished, OnFaded has been sent, and the faded house has been
        // destroyed.
        Assert.Equal(new[] { "OnGlowEnd", "OnFaded" }, receiver.Got);
        Assert.True(house == null);
        // The building emitter stops emitting first but is still there; it is gone only after 2 s
        // more.
        Assert.False(Named("BuildingEmit(Clone)")[0].particleEmitter.emit);
        Assert.Empty(Named("ElectroEmitter(Clone)"));
        Run(2f);
        Assert.Empty(Named("BuildingEmit(Clone)"));
        Assert.True(income == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnObjectsIncomeStacksItsGiftsAndItsOutcomeLeavesOutPeople()
    {
        AnimationEffects fx = Effects();
        GameObject farm = Sprite("Farm", Vector3.zero);
        // The zero MONEY gift gets no text, so only +5 food and +2 corn show.
        farm.AddComponent<ResourceGiver>().FromDictionary(new Dictionary<Res, int> { { Res.FOOD, 5 }, { Res.MONEY, 0 }, { Res.CORN, 2 } });
        // Of the needs, only WOOD shows as "-30"; WORKER and HERO get no outcome text.
        farm.AddComponent<ResourceRequire>().FromDictionary(new Dictionary<Res, int> { { Res.WORKER, 2 }, { Res.WOOD, 30 }, { Res.HERO, 1 } });

        fx.ShowIncomeText(farm, (string)null);
        fx.ShowOutcomeText(farm, (string)null);
        Host.Step();
        var texts = Named("IncomeText(Clone)").Select(g => g.transform.Find("text").GetComponent<tk2dTextMesh>()).ToArray();
        Assert.Equal(new[] { "+5", "+2", "-30" }, texts.Select(t => t.text));
        Assert.Equal(new[] { "food", "corn", "wood" }, Named("IncomeText(Clone)").Select(g => g.transform.Find("icon").GetComponent<tk2dSprite>().spriteName));
        // The third text, the outcome, is red.
        Assert.Equal(Color.red, texts[2].color);
        // The second gift starts 30 higher than the first (the rise is the same for both).
        Assert.Equal(30f, texts[1].transform.position.y - texts[0].transform.position.y, 1);

        // Null targets must pass without logging any error.
        fx.ShowIncomeText((GameObject)null, (string)null);
        fx.PlayClipOn(null, "Glow");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APathShowsGreenUpToTheBarrierOneYellowThenRedAndTheBarrierGlowsAfter()
    {
        AnimationEffects fx = Effects();
        List<WayPoint> points = new List<WayPoint>();
        // Four waypoints at x 0, 100, 200 and 300, with the barrier on the one at 200.
        for (int i = 0; i < 4; i++)
        {
            GameObject wp = new GameObject("WayPoint" + i);
            wp.transform.position = new Vector3(100 * i, 0, 0);
            points.Add(wp.AddComponent<WayPoint>());
        }
        // The rock is registered on the barrier's waypoint, and it is the object that glows
        // afterwards.
        GameObject rock = Sprite("Rock", points[2].transform.position);
        points[2].GetGameObjects().Add(rock);
        GameObject holder = new GameObject("Path");

        fx.ShowPath(holder, new PathCollection(points, points[2]), true);
        // The dot sprite names are read in child order.
        string[] dots = holder.GetComponentsInChildren<tk2dSprite>().Select(s => s.spriteName).ToArray();
        // 38 units apart from 0 to 300: six dots before the barrier's waypoint at 200, two after.
        Assert.Equal(new[] { "green", "green", "green", "green", "green", "green", "yellow", "red" }, dots);
        // Every dot sits at the shared ForPathZ depth.
        Assert.All(holder.GetComponentsInChildren<tk2dSprite>(), s => Assert.Equal(AnimationEffects.ForPathZ, s.transform.position.z));
        // After 1.5 s the dots are gone and the barrier's object plays GlowSwing; 3 s later the
        // glow has stopped.
        Run(1.5f);
        Assert.Empty(holder.GetComponentsInChildren<tk2dSprite>());
        Assert.True(rock.animation.IsPlaying("GlowSwing"));
        Run(3f);
        Assert.False(rock.animation.IsPlaying("GlowSwing"));
    }
}

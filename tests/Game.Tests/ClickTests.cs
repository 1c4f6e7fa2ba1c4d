/*
 * Checks what a click on a level does: the hover glow, a queued task with its check marker, a
 * cross with nothing taken when store, workers or path fall short, and only skipping the message
 * while a dialog talks. Further tests cover the action icons beside an object, their prices
 * turning red when short, and the hint shown on hover. Village builds a level with wood at point 3
 * and a hovel-building spot at point 4.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Res = ResourceManager.ResourceType;
using Kind = BuildingManager.ConstructionType;

/// <summary>Jobs 3-5: click routing, action icons with their prices and hints, queueing a task; job 12, tooltips.</summary>
public class ClickTests : LevelFixture
{
    /// <summary>
    /// Set by Village, or by a test's own level setup, for the asserts after the load.
    /// </summary>
    private GameObject _wood, _spot;

    private void Village(string links = "0-1-2-3 1-4")
    {
        LoadLevel(links, () =>
        {
            _wood = Levels.Resource(3, Res.WOOD, 5);
            _spot = Levels.Construction(4, Kind.SPOT_BUILDS, Levels.Action<BuildConstructionAction>("actions.build", Kind.HOVEL, "build"));
        });
    }

    [Fact]
    public void HoverGlowsAndAClickQueuesTheObject()
    {
        Village();
        _wood.AddComponent<Recorder>();
        Host.MoveMouse((Vector2)Camera.main.WorldToScreenPoint(_wood.transform.position));
        Flush();
        Host.Step();
        Assert.True(_wood.animation.IsPlaying("Glow"));

        ClickOn(_wood);
        Assert.True(Played("SoundClick"));
        Assert.Contains("OnPointerDown", _wood.GetComponent<Recorder>().Got);
        Assert.Equal("check", MarkerOn(_wood));
        Assert.True(BaseBehaviour.GetBaseBehaviour(_wood).IsObjectLocked());
        NoErrors();
    }

    [Fact]
    public void AClickWhileADialogTalksOnlySkipsTheMessage()
    {
        LoadLevel("0-1-2-3", () =>
        {
            _wood = Levels.Resource(3, Res.WOOD, 5);
            Levels.Dialogs();
        });
        Assert.True(DialogManager.GetInstance().IsStillTalking());   // the level's start monolog
        // A second monolog is queued behind the start one, so a click that only skips leaves talk
        // going.
        DialogManager.GetInstance().Monolog("gerald_1", "level1.text.end");

        ClickOn(_wood);
        Assert.True(DialogManager.GetInstance().IsStillTalking());
        // The queued message appears on exactly one line, and the click neither marks the wood nor
        // queues a task.
        Assert.Equal(1, Host.Describe().Split('\n').Count(l => l.Contains("Well done!")));
        Assert.Null(MarkerOn(_wood));
        Assert.Null(Selection.GetNextTaskForWorker());
        NoErrors();
    }

    [Fact]
    public void ABuildingsActionsShowAsIconsWithTheirConfiguredPrices()
    {
        GameObject hovel = null;
        LoadLevel("0-1", () => hovel = Levels.Construction(1, Kind.HOVEL,
            Levels.Action<ImproveBuildingAction>("actions.upgrade", Kind.DEFAULT, "improve"),
            Levels.Action<DestructBuildingAction>("actions.destruct", Kind.DEFAULT, "destruct")));

        IconButton[] icons = Icons(hovel);
        Assert.Equal(new[] { "improve", "destruct" }, icons.Select(i => i.GetComponent<tk2dSprite>().spriteName));
        Assert.All(icons, i => Assert.Same(hovel, i.GetContext()));
        Assert.IsType<ImproveBuildingAction>(icons[0].GetAction());
        // Beside the collider's top right corner (100 x 100), each next one an icon further right.
        Assert.Equal(new Vector2(50, 50), (Vector2)icons[0].transform.localPosition);
        Assert.Equal(new Vector2(114, 50), (Vector2)icons[1].transform.localPosition);
        Assert.Equal(4, Price(icons[0].gameObject, Res.WOOD));
        Assert.Equal(1, Price(icons[1].gameObject, Res.WORKER));
        Assert.Equal(5, Price(Icon(Levels.Main, "hire_worker"), Res.FOOD));
        NoErrors();
    }

    [Fact]
    public void IconPositionPlacesTheIconsInAColumn()
    {
        GameObject hovel = null;
        LoadLevel("0-1", () =>
        {
            hovel = Levels.Construction(1, Kind.HOVEL,
                Levels.Action<ImproveBuildingAction>("actions.upgrade", Kind.DEFAULT, "improve"),
                Levels.Action<DestructBuildingAction>("actions.destruct", Kind.DEFAULT, "destruct"));
            BaseBehaviour bb = hovel.GetComponent<BaseBehaviour>();
            // With vertical orientation the icons stack downward from IconPosition, 64 units
            // apart: y is 120, then 56.
            bb.IconPosition = new Vector2(-80, 120);
            bb.IconVerticalOrientation = true;
        });
        Assert.Equal(new[] { new Vector2(-80, 120), new Vector2(-80, 56) }, Icons(hovel).Select(i => (Vector2)i.transform.localPosition));
    }

    [Fact]
    public void HoveringAnIconShowsItsPriceRedWhenShortAndRecoloursOnAChange()
    {
        Village();
        // Taking 8 of the 10 wood leaves 2, short of the build's 10, so that price shows red;
        // adding 8 back gives 10 and it turns black without another hover.
        Store.GetResource(Res.WOOD, 8);
        GameObject icon = Icon(_spot, "build");
        Host.MoveMouse((Vector2)Camera.main.WorldToScreenPoint(icon.transform.position));
        Flush();
        Run(1);
        tk2dTextMesh wood = icon.GetComponentsInChildren<tk2dTextMesh>().First(t => t.text == "10");
        Assert.Equal(Color.red, wood.color);
        Store.AddResource(Res.WOOD, 8);
        Assert.Equal(Color.black, wood.color);
        NoErrors();
    }

    [Fact]
    public void AnIconClickTakesThePriceAndQueuesTheTask()
    {
        Village();
        GameObject icon = Icon(_spot, "build");
        ClickOn(icon);
        Assert.Equal("check", MarkerOn(icon));
        // The wood is taken at the click, before any worker arrives; within 0.2 s the -10 text
        // shows and one of the two workers has gone out.
        Assert.Equal(0, Store.GetCount(Res.WOOD));
        Run(0.2f);
        Assert.Contains("text \"-10\"", Host.Describe());
        Assert.Equal(1, Store.GetCount(Res.WORKER));     // a worker went out for it
        NoErrors();
    }

    [Fact]
    public void AShortStoreOrWorkforceGivesACrossAndTakesNothing()
    {
        Village();
        // Taking 6 leaves 4 wood, short of 10, so the click gives a cross, takes and queues
        // nothing, and the cross is gone within 1.5 s.
        Store.GetResource(Res.WOOD, 6);
        GameObject icon = Icon(_spot, "build");
        ClickOn(icon);
        Assert.Equal("cross", MarkerOn(icon));
        Assert.Equal(4, Store.GetCount(Res.WOOD));
        Assert.Null(Selection.GetNextTaskForWorker());
        Run(1.5f);
        Assert.Null(MarkerOn(icon));

        Store.AddResource(Res.WOOD, 6);
        // With the wood back at 10, the resource now needs 3 workers while the level has 2, so its
        // click fails; the icon click after it still succeeds.
        _wood.AddComponent<ResourceRequire>().FromDictionary(new Dictionary<Res, int> { { Res.WORKER, 3 } });
        ClickOn(_wood);
        Assert.Equal("cross", MarkerOn(_wood));
        ClickOn(icon);
        Assert.Equal("check", MarkerOn(icon));
        NoErrors();
    }

    [Fact]
    public void ABlockedPathShowsThePathACrossAndTheWrongSound()
    {
        LoadLevel("0-1-2-3", () =>
        {
            _wood = Levels.Resource(3, Res.WOOD, 5);
            // A rock at point 2 blocks the chain 0-1-2-3 before the wood at point 3; the refused
            // click shows the path, keeps both workers and queues nothing.
            Levels.Put(Levels.Clickable("Rock", Levels.Constructions, "spot"), 2);
        });
        ClickOn(_wood);
        Assert.Equal("cross", MarkerOn(_wood));
        Assert.True(Played("SoundWrong"));
        Assert.Contains("PathContainer", Host.Describe());
        Assert.Null(Selection.GetNextTaskForWorker());
        Assert.Equal(2, Store.GetCount(Res.WORKER));
        NoErrors();
    }

    private static void Hover(GameObject go)
    {
        Host.MoveMouse((Vector2)Camera.main.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center));
        Flush();
    }

    [Fact]
    public void AnObjectsHintShowsWhatItNeedsRedWhenShortWhatItGivesAndItsLevelAndGoesOnExit()
    {
        GameObject hovel = null;
        LoadLevel("0-1-2-3 1-4", () =>
        {
            _wood = Levels.Resource(3, Res.WOOD, 5, workers: 3);
            hovel = Levels.Spawn("Constructions/HOVEL", 4);
        });
        // The hint appears between 0.2 and 0.4 s after the hover; it lists the 3 workers needed,
        // in red since only 2 exist, and the 5 wood given, in black.
        Hover(_wood);
        Run(0.2f);
        Assert.Null(_wood.transform.Find("Hint(Clone)"));      // not before the delay
        Run(0.2f);
        tk2dTextMesh[] amounts = _wood.GetComponentsInChildren<tk2dTextMesh>().Where(t => t.name == "Line1").ToArray();
        Assert.Equal(new[] { "3", "5" }, amounts.Select(t => t.text));
        Assert.Equal(new[] { Color.red, Color.black }, amounts.Select(t => t.color));

        // Hovering the hovel removes the wood's hint and shows the hovel's description with its
        // level.
        Hover(hovel);
        Run(0.4f);
        Assert.Null(_wood.transform.Find("Hint(Clone)"));
        Assert.Contains("description: text \"Hovel (level 1)\"", Host.Describe());
        NoErrors();
    }
}

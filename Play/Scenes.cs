// The scenes the start builds, in build order, as the game's scenes hold them (engine scenes are
// not written: each is code that creates its objects). A scene not built here loads empty.
using UnityEngine;
using UnityEngine.Hosting;

public static class Scenes
{
    public static void Register()
    {
        Host.AddScene("Logo", BuildLogo);
        Host.AddScene("MainScreen", BuildMainScreen);
        Host.AddScene("MainMap", BuildMainMap);
        Host.AddScene("Comics1", () => Comics(1, 4, false));
        Host.AddScene("Comics2", () => Comics(2, 4, false));
        Host.AddScene("Comics3", () => Comics(3, 4, false));
        Host.AddScene("Comics4", () => Comics(4, 3, true));
        Levels.Register();
    }

    public static GameObject Camera()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<Ortho2dCamera>();
        return camera;
    }

    /// <summary>The first scene: the persistent services, the logo slideshow and the lock backdrop.</summary>
    public static void BuildLogo()
    {
        Camera();
        Services();
        new GameObject("LogoManager").AddComponent<LogoManager>();
    }

    /// <summary>The services the first scene leaves for every later scene.</summary>
    public static void Services()
    {
        GameObject config = new GameObject("ConfigManager");
        config.AddComponent<ConfigManager>();
        // Kept with the persistent config object, since the preloader moves it in every scene.
        GameObject back = new GameObject("backForLock");
        back.transform.parent = config.transform;
        back.transform.position = new Vector3(-23.98242f, 5.329651f, 79f);
        back.AddComponent<BoxCollider>().size = new Vector3(4000, 4000, 1);
        AnimationEffects effects = new GameObject("AnimationEffects").AddComponent<AnimationEffects>();
        effects.clips = new[]
        {
            Clip("Glow", 0.5f, WrapMode.Once), Clip("LoopGlow", 1f, WrapMode.Loop), Clip("GlowSwing", 0.5f, WrapMode.Once),
            Clip("LoopBlinking", 0.5f, WrapMode.Loop), Clip("ProgressStopAnimation", 0.5f, WrapMode.Once),
            Clip("ResourceCollectAnimation", 0.5f, WrapMode.Once), Clip("ResourceIconAnim", 0.5f, WrapMode.Once),
            Clip("Highlight", 0.5f, WrapMode.Once)
        };
        new GameObject("BuildingManager").AddComponent<BuildingManager>();
        new GameObject("SelectionManager").AddComponent<SelectionManager>();
        new GameObject("LevelSwitcher").AddComponent<LevelSwitcher>();
    }

    private static AnimationClip Clip(string name, float length, WrapMode wrap)
    {
        return new AnimationClip { name = name, length = length, wrapMode = wrap };
    }

    /// <summary>The main menu: its theme, the profile greeting and the menu's buttons wired to
    /// MainScreen (MainScreen adds the title image itself).</summary>
    public static void BuildMainScreen()
    {
        Camera();
        new GameObject("MusicTheme").AddComponent<MusicTheme>().theme = "ThemeMainScreen";
        GameObject menu = new GameObject("MainScreen");
        menu.AddComponent<MainScreen>();
        GameObject greeting = new GameObject("ProfileNameText");
        greeting.transform.position = new Vector3(-300, 60, -1);
        greeting.AddComponent<tk2dTextMesh>();
        Button(menu, "ButtonChangePlayer", "main.menu.buttons.change.player", "ChangePlayer", 0);
        Button(menu, "ButtonPlay", "main.menu.buttons.play", "NextScreen", -1);
        Button(menu, "ButtonOptions", "main.menu.buttons.options", "ShowOptions", -2);
        Button(menu, "ButtonCredits", "main.menu.buttons.credits", "ShowThrophies", -3);
        Button(menu, "ButtonQuit", "main.menu.buttons.quit", "QuitGame", -4);
    }

    /// <summary>A menu button (the game's button prefab) that sends message to target, in a column.</summary>
    public static GameObject Button(GameObject target, string name, string key, string message, int row)
    {
        GameObject button = (GameObject)Object.Instantiate(Resources.Load("UI/Button"), new Vector3(0, row * 80, -1), Quaternion.identity);
        button.name = name;
        button.GetComponent<UIButton>().Key = key;
        tk2dButton tk2d = button.GetComponent<tk2dButton>();
        tk2d.targetObject = target;
        tk2d.messageName = message;
        return button;
    }

    /// <summary>The world map: a marker for each entry of ConfigManager's marker table, and the
    /// map's manager.</summary>
    public static void BuildMainMap()
    {
        Camera();
        new GameObject("MusicTheme").AddComponent<MusicTheme>().theme = "ThemeMap";
        int i = 0;
        foreach (string name in ConfigManager.Markers.Keys)
        {
            Marker(name, -600 + i % 11 * 120, 300 - i / 11 * 120);
            i++;
        }
        new GameObject("MapManager").AddComponent<MapManager>();
    }

    /// <summary>A map marker: a hoverable sprite with its hint, naming its scene; a click loads the
    /// marker's level.</summary>
    public static GameObject Marker(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        tk2dSprite s = go.AddComponent<tk2dSprite>();
        s.collection = ((GameObject)Resources.Load("UI/Briefing/BriefingCollection")).GetComponent<tk2dSpriteCollectionData>();
        s.spriteId = 0;
        go.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
        go.AddComponent<BaseBehaviour>();
        go.AddComponent<MapMarker>().SceneName = name;
        go.AddComponent<MarkerHint>();
        go.AddComponent<ResourceHint>();
        tk2dButton button = go.AddComponent<tk2dButton>();
        button.targetObject = go;
        button.messageName = "OnButtonClick";
        go.AddComponent<SceneLoadButton>().SceneName = ConfigManager.Markers[name].Name;
        return go;
    }

    /// <summary>A comics scene: the page with its text and the skip button; then the map.</summary>
    public static ComicsManager Comics(int number, int pages, bool authors)
    {
        Camera();
        new GameObject("MusicTheme").AddComponent<MusicTheme>().theme = "ThemeComics";
        GameObject go = new GameObject("ComicsManager");
        go.active = false;
        ComicsManager comics = go.AddComponent<ComicsManager>();
        comics.ComicsNumber = number;
        comics.ComicsPages = pages;
        comics.ShowAuthors = authors;
        comics.NextSceneName = "MainMap";
        GameObject page = new GameObject("page");
        page.transform.parent = go.transform;
        tk2dSprite sprite = page.AddComponent<tk2dSprite>();
        sprite.collection = ((GameObject)Resources.Load("UI/Comics/ComicsCollection")).GetComponent<tk2dSpriteCollectionData>();
        GameObject text = new GameObject("text");
        text.transform.parent = page.transform;
        text.transform.position = new Vector3(-500, -330, -1);
        text.AddComponent<tk2dTextMesh>();
        GameObject skip = Button(go, "ButtonSkip", "main.menu.buttons.skip", "Skip", -4);
        skip.transform.position = new Vector3(500, -360, -2);
        go.active = true;
        return comics;
    }
}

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
}

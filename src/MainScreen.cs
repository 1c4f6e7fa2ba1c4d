/*
 * Drives the start screen. Start brings up the shared managers and draws the logo loaded from
 * disk. It shows the current profile and turns off briefings and pause handling. Menu buttons call
 * into the Preloader, WindowManager and ProfileSystem. Update and ReadCheatCode gather typed
 * characters into a timed buffer. The buffer is matched against CheatWord to enable cheats on the
 * profile and LevelSwitcher, or against a fixed word to list screen resolutions. OnGUI then draws
 * those resolutions as a selection grid that applies the chosen one.
 */
using System;
using System.IO;

using UnityEngine;

public class MainScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds allowed between keystrokes before the cheat buffer is cleared.
    /// </summary>
    private const float TimePerChar = 3f;

    public String CheatWord = "easygame";

    private static MainScreen _instance = null;
    private Preloader _preloader;

    private GameObject _buttonChangePlayer;
    private GameObject _profileNameTextObject;

    /// <summary>
    /// Becomes true once the cheat word is entered, after which Update stops reading keys for good.
    /// </summary>
    private bool _readCheat = false;
    private String _cheat = System.String.Empty;
    /// <summary>
    /// Counts down every frame. Each keystroke resets it to TimePerChar, and reaching zero empties
    /// _cheat.
    /// </summary>
    private float _countdown = 0;

    // For Getresolution
    private int selGridInt = 0;
    /// <summary>
    /// Stays null until the resolution word is typed, and OnGUI draws nothing while it is null.
    /// selGridInt holds the selected index into both this and _resolutions.
    /// </summary>
    private string[] selStrings;

    // For GameName
    private GameObject _gameNameTextureObject;

    private Resolution[] _resolutions;

    private void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // Managers are set up before any manager singleton is used below.
        Managers.Init();
        Managers.GetInstance().SetActiveAudioManager(true);
        AudioManager.GetInstance().UpdateTheme();

        _gameNameTextureObject = LoadGameNameTexture();
        
        // Fixed placement and scale for the logo quad in world units.
        _gameNameTextureObject.transform.position = new Vector3(176, 220, -1);
        _gameNameTextureObject.transform.localScale = new Vector3(0.43f, 0.28f, -1);
        
        _profileNameTextObject = GameObject.Find("ProfileNameText");
        _buttonChangePlayer = GameObject.Find("ButtonChangePlayer");
        _preloader = Preloader.GetInstance();

        // Needs _buttonChangePlayer and _profileNameTextObject, so it must follow the two Find
        // calls.
        ShowCurrentProfile();

        BriefingManager.GetInstance().MakeBriefingsActive(false);
        PauseManager.GetInstance().MakePauseManagerActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
        if (_readCheat == false)
        {
            ReadCheatCode();

            // The countdown runs whether or not a key was pressed. For example, typing "eas", then
            // waiting more than 3 seconds, discards "eas".
            _countdown -= Time.deltaTime;
            if (_countdown <= 0)
            {
                _cheat = String.Empty;
                _countdown = MainScreen.TimePerChar;
            }
        }
    }

    public void ShowMainMenu()
    {
        _preloader.ShowMainMenu();
    }

    public void ShowMap()
    {
        _preloader.ShowMap();
    }

    public void ShowThrophies()
    {
        _preloader.ShowThrophies();
    }

    public void ShowOptions()
    {
        WindowManager.GetInstance().Open<OptionsWindow>(OptionsWindow.GetInstance());
    }

    public void QuitGame()
    {
        // Asks for confirmation through the shared MessageWindow. Its Yes button sends
        // "OnQuitGame" back to this object, which then quits through the Preloader.
        WindowManager windowManager = WindowManager.GetInstance();
        MessageWindow quitMessageWindow = MessageWindow.GetInstance();
        quitMessageWindow.text = "warning.1";
        quitMessageWindow.InitText();
        quitMessageWindow.targetObject = gameObject;
        quitMessageWindow.messageName = "OnQuitGame";
        windowManager.Open<MessageWindow>(quitMessageWindow);
    }

    public void OnQuitGame()
    {
        _preloader.QuitGame();
    }

    public void NextScreen()
    {
        // Without a profile the player must create one first. With a profile, the first comic
        // plays until IsComicsWatched is set, and after that the main map loads.
        if (ProfileSystem.GetInstance().GetCurrentProfile() == null)
        {
            WindowManager.GetInstance().Open<ProfileWindow>(ProfileWindow.GetInstance());
        }
        else
        {
            if (ProfileSystem.GetInstance().GetCurrentProfile().IsComicsWatched)
            {
                _preloader.LoadLevel("MainMap");
            }
            else
            {
                _preloader.LoadLevel("Comics1");
            }
        }
    }

    /// <summary>
    /// Sets the button label key to "create player" when no profile exists, or "change player" with
    /// a welcome line otherwise. It then pushes the current or default profile's audio and
    /// full-screen settings. It runs at Start and can be called again after the profile changes.
    /// </summary>
    public void ShowCurrentProfile()
    {
        String text = String.Empty;
        bool isProfile = ProfileSystem.GetInstance().GetCurrentProfile() != null;
        
        // Assumes ButtonChangePlayer was found in Start and carries a UIButton.
        UIButton buttonChangePlayer = _buttonChangePlayer.GetComponent<UIButton>();

        String name = "main.menu.buttons.change.player";
        if (isProfile == false)
        {
            name = "main.menu.buttons.welcome.create.player";
        }
        else
        {
            text = LocalizationManager.GetInstance().Get("main.menu.buttons.welcome") + " " + ProfileSystem.GetInstance().GetCurrentProfile().Name;
        }
        buttonChangePlayer.Key = name;
        buttonChangePlayer.UpdateButtonText();

        _buttonChangePlayer.SetActiveRecursively(true);

        tk2dTextMesh textMesh = _profileNameTextObject.GetComponent<tk2dTextMesh>();
        textMesh.text = text;
        textMesh.Commit();

        if (AudioManager.GetInstance() != null)
        {
            // The default profile is used when none is selected, so audio settings are always
            // applied.
            AudioManager.GetInstance().gameObject.SendMessage("UpdateSettings", ProfileSystem.GetInstance().GetCurrentOrDefaultProfile());
        }

        Profile profile = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile();
        Util.SetScreenResolution(profile.IsFullScreen);
    }

    public void ChangePlayer()
    {
        WindowManager.GetInstance().Open<ProfileWindow>(ProfileWindow.GetInstance());
    }

    public static MainScreen GetInstance()
    {
        return _instance;
    }

    // Cheat
    private void ReadCheatCode()
    {
        // Frames with no typed characters leave the buffer and countdown alone.
        if (String.Empty.Equals(Input.inputString)) return;

        _countdown = MainScreen.TimePerChar;
        _cheat += Input.inputString;

        Logger.Log("cheat=" + _cheat);
        if (_cheat.Length >= CheatWord.Length)
        {
            Logger.Log("cheat=" + _cheat);
            if ("getresol".Equals(_cheat))
            {

                _resolutions = Screen.resolutions;
                selStrings = new string[_resolutions.Length];

                Logger.Log("Select resolution(" + _resolutions.Length + ")");
                String sl = "Select resolution(" + _resolutions.Length + "):\n";
                for (int i = 0; i < _resolutions.Length; i++)
                {
                    sl += "res" + i + ":" + _resolutions[i].width + 'x' + _resolutions[i].height + " " + _resolutions[i].refreshRate + "Hertz\n";
                    Logger.Log("res" + i + ":" + _resolutions[i].width + 'x' + _resolutions[i].height + " " + _resolutions[i].refreshRate + "Hertz");
                    selStrings[i] = _resolutions[i].width + "x\n" + _resolutions[i].height + "\n" + _resolutions[i].refreshRate + "Hertz";
                    // Preselects the entry matching the current width, height and refresh rate. If
                    // none match, selGridInt keeps its earlier value.
                    if (_resolutions[i].height == Screen.currentResolution.height)
                    {
                        if (_resolutions[i].width == Screen.currentResolution.width)
                        {
                            if (_resolutions[i].refreshRate == Screen.currentResolution.refreshRate)
                            {
                                selGridInt = i;
                            }
                        }
                    }
                }
            }

            if (CheatWord.Equals(_cheat))
            {
                _readCheat = true;
                _cheat = String.Empty;
                ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().SetCheatEnabled(true);
                // LevelSwitcher may not exist in this scene, so it is only told when present.
                if (LevelSwitcher.GetInstance() != null)
                {
                    LevelSwitcher.GetInstance().SetCheatEnabled(true);
                }
                AnimationEffects.GetInstance().ShowStarTrack(new Vector3(-700, 500, -40), new Vector3(-80, 70, -40));
                Logger.Log("=== CHEAT ENABLED ===");
            }
            else
            {
                Logger.Log("=== WRONG PASSWORD ==" + _cheat);
                _cheat = String.Empty;
            }
        }
    }

    void OnGUI()
    {

        // Only draws once the resolution list has been built by the cheat input.
        if(selStrings == null)
        {
            return;
        }
        float sel=selGridInt;
        // All entries sit on one row, because the column count equals the entry count.
        selGridInt = GUI.SelectionGrid(new Rect(25, 25, Screen.width * 0.8f, 100),selGridInt, selStrings, selStrings.Length);
        // Only a change of selection applies a resolution. The full-screen mode is kept as it is.
        if (selGridInt != sel)
        {
            Resolution res = _resolutions[selGridInt];
            Screen.SetResolution(res.width, res.height, Screen.fullScreen);
        }
    }

    /// <summary>
    /// Builds a quad from LogoManager's mesh and fills its texture from gamename.png in a Name
    /// folder next to the data folder.
    /// </summary>
    private static GameObject LoadGameNameTexture()
    {
        String resourcesDir = Application.dataPath + "/../Name";
        String gameNamePath = Path.Combine(resourcesDir, "gamename.png");

        GameObject gameNameTextureObject = new GameObject("GameNameTextureObject");
        MeshRenderer meshRenderer = gameNameTextureObject.AddComponent<MeshRenderer>();
        meshRenderer.material.shader = Shader.Find("tk2d/BlendVertexColor");
        MeshFilter meshFilter = gameNameTextureObject.AddComponent<MeshFilter>();
        meshFilter.mesh = LogoManager.GetMesh();
        gameNameTextureObject.renderer.material.mainTexture = new Texture2D(500, 400, TextureFormat.RGBA32, false);
        Logger.Log("ganeNamePath=" + gameNamePath);
        WWW www = new WWW("file://" + gameNamePath);
        // Busy-waits, blocking the frame until the local file read finishes.
        while (!www.isDone) { }
        www.LoadImageIntoTexture((Texture2D)gameNameTextureObject.renderer.material.mainTexture);
        www.Dispose();
        return gameNameTextureObject;
    }
}

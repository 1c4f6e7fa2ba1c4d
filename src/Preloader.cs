/*
 * Keeps one persistent loader that survives scene changes, runs scene loads behind a fade and a
 * loading screen, and also runs the scrolling credits. LoadLevel and NextScene go through
 * AsyncLoadLevel into a coroutine that fades to black, shows the loading screen with a progress
 * bar, loads the scene, then fades back out; _inProgress drops new requests until it ends.
 * ShowThrophies starts ShowAuthors, which builds credit text from localization keys and scrolls it
 * with Fade.ShowTexts. OnStopShow ends the credits when the scroll finishes or a key is pressed,
 * waiting first for any running load.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class Preloader : MonoBehaviour
{
    private GameObject _preloaderObject;
    // flag for preloader progress
    private bool _inProgress;

    #region [ images]

    private static Preloader _instance;
    private static Object _loaderScreenPrefab;
    private static Object _preloaderPrefab;

    #endregion

    #region [fade]

    /// <summary>
    /// The backForLock object is moved between these two points, which differ only in the sign of
    /// z.
    /// </summary>
    private readonly Vector3 _posIn = new Vector3(-23.98242f, 5.329651f, -79f);
    private readonly Vector3 _posOut = new Vector3(-23.98242f, 5.329651f, 79f);

    private ProgressBar _progressBar;

    private Fade _fade;

    #endregion

    private System.Random _rnd;

    private tk2dSprite _loaderSprite;

    private AudioManager _am;

    private string _lastClip;

    public Font textFont;

    public Font textFontGreen;
    /// <summary>
    /// Remove target main screen in all cases.
    /// </summary>
    public bool StopLoadNextScene;

    /// <summary>
    /// True while the credits are shown; Update then sends OnStopShow on any key press, and loads
    /// started meanwhile skip their own fade and progress display.
    /// </summary>
    private bool _isShowProcess;

    private GameObject _back;

    // Use this for initialization

    void Awake()
    {
        _rnd = new System.Random();
        Logger.Log("=Preloader awake==");
        DontDestroyOnLoad(gameObject);
        _back = GameObject.Find("backForLock");
        // Fade builds its overlay and texts under this object, using the two fonts assigned on the
        // prefab.
        _fade = new Fade(gameObject, textFont, textFontGreen);
        DontDestroyOnLoad(_fade.GetGameObject());
    }

    void Start()
    {
        Logger.Log("== Preloader Start ===");
        InitPreloaderObject();
    }

    void Update()
    {
        if (_isShowProcess && Input.anyKeyDown)
        {
            gameObject.SendMessage("OnStopShow");
        }
    }

    private void InitPreloaderObject()
    {
        _am = AudioManager.GetInstance();

        // preload LoaderScreen prefabs
        _loaderScreenPrefab = Resources.Load("UI/Preloader/LoaderScreen");

        // The loader screen is placed 97 units toward -z and made a child of this object.
        _preloaderObject = (GameObject)Instantiate(_loaderScreenPrefab, Vector3.back * 97, Quaternion.identity);

        _preloaderObject.transform.parent = gameObject.transform;

        _progressBar = _preloaderObject.transform.FindChild("ProgressBar").GetComponent<ProgressBar>();
        _progressBar.gameObject.transform.localPosition = new Vector3(_progressBar.gameObject.transform.localPosition.x, _progressBar.gameObject.transform.localPosition.y, -1);
        _loaderSprite = _preloaderObject.transform.FindChild("Sprite").GetComponent<tk2dSprite>();

        // Only in the editor is the back object moved out at start.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            _back.transform.position = _posOut;
        }

        DontDestroyOnLoad(_preloaderObject);
        MakeActivePreloader(false);
    }

    private void MakeActivePreloader(bool flag)
    {
        if (flag)
        {
            // System.Random.Next excludes its upper bound, so this picks sprite back1, back2 or
            // back3.
            int i = _loaderSprite.GetSpriteIdByName("back" + _rnd.Next(1, 4));
            _loaderSprite.spriteId = i;
            Logger.Log("== spriteId ==" + i);
        }
        _preloaderObject.gameObject.SetActiveRecursively(flag);
    }

    public static Preloader GetInstance()
    {
        // The first call loads the prefab and returns the Preloader component on the new instance;
        // that instance's Awake sets up the fade, and its Start the loading screen.
        if (_instance == null)
        {
            Logger.Log("Create preloader====");

            _preloaderPrefab = Resources.Load("UI/Preloader/Preloader");

            var obj = (GameObject)Instantiate(
                _preloaderPrefab,
                Vector3.zero,
                Quaternion.identity
            );

            // check if created from preinit
            if (obj == null) { return null; }

            _instance = obj.GetComponent<Preloader>();
        }

        return _instance;
    }

    public void LoadLevel(string scene)
    {
        // A request made while a load is running is dropped, not queued.
        if (!_inProgress)
        {
            // Time scale is reset to 1, so the scaled WaitForSeconds steps of the load coroutine
            // are not stretched or halted by a paused game.
            Time.timeScale = 1f;
            _inProgress = true;

            AsyncLoadLevel(scene);

        }
    }

    public void LoadLevel(int idx)
    {
        // Negative indices are ignored.
        if (idx < 0)
        {
            return;
        }


        if (!_inProgress)
        {
            Time.timeScale = 1f;
            _inProgress = true;

            AsyncLoadLevel(idx);
        }
    }

    public void ShowMainMenu()
    {
        Logger.Log("= Show Main Screen =");
        LoadLevel("MainScreen");
    }

    public void ShowMap()
    {
        Logger.Log("= Show Map =");
        LoadLevel("MainMap");
    }

    public void ShowThrophies()
    {
        Logger.Log("= Show Authors =");
        StartCoroutine(ShowAuthors());
    }

    public void QuitGame()
    {
        Logger.Log(" = Quit the Game! =");
        Application.Quit();
    }

    private void AsyncLoadLevel(int idx)
    {
        // StopLoadNextScene cancels the request and frees _inProgress for later ones.
        if (StopLoadNextScene)
        {
            _inProgress = false;
            return;
        }

        StartCoroutine(AsyncLoadLevelByNameOrIndex(null, idx));
    }

    private void AsyncLoadLevel(string scene)
    {
        if (StopLoadNextScene)
        {
            _inProgress = false;
            return;
        }

        StartCoroutine(AsyncLoadLevelByNameOrIndex(scene, -1));
    }

    private IEnumerator AsyncLoadLevelByNameOrIndex(string scene, int idx)
    {
        // Copied at the start, so this load keeps the mode it began in even if the credits end
        // during it.
        bool isShowProcess = _isShowProcess;
        if (!isShowProcess)
        {
            // Fades to black (alpha reaches 1 about half a second into the 1.8-second wait),
            // switches on the loading screen under the black overlay, then fades out to reveal it.
            _back.transform.position = _posIn;
            _fade.MakeActiveFade(true);
            _fade.SetFadeAlpha(0);
            StartCoroutine(_fade.FadeIn());
            yield return new WaitForSeconds(1.8f);
            MakeActivePreloader(true);
            _progressBar.UpdateProgress(0f);
            StartCoroutine(_fade.FadeOut());
            yield return new WaitForSeconds(1.8f);
        }

        float progr = 0;

        float i = 0;
        // An empty or null name means load by index.
        var async = string.IsNullOrEmpty(scene) ? Application.LoadLevelAsync(idx) : Application.LoadLevelAsync(scene);
        while (!async.isDone)
        {
            progr = async.progress * 100;

            if (!isShowProcess)
            {
                // i grows by one each frame and is added to the real progress, so the bar keeps
                // moving while loading stalls; with progress 0.3 on the fifth frame the bar shows
                // 30 + 4 = 34, capped at 100.
                progr += i++;
                if (progr > 100 || async.isDone)
                {
                    progr = 100;
                }
                _progressBar.UpdateProgress(progr);
            }

            yield return new WaitForEndOfFrame();
        }

        if (isShowProcess)
        {
            // An empty _lastClip makes OnStopShow call UpdateTheme for the new scene instead of
            // replaying the clip from before the credits.
            _lastClip = string.Empty;
        }
        else
        {
            _am.UpdateTheme();
            Logger.Log("Theme updated.");

            _progressBar.UpdateProgress(100f);
            yield return new WaitForSeconds(0.8f);
            // Waits for the full fade to black before hiding the loading screen, then fades back
            // out to the new scene.
            yield return StartCoroutine(_fade.FadeIn());
            yield return new WaitForSeconds(0.4f);
            MakeActivePreloader(false);

            StartCoroutine(_fade.FadeOut());
            yield return new WaitForSeconds(0.4f);
            _fade.MakeActiveFade(false);
            _back.transform.position = _posOut;
        }

        // Clearing this lets later LoadLevel calls through and ends the wait in OnStopShow.
        _inProgress = false;

        Logger.Log("-==From preloader monitor settings indicated.==-");
        Logger.Log("Window.width:" + Screen.width + " Window.height:" + Screen.height);
        Logger.Log("Screen.width:" + ScreenInfo.GetScreenWidth() + " Screen.height:" + ScreenInfo.GetScreenHeight());
        Logger.Log("Desktop.width:" + ScreenInfo.GetDesktopWidth() + " Desktop.height:" + ScreenInfo.GetDesktopHeight());
        Logger.Log("-==End monitor settings indicated.==-");

    }

    public void NextScene()
    {
        // Loads the build index after the current scene, once ActionMenu, if present, is told the
        // level is ending.
        var nextScene = Application.loadedLevel + 1;
        Logger.Log("Load next scene=" + nextScene+" for "+ Application.loadedLevelName);

        var ag = ActionMenu.GetInstance();
        if (ag != null)
        {
            ag.OnDestroyLevel();
        }
        LoadLevel(nextScene);
    }

    private IEnumerator ShowAuthors()
    {
        _isShowProcess = true;
        _back.transform.position = _posIn;
        _fade.MakeActiveFade(true);
        _fade.SetFadeAlpha(0);
        StartCoroutine(_fade.FadeIn());
        yield return new WaitForSeconds(0.4f);

        // The playing clip is saved so OnStopShow can restore it.
        _lastClip = _am.CurrentClip;
        var newTheme = ConfigManager.GetInstance().GetString("game.sound.theme.credits");
        if (!string.IsNullOrEmpty(newTheme) && !newTheme.Equals(_lastClip))
        {
            _am.StartPlay(newTheme);
        }

        var lm = LocalizationManager.GetInstance();
        int level1 = 1;
        int level2 = 1;
        var loadText = String.Empty;
        var keyLevel1 = "credits." + level1;
        var keyLevel2 = keyLevel1 + "." + level2;
        var textGroup = string.Empty;
        var textNames = string.Empty;
        // Keys credits.N name groups and credits.N.M their names, counted from 1; lm.Get returning
        // the key itself is taken as missing and ends that count.
        while (true)
        {
            loadText = lm.Get(keyLevel1);
            if (loadText != keyLevel1)
            {
                textGroup += loadText + "\n";

                level2 = 1;
                keyLevel2 = keyLevel1 + "." + level2;

                while (true)
                {
                    loadText = lm.Get(keyLevel2);
                    if (loadText != keyLevel2)
                    {
                        // One blank line in the left column per name keeps group titles level with
                        // their first name; for credits.1 with names credits.1.1 and credits.1.2,
                        // the left column is title, blank, blank and the right is name, name,
                        // blank.
                        textGroup += ("\n");
                        textNames += (loadText + "\n");
                        keyLevel2 = keyLevel1 + "." + ++level2;
                    }
                    else
                    {
                        break;
                    }
                }

                textNames += ("\n");
                keyLevel1 = "credits." + ++level1;
            }
            else
            {
                break;
            }
        }

        yield return new WaitForSeconds(1.8f);
        // The scroll calls OnStopShow on this object when it ends.
        StartCoroutine(_fade.ShowTexts(textGroup, textNames, gameObject, "OnStopShow"));
    }

    public void OnGUI()
    {
        if (_fade != null) { _fade.OnGUI(); }
    }

    // Stop slow Preloader.
    public IEnumerator OnStopShow()
    {
        _isShowProcess = false;

        // If a scene load began during the credits, waits for it to finish first.
        while (_inProgress)
        {
            yield return new WaitForEndOfFrame();
        }

        if (String.IsNullOrEmpty(_lastClip))
        {
            _am.UpdateTheme();
        }
        else
        {
            _am.StartPlay(_lastClip);
        }

        Logger.Log("Select Theme:" + _lastClip);
        StartCoroutine(_fade.FadeOut());
        // FadeOut reaches alpha 0 in about half a second, so it is done before the coroutines are
        // stopped below.
        yield return new WaitForSeconds(0.8f);
        _back.transform.position = _posOut;
        _fade.MakeActiveFade(false);

        // Stops every coroutine on this object, including the credit scroll when a key ended it
        // early.
        StopAllCoroutines();
    }
}

/*
 * The pause menu. Main menu, map and restart each ask for confirmation through the shared
 * MessageWindow. It is set to send GoToMainMenu, GoToMap or OnRestart back to this object. Each
 * confirmed handler stops PauseManager's Update, closes, restores time, tears down the level
 * through ActionMenu, and then loads the target.
 */
using UnityEngine;

public class PauseWindow : UIWindow
{
    private static PauseWindow _instance;

    private GameObject _briefingBack;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        InitText();

        // Each pause window gets its own opaque copy of the scene's backdrop as a child.
        _briefingBack = GameObject.Find("BriefingBack");

        // Make a copy of the object
        _briefingBack = (GameObject)Instantiate(_briefingBack);

        // SetParent
        _briefingBack.transform.parent = transform;
        tk2dSprite briefingBackSprite = _briefingBack.transform.GetComponent<tk2dSprite>();
        briefingBackSprite.colorAlpha = 1;
        Vector3 pos = _briefingBack.transform.localPosition;
        pos.x = 0;
        pos.y = 0;
        pos.z = 1;
        _briefingBack.transform.localPosition = pos;
    }

    public static PauseWindow GetInstance()
    {
        return _instance;
    }

    public void MainMenu()
    {
        MessageWindow quitMessageWindow = MessageWindow.GetInstance();
        quitMessageWindow.text = "warning.4";
        quitMessageWindow.InitText();
        quitMessageWindow.targetObject = gameObject;
        quitMessageWindow.messageName = "GoToMainMenu";
        WindowManager.GetInstance().Open<MessageWindow>(quitMessageWindow);
    }

    public void GoToMainMenu()
    {
        // Disabling the component stops its Update, so Escape cannot reopen the pause window
        // during the transition.
        PauseManager.GetInstance().enabled = false;
        Close();
        // The time scale goes back to 1 before the level is torn down and the next scene loads.
        PauseManager.GetInstance().Unpause();
        ActionMenu.GetInstance().OnDestroyLevel();
        Preloader.GetInstance().ShowMainMenu();
    }

    public void Map()
    {
        MessageWindow quitMessageWindow = MessageWindow.GetInstance();
        quitMessageWindow.text = "warning.5";
        quitMessageWindow.InitText();
        quitMessageWindow.targetObject = gameObject;
        quitMessageWindow.messageName = "GoToMap";
        WindowManager.GetInstance().Open<MessageWindow>(quitMessageWindow);
    }
    
    public void GoToMap()
    {
        PauseManager.GetInstance().enabled = false;
        Close();
        PauseManager.GetInstance().Unpause();
        ActionMenu.GetInstance().OnDestroyLevel();
        Preloader.GetInstance().ShowMap();
    }


    public void Options()
    {
        WindowManager.GetInstance().Open<OptionsWindow>(OptionsWindow.GetInstance());
    }

    public void Restart()
    {
        MessageWindow quitMessageWindow = MessageWindow.GetInstance();
        quitMessageWindow.text = "warning.3";
        quitMessageWindow.InitText();
        quitMessageWindow.targetObject = gameObject;
        quitMessageWindow.messageName = "OnRestart";
        WindowManager.GetInstance().Open<MessageWindow>(quitMessageWindow);
    }

    public void OnRestart()
    {
        PauseManager.GetInstance().enabled = false;
        Close();
        PauseManager.GetInstance().Unpause();
        ActionMenu.GetInstance().OnDestroyLevel();
        // Reloads the scene that is loaded now.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void Resume()
    {
        // Gives control back to SelectionManager, which Pause turned off.
        SelectionManager.GetInstance().PauseControl = true;
        PauseManager.GetInstance().Unpause();
        Close();
    }
}

/*
 * Global pause control kept across scene loads. When enabled, Escape pauses the game by setting
 * the time scale to 0. Pausing also turns off SelectionManager's PauseControl and opens
 * PauseWindow. Unpause restores time and closes the window.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour
{
    private static PauseManager _instance = null;
    private bool _paused = false;

    /// <summary>
    /// Set through MakePauseManagerActive. While it is false, Escape is ignored. This is separate
    /// from the component's enabled property.
    /// </summary>
    private bool _enabled = false;
    

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (!_enabled)
        {
            return;
        }
        // Only pauses when not already paused, so repeated presses don't reopen the window.
        if (!_paused && Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
        }
    }

    public void Pause()
    {
        SelectionManager.GetInstance().PauseControl = false;
        StopTime();
        WindowManager.GetInstance().Open<PauseWindow>(PauseWindow.GetInstance());
    }

    public void StopTime()
    {
        _paused = true;
        Time.timeScale = 0;
    }

    public void StartTime()
    {
        _paused = false;
        Time.timeScale = 1;
    }

    public void Unpause()
    {
        StartTime();
        WindowManager.GetInstance().Close<PauseWindow>(PauseWindow.GetInstance());
    }

    public bool IsPouse()
    {
        return _paused;
    }

    public static PauseManager GetInstance()
    {
        return _instance;
    }

    public void MakePauseManagerActive(bool state)
    {
        // Writes to the singleton rather than to this instance.
        _instance._enabled = state;
    }

    public bool IsEnabled()
    {
        return _instance._enabled;
    }
}

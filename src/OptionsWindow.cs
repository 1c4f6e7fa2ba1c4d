/*
 * The options dialog. Sliders and checkboxes write into the current or default profile and
 * AudioManager as they change, so the effect is heard at once. Save closes without reverting and
 * then stores the control values, including copies in SlaiderMuzicValue/SlaiderSoundValue. Close
 * restores those stored values to the profile and controls. InitSettings reloads everything at
 * Start and each InitWindow.
 */
using UnityEngine;

public class OptionsWindow : UIWindow
{
    private static OptionsWindow _instance = null;

    private UISlider _musicValue;
    private UISlider _soundValue;

    private UICheckbox _isFullScreen;
    private UICheckbox _isMute;
    private UICheckbox _isGameCursor;

    private GameObject _briefingBack=null;

    /// <summary>
    /// Set only when a profile was found, and Close reverts only after that.
    /// </summary>
    private bool isInit = false;

    private Profile _currentProfile;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        InitText();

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

        InitSettings();
    }

    private void InitComponents()
    {
        _isMute = transform.FindChild("Mute").gameObject.GetComponent<UICheckbox>();
        _isFullScreen = transform.FindChild("FullScreen").gameObject.GetComponent<UICheckbox>();
        _musicValue = transform.FindChild("Music").gameObject.GetComponent<UISlider>();
        _soundValue = transform.FindChild("Sound").gameObject.GetComponent<UISlider>();
        _isGameCursor = transform.FindChild("GameCursor").gameObject.GetComponent<UICheckbox>();
    }

    /// <summary>
    /// Both slider handlers copy both sliders and clear mute, so moving either slider unmutes the
    /// sound.
    /// </summary>
    public void OnSliderSChange()
    {
        _currentProfile.SoundValue = _soundValue.Value;
        _currentProfile.MusicVolume = _musicValue.Value;
        _isMute.State = false;
        _currentProfile.IsMuteSound = false;
        AudioManager.GetInstance().UpdateSettings(_currentProfile);
    }

    public void OnSliderMChange()
    {
        _currentProfile.SoundValue = _soundValue.Value;
        _currentProfile.MusicVolume = _musicValue.Value;
        _isMute.State = false;
        _currentProfile.IsMuteSound = false;
        AudioManager.GetInstance().UpdateSettings(_currentProfile);
    }

    /// <summary>
    /// The argument is ignored, and the checkbox's current state decides the cursor.
    /// </summary>
    public void OnCursorSwitch(bool state)
    {
        Util.SelectCursor(_isGameCursor.State);
    }

    /// <summary>
    /// Muting zeroes both volumes on the profile and keeps the slider positions. Unmuting restores
    /// the volumes from the sliders.
    /// </summary>
    public void OnMuteSwitch(bool state)
    {
        if (state == true)
        {
            _currentProfile.MusicVolume = 0;
            _currentProfile.SoundValue = 0;
            _currentProfile.IsMuteSound = true;
            AudioManager.GetInstance().UpdateSettings(_currentProfile);
        }
        else
        {
            _currentProfile.SoundValue = _soundValue.Value;
            _currentProfile.MusicVolume = _musicValue.Value;
            _currentProfile.IsMuteSound = false;
            AudioManager.GetInstance().UpdateSettings(_currentProfile);
        }
    }

    /// <summary>
    /// The components are looked up before the profile values are copied into them. Full screen is
    /// read from the live screen state rather than the profile.
    /// </summary>
    private void InitSettings()
    {
        InitComponents();

        _currentProfile = GetCurrentProfile();

        if (_currentProfile != null)
        {
            _isFullScreen.State = Screen.fullScreen;
            _isMute.State = _currentProfile.IsMuteSound;
            _musicValue.Value = _currentProfile.SlaiderMuzicValue;
            _soundValue.Value = _currentProfile.SlaiderSoundValue;
            _isFullScreen.Enable = Util.AccessFullScreen;
            _isGameCursor.State = _currentProfile.IsGameCursor;
            isInit = true;
        }
    }

    public void UpdateSettings()
    {
    }

    public static OptionsWindow GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// base.Close is called so that the revert in Close is skipped. The current control values are
    /// then saved.
    /// </summary>
    public override void Save()
    {
        base.Close();
        SaveMusicVolumSettings();
    }

    public override void Close()
    {
        if (_currentProfile != null && isInit)
        {
            // Recover default settings
            _currentProfile.MusicVolume = _currentProfile.SlaiderMuzicValue;
            _currentProfile.SoundValue = _currentProfile.SlaiderSoundValue;
            _musicValue.Value = _currentProfile.SlaiderMuzicValue;
            _soundValue.Value = _currentProfile.SlaiderSoundValue;
            _isFullScreen.State = _currentProfile.IsFullScreen;
            _isMute.State = _currentProfile.IsMuteSound;
            _isGameCursor.State = _currentProfile.IsGameCursor;
            // Reapplies the restored mute and cursor states to AudioManager and the cursor.
            OnMuteSwitch(_isMute.State);
            OnCursorSwitch(_isGameCursor.State);
        }
        base.Close();
    }

    public void SaveMusicVolumSettings()
    {
        _currentProfile.IsFullScreen = _isFullScreen.State;
        _currentProfile.IsMuteSound = _isMute.State;
        _currentProfile.MusicVolume = _musicValue.Value;
        _currentProfile.SoundValue = _soundValue.Value;
        // The slider fields keep the values that Close later restores.
        _currentProfile.SlaiderMuzicValue = _currentProfile.MusicVolume;
        _currentProfile.SlaiderSoundValue = _currentProfile.SoundValue;
        _currentProfile.IsGameCursor = _isGameCursor.State;
        ProfileSystem.GetInstance().UpdateProfile(_currentProfile);
        Util.SetScreenResolution(_isFullScreen.State);
        Util.SelectCursor(_currentProfile.IsGameCursor);
    }

    public override void InitWindow()
    {
        base.InitWindow();
        InitSettings();

        UpdateSettings();
    }

    private static Profile GetCurrentProfile()
    {
        return ProfileSystem.GetInstance().GetCurrentOrDefaultProfile();
    }
}

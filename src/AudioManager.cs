using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays the loaded scene's music theme on its own AudioSource and named sounds on one child
/// AudioSource each, all loaded by name from Resources, at the volumes of the last profile given.
/// Part of the Managers object, so it survives scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private const string MusicFolder = "Music/";
    private const string SoundsFolder = "Sounds/";

    private static AudioManager _instance;

    private AudioSource _music;
    private readonly Dictionary<string, AudioSource> _sounds = new Dictionary<string, AudioSource>();

    private string _currentClip = string.Empty;

    private float _soundVolume = 1f;
    private bool _mute;

    /// <summary>
    /// The name of the theme last started, empty before any.
    /// </summary>
    public string CurrentClip
    {
        get { return _currentClip; }
    }

    /// <summary>
    /// Starts at the settings of the current profile, or of the default one while none is current.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        _music = GetComponent<AudioSource>();
        UpdateSettings(ProfileSystem.GetInstance().GetCurrentOrDefaultProfile());
    }

    /// <summary>
    /// Switched off by Managers.SetActiveAudioManager: everything stops, and the theme starts again
    /// when it is switched back on.
    /// </summary>
    private void OnDisable()
    {
        _music.Stop();
        foreach (var sound in _sounds.Values)
        {
            sound.Stop();
        }
    }

    private void OnEnable()
    {
        if (_music.clip != null)
        {
            _music.Play();
        }
    }

    public static AudioManager GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Plays the theme named by the scene's MusicTheme object. The music goes on untouched when the
    /// scene names none, or names the theme already playing.
    /// </summary>
    public void UpdateTheme()
    {
        var musicTheme = (MusicTheme) FindObjectOfType(typeof(MusicTheme));
        if (musicTheme == null || string.IsNullOrEmpty(musicTheme.theme))
        {
            return;
        }
        if (musicTheme.theme.Equals(_currentClip) && _music.isPlaying)
        {
            return;
        }
        StartPlay(musicTheme.theme);
    }

    /// <summary>
    /// Loops the named clip from the Music folder in place of the current theme. While the manager
    /// is switched off the clip only waits for OnEnable, as a sound source on an inactive object
    /// stays silent.
    /// </summary>
    public void StartPlay(string clipName)
    {
        _currentClip = clipName;
        _music.Stop();
        _music.clip = Resources.Load(MusicFolder + clipName) as AudioClip;
        if (_music.clip == null)
        {
            Logger.LogWarning("Music " + clipName + " not found");
            return;
        }
        if (gameObject.active)
        {
            _music.Play();
        }
    }

    /// <summary>
    /// Plays the named clip from the Sounds folder once, from its start. A missing clip plays
    /// nothing, and neither does a switched off manager.
    /// </summary>
    public void PlaySound(string soundName)
    {
        var sound = GetSound(soundName);
        if (sound.clip == null)
        {
            Logger.Log("Sound " + soundName + " not found");
            return;
        }
        if (gameObject.active)
        {
            sound.Play();
        }
    }

    public void StopSound(string soundName)
    {
        AudioSource sound;
        if (_sounds.TryGetValue(soundName, out sound))
        {
            sound.Stop();
        }
    }

    /// <summary>
    /// Music plays at MusicVolume, sounds at SoundValue; IsMuteSound mutes both.
    /// </summary>
    public void UpdateSettings(Profile profile)
    {
        _soundVolume = profile.SoundValue;
        _mute = profile.IsMuteSound;

        _music.volume = profile.MusicVolume;
        _music.mute = _mute;
        foreach (var sound in _sounds.Values)
        {
            sound.volume = _soundVolume;
            sound.mute = _mute;
        }
        Logger.Log("== Audio settings == music=" + profile.MusicVolume + " sound=" + _soundVolume + " mute=" + _mute);
    }

    /// <summary>
    /// Called when a profile becomes the current one; its settings take over as in UpdateSettings.
    /// </summary>
    public void ApplySettings(Profile profile)
    {
        UpdateSettings(profile);
    }

    /// <summary>
    /// Each sound gets its own child object and AudioSource the first time it is asked for, so
    /// StopSound can stop it by name.
    /// </summary>
    private AudioSource GetSound(string soundName)
    {
        AudioSource sound;
        if (!_sounds.TryGetValue(soundName, out sound))
        {
            var soundObject = new GameObject(soundName);
            soundObject.transform.parent = transform;
            sound = soundObject.AddComponent<AudioSource>();
            sound.playOnAwake = false;
            sound.loop = false;
            sound.clip = Resources.Load(SoundsFolder + soundName) as AudioClip;
            sound.volume = _soundVolume;
            sound.mute = _mute;
            _sounds.Add(soundName, sound);
        }
        return sound;
    }
}

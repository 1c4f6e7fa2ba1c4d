/*
 * Stores one player profile, its settings and a list of per-level records for XML serialization
 * through ProfileContainer. Fields marked XmlAttribute are saved, while the private global and
 * cheat flags live only at runtime, since XmlSerializer writes only public members.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

#endregion

#region [Profile]

[XmlRoot("Profile")]
public class Profile
{
    #region [Fields]

    [XmlAttribute("current")] public bool IsCurrent;

    [XmlAttribute("name")] public string Name;

    [XmlAttribute("comicsWatched")] public bool IsComicsWatched;

    [XmlAttribute("fullScreen")] public bool IsFullScreen;

    [XmlAttribute("muteSound")] public bool IsMuteSound;

    [XmlAttribute("gameCursor")] public bool IsGameCursor;

    [XmlAttribute("musicVolume")] public float MusicVolume;

    [XmlAttribute("soundValue")] public float SoundValue;

    [XmlAttribute("slaiderMusicValue")] public float SlaiderMuzicValue;

    [XmlAttribute("slaiderSoundValue")] public float SlaiderSoundValue;

    private bool _isGlobal;

    private bool _isCheatEnabled;

    [XmlAttribute("tutorialMode")] public string TutorialMode = "none";

    /// <summary>
    /// Starts with room for 60 entries; no limit is enforced.
    /// </summary>
    [XmlArray("levelInfos"),XmlArrayItem("LevelInfo")]
    public List<LevelInfo> _levelInfos = new List<LevelInfo>(60);
    #endregion

    public void SetGlobal(bool stat)
    {
        _isGlobal = stat;
    }

    public bool IsGlobal()
    {
        return _isGlobal;
    }

    /// <summary>
    /// Returns the first entry whose name equals levelName exactly, or null if none does.
    /// </summary>
    public LevelInfo GetLevelInfo(string levelName)
    {
        return _levelInfos.FirstOrDefault(levelInfo => levelInfo.LevelName.Equals(levelName));
    }

    /// <summary>
    /// Appends without checking for an existing entry of the same name, so GetLevelInfo still
    /// returns the earlier one.
    /// </summary>
    public void AddLevelInfo(LevelInfo info)
    {
        _levelInfos.Add(info);
    }

    public bool IsCheatEnabled()
    {
        return _isCheatEnabled;
    }

    public void SetCheatEnabled(bool flag)
    {
        _isCheatEnabled = flag;
    }
}

#endregion

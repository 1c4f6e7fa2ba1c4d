/*
 * Keeps all player profiles in one container that is loaded from and saved to an XML file under
 * the user's application data folder. GetInstance finds or creates the single instance, and the
 * path that creates it from the prefab reads the file. Every mutating method then writes the whole
 * container back with Save. The container also carries shared settings, which seed new profiles,
 * back the default global profile and receive updates for global or unknown profiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ProfileSystem : MonoBehaviour {
  private static ProfileSystem _instance;
  /// <summary>
  /// Static, so the loaded container is shared by every instance and outlives scene loads.
  /// </summary>
  private static ProfileContainer _profileContainer;
  private static string _profilePath;

  private void Awake() {
    //create folder if it is not exist
    _profilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DalvetraEntertainment");
    // Three nested folders are built in turn, each created if absent, and the final path is
    // profiles.xml inside the innermost one.
    if (!Directory.Exists(_profilePath)) {
      Directory.CreateDirectory(_profilePath);
    }
    _profilePath = Path.Combine(_profilePath, "GarsaTra Entertainment");
    if (!Directory.Exists(_profilePath)) {
      Directory.CreateDirectory(_profilePath);
    }
    _profilePath = Path.Combine(_profilePath, "Dragon Crossroads");
    if (!Directory.Exists(_profilePath)) {
      Directory.CreateDirectory(_profilePath);
    }
    //assign profile path
    _profilePath = Path.Combine(_profilePath, "profiles.xml");
  }

  private void Start() {
  }

  private static void ReadProfiles() {
    Logger.Log("Path=" + _profilePath);
    // A missing file is first written out as an empty container, so the Load below reads an
    // existing file.
    if (!File.Exists(_profilePath)) {
      //There is no config so we have to create a new one
      new ProfileContainer().Save(_profilePath);
    }
    _profileContainer = ProfileContainer.Load(_profilePath);
    Logger.Log("=Read Profiles=");
  }

  public Profile GetCurrentProfile() {
    return _profileContainer.GetCurrentProfile();
  }

  public Profile GetCurrentOrDefaultProfile() {
    // When no profile is active, a fresh global profile built from the shared settings is returned
    // instead.
    return _profileContainer.GetCurrentProfile() ?? GetDefaultProfile();
  }

  public static ProfileSystem GetInstance() {
    if (_instance == null) {
      _instance = (ProfileSystem)FindObjectOfType(typeof(ProfileSystem));
      if (_instance == null) {
        // Instantiate runs the new object's Awake at once, so _profilePath is set before
        // ReadProfiles uses it.
        _instance = ((GameObject)Instantiate(Resources.Load("Profile/ProfileSystem"), Vector3.zero, Quaternion.identity)).GetComponent<ProfileSystem>();
        DontDestroyOnLoad(_instance);
        // Profiles are read only on this branch; an instance already in the scene uses the static
        // container as it stands.
        ReadProfiles();
      }
    }
    return _instance;
  }

  public void AddProfile(string profileName) {
    // Empty names, and names already present, are ignored without saving.
    if (string.IsNullOrEmpty(profileName)) {
      return;
    }
    if (_profileContainer.GetProfileByName(profileName) != null) {
      return;
    }
    var newProfile = new Profile();
    newProfile.Name = profileName;
    // A new profile inherits the shared settings, is made active and is saved at once.
    newProfile.IsGameCursor = _profileContainer.IsGameCursor;
    newProfile.IsMuteSound = _profileContainer.IsMuteSound;
    newProfile.IsFullScreen = _profileContainer.IsFullScreen;
    newProfile.MusicVolume = _profileContainer.MusicVolume;
    newProfile.SlaiderMuzicValue = _profileContainer.SlaiderMuzicValue;
    newProfile.SoundValue = _profileContainer.SoundValue;
    newProfile.SlaiderSoundValue = _profileContainer.SlaiderSoundValue;
    _profileContainer.Profiles.Add(newProfile);
    _profileContainer.MakeActive(newProfile);
    Save();
    Logger.Log("Profile " + profileName + " added");
  }

  public void MakeActive(string profileName) {
    if (string.IsNullOrEmpty(profileName)) {
      return;
    }
    _profileContainer.MakeActive(profileName);
    Save();
  }

  public void Save() {
    _profileContainer.Save(_profilePath);
  }

  public List<Profile> GetProfiles() {
    return _profileContainer.Profiles;
  }

  public void Remove(string profileName) {
    if (string.IsNullOrEmpty(profileName)) {
      return;
    }
    _profileContainer.Remove(profileName);
    Save();
  }

  public string GetNextProfileName() {
    // Returns the first profile's name, or null when the list is empty.
    var profile = GetProfiles().Count > 0 ? GetProfiles()[0] : null;
    return profile != null ? profile.Name : null;
  }

  /// <summary>
  /// Сохраняет результаты прохождения уровня и текущее состояние туториала для определенного профиля.
  /// </summary>
  public void SaveProgress(Profile currentProfile, string levelName, float levelTime, ActionMenu.RegDisabledTutorial reg) {
    if (currentProfile == null || string.IsNullOrEmpty(levelName)) {
      return;
    }
    var levelInfo = currentProfile.GetLevelInfo(levelName);
    if (levelInfo == null) {
      levelInfo = new LevelInfo();
      levelInfo.LevelName = levelName;
      currentProfile.AddLevelInfo(levelInfo);
    }
    // A value of -1 means there is no time to record. A stored BestTime of zero or less counts as
    // unset: stored 0 with 75 saves 75, stored 80 with 75 saves 75, stored 70 with 75 keeps 70.
    if (levelTime != -1) {
      float savedTime = levelInfo.BestTime;
        float bestTime = savedTime > 0 ? Math.Min(savedTime, levelTime) : levelTime;
        levelInfo.BestTime = bestTime;
      Logger.Log("== SAVING THE PROGRESS == levelTime=" + levelTime);
    }
    var tutManager = TutorialManager.GetInstance();
    // The tutorial mode is written only while a TutorialManager instance exists.
    if (tutManager != null) {
      currentProfile.TutorialMode = reg.ToString();
      Logger.Log("== SAVING THE PROGRESS == Tutorial Mode=" + reg);
    }

    Save();
  }

  /// <summary>
  /// Возвращает лучшое время прохождения текущего уровня для текущего профиля.
  /// </summary>
  public LevelInfo GetSavedLevelInfo() {
    // Every overload resolves to the profile-name, level-name and flag form, using the current
    // profile and the loaded scene by default.
    return GetSavedLevelInfo(GetCurrentProfile().Name, Application.loadedLevelName, false);
  }

  public LevelInfo GetSavedLevelInfo(bool TutorialOnly) {
    Logger.Log("GetCurrentProfile():" + GetCurrentProfile());
    return GetSavedLevelInfo(GetCurrentProfile().Name, Application.loadedLevelName, TutorialOnly);
  }

  public LevelInfo GetSavedLevelInfo(string profileName, string levelName) {
    return GetSavedLevelInfo(profileName, levelName, false);
  }

  public LevelInfo GetSavedLevelInfo(string profileName, string levelName, bool TutorialOnly) {
    // The profile is looked up by name, so names act as keys; AddProfile keeps them unique by
    // rejecting duplicates.
    var profile = _profileContainer.GetProfileByName(profileName);
    var levelInfo = profile.GetLevelInfo(levelName);
    return levelInfo;
  }

  public void UpdateProfile(Profile currentProfile) {
    // Only a null profile or a nameless non-global one is rejected; a global profile passes even
    // without a name.
    if (currentProfile == null || (string.IsNullOrEmpty(currentProfile.Name) && !currentProfile.IsGlobal())) {
      return;
    }
    var profile = _profileContainer.GetProfileByName(currentProfile.Name);
    // A matching non-global profile takes the incoming settings, including IsComicsWatched. A
    // global profile, or one with no match, updates the shared settings instead, where
    // IsComicsWatched is not copied.
    if (profile != null && !profile.IsGlobal()) {
      profile.Name = currentProfile.Name;
      profile.IsFullScreen = currentProfile.IsFullScreen;
      profile.IsComicsWatched = currentProfile.IsComicsWatched;
      profile.IsMuteSound = currentProfile.IsMuteSound;
      profile.MusicVolume = currentProfile.MusicVolume;
      profile.SoundValue = currentProfile.SoundValue;
      profile.SlaiderSoundValue = currentProfile.SlaiderSoundValue;
      profile.SlaiderMuzicValue = currentProfile.SlaiderMuzicValue;
      profile.IsGameCursor = currentProfile.IsGameCursor;
    } else {
      _profileContainer.IsFullScreen = currentProfile.IsFullScreen;
      _profileContainer.IsMuteSound = currentProfile.IsMuteSound;
      _profileContainer.MusicVolume = currentProfile.MusicVolume;
      _profileContainer.SoundValue = currentProfile.SoundValue;
      _profileContainer.SlaiderSoundValue = currentProfile.SlaiderSoundValue;
      _profileContainer.SlaiderMuzicValue = currentProfile.SlaiderMuzicValue;
      _profileContainer.IsGameCursor = currentProfile.IsGameCursor;
    }
    Save();
    Logger.Log("== Profile " + currentProfile.Name + " has been updated with " + currentProfile.IsFullScreen + " mv=" + currentProfile.MusicVolume);
  }

  public void SaveTutorialMode(Profile currentProfile, ActionMenu.RegDisabledTutorial regDisabled) {
    // Stores the enum's name as text and saves immediately.
    currentProfile.TutorialMode = regDisabled.ToString();
    Save();
  }

  public ProfileContainer GetProfileContainer() {
    return _profileContainer;
  }

  public Profile GetDefaultProfile() {
    // A new global profile is built on each call and is not added to the profile list; passing it
    // to UpdateProfile writes its settings into the shared ones.
    var profile = new Profile();
    profile.SetGlobal(true);
    profile.IsMuteSound = _profileContainer.IsMuteSound;
    profile.IsFullScreen = _profileContainer.IsFullScreen;
    profile.MusicVolume = _profileContainer.MusicVolume;
    profile.SoundValue = _profileContainer.SoundValue;
    profile.SlaiderMuzicValue = _profileContainer.SlaiderMuzicValue;
    profile.SlaiderSoundValue = _profileContainer.SlaiderSoundValue;
    profile.IsGameCursor = _profileContainer.IsGameCursor;
    return profile;
  }
}

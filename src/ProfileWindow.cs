/*
 * Lists profiles as generated buttons in two columns of up to three, and tracks the highlighted
 * name in _profileName until the window closes. Open starts from the active profile. Clicking a
 * button sends ChangeProfile with that profile's name, and Close makes the highlighted profile
 * active and clears the buttons. Create opens the name-entry window, and removal goes through a
 * confirmation message that calls OnRemove.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProfileWindow : UIWindow {
  private const string DownButtonSprite = "button2";
  private const string UpButtonSprite = "button2_inactive";
  private static ProfileWindow _instance;
  public string InputTitle;
  private GameObject _profileButtonsContainer;
  private GameObject _createButton;
  private GameObject _briefingBack;
  private GameObject _removeButton;
  private string _profileName = string.Empty;

  private void Awake() {
    _instance = this;
  }

  private void Start() {
    _instance.InitText();
    //get reference to new profile button
    _createButton = transform.Find("ButtonCreate").gameObject;
    // Clones the scene's BriefingBack sprite as an opaque backdrop, parented to this window at the
    // local origin with z set to 1.
    _briefingBack = GameObject.Find("BriefingBack");
    _briefingBack = (GameObject)Instantiate(_briefingBack);
    _briefingBack.transform.parent = transform;
    var sprite = _briefingBack.transform.GetComponent<tk2dSprite>();
    sprite.colorAlpha = 1f;
    var pos = _briefingBack.transform.localPosition;
    pos.x = 0;
    pos.y = 0;
    pos.z = 1;
    _briefingBack.transform.localPosition = pos;
  }

  /// <summary>
  /// Overrides the base InitText and adds initialization of the "InputTitle"!
  /// </summary>
  public override void InitText() {
    base.InitText();
    // The title is found by object name across the scene and skipped if absent; InputTitle is used
    // as a localization key.
    GameObject inputTitle = GameObject.Find("inputTitle");
    if (inputTitle != null) {
      tk2dTextMesh label = inputTitle.GetComponent<tk2dTextMesh>();
      label.text = LocalizationManager.GetInstance().Get(InputTitle);
      label.Commit();
    }
  }

  public override void Close() {
    // An empty or null name, as after removing the last profile, leaves the active profile
    // unchanged.
    ProfileSystem.GetInstance().MakeActive(_profileName);
    if (MainScreen.GetInstance() != null) {
      MainScreen.GetInstance().ShowCurrentProfile();
    }
    base.Close();
    // The buttons are rebuilt on the next Open.
    RemoveAllProfileButtons();
  }

  public override void Open() {
    base.Open();
    if (ProfileSystem.GetInstance().GetCurrentProfile() != null) {
      _profileName = ProfileSystem.GetInstance().GetCurrentProfile().Name;
    }
    UpdateProfileList();
  }

  public void CreateWindow() {
    WindowManager.GetInstance().Open(ProfileCreateWindow.GetInstance());
  }

  public static ProfileWindow GetInstance() {
    return _instance;
  }

  public void ChangeProfile(string profileName) {
    _profileName = profileName;
    UpdateProfileList();
  }

  public void Remove() {
    var m = MessageWindow.GetInstance();
    m.text = "warning.2";
    m.InitText();
    m.targetObject = gameObject;
    // The confirmation window is pointed at this object's OnRemove method by name.
    m.messageName = "OnRemove";
    WindowManager.GetInstance().Open<MessageWindow>(m);
  }

  public void OnRemove() {
    Logger.Log("Remove " + _profileName);
    ProfileSystem.GetInstance().Remove(_profileName);
    // Selection moves to the first remaining profile, or to null when none remain.
    _profileName = ProfileSystem.GetInstance().GetNextProfileName();
    UpdateProfileList();
  }

  private GameObject GetProfilesButtonsContainer() {
    if (_profileButtonsContainer == null) {
      _profileButtonsContainer = GameObject.Find("ProfileButtonsContainer");
    }
    return _profileButtonsContainer;
  }

  /// <summary>
  /// Falls back to finding the child named ButtonCreate when the reference from Start is missing.
  /// </summary>
  private GameObject GetCreateButton() {
    if (_createButton == null) {
      var button = transform.FindChild("ButtonCreate");
      if (button != null) {
        _createButton = button.gameObject;
      }
    }
    return _createButton;
  }

  private GameObject GetRemoveButton() {
    if (_removeButton == null) {
      var button = transform.FindChild("ButtonRemove");
      if (button != null) {
        _removeButton = button.gameObject;
      }
    }
    return _removeButton;
  }

  private void RemoveAllProfileButtons() {
    // Destroy takes effect at the end of the frame, so removing children while iterating the
    // transform does not disturb the loop; the old buttons are still present in the frame in which
    // they are rebuilt.
    if (_profileButtonsContainer == null) {
      return;
    }
    foreach (Transform child in _profileButtonsContainer.transform) {
      Destroy(child.gameObject);
    }
  }

  public void UpdateProfileList() {
    _profileButtonsContainer = GetProfilesButtonsContainer();
    if (_profileButtonsContainer == null) {
      return;
    }
    //remove all profile buttons
    RemoveAllProfileButtons();
    List<Profile> profiles = ProfileSystem.GetInstance().GetProfiles();
    int count = 0;
    float y = 60;

    //lock or unlock create button
    MakeCreateButtonActive(profiles.Count < 6);
    //lock or unlock remove button
    MakeRemoveButtonActive(profiles.Count > 0);
    //collapse or expand list with profiles
    var containerPos = _profileButtonsContainer.transform.localPosition;
    // With three or fewer profiles only the left column is used, and the container shifts right by
    // 100.
    containerPos.x = profiles.Count <= 3 ? 100 : 0;
    _profileButtonsContainer.transform.localPosition = containerPos;
    foreach (Profile profile in profiles) {
      var newButton = (GameObject)Instantiate(Init.ButtonPrefab);
      //change the sprite
      var sprite = newButton.GetComponent<tk2dSprite>();
      sprite.spriteId = sprite.GetSpriteIdByName(profile.Name.Equals(_profileName) ? DownButtonSprite : UpButtonSprite);
      //set the scale
      newButton.transform.localScale = new Vector3(0.8f, 0.8f, 1);
      var uiButton = newButton.GetComponent<tk2dButton>();
      var textMesh = newButton.transform.FindChild("text").GetComponent<tk2dTextMesh>();
      textMesh.transform.localScale = new Vector3(1.4f, 1, 1);
      textMesh.scale = new Vector3(0.5f, 1, 1);
      uiButton.buttonDownSprite = DownButtonSprite;
      uiButton.buttonUpSprite = UpButtonSprite;
      uiButton.buttonPressedSprite = DownButtonSprite;
      uiButton.updateOnPause = true;

      newButton.transform.parent = _profileButtonsContainer.transform;
      var localPosition = newButton.transform.localPosition;
			// The first three buttons go in the left column and later ones in the right, with rows
			// repeating every three at 60 units apart. For example, the fifth button (count 4)
			// sits at x 122, y 1 - 60 = -59.
			localPosition.x = count < 3 ? -84.53546f : 122f;
      localPosition.y = 0 - y * (count % 3) + 1;
      localPosition.z = -1;

      newButton.transform.localPosition = localPosition;

      //init the key to localize text
      UIButton uibutton = newButton.GetComponent<UIButton>();
      uibutton.Key = profile.Name;
      //setup a message listener
      var button4click = newButton.GetComponent<tk2dButton>();
      button4click.targetObject = gameObject;
      button4click.messageName = "ChangeProfile";
      // Clicking sends ChangeProfile with this name, which re-highlights and rebuilds the list
      // while the window stays open.
      button4click.messageData = profile.Name;

      count++;
    }
  }

  private void MakeCreateButtonActive(bool flag) {
    if (GetCreateButton() != null) {
      GetCreateButton().SetActiveRecursively(flag);
    }
  }

  private void MakeRemoveButtonActive(bool flag) {
    if (GetRemoveButton() != null) {
      GetRemoveButton().SetActiveRecursively(flag);
    }
  }

  public void SetCurrentProfile(string profileName) {
    _profileName = profileName;
  }
}

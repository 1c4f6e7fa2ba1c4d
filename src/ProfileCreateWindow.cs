/*
 * Draws a text field for a new profile name with immediate-mode GUI, and rescales its rectangle
 * and font whenever the screen size changes. Enter or Create validates the name. A valid name is
 * added and made active and the profile window is refreshed; an invalid one closes this window and
 * shows a warning message window. Layout is designed on a 482 by 323 reference size, and CalcRect
 * multiplies base offsets from Start by the screen-to-reference ratio.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class ProfileCreateWindow : UIWindow {
  private const int ProfileNameLength = 10;
  private const float With100 = 482f;
  private const float Height100 = 323f;
  private const string MatchNamePattern = "^[а-яА-Яa-zA-Z0-9]+$";
  private static ProfileCreateWindow _instance;
  private Rect _inputFieldPosition;
  private GameObject _briefingBack;
  private float _x;
  private float _y;
  private float _lableX;
  private float _lableY;
  private float __lableX;
  private float __lableY;
  private float _labelHeight;
  private float _labelLength;
  private bool _setFocus;
  private GUIStyle _style;
  private string _profileName = string.Empty;
  private Regex _regex;
  public float InputWidth = 200;
  public float InputHeight = 40;

  private void Awake() {
    _instance = this;
    _regex = new Regex(MatchNamePattern);
  }

  private void Start() {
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
    // With InputWidth 200 the base offsets are 482/2 - 100 = 141 and 323/2 - 20 = 141.5.
    CalcRectX(With100);
    CalcRectY(Height100);
  }

  public override void Open() {
    base.Open();
    InitText();
  }

  public void OnEnable() {
    _setFocus = false;
  }

  private void CalcRect(bool onGui) {
    var screenW = Screen.width;
    var screenH = Screen.height;

    // _x and _y cache the last screen size, so the rectangle is rebuilt only after a resize; both
    // start at zero, which forces the first computation.
    if (screenH == _y && screenW == _x) {
      //no need to calculate
      return;
    }
    if (screenW != _x) {
      _x = screenW;
      ScaleX(screenW/With100);
    }
    _y = screenH;

    ScaleY(screenH/Height100, onGui);

    _inputFieldPosition = new Rect(_lableX, _lableY, _labelLength, _labelHeight);
  }

  private void ScaleX(float scale) {
    _lableX = __lableX*scale;
    _labelLength = InputWidth*scale;
  }

  private void ScaleY(float scale, bool onGui) {
    if (onGui) {
      // For example, scale 1 gives 12, lowered to 11; scale 0.5 gives 6, lowered to 5 and then 4;
      // scale 1.5 gives 18, unchanged.
      _style.fontSize = Mathf.RoundToInt(12*scale);
      if (_style.fontSize < 15) {
        _style.fontSize -= 1;
      }
      if (_style.fontSize < 7) {
        _style.fontSize -= 1;
      }
    }

    _lableY = __lableY*scale;
    _labelHeight = InputHeight*scale;
  }

  private void CalcRectX(float w) {
    __lableX = w/2 - InputWidth/2;
  }

  private void CalcRectY(float w) {
    __lableY = w/2 - 20;
  }

  private void OnGUI() {
    if (!_setFocus) {
      // GUIStyle is a reference type, so _style is the skin's own text field style and the font
      // size set in ScaleY changes that shared style.
      _style = GUI.skin.textField;
    }
    CalcRect(true);
    GUI.SetNextControlName("TextField");
    _profileName = GUI.TextField(_inputFieldPosition, _profileName, ProfileNameLength, _style);
    // A newline in the field is taken as submission; it is stripped before Create runs.
    if (_profileName.Contains("\n")) {
      _profileName = _profileName.Replace("\n", string.Empty);
      Create();
    }
    if (!_setFocus) {
      // Focus is requested once per enable, since OnEnable clears _setFocus.
      GUI.FocusControl("TextField");
      _setFocus = true;
    }
  }

  public void Create() {
    Logger.Log("Create =" + _profileName);
    if (string.IsNullOrEmpty(_profileName)) {
      return;
    }
    _profileName = _profileName.Trim();
    // After trimming, names over ten characters or with anything besides Latin or Cyrillic letters
    // and digits, spaces included, are rejected.
    if (_profileName.Length > ProfileNameLength || !_regex.IsMatch(_profileName)) {
      var windowManager = WindowManager.GetInstance();
      var m = MessageWindow.GetInstance();
      m.text = "warning.6";
      m.isMessage = true;
      m.InitText();
      m.targetObject = ProfileWindow.GetInstance().gameObject;
      m.messageName = "CreateWindow";
      Close();
      windowManager.Open<MessageWindow>(m);
      return;
    }
    ProfileSystem.GetInstance().AddProfile(_profileName);
    MainScreen.GetInstance().ShowCurrentProfile();
    ProfileWindow.GetInstance().SetCurrentProfile(_profileName);
    ProfileWindow.GetInstance().UpdateProfileList();
    Close();
  }

  public static ProfileCreateWindow GetInstance() {
    return _instance;
  }
}

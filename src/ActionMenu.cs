/*
 * Shows the level's medal countdown and the tutorial switch in the in-game menu. Start reads the
 * gold and silver times from the level config and derives the bronze total, then sizes three
 * overlapping bars and two mini medals. After that, each UpdateLevelTime call with the elapsed
 * time shrinks the current bar, moves on once its limit passes, steps back if the time drops below
 * the previous limit, and blinks near a limit. The tutorial regime cycles through SwitchTutorial,
 * is pushed to the tutorial manager and button text by its property setter, and is saved to the
 * profile by OnDestroyLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionMenu : MonoBehaviour 
{
	/// <summary>
	/// None leaves the tutorial on, EndLevel turns it off until OnNewLevel, and EndGame keeps it
	/// off across levels.
	/// </summary>
	public enum RegDisabledTutorial {
		EndGame = 0,
		EndLevel = 1,
		None = 2
	};

	/// <summary>
	/// Seconds before a medal's limit at which its bar starts blinking; with a gold time of 250 and
	/// a total of 650, gold blinks once the elapsed fraction passes (250 - 30) / 650, about 0.338.
	/// </summary>
	public float timeoutAnimation = 30.0f;
	
	/// <summary>
	/// Indices into _time, _to, _medalId and _progresses for the three bars; the mini medal for bar
	/// i sits at i + 3.
	/// </summary>
	private const int GOLD = 0;
	private const int SILVER = 1;
	private const int BRONZE = 2;

	/// <summary>
	/// Indices of the gold and silver mini medals in _progresses; bronze has none, so code guards i
	/// + 3 &lt; 5.
	/// </summary>
	private const int MEDAL_G = 3;
	private const int MEDAL_S = 4;
	
	/// <summary>
	/// Index in _time of the elapsed time past which UpdateLevelTime returns at once.
	/// </summary>
	const int STOP_MONITOR = 3;
	
	private static ActionMenu _instance;
	/// <summary>
	/// Three bars followed by two mini medals; entries stay null for children that are not found.
	/// </summary>
	private tk2dSprite[]  _progresses;	
	/// <summary>
	/// Gold limit, silver limit, bronze total (their sum) and the stop limit, in seconds.
	/// </summary>
	private float[]     _time;
	/// <summary>
	/// For each bar, the fraction of the total time at which it begins, so its full scale is 1
	/// minus this value.
	/// </summary>
	private float[]     _to;
	/// <summary>
	/// Index of the bar now counting down; it only moves between GOLD and BRONZE.
	/// </summary>
	private int			_curProrgress;
	/// <summary>
	/// Fraction of the total time past which the current bar blinks; float.MaxValue on bronze, so
	/// bronze never blinks.
	/// </summary>
	private float		_critTime;
	
	/// <summary>
	/// Sprite ids of the three medal sprites, looked up on the gold mini medal; left at zero if
	/// that medal is missing.
	/// </summary>
	private int[]   _medalId;
	
	private TutorialManager _tInstance = null;
	
	private tk2dSprite _button;
	
	private static Dictionary<string, int> cc;
	
	private tk2dTextMesh _text;
	
	private RegDisabledTutorial _regDisabled = RegDisabledTutorial.None;
	
	/// <summary>
	/// Registering in Awake lets other components reach this menu from their own Start.
	/// </summary>
	void Awake() {
		_instance = this;
	}
	
	void Start() {
		_time = new float[4];
		_to = new float[3];
		_medalId = new int[3];
		_progresses = new tk2dSprite[5];
		
		Transform[] t = new Transform[5];
		t[0] = this.transform.FindChild("Progress_gold");
		t[1] = this.transform.FindChild("Progress_silver");
		t[2] = this.transform.FindChild("Progress_bronze");
		t[3] = this.transform.FindChild("medal_mini_gold");
		t[4] = this.transform.FindChild("medal_mini_silver");
		

		
		for(int i=0; i<5; i++) 
		{
			if (t[i] != null) {
				_progresses[i] = t[i].gameObject.GetComponent<tk2dSprite>();
			} else {
				Logger.LogWarning("ActionMenu.Start(): _progresses[" + i + "] = null (is missing) " + 
					"(index = 0 for gold, 1 for silver,2 for bronze progress bar.");
			}
		}

		// Without a config for the loaded level, fixed default times are used.
		LevelConfig config = ConfigManager.GetInstance().GetLevel(Application.loadedLevelName);

		if (config != null) {
			_time[GOLD] = config.GoldTime;
			_time[SILVER] = config.SilverTime;
		} else {
			_time[GOLD] = 250;
			_time[SILVER] = 400;
		}
		
		if(_progresses[MEDAL_G] != null) {
			_medalId[GOLD]   = _progresses[MEDAL_G].GetSpriteIdByName("gold_medal");
			_medalId[SILVER] = _progresses[MEDAL_G].GetSpriteIdByName("silver_medal");
			_medalId[BRONZE] = _progresses[MEDAL_G].GetSpriteIdByName("bronze_medal");
		}
		
		// Bronze covers the whole run: with 250 and 400 it is 650, and monitoring stops at 750.
		_time[BRONZE] = _time[GOLD] + _time[SILVER];
		_time[STOP_MONITOR] = _time[BRONZE] + 100;

		tk2dTextMesh levelName = this.transform.FindChild("LevelName").GetComponent<tk2dTextMesh>();
		levelName.text = LocalizationManager.GetInstance().Get(ConfigManager.GetLevelTitle(Application.loadedLevelName));
		levelName.Commit();

		Logger.Log("== LEVEL =" + Application.loadedLevelName);
		Logger.Log("== GOLD TIME =" + _time[GOLD]);
		Logger.Log("== SILVER TIME =" + _time[SILVER]);
		Logger.Log("== ALL INDICATED TIME =" + _time[BRONZE]);
		
		// With 250 and 400, _to is 0, 0.385 and 0.615, so the bars start at scales 1, 0.615 and
		// 0.385; as the bar scale follows 1 - elapsed/650, each bar starts where the previous one
		// ended.
		_to[GOLD]   = 0;
		_to[SILVER] = _time[GOLD]   / _time[BRONZE];
		_to[BRONZE] = _time[SILVER] / _time[BRONZE];
		
		// Each mini medal is placed where the next bar starts, so in the example the gold medal
		// sits 0.615 of the way along its line.
		for(int i=0; i<3; i++)  {
			_progresses[i].scale = new Vector3(1 - _to[i], 1, 1);
			
			if(i<2) {
				_progresses[i + 3].transform.localPosition = SetMedalPos( 1 - _to[i + 1]);
			}
		}
		
		_curProrgress = GOLD;
		_critTime = (_time[_curProrgress] - timeoutAnimation) / _time[BRONZE];
		
		_tInstance = TutorialManager.GetInstance();
		
		// The menu and its two buttons are moved to fixed local positions.
		this.gameObject.transform.localPosition = new Vector3(-5.585602f, -710f, 0f);
		
		GameObject Button = this.transform.FindChild("Button").gameObject;
        Button.transform.localPosition = new Vector3(421.9488f, 720f, -1f); 
        
        _button = transform.FindChild("Button_s").GetComponent<tk2dSprite>();
        _button.transform.localPosition = new Vector3(-407.4187f, 728f, -1f);
		
		// Without a tutorial manager the switch button is hidden and Start ends here, so _text
		// stays unset and the regime stays None.
		if(_tInstance == null) {
			_button.gameObject.SetActiveRecursively(false);
			return;
		}
		
		if(_button.gameObject.active == false) {
			_button.gameObject.SetActiveRecursively(true);
		}
		
		_text = _button.transform.FindChild("text").GetComponent<tk2dTextMesh>();
		
		Profile profile = ProfileSystem.GetInstance().GetCurrentProfile(); 
		
		// Going through the property applies the profile's mode to the tutorial manager and
		// button; without a profile the tutorial stays on.
		TutoriaDisabledRegime = profile != null ? StringToRegDisabledTutorial(profile.TutorialMode) : RegDisabledTutorial.None;
	}
	
	/// <summary>
	/// Writes the current regime to the current profile, where Start reads it back on the next
	/// level.
	/// </summary>
	public void OnDestroyLevel() {
		// Without a tutorial manager the profile's mode was never read, so it is left as it is.
		if(_tInstance == null) {
			return;
		}
		Profile profile = ProfileSystem.GetInstance().GetCurrentProfile();
		ProfileSystem.GetInstance().SaveTutorialMode(profile, _regDisabled);
	}
	
	/// <summary>
	/// Cycles None, EndLevel, EndGame and back to None, each step through the property so the
	/// button text follows; ignored while the pause manager is disabled.
	/// </summary>
	public void SwitchTutorial() {
		if(PauseManager.GetInstance().enabled == false) {
			return; //not allowed for a while
		}
		
		switch(_regDisabled) {
		case RegDisabledTutorial.None:
			TutoriaDisabledRegime = RegDisabledTutorial.EndLevel;
			break;
		case RegDisabledTutorial.EndLevel:
			TutoriaDisabledRegime = RegDisabledTutorial.EndGame;
			break;
		case RegDisabledTutorial.EndGame:
			TutoriaDisabledRegime = RegDisabledTutorial.None;
			break;
		}
	}
	
	/// <summary>
	/// The setter keeps the tutorial manager and button text in step with the regime: the tutorial
	/// runs only under None, and the label depends on which off mode is set.
	/// </summary>
	public RegDisabledTutorial TutoriaDisabledRegime {
		get {
			return _regDisabled;
		}
		set {
			_regDisabled = value;
			
			SetTutoriaState(_regDisabled == RegDisabledTutorial.None, _regDisabled == RegDisabledTutorial.EndLevel);
		}
	}
	
	/// <summary>
	/// An EndLevel choice lapses when a new level starts, while EndGame stays.
	/// </summary>
	public void OnNewLevel() {
		if(_regDisabled == RegDisabledTutorial.EndLevel) {
			TutoriaDisabledRegime = RegDisabledTutorial.None;
		}
	}
	
	/// <summary>
	/// Compares case-insensitively; any string other than the two names gives None.
	/// </summary>
	public static RegDisabledTutorial StringToRegDisabledTutorial(string reg) {
		reg = reg.ToUpper();
		
		switch(reg) {
		case "ENDGAME":
			return RegDisabledTutorial.EndGame;
		case "ENDLEVEL":
			return RegDisabledTutorial.EndLevel;
		default:
			return RegDisabledTutorial.None;
		}
	}
	
	/// <summary>
	/// Does nothing without a tutorial manager; otherwise sets its enable flag, picks one of three
	/// localized labels and commits the text mesh so it redraws.
	/// </summary>
	private void SetTutoriaState(bool isActive, bool endLevel) {
			
		Logger.Log("_tInstance:" + _tInstance + " isActive:" + isActive + " endLevel:" + endLevel + " _text:" + _text);
		
		if(_tInstance == null) {
			return;
		}
		
		_tInstance.enable = isActive;
		
		if(isActive == false) {
			if(endLevel) {
				_text.text = LocalizationManager.GetInstance().Get("game.tutorial.endLevel");
			} else {
				_text.text = LocalizationManager.GetInstance().Get("game.tutorial.endGame");
			}
			Logger.Log("_text.text:" + _text.text);
		} else {
			_text.text = LocalizationManager.GetInstance().Get("game.tutorial");
		}
		
		Logger.Log(">>_text.text:" + _text.text);
		
		_text.Commit();
	}
	
	#region Public callbacks
	
	public static ActionMenu GetInstance() {
		return _instance;
	}
	
	/// <summary>
	/// Sprite id of the medal for the bar currently counting down.
	/// </summary>
	public int GetMedal() {
		return _medalId[_curProrgress];
	}
	
	public void ShowMenu() {
		if(PauseManager.GetInstance().enabled == false) {
			return; //not allowed for a while
		}
		
		PauseManager.GetInstance().Pause();
		WindowManager.GetInstance().Open<PauseWindow>(PauseWindow.GetInstance());
	}
	
	#endregion
	
	/// <summary>
	/// The order of steps matters: stepping back and stepping forward both change _curProrgress
	/// before the blink check and the scale update use it.
	/// </summary>
	public void UpdateLevelTime(float levelTime) {
		if(levelTime > _time[STOP_MONITOR]) {
			return;
		}
		
		// A missing bar is skipped by moving one index per call, at most up to bronze.
		if(_progresses[_curProrgress] == null) {
			Logger.LogWarning("ActionMenu.UpdateLevelTime: _progresses[" + _curProrgress + "] = null (is missing) " + 
					"(index = 0 for gold, 1 for silver,2 for bronze progress bar.");
			
			if(_curProrgress<2) {
				_curProrgress++;
			}
			return;
		}
		
		float t = levelTime / _time[BRONZE];
		
		// Time fell below the previous limit: the current bar returns to its starting scale, the
		// index is decremented before it is used, and the earlier mini medal is shown again.
		if(_curProrgress > GOLD && levelTime < _time[_curProrgress - 1]) {
			StopAnimation();
			
			_progresses[_curProrgress].scale = new Vector3(1 - _to[_curProrgress],1,1);
			_progresses[(_curProrgress -= 1) + 3].gameObject.active = true;
			
			if(_curProrgress<2) {
				_critTime = (_time[_curProrgress] - timeoutAnimation) / _time[BRONZE];
			} else {
				_critTime = float.MaxValue;
			}
		}
		
		// Passing the current limit empties the bar, hides its mini medal and moves on; with 250
		// and 400, gold ends after 250 seconds and silver after 400, while bronze never ends here.
		if(_curProrgress < 2 && levelTime > _time[_curProrgress]) {
			AudioManager.GetInstance().PlaySound("SoundTimeOut");
			_progresses[_curProrgress].scale = new Vector3(0,1,1);
			
			if(_curProrgress < 3) {
				_progresses[_curProrgress + 3].gameObject.active = false;
			}
			_curProrgress++;
			
			if(_curProrgress<2) {
				_critTime = (_time[_curProrgress] - timeoutAnimation) / _time[BRONZE];
			} else {
				_critTime = float.MaxValue;
			}
		}
		
		// t is the elapsed fraction of the bronze total; the blink branch is only reached for gold
		// and silver, as bronze's threshold is float.MaxValue, so index + 3 stays below 5.
		if(t > _critTime) {
			AnimationEffects.GetInstance().
				PlayClipOn(_progresses[_curProrgress].gameObject, "LoopBlinking");
			AnimationEffects.GetInstance().
				PlayClipOn(_progresses[_curProrgress + 3].gameObject, "LoopBlinking");
		} else {
			StopAnimation();
		}
		
		// Negative time is clamped to a full bar, and past the total the bar keeps its last scale.
		if(t<0) t = 0;
		
		if(t<=1) {
			_progresses[_curProrgress].scale = new Vector3(1-t, 1, 1);
		}
	}
	
	/// <summary>
	/// Stops blinking and restores full opacity on the current bar, and on its mini medal when one
	/// exists, that is for gold and silver.
	/// </summary>
	private void StopAnimation() {
		int medIndex = _curProrgress + 3;
		
		AnimationEffects.GetInstance().
			PlayClipOn(_progresses[_curProrgress].gameObject, "ProgressStopAnimation");
		_progresses[_curProrgress].GetComponent<tk2dSprite>().colorAlpha = 1f;
		_progresses[_curProrgress].GetComponent<tk2dSprite>().color = new Color(1,1,1,1);
		
		
		if(medIndex < 5) {
			AnimationEffects.GetInstance().
				PlayClipOn(_progresses[medIndex].gameObject, "ProgressStopAnimation");
			_progresses[medIndex].GetComponent<tk2dSprite>().colorAlpha = 1f;
			_progresses[medIndex].GetComponent<tk2dSprite>().color = new Color(1,1,1,1);
		}
	}
	
	/// <summary>
	/// Linear position along a fixed line: 0 gives the start point, 1 the end point, and 0.615 lies
	/// 61.5% of the way.
	/// </summary>
	private static Vector3 SetMedalPos(float pos) {
		Vector3 start = new Vector3(-434.5106f, 21.8f, -5);
		Vector3 end = new Vector3(-120.4842f, 21.8f, -5);
		return Vector3.Lerp(start, end, pos);
	}
}

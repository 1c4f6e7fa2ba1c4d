/*
 * Controls screen mode and resolution, and holds small helpers for text, prefabs, animation
 * speeds, cursors and the single-instance process check. SetScreenResolution is the one place that
 * applies a resolution. It fits the request to Screen.resolutions through ResolutionControl, saves
 * the chosen mode in the player profile and updates static flags that the other checks read. The
 * support flags _supportWinScreen and _supportFullScreen are shared state, and clearing the
 * windowed flag can raise a warning through the shared MessageWindow. Monitor checks run on the
 * first full-screen apply, when the real full-screen state differs from the tracked one, and from
 * a coroutine hosted on SelectionManager. WindowManager opens the message windows by component
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Process = System.Diagnostics.Process;

public static class Util
{
	/// <summary>
	/// Set on the first call of ShowMessageAltEnter. Later calls only reconfigure the shared window
	/// and no longer open it.
	/// </summary>
	public static bool IsMessageShowAltEnter = false;
	
	/// <summary>
	/// Tracks whether the monitor-change message opened by _CheckMonitorSettings is on screen. That
	/// coroutine closes it and waits for it to deactivate before reusing the window.
	/// </summary>
	public static bool IsMessageShow = false;
	
	public static bool IsMessageShowResolutionFail = false;
	
	public static bool IsMessageNoShowResolutionFail = false;
	
	/// <summary>
	/// False when the monitor is taller than it is wide (set in _CheckMonitorSettings).
	/// SetScreenResolution masks every full-screen request with it.
	/// </summary>
	private static bool _supportFullScreen = true;
	
	private static bool __supportWinScreen = true;
	
	/// <summary>
	/// The setter has a side effect. Setting false while the briefing manager is initialised shows
	/// the resolution-fail warning at once. Any other assignment, including setting true, only sets
	/// IsMessageNoShowResolutionFail.
	/// </summary>
	private static bool _supportWinScreen
	{
		get
		{
			return __supportWinScreen;
		}
		
		set
		{
			__supportWinScreen = value;
			BriefingManager briefManager = BriefingManager.GetInstance();
			if (briefManager != null && briefManager.IsInit() && !__supportWinScreen) {
				Util.ShowMessageResolutionFail();
			} else {
				IsMessageNoShowResolutionFail = true;
			}
		}
	}
	
	/// <summary>
	/// Does nothing while windowed mode is supported or no SelectionManager exists. It fills the
	/// shared MessageWindow with text key "warning.11" and a target message name, and opens it only
	/// the first time; on repeat calls the window is updated with isMessage cleared instead of
	/// reopened.
	/// </summary>
	public static void ShowMessageResolutionFail()
	{
		if (_supportWinScreen) {
			return;
		}
		SelectionManager selectionManager = SelectionManager.GetInstance();
		Logger.Log("SSR_findResFail: -SelectionManager:" + selectionManager); 
		if (selectionManager != null) {
			WindowManager windowManager = WindowManager.GetInstance();
			MessageWindow wndMsg = MessageWindow.GetInstance();
			
			wndMsg.text = "warning.11";
			wndMsg.isMessage = true;
			
			wndMsg.InitText();
			
			wndMsg.targetObject = selectionManager.gameObject;
			wndMsg.messageName = "RunTestScreenSettings";
			
			if (!IsMessageShowResolutionFail) {
				windowManager.Open(wndMsg);
			} else {
				wndMsg.isMessage = false;
			}
			
			IsMessageShowResolutionFail = true;
		}
	}
	
	/// <summary>
	/// Same pattern as ShowMessageResolutionFail, with key "warning.12" and its own once-only flag,
	/// but with no check of the support flags.
	/// </summary>
	public static void ShowMessageAltEnter()
	{
		SelectionManager selectionManager = SelectionManager.GetInstance();
		if (selectionManager != null) {
			WindowManager windowManager = WindowManager.GetInstance();
			MessageWindow wndMsg = MessageWindow.GetInstance();
			
			wndMsg.text = "warning.12";
			wndMsg.isMessage = true;
			
			wndMsg.InitText();
			
			wndMsg.targetObject = selectionManager.gameObject;
			wndMsg.messageName = "RunTestAltEnter";
			
			if (!IsMessageShowAltEnter) {
				windowManager.Open(wndMsg);
			} else {
				wndMsg.isMessage = false;
			}
			
			IsMessageShowAltEnter = true;
		}
	}
	
	/// <summary>
	/// Value 3 is sticky: the IsFullScreen setter and SetScreenResolution overwrite the state only
	/// when it is not 3. Only CheckMonitorSettingsOnAltEnter moves it off 3, setting 2 and then 1,
	/// after which the other writers cycle it between 0 and 1.
	/// </summary>
	public static int AltMonitorState = 3; // 0-false вылет по движку, 1-true свернулось или работа через фуллскрин, >=2 -работа через alt+enter
	
	/// <summary>
	/// Full screen counts as available only when both flags hold, so losing windowed support also
	/// reports full screen as unavailable here.
	/// </summary>
	public static bool AccessFullScreen
	{
			get
			{
				return _supportFullScreen && _supportWinScreen;
			}
	}
	
	private static bool isFullScreen = true;

    private static bool _isFirstChangeWindowMode = true;

    /// <summary>
    /// Holds the mode last applied through SetScreenResolution, not the live Screen.fullScreen.
    /// CheckMonitorSettingsOnAltEnter compares the two to spot a change made outside this class.
    /// </summary>
    public static bool IsFullScreen
	{
		get { return isFullScreen;}
		
		set
		{
			
			if (AltMonitorState != 3) {
				AltMonitorState = 0;
			}
			isFullScreen = value;
		}
	}

    public static bool SupportFullScreen
    {
        get { return _supportFullScreen; }
    }

	/// <summary>
	/// Works in place on a string. It replaces a whitespace character with a newline inside each
	/// charPerLine-sized block, scanning each block from its end backwards and stopping at the
	/// first space found.
	/// </summary>
	public static string SplitText(string text, int charPerLine)
	{
		
		if (string.IsNullOrEmpty(text)) {
			return string.Empty;	
		}
		
		// Integer division, so text shorter than charPerLine gives 0 lines and is returned
		// unchanged. For example, 25 characters with charPerLine 10 give 2 passes.
		int	lines = text.Length / charPerLine;
		
		for (int x = 1; x <= lines; x++) {				
			int	min = x - 1 * charPerLine;
			int	max = x * charPerLine;			
			for (int i = max - 1; i > min; i--) {
				if (i < 0) {
					continue;
				}
				if (Char.IsWhiteSpace(text, i)) {
					text = text.Remove(i, 1);
					// Remove followed by Insert keeps the string length, so the later block
					// boundaries x * charPerLine still line up with the original text.
					text = text.Insert(i, "\n");
					break;
				}
			}
		}
		
		return text;
	}
	
	/// <summary>
	/// Returns null or an empty string when no icon is registered for the type. Callers must handle
	/// that; the miss is only logged.
	/// </summary>
	public static string GetResourceSprite(ResourceManager.ResourceType type)
	{
		string hint = null;
		Init.ResourceIcons.TryGetValue(type, out hint);
		if(string.IsNullOrEmpty(hint)){
			Logger.Log("Hint Icon for " + type + " not found");
		}
		return hint;		
	}
	
	public static UnityEngine.Object GetEnemyPrefab(EnemyManager.EnemyType type)
	{
		switch (type) {
		case EnemyManager.EnemyType.BANDIT:
			return Init.EnemyBanditPrefab;
		case EnemyManager.EnemyType.BEAR:
			return Init.EnemyBearPrefab;
		case EnemyManager.EnemyType.SKELETON:
			return Init.EnemySkeletonPrefab;
			case EnemyManager.EnemyType.GARGOYLE:
			return Init.EnemyGargoylePrefab;
		// Any unlisted enemy type falls back to the bandit prefab instead of returning null.
		default:
			return Init.EnemyBanditPrefab;
		}
	}
	
	/** Returns construction prefab by construction type
	 * 
		@param type construction type 
	 * */
	public static GameObject GetConstructionPrefabByType(BuildingManager.ConstructionType type)
	{
		GameObject go;
		if (Init.ConstructionTypes.TryGetValue(type, out go)) {
			return go;
		}
		Logger.Log("Prefab for the type=" + type + " not found");
		return null;
	}
	
	/// <summary>
	/// Reads per-object animation settings from game config. A null object returns silently.
	/// </summary>
	public static void SetUpSpeed(GameObject go)
	{
		if (go == null) {
			return;
		}
		BotBehaviour bb = BotBehaviour.GetBotBehaviour(go);
		
		tk2dAnimatedSprite animSprite = go.GetComponent<tk2dAnimatedSprite>();
		
		int count = animSprite.anim.clips.Length;
		for (int i = 0; i < count; i++) {
			tk2dSpriteAnimationClip clip = animSprite.anim.clips[i];
			
			// The clip-name prefix before the first underscore picks the setting. A clip
			// "walk_left" on an object tagged "Enemy" reads "game.Enemy.walk.fps" and
			// "game.Enemy.walk.speed".
			string suffix = clip.name.Split('_') [0];
			string key = "Unset";
			try {
				key = go.tag; //	exception throwing there
			} catch (Exception ex) {
				Logger.LogError("Util.cs[90] Util.SetUpSpeed() get_tag generation exception:\n"
						+ ex.Message
						+ "\n Source:\n"
						+ ex.Source);
				Logger.Log("\nUtil.cs[90] Util.SetUpSpeed() stack trace:\n"
						+ ex.StackTrace);
				Logger.Log("\nUtil.cs[90] Util.SetUpSpeed() error object:\n"
						+ ex.ToString());
				Logger.Log("\nUtil.cs[90] Util.SetUpSpeed() tag value before exception: " + key + "\nThe setting \"Untagged\"");
				// If reading the tag throws, the keys are built with "Untagged" so the loop can
				// still apply defaults.
				key = "Untagged";
			}
				
			string stringFpsKey = "game." + key + "." + suffix + ".fps";
			string stringSpeedKey = "game." + key + "." + suffix + ".speed";
			
			// The current value is passed as the default, so a missing key leaves the clip's fps
			// unchanged.
			clip.fps = ConfigManager.GetInstance().GetFloatGameParam(stringFpsKey, clip.fps);
			// bot speed is rewritten on every clip, so the last clip with a configured speed wins.
			// The float is truncated to int, so 2.9 becomes 2.
			bb.speed = (int)ConfigManager.GetInstance().GetFloatGameParam(stringSpeedKey, bb.speed);
		}
	}
	
	/// <summary>
	///   <para>Позволяет установить соотношение сторон и разрешение окна игры по соотношению сторон монитора без учета панели задач.</para>
	/// </summary>
	public static void SetScreenResolution()
	{
		bool fullScreen = true;
		// The initial true is overwritten straight away by the profile's stored mode.
		fullScreen = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().IsFullScreen;
		SetScreenResolution(fullScreen);
	}
	
	/// <summary>
	///   <para>Variant SetScreenResolution() with 1 parameter fullScreen.</para>
	/// </summary>
	public static void SetScreenResolution(bool fullScreen)
	{
		// Without windowed support the request is forced to full screen, since no windowed size
		// would be accepted.
		fullScreen = fullScreen || !_supportWinScreen;
		SetScreenResolution(ResolutionControl.GetSupportResolution(fullScreen), fullScreen, true);
	}
	
	/// <summary>
	///   <para>Позволяет установить новые параметры окна игры.</para>
	/// </summary>
	/// <param name="newResoltion">Новый размер окна игры.</param>
	/// <param name="fullScreen">Полноэкранный режим игры.</param>
	/// <param name="isCorrect">Подобрать допустимое разрешение для оконного режима.</param>
	public static void SetScreenResolution(Resolution newResoltion, bool fullScreen, bool isCorrect)
	{
		// Skipped in the Windows editor, so the editor's game view is never resized.
		if (Application.platform == RuntimePlatform.WindowsEditor) 
			return;
		// A zero height is the "no resolution fits" result of ResolutionControl. It is handed to
		// CatchErrorHeight, which disables windowed mode and retries in full screen.
		if (newResoltion.height == 0) {
			CatchErrorHeight();
			return;
		}
		if (AltMonitorState != 3) {
			AltMonitorState = 0;
		}
		Logger.Log("SSR:"
				+ "fullScreen:" + fullScreen
				+ " && _supportFullScreen:" + _supportFullScreen
				+ " isCorrect:" + isCorrect);
		
		// A full-screen request on a monitor without full-screen support is turned into a windowed
		// one here.
		fullScreen = fullScreen && _supportFullScreen;
		
		Logger.Log("SSR: -->newResoltion:" + newResoltion.width + "x" + newResoltion.height);
		
		// When correction is on for windowed mode, the passed size is replaced by the largest
		// listed resolution that fits the desktop minus the title bar allowance.
		if (isCorrect && !fullScreen) {
			Resolution validResolution = ResolutionControl.GetSupportResolution(false);
			if (validResolution.height == 0) {
				CatchErrorHeight();	// Из-за корректировки если не полноэкранный режим и ничего нет, нужно проверить этот режим,
				// иначе не сработает корректировка через файл и аналог ей.
				return;
			}
			newResoltion = validResolution;
		}
		
		Logger.Log("SSR: newResoltion-->:" + newResoltion.width + "x" + newResoltion.height);
		
		
		Logger.Log("SSR: curReg:" + Screen.fullScreen + " toReg:" + fullScreen + " strReg:" + isFullScreen + " cSt:" + AltMonitorState);
		// The profile is saved and the resolution is applied only when the mode or size actually
		// differs from the live screen. This avoids a needless mode switch when the call repeats
		// the current state.
		if (Screen.fullScreen != fullScreen ||
            newResoltion.width != Screen.width ||
			newResoltion.height != Screen.height) {
			Profile prof = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile();
			prof.IsFullScreen = fullScreen;
			ProfileSystem.GetInstance().UpdateProfile(prof);
			Screen.SetResolution(newResoltion.width, newResoltion.height, fullScreen);
		}
		// The tracked mode is updated even when nothing was applied, so the comparison in
		// CheckMonitorSettingsOnAltEnter stays in step.
		IsFullScreen = fullScreen;
		if (AltMonitorState != 3) {
			AltMonitorState = 1;
		}
		// The start-up monitor check runs once, on the first apply that leaves the game in full
		// screen.
		if (_isFirstChangeWindowMode && Screen.fullScreen) {
			_isFirstChangeWindowMode = false;
			CheckMonitorSettingsOnStart();
		}
	}
	
	private static void CatchErrorHeight()
	{
		// Assigning through the property raises the resolution-fail warning when the briefing
		// manager is ready.
		_supportWinScreen = false;
		// Recursion ends because the call with fullScreen true bypasses the windowed correction,
		// provided some full-screen resolution exists. Without full-screen support nothing is
		// left to try, and the screen stays as it is.
		if (_supportFullScreen) {
			SetScreenResolution(_supportFullScreen);
		}
	}
	
	/// <summary>
	/// Установить глобальный zlayer
	/// </summary>
	public static void SetGlobalZLayer(GameObject go, int zLayer)
	{
		// Zeroing the local z first and then writing the world z leaves the object at world depth
		// zLayer whatever its parent's depth.
		Vector3 pos = go.transform.localPosition;
		pos.z = 0;
		go.transform.localPosition = pos;
		
		pos = go.transform.position;
		pos.z = zLayer;
		go.transform.position = pos;
	}
	
	/// <summary>
	/// Начать привлекать внимание
	/// </summary>
	public static void StartAttractAtention(GameObject go)
	{
		if (go == null)
			return;
		AnimationClip clip = AnimationEffects.GetInstance().GetClipByName("LoopGlow");
		if (clip != null) {
			// The clip is fetched by name and switched to looping before it is played, so the glow
			// repeats until StopAttractAtention changes the wrap mode.
			clip.wrapMode = WrapMode.Loop;
		}
		AnimationEffects.GetInstance().PlayClipOn(go, "LoopGlow");
	}
	
	/// <summary>
	/// Переивает привлекать внимания. Не останавливает!
	/// </summary>
	public static void StopAttractAtention(GameObject go)
	{
		if (go == null)
			return;
		// Only the object's Animation wrap mode changes to Once. No Stop is called, so the current
		// glow cycle plays out.
		Animation animation = go.GetComponent<Animation>();
		if (animation != null) {
			animation.wrapMode = WrapMode.Once;
		}

	}
	
	public static string GetAdvice()
	{
		return GetAdvice(30);
	}
	
	public static string GetAdvice(int length)
	{
		Logger.Log("== ADVICE COUNT == " + LocalizationManager.GetInstance().AdviceCount);
		// Random.Range with int arguments excludes the upper bound, so the key drawn runs from
		// "advice.1" up to "advice.(AdviceCount-1)".
		return LocalizationManager.GetInstance().Get("advice." + UnityEngine.Random.Range(1, LocalizationManager.GetInstance().AdviceCount), length);
	}
	
	/// <summary>
	/// Counts the running processes whose name matches this one. The current process counts itself,
	/// so a count above 1 means another instance runs, and this process kills itself.
	/// </summary>
	public static void CheckToPreventMultipleExecutionOfTheGame()
	{
		Process proc = Process.GetCurrentProcess();
		string procName = proc.ProcessName;
		int n = 0;
		Process[] procs = Process.GetProcesses();
		foreach (Process p in procs) {
			try {
				if (procName.Equals(p.ProcessName)) {
					n++;
					if (n > 1) {
						Logger.Log("== game " + procName + " is already exist. This process killed. ");
						proc.Kill();
					}
				}
			} catch(Exception) {
			}
			p.Dispose();
		}
		if (n > 1) {
			Logger.Log("== game " + procName + " is already exist ");
			proc.Kill();
		}
		
	}
	
	public static void SelectCursor(bool isGameCursor)
	{
		if (isGameCursor && Init.InitCustomCursor) {
			UnityWinUtility.ApplyCursor(1);
		} else {
			UnityWinUtility.ApplyCursor(0);
		}
	}
	
	public static void CheckMonitorSettingsOnStart()
	{
		// A window taller than it is wide blocks start-up in full screen.
		bool isFailBlockStartWindowed = Screen.width < Screen.height; 
		Logger.Log("-==Start monitor settings checked.==-");
		Logger.Log("Window.width:" + Screen.width + " Window.height:" + Screen.height);
		Logger.Log("Screen.width:" + ScreenInfo.GetScreenWidth() + " Screen.height:" + ScreenInfo.GetScreenHeight());
		Logger.Log("Desktop.width:" + ScreenInfo.GetDesktopWidth() + " Desktop.height:" + ScreenInfo.GetDesktopHeight());
		Logger.Log("-==End monitor settings checked.==-");
		// The window is also flagged when it is smaller than the first entry of Screen.resolutions
		// in either dimension.
		bool isFailBlockStartFullScreen = Screen.width < Screen.resolutions[0].width
               	|| Screen.height < Screen.resolutions[0].height;
		if (isFailBlockStartWindowed || isFailBlockStartFullScreen) {		
			WindowManager windowManager = WindowManager.GetInstance();
			MessageWindow wndMsg = MessageWindow.GetInstance();
			// For the portrait case the profile is switched to windowed, loading of the next scene
			// is halted and a button-less warning waits for any key. The method returns before the
			// resolution cache is filled.
			if(isFailBlockStartWindowed) {
				Profile prof = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile();
				prof.IsFullScreen = false;
				ProfileSystem.GetInstance().UpdateProfile(prof);
				Preloader.GetInstance().StopLoadNextScene = true;
				wndMsg.text = "warning.7";
				wndMsg.noButton = true;
				wndMsg.InitText();
				SelectionManager.GetInstance().WaitAnyKeyForClose = true;
				windowManager.Open(wndMsg);
				return;
			}
			// For a too-small window only windowed support is withdrawn, and start-up continues.
			_supportWinScreen = false;
		}
		// Caches the monitor and desktop sizes that GetChangeResolution and GetChangeHeightDesktop
		// later compare against.
		ResolutionControl.InitCuerrenResolution();
	}
	
	public static void CheckMonitorSettingsOnAltEnter()
	{
		// A mismatch means the live full-screen state was changed without going through
		// SetScreenResolution.
		if (Screen.fullScreen != IsFullScreen) {
			AltMonitorState = 2;
			bool newFullScreen = IsFullScreen;
			// The profile's stored mode wins over the tracked one, so the user's saved choice is
			// restored.
			newFullScreen = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().IsFullScreen;
			// The cached monitor size is fitted for the chosen mode, and correction is turned off
			// here because it was already applied.
			Util.SetScreenResolution(ResolutionControl.GetSelectResolution(true, newFullScreen), newFullScreen, false);
			Util.ShowMessageAltEnter();
			AltMonitorState = 1;
		}
		Logger.Log("-==From AltEnterMonitor monitor settings indicated.==-");
		Logger.Log("Window.width:" + Screen.width + " Window.height:" + Screen.height);
		Logger.Log("Screen.width:" + ScreenInfo.GetScreenWidth() + " Screen.height:" + ScreenInfo.GetScreenHeight());
		Logger.Log("Desktop.width:" + ScreenInfo.GetDesktopWidth() + " Desktop.height:" + ScreenInfo.GetDesktopHeight());
		Logger.Log("-==End monitor settings indicated.==-");
	}
	
	public static void CheckMonitorSettings()
	{
		// The check runs as a coroutine hosted on SelectionManager, because it has to wait for
		// frames and this class is static. The logging below runs once the coroutine first yields
		// or ends.
		SelectionManager.GetInstance().StartCoroutine(_CheckMonitorSettings());
		Logger.Log("-==From LostFocusMonitor monitor settings indicated.==-");
		Logger.Log("Window.width:" + Screen.width + " Window.height:" + Screen.height);
		Logger.Log("Screen.width:" + ScreenInfo.GetScreenWidth() + " Screen.height:" + ScreenInfo.GetScreenHeight());
		Logger.Log("Desktop.width:" + ScreenInfo.GetDesktopWidth() + " Desktop.height:" + ScreenInfo.GetDesktopHeight());
		Logger.Log("-==End monitor settings indicated.==-");
	}
	
	
	private static IEnumerator _CheckMonitorSettings()
	{
		// Windowed mode needs a monitor wider and a desktop taller than the first listed
		// resolution. Full screen needs a landscape monitor.
		_supportWinScreen = ScreenInfo.GetScreenWidth() > Screen.resolutions[0].width
               && ScreenInfo.GetDesktopHeight() > Screen.resolutions[0].height;
		_supportFullScreen = ScreenInfo.GetScreenWidth() > ScreenInfo.GetScreenHeight();
		// Acts only when the monitor size changed since the last check, and that call also updates
		// the cached size.
		if (ResolutionControl.GetChangeResolution()) {
			Resolution res = ResolutionControl.GetSupportResolution(ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().IsFullScreen);
			WindowManager windowManager = WindowManager.GetInstance();
			MessageWindow wndMsg = MessageWindow.GetInstance();
			SelectionManager sm = SelectionManager.GetInstance();
			// No listed resolution fits. A button-less "warning.8" waits for any key and the
			// screen is left as it is.
			if (res.height == 0) {
				wndMsg.text = LocalizationManager.GetInstance().Get("warning.8");
				wndMsg.noButton = true;
				sm.WaitAnyKeyForClose = true;
			} else {
				sm.WaitAnyKeyForClose = false;
				if (IsMessageShow) {
					wndMsg.Close();
				}
				// Waits frame by frame until the previous message window has deactivated, so the
				// same window object can be refilled and reopened.
				while (wndMsg.gameObject.active) {
					yield return new WaitForEndOfFrame();
				}
				IsMessageShow = false;
				
				wndMsg.text = LocalizationManager.GetInstance().Get("warning.9");
				wndMsg.isMessage = true;
				
				// With full-screen support the mode the screen is in now is kept and saved.
				// Without it the game goes windowed and "warning.10" is appended to the message.
				if (_supportFullScreen) {
					Profile prof = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile();
					prof.IsFullScreen = Screen.fullScreen;
					ProfileSystem.GetInstance().UpdateProfile(prof);
					Util.SetScreenResolution(res, prof.IsFullScreen, false);
				} else {
					Util.SetScreenResolution(res, false, false);
					wndMsg.text += LocalizationManager.GetInstance().Get("warning.10");
				}
			}
			wndMsg.InitText();
			
			wndMsg.targetObject = sm.gameObject;
			wndMsg.messageName = "RunTestScreenSettings";
			
			// The window opens only when no monitor message is showing. Otherwise only its flags
			// are reset.
			if (!IsMessageShow) {
				windowManager.Open(wndMsg);
			} else {
				wndMsg.isMessage = false;
				wndMsg.noButton = false;
			}
			
			IsMessageShow = true;
		} else if(!Screen.fullScreen && ResolutionControl.GetChangeHeightDesktop()){
            Util.SetScreenResolution();
		}
	}
	
	
}

/// <summary>
/// Picks window resolutions from Screen.resolutions against the cached or live monitor and desktop
/// sizes. A default Resolution with height 0 means nothing fits.
/// </summary>
public static class ResolutionControl
{
	
	/// <summary>
	/// Pixels kept free for the window frame when fitting a windowed size to the desktop height.
	/// </summary>
	private const int WindowTitleHeight = 50;

	// DATA
	
	private static Resolution _selectedResolution;
 
    /// <summary>
    /// Cached desktop height. A value of 0 means not yet cached, and the change checks then report
    /// no change.
    /// </summary>
    private static int _height = 0;

	public static void InitCuerrenResolution()
    {	
		_selectedResolution.refreshRate = Screen.currentResolution.refreshRate;
		_selectedResolution.height = ScreenInfo.GetScreenHeight();
		_selectedResolution.width = ScreenInfo.GetScreenWidth();
        _height = ScreenInfo.GetDesktopHeight();
    }

	/// <summary>
	/// Fills the cache on first use. Without correction it returns the cached monitor size as is.
	/// </summary>
	public static Resolution GetSelectResolution(bool isCorrect, bool forFullScreen)
    {
        if (_selectedResolution.height == 0) {
            InitCuerrenResolution();
        }
        if (!isCorrect) {
            return _selectedResolution;
        }
        return FindSupportReolution(_height, _selectedResolution.width, forFullScreen);
    }

    public static Resolution GetSupportResolution(bool forFullScreen)
    {
        return FindSupportReolution(ScreenInfo.GetDesktopHeight(), ScreenInfo.GetScreenWidth(), forFullScreen);
    }

    /// <summary>
    /// Scans Screen.resolutions from the last entry down and returns the first that fits both
    /// limits. For windowed mode the height limit is the desktop height minus 50. Example: desktop
    /// 1920x1040 gives limits 1920x990, and with a list ending 1600x900, 1680x1050, 1920x1080 the
    /// scan returns 1600x900.
    /// </summary>
    private static Resolution FindSupportReolution(int deskH, int width, bool forFullScreen)
    {
        // For full screen both limits come from the last listed entry, which the scan checks
        // first.
        deskH = forFullScreen ? Screen.resolutions[Screen.resolutions.Length - 1].height : deskH - WindowTitleHeight;
        width = forFullScreen ? Screen.resolutions[Screen.resolutions.Length - 1].width : width;
        Resolution resEmptyResult = new Resolution();
        for (int i = Screen.resolutions.Length - 1; i > 0; i--) {
            if (Screen.resolutions[i].width <= width && Screen.resolutions[i].height <= deskH) {
                return Screen.resolutions[i];
            }
        }
        // The empty Resolution has height 0, which SetScreenResolution and _CheckMonitorSettings
        // treat as failure.
        return resEmptyResult;
    }

    /// <summary>
    /// Returns false until the cache is filled. A detected change overwrites the cache, so an
    /// immediate second call returns false.
    /// </summary>
    public static bool GetChangeResolution()
    {
        if (_selectedResolution.height == 0) {
            return false;
        }
        bool changeReg = _selectedResolution.width != ScreenInfo.GetScreenWidth()
            || _selectedResolution.height != ScreenInfo.GetScreenHeight();
        Logger.Log("w:" + ScreenInfo.GetScreenWidth() + " h:" + ScreenInfo.GetScreenHeight()
            + " sw:" + _selectedResolution.width + " sh:" + _selectedResolution.height + " result:" + changeReg);
        if (changeReg) {
            _selectedResolution.width = ScreenInfo.GetScreenWidth();
            _selectedResolution.height = ScreenInfo.GetScreenHeight();
            _height = ScreenInfo.GetDesktopHeight();
        }
        return changeReg;
    }

    /// <summary>
    /// Same pattern for the desktop height alone, updating the cache when it changes.
    /// </summary>
    public static bool GetChangeHeightDesktop()
    {
        if (_height == 0) {
            return false;
        }
        bool changeReg = _height != ScreenInfo.GetDesktopHeight();
        if (changeReg) {
            _height = ScreenInfo.GetDesktopHeight();
        }
        return changeReg;
    }

}

/// <summary>
/// Holds the UI windows as child objects of one persistent object and opens or closes them by
/// component type.
/// </summary>
public class WindowManager : MonoBehaviour
{
	
	private static WindowManager _instance;
	
	/// <summary>
	/// Filled only when the manager is created from the prefab, from that prefab's direct children.
	/// </summary>
	readonly private List<GameObject> _windows = new List<GameObject>();

    /// <summary>
    /// A WindowManager already in the scene is reused. Otherwise the "Utils/WindowManager" prefab
    /// is loaded, kept across scene loads, and all its child windows are collected and closed.
    /// </summary>
    public static WindowManager GetInstance()
    {
        if (_instance != null) {
            return _instance;
        }
        _instance = (WindowManager)FindObjectOfType(typeof(WindowManager));
		if (_instance == null) {
			_instance = ((GameObject)Instantiate(Resources.Load("Utils/WindowManager"))).GetComponent<WindowManager>();
			DontDestroyOnLoad(_instance);
			_instance.gameObject.transform.position = Vector3.zero;
            _instance.GetAllWindows();
            _instance.CloseAll();
            Logger.Log("== Window Manager Created ==");
		}
        return _instance;
    }

    /// <summary>
    /// The window is picked by the type T; the passed instance only fixes that type.
    /// </summary>
    public void Open<T>(T windowType) where T : MonoBehaviour
    {
        UIWindow window = GetWindow(windowType);
		if (window != null) {
			window.Open();
		}
    }

    public void Close<T>(T windowType) where T : MonoBehaviour
    {
        UIWindow window = GetWindow(windowType);
		if (window != null) {
			window.Close();
		}
    }

    public void CloseAll()
    {
        foreach (var go in _windows) {
            UIWindow comp = go.GetComponent<UIWindow>();
            if (comp != null) {
                comp.Close();
            }
        }
    }

    /// <summary>
    /// Returns the UIWindow on the first child that carries a component of type T, or null when
    /// none does.
    /// </summary>
    public UIWindow GetWindow<T>(T type) where T : MonoBehaviour
    {
        foreach (var go in _windows) {
            var obj = go.GetComponent<T>();
            if (obj != null) {
                return go.GetComponent<UIWindow>();
            }
        }
        return null;
    }

    void Start()
    {
    }

    /// <summary>
    /// Only direct children are added, not deeper descendants.
    /// </summary>
    private void GetAllWindows()
    {
        foreach (Transform child in transform) {
            _windows.Add(child.gameObject);
        }
    }
}

/*
 * Drives the level's opening briefing window, the final briefing shown after a level ends, and a
 * shared backdrop behind both. InitBriefing finds the scene objects by name once and caches their
 * text meshes and sprites; a static flag guards it, and the public entry points call it first.
 * ShowBriefing fills the title, task list and start text, then slides the window down. Close
 * slides it up, starts the level through TaskManager and, after short delays, shows the start
 * monolog and hands pause and selection control back. ShowFinalText shows the end monolog and then
 * runs ShowFinalBriefing, which fills in times and advice and reveals the medal in timed steps
 * that CloseFinal can cut short.
 */
using System.Collections;
using UnityEngine;

public class BriefingManager : MonoBehaviour
{
	
	// static
	private static BriefingManager _instance;

	// variables
	private GameObject _briefing;
    private GameObject _back;
    private GameObject _finalBriefing;
    private GameObject _briefingBack;
	private GameObject _storyManager;

	private tk2dTextMesh _briefingText;
	private tk2dTextMesh _title;
	private tk2dTextMesh _taskText;
	
	private tk2dTextMesh _finalTitle;
	private tk2dTextMesh _adivice;
	private tk2dTextMesh _infoBestTime;
	private tk2dTextMesh _infoYourTime;
	private tk2dSprite _medal;

	/// <summary>
	/// _bgText is the sprite on the "tasks" child and _bgWin the briefing window's own sprite;
	/// InitTasks rescales both to fit the task list.
	/// </summary>
	private tk2dSprite _bgText;
	private tk2dSprite _bgWin;

	/// <summary>
	/// Static, so every BriefingManager instance shares it; once InitBriefing sets it true, later
	/// calls to InitBriefing return at once.
	/// </summary>
	private static bool _initialized;
	
	private string _titleKey;
	/// <summary>
	/// Set by CloseFinal and checked after every wait in ShowFinalBriefing and ShowMedal, so a
	/// medal reveal already under way stops once the window is closed.
	/// </summary>
	private bool _closed = false;

	public BriefingManager()
	{
	}

	/// <summary>
	/// Registers this object as the singleton that GetInstance returns; whichever object wakes last
	/// replaces the earlier one.
	/// </summary>
	private void Awake()
    {
        _instance = this;
    }


	private void Start()
	{
	}

	public bool IsInit()
	{
		return _initialized;
	}

    /// <summary>
    /// The scene must contain objects named BriefingBack, Briefing and BriefingFinal with the child
    /// paths used below, because each lookup result is used without a null check.
    /// </summary>
    public void InitBriefing()
    {
        if (_initialized)
        {
            return;
        }

		_briefingBack = GameObject.Find("BriefingBack");

        Vector3 pos1 = _briefingBack.transform.localPosition;
        pos1.x = 0; pos1.y = 0; pos1.z = 0;
        _briefingBack.transform.localPosition = pos1;
    	
		
		_briefing = GameObject.Find("Briefing");
		Transform tasks = _briefing.transform.FindChild("tasks");
		_taskText = tasks.FindChild("task_text").GetComponent<tk2dTextMesh>();
		_bgText = tasks.GetComponent<tk2dSprite>();
		_bgWin	= _briefing.GetComponent<tk2dSprite>();
		
		_briefingText = _briefing.transform.FindChild("text").GetComponent<tk2dTextMesh>();
		_title = _briefing.transform.FindChild("title").GetComponent<tk2dTextMesh>();
		
		_finalBriefing	= GameObject.Find("BriefingFinal");
		_finalTitle 	= _finalBriefing.transform.FindChild("title").GetComponent<tk2dTextMesh>();
		_adivice 		= _finalBriefing.transform.FindChild("advice").FindChild("advice_text").GetComponent<tk2dTextMesh>();
		_infoYourTime	= _finalBriefing.transform.FindChild("text_your_time").GetComponent<tk2dTextMesh>();
		_infoBestTime	= _finalBriefing.transform.FindChild("text_best_time").GetComponent<tk2dTextMesh>();
		_medal			= _finalBriefing.transform.FindChild("medal").GetComponent<tk2dSprite>(); 
		
		// The backdrop is placed at the origin above and then pushed back to z=100, so it starts
		// out behind the scene.
		HideBack();
		
        Logger.Log("= Briefing Initialized =");

        _initialized = true;
		
		if (Util.IsMessageNoShowResolutionFail)
		{
			Util.ShowMessageResolutionFail();
		}
    }

	/// <summary>
	/// Parks both windows at local (0, 1200, -3); MakeBriefingsActive(false) calls this so the
	/// windows are back at that spot before the next BriefingSlideDown.
	/// </summary>
	private void InitPositions()
	{
        Vector3 pos1 = _briefing.transform.localPosition;
        pos1.x = 0; pos1.y = 1200; pos1.z = -3;
        _briefing.transform.localPosition = pos1;

		Vector3 pos2 = _finalBriefing.transform.localPosition;
        pos2.x = 0; pos2.y = 1200; pos2.z = -3;
        _finalBriefing.transform.localPosition = pos2;
	}


    public void ShowBriefing()
    {
        // InitBriefing must run first because InitTitle and InitTasks use the references it
        // caches.
        InitBriefing();
		InitTitle();
		InitTasks();
		
		PlaySlideDown(_briefing);
		ShowBack();
		// The key is the loaded level name plus ".briefing.start"; a level named level3 reads
		// "level3.briefing.start".
		_briefingText.text = LocalizationManager.GetInstance().Get(Application.loadedLevelName + ".briefing.start", 20);
		_briefingText.Commit();
    }
	
	private IEnumerator ShowFinalBriefing(float waitTime, LevelInfo savedLevelInfo, float levelTime)
	{
		_closed = false;
		// The medal starts fully transparent and becomes visible only through ShowMedal's fade.
		_medal.colorAlpha = 0;
		
		LevelConfig level = ConfigManager.GetInstance().GetLevel(Application.loadedLevelName);
		// If the level has no config entry, an empty LevelConfig is used so that InitInfo still
		// gets an object.
		if (level == null)
		{
			Logger.Log("== LEVEL " + Application.loadedLevelName + " not found in config. ");
			level = new LevelConfig();
		}

		SelectionManager.GetInstance().PauseControl = false;

		yield return new WaitForSeconds(waitTime);
		
		ShowBack();
		
		InitFinalTitle();
		InitAdvice();
		InitInfo(savedLevelInfo, levelTime, level);
		
		PlaySlideDown(_finalBriefing);	
		// If CloseFinal ran while the window was waiting, the medal reveal is not started at all.
		if (!_closed)
		{
			StartCoroutine(ShowMedal());
		}
	}
	
	/// <summary>
	/// Fires a star track from screen point (-400, 400) to the medal, and two seconds later sets
	/// the medal sprite from ActionMenu, plays the sound and fades it from 0 to 1 over 0.7 s.
	/// </summary>
	private IEnumerator ShowMedal()
	{
		AnimationEffects effects = AnimationEffects.GetInstance();
		
		yield return new WaitForSeconds(1f);
		
		if (!_closed)
		{
			effects.ShowStarTrack(new Vector2(-400, 400), new Vector2(
				_medal.gameObject.transform.position.x, _medal.gameObject.transform.position.y));
			
			yield return new WaitForSeconds(2f);
			
			if (!_closed)
			{
				_medal.spriteId = ActionMenu.GetInstance().GetMedal();
				AudioManager.GetInstance().PlaySound("SoundBriefing");
				effects.FadeChangeSprite(0, 1f, 0.7f, _medal.gameObject, null);
			}
		}
	}

	public static BriefingManager GetInstance()
	{
		return _instance;
	}

    /// <summary>
    /// Fades the backdrop from 1 to 0 over 0.8 s. The level start and the delayed start text (1 s)
    /// and start messages (1.3 s) happen only when a MainBuilding exists.
    /// </summary>
    public void Close()
    {
        AnimationEffects.GetInstance().FadeChangeSprite(1, 0, 0.8f, _briefingBack, null);
        Animation anim = _briefing.GetComponent<Animation>();
        anim.Play("BriefingSlideUp");
       
        
        if (MainBuilding.GetInstance() != null)
        {
        	TaskManager taskManager = TaskManager.GetInstance();
        	taskManager.StartLevel();
    		
    		TaskGroup currentGroup = taskManager.GetCurrentTaskGroup();
        	if (currentGroup != null)
        	{
        		currentGroup.HightLightTasks();
        	}

			StartCoroutine(ShowStartText(1f));
			StartCoroutine(SendStartMessagess(1.3f));
        }
    }
	
	/// <summary>
	/// Sends the tutorial a WORKER resource update, hides the backdrop, re-enables PauseManager
	/// (BriefingWindow.OnEnable disables it) and gives selection control back.
	/// </summary>
	private IEnumerator SendStartMessagess(float wait)
	{
		yield return new WaitForSeconds(wait);
    	if (TutorialManager.GetInstance() != null)
    	{ 
    		// va cia jis gaves zinute:
    		TutorialManager.GetInstance().SendMessage("OnResourceUpdate", ResourceManager.ResourceType.WORKER);
    	}
		
		HideBack();
		PauseManager.GetInstance().enabled = true;
		SelectionManager.GetInstance().PauseControl = true;
		
		yield return 0;
	}

	/// <summary>
	/// Setting _closed first stops any pending ShowMedal step from showing the medal again after it
	/// is deactivated.
	/// </summary>
	public void CloseFinal()
	{
		_closed = true;
		AnimationEffects.GetInstance().FadeChangeSprite(1, 0, 0.5f, _briefingBack, null);
		Animation anim = _finalBriefing.GetComponent<Animation>();
        anim.Play("BriefingSlideUp");
		HideBack();
		_medal.gameObject.SetActiveRecursively(false);
	}

    public void MakeBriefingsActive(bool flag)
    {
        InitBriefing();
		
        _briefing.SetActiveRecursively(flag);
		_finalBriefing.SetActiveRecursively(flag);
		
		// Deactivating resets both windows to their parked positions; activating runs the full
		// ShowBriefing.
		if (!flag)
		{
			InitPositions();
		}

		if (flag)
		{
			ShowBriefing();
		}
    }

	private void InitTitle()
	{
		_titleKey = ConfigManager.GetLevelTitle(Application.loadedLevelName);
		_title.text =  LocalizationManager.GetInstance().Get(_titleKey);
		_title.Commit();
	}
	
	private void InitFinalTitle()
	{
		_titleKey = ConfigManager.GetLevelTitle(Application.loadedLevelName);
		_finalTitle.text =  LocalizationManager.GetInstance().Get(_titleKey);
		_finalTitle.Commit();
	}
	
	/// <summary>
	/// Resets the window scale to 1 and the text background to 1.1 by 1.6, wraps the task text at
	/// 392.4946, and grows both when text height + 40 exceeds the background height. For example, a
	/// background of 300 and a text height of 400 give 440, then 540. The background's y scale
	/// becomes 540/300 + 0.9 = 2.7, the window's becomes 1.8, and the button moves to the text's y
	/// − 400 − 210. Otherwise the button stays at y = -372.6882.
	/// </summary>
	private void InitTasks()
	{
		Vector3 scale = new Vector3(1, 1, 1);
		Vector3 pos = new Vector3(0, -372.6882f, -1);

		_bgWin.scale = scale;
		
		scale.x = 1.1f; scale.y = 1.6f;
		_bgText.scale = scale;
		
		
		string tasksInfo = TaskManager.GetInstance() == null ? 
			string.Empty : TaskManager.GetInstance().GetTasksAsText();

		_taskText.text = tasksInfo; _taskText.SetLines(392.4946f, false);

		float fontHeight; float fontWidth;
		_taskText.CalcSize(out fontWidth, out fontHeight);
		float bgHeight = _bgText.renderer.bounds.size.y;

		var res2 = fontHeight + 40;
		
		if (bgHeight < res2)
		{
			res2 += 100;
			scale.y = (float)res2 / bgHeight + 0.9f;
			_bgText.scale = scale;
			
			scale.y = (float)res2 / 300f;
			_bgWin.scale = scale;
			
			pos.y = _taskText.transform.localPosition.y - fontHeight - 210;
		}
		
		Transform button2 = _briefing.transform.FindChild("Button");
		button2.localPosition = pos;
	}
	
	private void InitInfo(LevelInfo savedLevelInfo, float levelTime, LevelConfig level)
	{	
		float bestTime = 0;
		
		// Without saved data, the current run's time is shown as the best time.
		if (savedLevelInfo == null) 
		{
			bestTime = levelTime;
		}
		else 
		{
			bestTime = savedLevelInfo.BestTime;
		}
		
		_infoYourTime.text = LocalizationManager.GetInstance().Get("final.briefing.score.your.time") + " " + ResourceHint.floatToTime(levelTime);
		_infoYourTime.SetLines(392.4946f, false);
		_infoBestTime.text = LocalizationManager.GetInstance().Get("final.briefing.score.best.time") + " " + ResourceHint.floatToTime(bestTime);
		_infoBestTime.SetLines(392.4946f, false);
		
	}
	
	private void InitAdvice()
	{			
		_adivice.text = Util.GetAdvice();
		_adivice.SetLines(368.1685f, true);
	}
	
	private static void PlaySlideDown(GameObject briefing)
	{
    	Animation anim = briefing.GetComponent<Animation>();
        anim.Play("BriefingSlideDown");
	}

    /// <summary>
    /// Reactivates the backdrop, moves it to the origin and restores full alpha, because Close and
    /// CloseFinal fade its alpha to 0.
    /// </summary>
    private void ShowBack()
    {
        _briefingBack.SetActiveRecursively(true);
        Vector3 pos2 = _briefingBack.transform.localPosition;
        pos2.x = 0; pos2.y = 0; pos2.z = 0;
        _briefingBack.transform.localPosition = pos2;
        _briefingBack.GetComponent<tk2dSprite>().colorAlpha = 1;
    }

    /// <summary>
    /// Hides the backdrop by moving it to z=100, not by deactivating it; the null check covers
    /// calls made before InitBriefing has found it.
    /// </summary>
    private void HideBack()
    {
    	if (_briefingBack == null)
    	{
    		return;
    	}
    	
        Vector3 pos2 = _briefingBack.transform.localPosition;
        pos2.x = 0; pos2.y = 0; pos2.z = 100;
        _briefingBack.transform.localPosition = pos2;
    }
	
	/// <summary>
	/// The text is looked up before the wait and shown as a monolog once the wait ends.
	/// </summary>
	public IEnumerator ShowStartText(float wait)
	{
		string key = Application.loadedLevelName + ".text.start";
		string text = LocalizationManager.GetInstance().Get(key);
		
		yield return new WaitForSeconds(wait);
		
		DialogManager.GetInstance().Monolog("gerald_1", text);
		
		yield return 0;
	}

	/// <summary>
	/// Tells the main building to send its happy workers and shows the end monolog, then opens the
	/// final briefing after 4 s plus a further 0.1 s.
	/// </summary>
	public IEnumerator ShowFinalText(LevelInfo savedLevelInfo, float levelTime)
	{
		((MainBuilding)MainBuilding.GetInstance()).gameObject.SendMessage("SendHappyWorkers");
		
		string key = Application.loadedLevelName + ".text.end";
		string text = LocalizationManager.GetInstance().Get(key);
		
		DialogManager.GetInstance().Monolog("gerald_1", text);
		
		yield return new WaitForSeconds(4);

		StartCoroutine(ShowFinalBriefing(0.1f, savedLevelInfo, levelTime));
		
	}

}

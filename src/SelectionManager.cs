/*
 * Turns mouse input into game actions and keeps the task lists that the units read. It is a
 * singleton that persists across scenes, and GetInstance returns null until Start has run. Each
 * frame it casts a ray under the cursor and lets the dialog and tutorial consume clicks first. It
 * then makes hovered objects glow, and a left click goes through AddToQueue, which checks lock
 * state, resource requirements and path reachability before placing the target in the worker, hero
 * or knight list. Units pull targets through the GetNextTask methods until RemoveFromQueue drops
 * them, and check or cross markers show each outcome. It also pauses on focus loss and handles
 * Alt+Enter monitor state and quit-on-any-key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RuntimePlatform = UnityEngine.RuntimePlatform;

public class SelectionManager : MonoBehaviour
{
	private const float AttractAtentionTimer = 4f;
	private static SelectionManager _instance;
	/// <summary>
	/// Set by StopAttractAtention, so the main building's attention effect is stopped on the first
	/// accepted action only.
	/// </summary>
	private bool _firstClick;
	/// <summary>
	/// Recomputed on each left click over a hit: true when the dialog skipped a message and the
	/// clicked object is not one the dialog tests for. While true, Update returns before glowing
	/// and click handling.
	/// </summary>
	private bool _isLocked;
	public bool IsLocked { get { return _isLocked; } }
	private Ray ray;
	private RaycastHit hit;
	private GameObject go;

	//Queue of jobs for worker
	private readonly List<GameObject> _workerTaskQueue = new List<GameObject>();

	//Queue of jobs for Hero
	private readonly List<GameObject> _heroTaskQueue = new List<GameObject>();

	//Queue of jobs for knigts
	private readonly List<GameObject> _knightTaskQueue = new List<GameObject>();

	private PauseManager _pm;
	private DialogManager _dm;
	private float _lastTime;

	/// <summary>
	/// Enables the frame-gap check in Update that pauses the game after a stall.
	/// </summary>
	private bool _pauseControl;
	public bool PauseControl
	{
		get { return _pauseControl; }
		set
		{
			// Always false in the Windows editor. Resetting _lastTime to 0 keeps the first frame
			// after a change from being counted as a gap.
			if (Application.platform == RuntimePlatform.WindowsEditor)
				_pauseControl = false;
			else
				_pauseControl = value;
			_lastTime = 0f;
		}
	}

	private bool _isAltPressed;
	public bool WaitAnyKeyForClose;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        _instance = this;
        if (MainBuilding.GetInstance() != null)
        {
            Util.StartAttractAtention(MainBuilding.GetInstance().gameObject);
        }
        _pm = PauseManager.GetInstance();
        _dm = DialogManager.GetInstance();
        if (Application.runInBackground)
            Application.runInBackground = false;
        Util.CheckMonitorSettingsOnStart();
    }
    /// <summary>
    /// The manager outlives the scene it starts in, so each level's dialog manager is taken as the
    /// level loads.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        _dm = DialogManager.GetInstance();
    }

    private void Update()
    {
        if (_pauseControl)
        {
            // Real seconds since the previous Update. A 0.4 s gap rounds to 0 and is ignored. A
            // 1.6 s gap rounds to 2, which beats a deltaTime that rounds to 0, so it is treated as
            // lost focus.
            float spf = Time.realtimeSinceStartup - _lastTime;
            if (Math.Round(spf) > Math.Round(Time.deltaTime) && _lastTime > 0f)
                OnApplicationFocus(false);
            _lastTime = Time.realtimeSinceStartup;
        }

        // The keyboard checks run before the pause test, so Alt+Enter and quit-on-key still work
        // while paused.
        CheckAltEnter();
        CheckWaitAnyKeyForQuit();

        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        hit = new RaycastHit();
        // While paused there is no glow, click handling or queuing.
        if (PauseManager.GetInstance().IsPouse())
            return;
        if (Physics.Raycast(ray, out hit))
        {
            go = hit.transform.gameObject;
            if (Input.GetMouseButtonDown(0) && _dm != null)
            {
                _isLocked = _dm.SkipCurrentMessage() && !_dm.TestObject(go);
            }
            if (_isLocked)
                return;
            // While a dialog is still talking, clicks only advance the tutorial and never reach
            // world objects.
            if (_dm != null && _dm.IsStillTalking())
            {
                if (Input.GetMouseButtonDown(0) && TutorialManager.GetInstance()!=null)
                    TutorialManager.GetInstance().SendMessage("OnContinue", 0.7f);
                return;
            }
            GlowObject(go);
            if (Input.GetMouseButtonDown(0))
            {
                LeftClick(go);
            }
        }
    }

	/// <summary>
	/// Called by Unity on focus change and by Update after a stall. Regaining focus rechecks
	/// monitor settings, while losing it pauses only when pause control is on and the game is not
	/// already paused.
	/// </summary>
	public void OnApplicationFocus(bool focus)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		if (focus)
		{
			Util.CheckMonitorSettings();
		}
		else
		{
			if (!_pm.IsPouse() && _pauseControl)
				_pm.Pause();
		}
	}

	/// <summary>
	/// Clears Util's shown flags so the screen-settings messages can appear again.
	/// </summary>
	public void RunTestScreenSettings()
	{
		Logger.Log("RunTestScreenSettings");
		Util.IsMessageShow = false;
		Util.IsMessageShowResolutionFail = false;
	}

	public void RunTestAltEnter()
	{
		Logger.Log("RunTestScreenSettings");
		Util.IsMessageShowAltEnter = false;
	}

    /// <summary>
    /// Alt's held state is tracked so CheckWaitAnyKeyForQuit ignores Alt. Util.AltMonitorState 1
    /// with a fullscreen mismatch triggers a recheck, and state 3 falls back to 1 once
    /// Screen.fullScreen matches Util.IsFullScreen.
    /// </summary>
    private void CheckAltEnter()
    {
        if (Input.GetKeyDown(KeyCode.AltGr) || Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt))	
			_isAltPressed = true;
        if (Input.GetKeyUp(KeyCode.AltGr) || Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt))	
			_isAltPressed = false;

		if (Util.AltMonitorState == 1 && Screen.fullScreen != Util.IsFullScreen)
            Util.CheckMonitorSettingsOnAltEnter();
        if (Util.AltMonitorState == 3 && Screen.fullScreen == Util.IsFullScreen)
            Util.AltMonitorState = 1;
    }

	private void CheckWaitAnyKeyForQuit()
	{
		// Any key press quits, except mouse buttons 0 to 7 and presses while Alt is held, so
		// Alt+Enter does not close the game.
		if (WaitAnyKeyForClose
		    && Input.anyKeyDown
		    && !Input.GetMouseButtonDown(0)
		    && !Input.GetMouseButtonDown(1)
			&& !Input.GetMouseButtonDown(2)
			&& !Input.GetMouseButtonDown(3)
			&& !Input.GetMouseButtonDown(4)
			&& !Input.GetMouseButtonDown(5)
			&& !Input.GetMouseButtonDown(6)
			&& !Input.GetMouseButtonDown(7)
			&& !_isAltPressed)
		{
			Preloader.GetInstance().QuitGame();
		}
	}

	/// <summary>
	/// The pause test runs after OnPointerDown is sent, so a click whose handler has just paused
	/// the game is not queued. Objects named with the Dialog prefix get no OnPointerDown.
	/// </summary>
	private void LeftClick(GameObject go)
	{
		if(go==null)
			return;
		AudioManager.GetInstance().PlaySound("SoundClick");
		//Run tutorial
		if (TutorialManager.GetInstance() != null)
            TutorialManager.GetInstance().SendMessage("OnContinue", 0.8f);
		if (!go.name.StartsWith("Dialog"))
			go.SendMessage("OnPointerDown", SendMessageOptions.DontRequireReceiver);
		if (_pm.IsPouse())
			return;
		AddToQueue(go);
	}

    /// <summary>
    /// Only objects carrying a BaseBehaviour glow.
    /// </summary>
    private static void GlowObject(GameObject go)
    {
        BaseBehaviour bb = BaseBehaviour.GetBaseBehaviour(go);
        if (bb != null)
        {
            //Play animation for object
            AnimationEffects.GetInstance().PlayClipOn(go, "Glow");
        }
    }

	public static SelectionManager GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// Add Ojbect To Queue
	/// </summary>
	/// <param name="go">GameObject</param>
	private void AddToQueue(GameObject go)
	{
		if (go == null)
			return;
		var bb = BaseBehaviour.GetBaseBehaviour(go);
		// A locked object is ignored. The lock is taken before the duplicate check, so an object
		// already in a list stays locked.
		if (bb != null && bb.IsObjectLocked())
			return;

		if (bb != null)
			bb.LockObject();

		if (IsTaskAlredyInQueue(go))
		{
			Logger.Log("Already Contains " + go.name);
			return;
		}

		//дополнительная проверка для тестов - объекты, приносящие ресурсы сразу, не попадают в очередь на добычу
		Resource resource = go.GetComponent<Resource>();
		// Resources that pay out at once skip the lists: the amount goes straight to the main
		// building and the object is destroyed after its animation.
		if (resource != null && resource.CollectImmediatly)
		{
            StopAttractAtention();
            if (bb != null)
                bb.LockObject();
            ShowActionMarker(go);
            AnimationEffects.GetInstance().ShowIncomeText(go, (string)null);
            MainBuilding.GetInstance().AddResource(resource.Type, resource.Count, false);
            StartCoroutine(PlayDestroyResourceAnimation(go));
            return;
        }
		
		//debug
		if (bb != null && !bb.useDefaultAct)
		{
			bb.UnlockObject();
			return;
		}

		//general
		var require = ResourceRequire.GetResourceRequire(go);
		if (require != null)
		{
			StopAttractAtention();
			//Если требуется ресурсов больше чем мы имеем (с учетом тех юзеров, которых нужно высылать на работу), выставляем ошибку
			int reqWorkerCount;
			// Example: a requirement of 3 workers against a total of 2 unlocks the object and
			// shows the cross marker. A missing entry leaves the count at 0, which always passes.
			require.needResourceTypeAndAmount.TryGetValue(ResourceManager.ResourceType.WORKER, out reqWorkerCount);
			if (reqWorkerCount > MainBuilding.GetInstance().GetTotalWorkerCount())
			{
				if (bb != null)
					bb.UnlockObject();
				ShowErrorMarker(go);
				return;
			}
			// The worker entry is removed from the requirement table before CheckDepends runs
			// below.
			require.needResourceTypeAndAmount.Remove(ResourceManager.ResourceType.WORKER);

			//Если требуется рыцарей больше чем мы имеем (с учетом тех, которых нужно высылать на работу, и тех, кого еще нужно обучить), выставляем ошибку
			int reqKnightCount;
			require.needResourceTypeAndAmount.TryGetValue(ResourceManager.ResourceType.SOLDIER, out reqKnightCount);
			// A positive knight requirement fails outright when no barrack exists.
			if (reqKnightCount > 0 && (Barrack.GetInstance() == null || reqKnightCount > Barrack.GetInstance().GetTotalKnightCount()))
			{
				if (bb != null)
					bb.UnlockObject();

				ShowErrorMarker(go);
				return;
			}
			require.needResourceTypeAndAmount.Remove(ResourceManager.ResourceType.SOLDIER);
		}

		var master = go.GetComponent<MasterObject>();
		// Objects without a Resource, ResourceRequire or MasterObject are not queued.
		if (resource == null && require == null && master == null)
		{
			return;
		}

		StopAttractAtention();

		//Hire worker or knights
		bool isHireAction = false;
		SellBuyAction sba = null;
		// An icon button whose action is a SellBuyAction hire is routed to hiring rather than to a
		// task list.
		IconButton ib = IconButton.GetIconButton(go);
		if (ib != null && ib.GetAction() != null)
		{
			sba = ib.GetAction().GetComponent<SellBuyAction>();
			if (sba != null)
			{
				isHireAction = sba.IsHireWorkerAction() || sba.IsHireKnightAction();
			}
		}

		//If cann't complete quest unlock object
        if (master != null && master.IsQuest && !MainBuilding.GetInstance().CanWalk(go) ||
            !BaseAction.CheckDepends(require))
		{
			if (bb != null)
				bb.UnlockObject();
			ShowErrorMarker(go);
			return;
		}

        if (!isHireAction)
        {
            AddTaskToQueue(go, true);
        }
        else if (sba.IsHireWorkerAction())
        {
            MainBuilding.GetInstance().HireWorker(ib, ResourceManager.ResourceType.WORKER);
        }
        else if (sba.IsHireKnightAction())
        {
            // The test runs with the barrack as target from the main building and testReturn true.
            // It returns null only when that path has a barrier, so hiring knights fails only on a
            // blocked path.
            if (TestTask(null, Barrack.GetInstance().gameObject, true, true, true) != null)
            {
                MainBuilding.GetInstance().HireWorker(ib, ResourceManager.ResourceType.SOLDIER);
            }
            else
            {
                if (bb != null)
                    bb.UnlockObject();
                ShowErrorMarker(go);
                return;
            }
        }
        if (master != null && master.IsQuest)
            ShowActionMarker(go);
        // Dependencies are taken here for quests, hires and war targets placed in the knight list.
        // Worker tasks take theirs inside AddTaskToQueue.
        if ((master != null && (master.IsQuest || master.IsWarTarget && _knightTaskQueue.Contains(go))) || (sba != null && (sba.IsHireWorkerAction() || sba.IsHireKnightAction())))
            BaseAction.GetDepends(go);
        // Units are messaged after each accepted action so they pick up the new target.
        SendPlayer();
        HideObjectHint(go);
    }

	private static void SendPlayer()
	{
		//Do this because worker may be hided!!
		MainBuilding.GetInstance().gameObject.SendMessage("SendWorker");
		MainBuilding.GetInstance().gameObject.SendMessage("SendHero");
		if(Barrack.GetInstance()!=null)
			Barrack.GetInstance().gameObject.SendMessage("SendKnight");
	}

	private static void HideObjectHint(GameObject go)
	{
		ResourceHint hint = go.GetComponent<ResourceHint>();
		if (hint != null)
			hint.HideHint();
	}

	private void AddTaskToQueue(GameObject go, bool _add)
	{
		AddTaskToQueue(go, _add, true);
	}

	/// <summary>
	/// Add object to tasks queue
	/// </summary>
	/// <param name="go">GameObject</param>
	/// <param name="_add">add to queue - otherwise test add</param>
	/// <param name="getRes">getRes = false if func start from another</param>
	private void AddTaskToQueue(GameObject go, bool _add, bool getRes)
	{
		// With _add false this is a dry run: quests do nothing, and the other branches run
		// TestTask in test mode, which shows the blocked path but returns null. getRes true
		// appends directly, relying on AddToQueue's duplicate check. getRes false, from
		// RunRevision, adds only when the object is absent.
		var master = go.GetComponent<MasterObject>();
		if (master != null && master.IsQuest)
		{
			if (_add)
			{
				if (getRes)
					_heroTaskQueue.Add(go);
				else if (!_heroTaskQueue.Contains(go))
					_heroTaskQueue.Add(go);
			}
		}
		//Add to knights queue
		else if (master != null && master.IsWarTarget)
		{
			// Only the first object named Soldier(Clone) is tested. With none, TestTask plans the
			// path from the barrack.
			var knightsOnline = GameObject.Find("Soldier(Clone)");
			var test = TestTask(knightsOnline, go, false, !_add);
			if (test != null)
			{
				if (getRes)
					_knightTaskQueue.Add(test);
				else if (!_knightTaskQueue.Contains(test))
					_knightTaskQueue.Add(test);
			}
		}
		else
		{
			// Reachability is tested from the first available worker, or from the main building
			// when the array is empty.
			var workers = MainBuilding.GetInstance().TestWorkers(go, false);
			GameObject testWorker;
			if (workers.Length > 0)
				testWorker = workers[0];
			else
				testWorker = null;
			GameObject test;
			test = TestTask(testWorker, go, true, !_add);
			if (test != null)
			{
				if (getRes)
					_workerTaskQueue.Add(test);
				else if (!_workerTaskQueue.Contains(test))
					_workerTaskQueue.Add(test);
				// Dependencies and outcome text are applied only on a fresh click, not on a
				// RunRevision re-queue.
				if (getRes)
				{
					BaseAction.GetDepends(test);
                    AnimationEffects.GetInstance().ShowOutcomeText(test, (string)null);
				}
			}
		}
	}

	/// <summary>
	/// Replace object with emmitted object if need
	/// </summary>
	/// <param name="go">Target game object</param>
	/// <returns>Emmitted game object if exits or target object</returns>
	private static GameObject ReplaceObjectWithEmmitedObjectIfNeed(GameObject go)
	{
		// With an emitter, the original is unlocked and the emitted object is returned, falling
		// back to the original when none is emitted.
		ResourceEmitter re = ResourceEmitter.GetResourceEmmiter(go);
		if (re != null)
		{
			//We should emmit another recourse
			//So unlock resource before it removed
			BaseBehaviour.GetBaseBehaviour(go).UnlockObject();
			GameObject emmitedObject = re.GetEmmitedResource();
			if (emmitedObject != null)
				return emmitedObject;
		}
		return go;
	}

	/// <summary>
	/// Play destroy animation
	/// </summary>
	/// <param name="go">Game object resource</param>
	IEnumerator PlayDestroyResourceAnimation(GameObject go)
	{
		//Try to find destroy animation
		Collider collider = go.GetComponent<Collider>();
		// The collider is disabled first so raycasts stop hitting the object during its last
		// frames.
		if (collider != null)
			collider.enabled = false;
		Resource res = go.GetComponent<Resource>();
		var animSprite = res.GetComponentInChildren<tk2dAnimatedSprite>();
		if (animSprite != null)
		{
			if (res.playDestroyAnimation != string.Empty)
				animSprite.Play(res.playDestroyAnimation);
			Logger.Log("Playing destroy animation");
		}
		if (go.audio != null)
		{
			go.audio.Play();
		}
		// The loop polls each frame until the sprite stops. With no animated sprite the object is
		// destroyed at once while its sound may still play.
		while (animSprite != null && animSprite.isPlaying())
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(go);
		yield return null;
	}

	/// <summary>
	/// Remove from queue
	/// </summary>
	/// <param name="go">Target object</param>
	/// <param name="isHideMarker"></param>
	public void RemoveFromQueue(GameObject go, bool isHideMarker)
	{
		// Removes the object from every list. List.Remove drops only the first occurrence of the
		// object.
		if (go == null) return;
		if (_workerTaskQueue.Contains(go))
			_workerTaskQueue.Remove(go);
		if (_heroTaskQueue.Contains(go))
			_heroTaskQueue.Remove(go);
		if (_knightTaskQueue.Contains(go))
			_knightTaskQueue.Remove(go);
		if (isHideMarker)
			HideMarker(go);
	}

	private bool IsTaskAlredyInQueue(GameObject go)
	{
		return _workerTaskQueue.Contains(go) || _heroTaskQueue.Contains(go) || _knightTaskQueue.Contains(go);
	}

	public void RemoveActionMarker(GameObject go)
	{
		// Destroys the marker at once, unlike HideMarker, which fades it.
		Transform childMarker = go.transform.FindChild("Marker(Clone)");
		if (childMarker != null)
		{
			Destroy(childMarker.gameObject);
		}
	}

	public GameObject GetNextTaskForKnight()
	{
		if (_knightTaskQueue.Count < 1)
			return null;
		// Returns the first live entry without removing it. Destroyed objects compare equal to
		// null, so they are skipped but stay in the list until RemoveFromQueue.
		return _knightTaskQueue.FirstOrDefault(enemy => enemy != null);
	}

	/// <summary>
	/// Return next target for user
	/// </summary>
	/// <returns>Game object with new target</returns>
	public GameObject GetNextTaskForWorker()
	{
		if (_workerTaskQueue.Count < 1)
			return null;
		return _workerTaskQueue.FirstOrDefault(o => o != null);
	}

	/// <summary>
	/// Return next target for hero
	/// </summary>
	/// <returns>Game object with new target</returns>
	public GameObject GetNextTaskForHero()
	{
		if (_heroTaskQueue.Count < 1)
			return null;
		return _heroTaskQueue.FirstOrDefault(o => o != null);
	}

	/// <summary>
	/// Hide marker on object, after delay
	/// </summary>
	/// <param name="go">Target object</param>
	IEnumerator HideActionMarker(GameObject go)
	{
		// After one second the marker is hidden only if it still shows the cross, so a check
		// marker set in the meantime stays.
		yield return new WaitForSeconds(1);
		Transform marker = go.transform.FindChild("Marker(Clone)");
		if (marker != null)
		{
			tk2dSprite sp = marker.GetComponent<tk2dSprite>();
			if (sp.GetSpriteIdByName("cross") == sp.spriteId)
				HideMarker(go);
		}
	}

	public static void HideMarker(GameObject go)
	{
		if (go != null)
		{
			Transform marker = go.transform.FindChild("Marker(Clone)");
			if (marker != null)
			{
				AnimationEffects.GetInstance().FadeChangeSprite(1, 0, 0.01f, marker.gameObject, true);
			}
		}
	}

    private static void ShowActionMarker(GameObject go)
    {
        ShowMarker(go, "check");
    }

	public void ShowErrorMarker(GameObject go)
	{
		ShowErrorMarker(go, true);
	}

	/// <summary>
	/// Show error marker over object
	/// </summary>
	/// <param name="go">Target object</param>
	/// <param name="showPath">Path from barrack to object</param>
	public void ShowErrorMarker(GameObject go, bool showPath)
	{
		// In showPath mode, AddTaskToQueue runs as a dry run so the blocked path or barrier to the
		// object is shown. TestTask passes false to avoid re-entering that path.
		if (showPath)
			AddTaskToQueue(go, false);
		ShowMarker(go, "cross");
		StartCoroutine(HideActionMarker(go));
	}

	/// <summary>
	/// shows a marker on an object
	/// </summary>
	/// <param name="go">object to show marker on </param>
	/// <param name="spriteName">sprite name - cross or check</param>
	private static void ShowMarker(GameObject go, string spriteName)
	{
		if (go == null) return;
		// An existing child marker is reused, so each object carries at most one marker. Local z
		// of -1 places it in front of its parent.
		Transform marker = go.transform.FindChild("Marker(Clone)");
		GameObject newMark;
		//new mark
		if (marker == null)
			newMark = (GameObject)Instantiate(Init.ActionMarkerPrefab, Vector3.zero, Quaternion.identity);
		else
			newMark = marker.gameObject; //take existing

		//Set sprite
		tk2dSprite sprite = newMark.GetComponent<tk2dSprite>();
		sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
		//Setup parrent game object
		newMark.transform.parent = go.transform;
		newMark.transform.localPosition = new Vector3(0, 0, -1);
		newMark.active = true;
	}

	/// <summary>
	/// Also clears the object's IconButton child from the lists, leaving the markers in place.
	/// </summary>
	public static void RemoveFromQueue(GameObject masterObject)
	{
		GetInstance().RemoveFromQueue(masterObject, false);
		var ibTransform = masterObject.transform.FindChild("IconButton(Clone)");
		if (ibTransform != null)
		{
			GetInstance().RemoveFromQueue(ibTransform.gameObject, false);
		}
	}

	public void StopAttractAtention()
	{
		if (_firstClick) return;
		Util.StopAttractAtention(MainBuilding.GetInstance().gameObject);
		_firstClick = true;
	}

	private GameObject TestTask(GameObject player, GameObject task, bool isWorkwer, bool test)
	{
		return TestTask(player, task, isWorkwer, test, false);
	}

	/// <summary>
	/// Test if object can reach from player
	/// </summary>
	/// <param name="player">Player game object</param>
	/// <param name="task">Target game object</param>
	/// <param name="isWorkwer">is worker(not hero)</param>
	/// <param name="test">End of test</param>
	/// <param name="testReturn">in case of true - it still not add any marker or something</param>
	/// <returns>Player if object can reach</returns>
	private GameObject TestTask(GameObject player, GameObject task, bool isWorkwer, bool test, bool testReturn)
	{
		// Paths start fresh when the player is null or inactive. A barrier plays the wrong sound,
		// shows the path or the barrier per the main building's flags and, outside test mode,
		// unlocks the task and shows a cross without a path. Without a barrier, a null path or
		// test mode returns null unless testReturn is set; otherwise a check marker is shown,
		// skipped when testReturn is set, and the task is returned.
		var path = GetPathToTarget(player, task, player == null || !player.active, isWorkwer);
		bool hasBarrier = path != null && path.HasBarrier();
		if (path != null && hasBarrier)
		{
			AudioManager.GetInstance().PlaySound("SoundWrong");
			bool show = MainBuilding.GetInstance().ShowBarrierIfError;
			if (MainBuilding.GetInstance().ShowPathIfError)
			{
				AnimationEffects.GetInstance().ShowPath(GameObject.Find("Path"), path, show);
			}
			else
			{
				//or show barrier
				GameObject barrier = path != null ? path.GetBarrier() : null;
				if (show && barrier != null)
				{
					AnimationEffects.GetInstance().ShowErrorObject(barrier);
				}
			}
			BaseBehaviour bb = BaseBehaviour.GetBaseBehaviour(task);
			if (bb != null && !test)
			{
				bb.UnlockObject();
				GetInstance().ShowErrorMarker(task, false);
			}
			return null;
		}

		if ((path == null || test) && !testReturn)
			return null;

		if (!testReturn)
			ShowActionMarker(task);
		return task;
	}

	/// <summary>
	/// Return path to target
	/// </summary>
	/// <param name="player">Start object</param>
	/// <param name="task">Target object</param>
	/// <param name="fromStart">from start point</param>
	/// <param name="forWorker">for worker</param>
	/// <returns>path</returns>
	public static PathCollection GetPathToTarget(GameObject player, GameObject task, bool fromStart, bool forWorker)
	{
		// Workers start from the main building when fromStart is set, otherwise from the waypoint
		// nearest the player. Others aim at the enemy's waypoint when the EnemyManager has one for
		// the task's EnemyBrain, starting from the barrack when fromStart is set. Without
		// fromStart the player must be non-null.
		EnemyManager em = EnemyManager.GetInstance();
		MainBuilding mb = MainBuilding.GetInstance();
		WayPoint enemyWaiPoint = null;
		if (forWorker)
		{
			if (fromStart)
				return PathManager.GetInstance().FindPath(mb.gameObject, task, true);
		}
		else
		{
			if (em != null)
				enemyWaiPoint = em.GetEnemyWayPoint(task.GetComponent<EnemyBrain>());
			//Hero
			if (fromStart)
			{
				if (enemyWaiPoint == null)
					return PathManager.GetInstance().FindPath(Barrack.GetInstance().gameObject, task, true);
				return PathManager.GetInstance().FindPath(Barrack.GetInstance().gameObject, enemyWaiPoint, true);
			}
		}
		WayPoint startPoint = PathManager.GetInstance().GetNearWayPoint(player.transform.position);
		if (enemyWaiPoint == null)
			return PathManager.GetInstance().FindPath(startPoint, task, true);
		return PathManager.GetInstance().FindPath(startPoint, enemyWaiPoint, true);
	}

	public void RunRevision()
	{
		// Re-queues every resource and icon button whose marker shows the check sprite. The sprite
		// id is looked up once from the first marker found, and players are messaged only if
		// something was re-queued.
		Resource[] res = (Resource[])FindSceneObjectsOfType(typeof(Resource));
		IconButton[] ib = (IconButton[])FindSceneObjectsOfType(typeof(IconButton));
		int spId = -1;
		bool detect = false;
		foreach (Resource r in res)
		{
			TestMarker(r.gameObject, ref spId, ref detect);
		}
		foreach (IconButton buton in ib)
		{
			TestMarker(buton.gameObject, ref spId, ref detect);
		}
		if (detect)
		{
			//Do this because worker may be hided!!
			SendPlayer();
		}
	}

	private void TestMarker(GameObject res, ref int spId, ref bool detect)
	{
		Transform marker = res.transform.FindChild("Marker(Clone)");
		if (marker != null)
		{
			tk2dSprite sp = marker.GetComponent<tk2dSprite>();
			if (spId == -1)
				spId = sp.GetSpriteIdByName("check");
			if (spId == sp.spriteId)
			{
				detect = true;
				AddTaskToQueue(res.gameObject, true, false);
			}
		}
	}
}

/*
 * Runs a level's objectives as an ordered series of TaskGroup children. Start sorts the groups by
 * GameObject name, deactivates all of them and activates only the first. Update then completes and
 * removes the head group and activates the next one. When no groups remain, a one-time block stops
 * the clock, restores control, shows the final text and saves progress. The level clock runs only
 * between StartLevel and StopTime; StartLevel seeds it from goblin TIME resources, and AddTime
 * subtracts from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskManager : MonoBehaviour
{
	private float _levelTime;

    private List<TaskGroup> _taskGroups;
	
	private bool _levelCompleted;
	
	private static TaskManager _instance;

    private bool _levelStarted;

    private bool _timeUpdate = true;    

    /// <summary>
    /// Orders groups by string.Compare on their names, so "1_Intro" comes before "2_Build" whatever
    /// their order in the hierarchy.
    /// </summary>
    public static int SortByGameObjectName(Component c1, Component c2)
    {
        return string.Compare(c1.gameObject.name, c2.gameObject.name);
    }
    
    // Use this for initialization
    void Awake()
    {
        // Set in Awake so that other components can reach the manager through GetInstance in their
        // own Start.
        _instance = this;       
    }

    void Start()
    {
        TaskGroup[] ar = gameObject.GetComponentsInChildren<TaskGroup>();
        _taskGroups = new List<TaskGroup>(5);

        for (int i = 0; i < ar.Length; i++)
        {
            // All groups start inactive, so only the one activated after sorting is live.
            ar[i].gameObject.SetActiveRecursively(false);
            _taskGroups.Add(ar[i]);
        }

        _taskGroups.Sort(SortByGameObjectName);

        if (_taskGroups.Count > 0)
        {
            _taskGroups[0].gameObject.SetActiveRecursively(true);
        }

		
		var p = transform.position;
		p.z = -80f;
		transform.position = p;
    }

	
    
    // Update is called once per frame
    void Update()
    {
		UpdateLevelTime();

        // _taskGroups is created in Start, so this relies on Start having run before the first
        // Update.
        if (_taskGroups.Count > 0)
        {
            if (_taskGroups[0].IsCompleted())
            {
				_taskGroups[0].OnTaskComplete();
				
                // The head is removed before the next group is activated, so index 0 always holds
                // the current group.
                _taskGroups.RemoveAt(0);
				

                if (_taskGroups.Count > 0)
                {
                    _taskGroups[0].gameObject.SetActiveRecursively(true);
                }
            }
        }
        else
        {
            // Once the list is empty this branch runs every frame, and the flag makes the
            // end-of-level work happen only once.
            if (!_levelCompleted)
            {
                // Freezes the clock so that the time passed to the final text and saved with the
                // profile no longer changes.
                StopTime();

                SelectionManager.GetInstance().PauseControl = false;

                StartCoroutine(BriefingManager.GetInstance().ShowFinalText(ProfileSystem.GetInstance().GetSavedLevelInfo(), _levelTime));

                _levelCompleted = true;
                _levelStarted = false;

                ActionMenu.GetInstance().OnNewLevel();

                SaveProgress();
            }

        }
    }


    /// <summary>
    /// Searches every group and atom, including inactive ones, because only the current group is
    /// active. Returns the first atom whose idTaskAtom matches, or null, and logs each atom it
    /// visits.
    /// </summary>
    public TaskAtom FindAtomById(int id)
    {
		foreach (TaskGroup group in gameObject.GetComponentsInChildren<TaskGroup>(true))
		{
			foreach (TaskAtom obj in group.GetComponentsInChildren<TaskAtom>(true))
            {
                Logger.Log(obj);
				if (obj.idTaskAtom == id)
                {
					Logger.Log("idAtom is found");
					return obj;
                }
            }
        }
		Logger.Log("idAtom is not found!");
        return null;
    }

    void SaveProgress()
    {
        var profile = ProfileSystem.GetInstance().GetCurrentProfile();

        string currLevelName = Application.loadedLevelName;

		Logger.Log(" == LEVEL TOOK " + _levelTime + " secs ");

        PauseManager.GetInstance().enabled = false;

        ActionMenu.RegDisabledTutorial regTut = 
			ActionMenu.GetInstance().TutoriaDisabledRegime;
		
		ProfileSystem.GetInstance().SaveProgress(
			profile, currLevelName, _levelTime, regTut);
    }

	private void UpdateLevelTime()
	{
        // The clock stays at its value until StartLevel is called, and while StopTime is in
        // effect.
        if (!_levelStarted || !_timeUpdate)
            return;

		_levelTime += Time.deltaTime;
	    ActionMenu.GetInstance().UpdateLevelTime(_levelTime);
	}
	

    public void StartLevel()
    {
        // Assigns rather than adds, so calling StartLevel again resets the clock.
        _levelStarted = true;

        // Get goblin time
        Resource[] allObjects =
            Object.FindSceneObjectsOfType(typeof (Resource)) as Resource[];

        float spawnTime = 0;

        foreach (Resource res in allObjects)
        {
            // Two matching resources with Count 30 and 15 start the clock at 45 seconds.
            if (res.Type == ResourceManager.ResourceType.TIME &&
                res.actName == "resource.act.goblin")
            {
                spawnTime += res.Count;
            }
        }

        _levelTime = spawnTime;

 
     }

    public void StopTime()
    {
        _timeUpdate = false;
    }

    public void StartTime()
    {
        _timeUpdate = true;
    }

    public void AddTime(int count)
    {
        // Subtracts, so AddTime(20) turns a clock of 100 into 80.
        _levelTime -= count;
    }
	
	public TaskGroup GetCurrentTaskGroup()
	{
		// The null check covers calls made before Start has built the list.
		return _taskGroups != null && _taskGroups.Count > 0 ? _taskGroups[0] : null;
	}

    public void FinishLevel()
    {
        // An empty list sends the next Update into the level-completion branch.
        _taskGroups.Clear();
    }
	
	public static TaskManager GetInstance()
	{
		return _instance;
	}

    /// <summary>
    /// Lists every atom that has a Description, across all groups including inactive ones. Each
    /// line is numbered and localized, for example "1. …\n2. …".
    /// </summary>
    public string GetTasksAsText()
    {
        string output =  string.Empty;

        int counter = 1;
        foreach (TaskGroup group in gameObject.GetComponentsInChildren<TaskGroup>(true))
        {
            foreach (TaskAtom obj in group.GetComponentsInChildren<TaskAtom>(true))
            {
                if (!string.IsNullOrEmpty(obj.Description))
                    output += counter++ + ". " + LocalizationManager.GetInstance().Get(obj.Description, 0) + "\n";
            }
        }
        return output;
    }
}

/*
 * Drives tutorial hints. Each TutorialTask fires once, when CallTask, an object change or a
 * resource update satisfies it, and is then marked isDeleted. At most one fired task is current in
 * _stopped, waiting for OnContinue to show its next monologue; tasks that fire meanwhile wait in
 * _qStopped. When enable is false, tasks still fire and get marked, but no dialog is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
    public TutorialTask[] Tasks;
    public bool enable = true;
    public bool IsDinamic;
    public int TaskCount;

    private Queue<TutorialTask> _qStopped = new Queue<TutorialTask>(4);

    private static TutorialManager _instance;

    private TutorialTask _stopped;
   
    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        foreach (TutorialTask tt in Tasks)
        {
            // SendMessage reaches the private OnCreateResourceRequier on this GameObject, which
            // builds the resource dictionary and met flags. Tasks without resource checks drop
            // their requirement object.
            if (tt.conditions.UseResourceRequire)
                SendMessage("OnCreateResourceRequier", tt);
            else
                tt.conditions.resourceRequire = null;

        }
        // The shared pointer queue must exist before any pointers are shown.
        TutorialTask.InitQueue();

    }

    public void CallTask(int indexTask)
    {
        CallTask(indexTask, true);
    }

    public void CallTask(int indexTask, bool remove)
    {
        // -1 is the TaskNpc default for "no tutorial task".
        if (indexTask == -1) return;

        TutorialTask task = Tasks[indexTask];

        // While disabled, nothing is held as current, so the task runs immediately and only flags
        // its monologue as shown.
        if (!enable)
            _stopped = null;

        // With remove false the task is not marked isDeleted and can be called again. A deleted
        // task is ignored when nothing is current, yet is still queued when something is.
        if (!Tasks[indexTask].isDeleted && _stopped == null)
        {
            _stopped = task.ShowObjects(enable);
            if (remove) Tasks[indexTask].isDeleted = true;
        }
        else if (_stopped != null)
        {
            _qStopped.Enqueue(Tasks[indexTask]);
            if (remove) Tasks[indexTask].isDeleted = true;
        }
    }

    private void OnCreateResourceRequier(TutorialTask task)
    {
        task.conditions.resourceRequire.OnCreate();
    }

    public IEnumerator OnContinue(float wait)
    {
        yield return new WaitForSeconds(wait);
        // The current task is replaced from the queue only after it has finished.
        if (_stopped == null && _qStopped.Count > 0)
            _stopped = _qStopped.Dequeue();

        // OnContinue returns null once all of the task's Shows are shown, which clears the current
        // task.
        if (_stopped != null)
            _stopped = _stopped.OnContinue(enable);
    }

    public void OnChangeObjectState(bool testCreate)
    {
        StartCoroutine(OnChangeObjectState(testCreate, false));
    }

    public void OnReplaceObject()
    {
        StartCoroutine(OnChangeObjectState(false, true));
    }

    public IEnumerator OnChangeObjectState(bool testCreate, bool replace)
    {
        yield return new WaitForSeconds(0.5f);        
        // The WORKER type is ignored on this path, because typeResource is false.
        CallEvent(false, ResourceManager.ResourceType.WORKER, testCreate, replace);
    }

    public void OnResourceUpdate(ResourceManager.ResourceType type)
    {
        CallEvent(true, type, false, false);
    }
    /// <summary>
    /// Checks each task that is not deleted: resource events go to OnResourceUpdate, and object
    /// events only to tasks that count tags. A task that fires is deleted. It is dropped when
    /// disabled or when it has a single show, because its first monologue is already out; otherwise
    /// it becomes current or is queued.
    /// </summary>
    private void CallEvent(bool typeResource, ResourceManager.ResourceType type, bool testCreate, bool replace)
    {
        TutorialTask task = null;

        for (int i = 0; i < Tasks.Length; i++)
        {
            if (!Tasks[i].isDeleted)
                if (typeResource)
                {
                    task = Tasks[i].OnResourceUpdate(type, enable);
                }
                else if (Tasks[i].conditions.CountTagInstances > 0)
                {
                    task = Tasks[i].OnChangeObjectState(IsDinamic, testCreate, replace, enable);
                }

            if (task != null)
            {
                Tasks[i].isDeleted = true;
                if (!enable || task.CountShows == 1)
                {
                    task = null;
                    continue;
                }

                if (_stopped != null)
                    _qStopped.Enqueue(task);
                else
                    _stopped = task;

                // Reset so that one task's result cannot be handled again on the next iteration.
                task = null;
                continue;
            }
        }
    }

        public static TutorialManager GetInstance()
	{
		return _instance;
	}
}

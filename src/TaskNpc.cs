/*
 * Holds one NPC dialogue step and the completed flag that completer tasks poll. Do marks it done
 * through CompleteTask(this). When indexTutorialTask is 0 or more, that also asks TutorialManager
 * to run that tutorial task.
 */
using UnityEngine;

public class TaskNpc:MonoBehaviour
{
    public string leftText;
    public string rightText;

    public bool completed;
    public string leftPortret;
    public string rightPortret = "gerald_1";
    
    public bool IsActive = true;
    
    private TaskAtom dependentAtom;
    
	// for tutorial Manager
	public int indexTutorialTask =-1;

    public int idDependentAtom;
	private TaskManager taskMan;

    public bool isNpcTalkFirst;
    public string[] npcTexts;
    public string[] heroTexts;

    public virtual void Do()
    {        
        CompleteTask(this);
    }
    public void CompleteTask(TaskNpc task)
    {
        // The flag is set on the passed task, but the tutorial index used below is this object's
        // own.
        task.completed = true;
		if (indexTutorialTask>-1)
			TutorialManager.GetInstance().SendMessage("CallTask", indexTutorialTask);
    }
	
	/// <summary>
	/// Sets only the flag and triggers no tutorial task.
	/// </summary>
	public void CompleteTask()
    {
		completed =true;
    }

    public bool IsDependentTaskComplete()
    {
        return true;
    }
}

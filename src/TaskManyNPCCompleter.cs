/*
 * Completes when every TaskNpc in tasks exists and is marked completed. A null array logs and
 * stays incomplete, while an empty array completes.
 */
using UnityEngine;

	public class TaskManyNPCCompleter : TaskAtom
	{
		public TaskNpc[] tasks;
	bool IsTaskInit;
		
		public override bool IsCompleted() {
		
		if (tasks == null) {
			Logger.Log("Tasks is empty");
			return false;
		}

        return CheckAllTasks();

    }

    private bool CheckAllTasks()
    {
        foreach (var ts in tasks)
        {
            // Stops at the first missing or unfinished task.
            if (!CheckIfComplete(ts)) return false;
        }
        return true;
    }
		
	private bool CheckIfComplete(TaskNpc task)
		    {
		if (task ==null)
			return false;
		return task.completed;
		}
		
	}

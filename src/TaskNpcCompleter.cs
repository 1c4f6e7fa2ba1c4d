/*
 * Completes when one particular TaskNpc of an NPC is completed. The task list is read once from
 * the BaseNpc on the npc object's GameObject, and taskIndex picks the entry to watch.
 */
using UnityEngine;
using System.Collections.Generic;

	public class TaskNpcCompleter : TaskAtom
	{
	public int taskIndex;
	public TaskCompleterObject npc;
	List<TaskNpc> tasks;
	bool IsTaskInit;
		
		public override bool IsCompleted() {
		
		// Retried on each call while npc is null; once it gets past that check, the list is never
		// read again.
		if (!IsTaskInit) InitTasks();
		
		return CheckIfComplete(taskIndex);
		}
		void InitTasks()
		{
			if (npc ==null)
				return;
		GameObject go = npc.gameObject;
		
				BaseNpc baseNpc =	go.GetComponent<BaseNpc>();
				if (baseNpc != null)
					tasks = baseNpc.tasks;
				// Marked done even without a BaseNpc, so tasks stays null and the task then never
				// completes.
				IsTaskInit = true;		
		}
		bool CheckIfComplete(int idx)
		    {
			if (tasks ==null) {
				return false;
			}
		// An index past the end of the list counts as not complete.
		if (idx >= tasks.Count)
			return false;
		TaskNpc  task = tasks[idx];
		if (task ==null)
			return false;
		return task.completed;
		}
		
	}

/*
 * Completes when the linked TaskCompleterObject reports isComplete; with nothing linked it never
 * completes.
 */
using UnityEngine;

public class TaskCompleter : TaskAtom
	{
		public TaskCompleterObject completer;
	
    public override bool IsCompleted()
    {
        return completer == null ? false : completer.isComplete;
    }
}

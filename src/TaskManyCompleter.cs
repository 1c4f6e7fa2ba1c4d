/*
 * Completes only when every linked completer exists and reports isComplete; a null array never
 * completes, an empty one does.
 */
using UnityEngine;

public class TaskManyCompleter : TaskAtom
{
    public TaskCompleterObject[] completers;

    public override bool IsCompleted()
    {
        if (completers == null) return false;
        foreach (var completer in completers)
        {
            if (completer == null || !completer.isComplete) return false;
        }
        return true;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A quest character the hero talks to. Its tasks are done one after another: the first task
/// still open is the one the next visit talks about and carries out.
/// </summary>
public class BaseNpc : MonoBehaviour {
    public List<TaskNpc> tasks = new List<TaskNpc>();
    /// <summary>
    /// Sprite name of the character's portrait in the dialog bubble.
    /// </summary>
    public string portretSprite;

    /// <summary>
    /// Returns the first active task not yet completed, or null when none is left.
    /// </summary>
    public TaskNpc GetActiveTask() {
        foreach (TaskNpc task in tasks) {
            if (task != null && task.IsActive && !task.completed) {
                return task;
            }
        }
        return null;
    }

    /// <summary>
    /// Sent when the hero's visit is over: the character takes the next click, for its next task.
    /// </summary>
    private void OnActionDone() {
        BaseBehaviour.UnlockObject(gameObject);
    }
}

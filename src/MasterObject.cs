using UnityEngine;

/// <summary>
/// An object units are sent to work at: a resource, a quest target or an enemy to fight. It says
/// how many units the work needs and how they work there.
/// </summary>
public class MasterObject : MonoBehaviour {
    /// <summary>
    /// Quest targets are the hero's tasks.
    /// </summary>
    public bool IsQuest;
    /// <summary>
    /// War targets are the knights' tasks.
    /// </summary>
    public bool IsWarTarget;
    /// <summary>
    /// Units that must be present before the work starts.
    /// </summary>
    public int WorkerCount = 1;
    /// <summary>
    /// Seconds of work once every unit is present.
    /// </summary>
    public float miningTime = 2f;
    /// <summary>
    /// Clip prefix of the units' work animation, also the sound key of gathering.
    /// </summary>
    public string animationPrefix = "interact_";
    public bool isDustEnabled;

    /// <summary>
    /// The goals a unit runs on arrival: play the work animation facing the object, wait for all
    /// WorkerCount units, work miningTime seconds, then the object gets OnInteract.
    /// </summary>
    public virtual Goal[] GetGoals(GameObject owner) {
        return new Goal[] {
            new Goal_PlayInteractAnimation(owner, gameObject, animationPrefix),
            new Goal_WaitAllUnits(owner, gameObject, WorkerCount),
            new Goal_WaitForSeconds(owner, miningTime),
            new Goal_ProcessInteract(owner, gameObject)
        };
    }
}

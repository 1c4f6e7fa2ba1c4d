/*
 * Base class for actions on game objects: both Act overloads return false and GetGoals returns an
 * empty list unless a subclass overrides them, so callers can use the immediate Act path or the
 * goal path. Static helpers check and take required resources from the main building, and the rest
 * query status, worker counts and resource needs.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseAction : BaseBehaviour {
    [SerializeField]
    public int id;

    [SerializeField]
    public string spriteId;

    public bool IsActive = true;
    
    #region Actions
    /// <summary>
    /// Forwards to the object overload with a null target.
    /// </summary>
    public virtual bool Act() {
        return Act(null);
    }
    
    public virtual bool Act(GameObject go) {
        return false;
    }

    public virtual List<Goal> GetGoals(GameObject worker, GameObject masterObject) {
        return new List<Goal>();
    }

	#endregion
    #region Dependency Check
    /// <summary>
    /// Fails only when the requirement is enabled and the main building lacks the resources; no
    /// requirement or a disabled one passes.
    /// </summary>
    public static bool CheckDepends(ResourceRequire depends) {
        if (depends == null) {
            return true;
        }

        if (depends.enabled && MainBuilding.GetInstance().HasResources(depends.needResourceTypeAndAmount)) {
            return true;
        }

        if(!depends.enabled) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Takes the required resources from the main building; SOLDIER is first removed from the
    /// requirement's own dictionary, so it is never taken and is gone for later checks on that
    /// object.
    /// </summary>
    public static void GetDepends(GameObject go) {
        if (go != null) {
            ResourceRequire depends = ResourceRequire.GetResourceRequire(go);

            if (depends != null) {
                depends.needResourceTypeAndAmount.Remove(ResourceManager.ResourceType.SOLDIER);
                MainBuilding.GetInstance().GetResources(depends.needResourceTypeAndAmount);
            }
        }
    }

    #endregion

	#region Common

    public bool HasChildrenAction() {
        return actions != null && actions.Length > 0;
    }

    public bool IsInProgress() {
        return Status == ActionStatus.IN_PROGRESS;
    }

    public bool IsFinished() {
        return Status == ActionStatus.FINISHED;
    }

    /// <summary>
    /// Available means neither UNAVAILABLE nor IN_PROGRESS.
    /// </summary>
    public bool IsAvailable() {
        return Status != ActionStatus.UNAVAILABLE && !IsInProgress();
    }

    /// <summary>
    /// Reads WORKER from this object's own requirement; 0 when there is no requirement or no WORKER
    /// entry.
    /// </summary>
    public int GetWorkerCount() {
        ResourceRequire depends = GetComponent<ResourceRequire>();

        if (depends == null) {
            return 0;
        }

        int count;

        if(depends.needResourceTypeAndAmount.TryGetValue(ResourceManager.ResourceType.WORKER, out count)) {
            return count;
        }

        Logger.Log("RR: Need Resource Type And Amount was not initialized");
        return 0;
    }

    public static bool IsQuestTask(GameObject go) {
        if (go == null) {
            return false;
        }

        MasterObject masterObject = go.GetComponent<MasterObject>();

        return masterObject != null && masterObject.IsQuest;
    }

    /// <summary>
    /// Unlike the instance overload, reads the target's MasterObject and falls back to 1 for a null
    /// target or one without it.
    /// </summary>
    public static int GetWorkerCount(GameObject go) {
        if (go == null) {
            return 1;
        }

        MasterObject masterObject = go.GetComponent<MasterObject>();

        return masterObject != null ? masterObject.WorkerCount : 1;
    }

    protected void Warn(string msg) {
        Logger.Log("== " + msg);
    }
	#endregion

    /// <summary>
    /// Returns the requirement's dictionary itself, so changes to it change the requirement; null
    /// without one.
    /// </summary>
    public Dictionary<ResourceManager.ResourceType, int> GetNeedResources() {
        ResourceRequire depends = GetComponent<ResourceRequire>();

        return depends != null ? depends.needResourceTypeAndAmount : null;
    }
}

/*
 * Has a bot work a resource, and coordinates how many units a resource needs before the work can
 * finish. Goal_GetResource plays a sound, notifies the resource, optionally shows dust, and adds
 * an interact animation, a Goal_WaitAllUnits and a timed wait as subgoals. When these complete, it
 * notifies the resource again, lets its Resource component credit the bot, and hides the dust.
 * Goal_WaitAllUnits counts arriving units per resource in static dictionaries shared by all
 * instances. While the count is short, it pulls in extra workers or knights.
 */
using System.Collections.Generic;
using UnityEngine;


public class Goal_GetResource : GoalComposite {
	protected GameObject resource;
	protected float miningTime;
	protected string animPrefix;
	protected bool isDustEnabled;
	GameObject dust;
	int needCount;
	
	public Goal_GetResource (GameObject owner, GameObject resource) : base(owner) {
		this.resource = resource;
		miningTime = 2f;
		animPrefix = "interact_";
		needCount = 1;
	}
	
	public Goal_GetResource (GameObject owner, GameObject resource, float miningTime, string animPrefix, bool isDustEnabled) : base(owner) {
		this.resource = resource;
		this.miningTime = miningTime;
		this.animPrefix = animPrefix;
		this.isDustEnabled = isDustEnabled;
		needCount = 1;
	}

	public Goal_GetResource (GameObject owner, GameObject resource, float miningTime, string animPrefix, bool isDustEnabled, int needCount) : base(owner) {
		this.resource = resource;
		this.miningTime = miningTime;
		this.animPrefix = animPrefix;
		this.isDustEnabled = isDustEnabled;
		this.needCount = needCount;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		// A missing or destroyed resource leaves the goal active with no subgoals; once the
		// subgoals report completed, Process only hides the dust and returns completed without
		// messaging the resource.
		if (resource == null) {
			return;
		}
		if (isDustEnabled) {
			ShowDust();
		}
		AudioManager.GetInstance().PlaySound(animPrefix);
		resource.SendMessage("OnStartGetting", SendMessageOptions.DontRequireReceiver);
		AddSubgoals (new Goal[]{new Goal_PlayInteractAnimation(Owner, resource, animPrefix), new Goal_WaitAllUnits(Owner, resource, needCount), new Goal_WaitForSeconds(Owner, miningTime)});
	}
	
	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (ProcessSubgoals () == GoalStatus.completed) {
			Status = GoalStatus.completed;
			if (resource == null) {
				HideDust();
				return GoalStatus.completed;
			}
			resource.SendMessage("OnGotResource", SendMessageOptions.DontRequireReceiver);
			if (resource.GetComponent<Resource>() != null) {
				resource.GetComponent<Resource>().Got(Bot);
			}
			resource.SendMessage("OnPostGotResource", SendMessageOptions.DontRequireReceiver);
			HideDust();
		}
		return Status;
	}
	
	private void ShowDust () {
		dust = AnimationEffects.GetInstance().ShowDust(resource);
	}
	
	private void HideDust () {
		if (dust != null) {
			dust.SetActiveRecursively(false);
		}	
	}
}


public class Goal_WaitAllUnits : GoalComposite {
	protected GameObject resource;
	/// <summary>
	/// Both dictionaries are keyed by resource and shared across instances. needCount holds the
	/// last required count written for a resource and currentCount its arrivals. A value of -1
	/// means the last round finished, so the next unit starts again from zero.
	/// </summary>
	protected static Dictionary<GameObject, int> needCount = new Dictionary<GameObject, int>(5);
	protected static Dictionary<GameObject, int> currentCount = new Dictionary<GameObject, int>(5);
	bool isWar;

	public Goal_WaitAllUnits(GameObject owner, GameObject resource, int needCount) : base(owner) {
		this.resource = resource;
		Goal_WaitAllUnits.needCount[resource] = needCount;
		if (!currentCount.ContainsKey(resource) || currentCount[resource] == -1) {
			currentCount[resource] = 0;
		}
		isWar = false;
	}

	public Goal_WaitAllUnits(GameObject owner, GameObject resource, int needCount, bool isWar) : base(owner) {
		this.resource = resource;
		Goal_WaitAllUnits.needCount[resource] = needCount;
		if (!currentCount.ContainsKey(resource) || currentCount[resource] == -1) {
			currentCount[resource] = 0;
		}
		this.isWar = isWar;
	}
	
	public override void Activate () {
		Status = GoalStatus.active;
		if (currentCount[resource] == -1) {
			currentCount[resource] = 0;						
		}
		// Each activating unit adds one arrival; for example, two units on a resource that needs 2
		// bring currentCount to 2.
		currentCount [resource]++;
	}
	
	public override GoalStatus Process () {
		ActivateIfInactive ();
		// While more than one unit is needed, this block runs on every Process call until
		// completion. It pauses the next task for workers or knights and requests more units.
		if (needCount [resource] > 1) {
			if (!isWar) {
				Worker.stopNextTask = true;
			} else {
				Knight.stopNextTask = true;
			}
			var mainBld = MainBuilding.GetInstance();
			if (isWar) {
					
				int countOfFreeSoldier = mainBld.GetResourceCount(ResourceManager.ResourceType.TOTAL_SOLDIER) - mainBld.GetResourceCount(ResourceManager.ResourceType.SOLDIER);
				if (needCount [resource] - countOfFreeSoldier > 0 && Barrack.GetInstance() != null) {
					Barrack.GetInstance().SendKnight(countOfFreeSoldier);
				}
			} else {
				var countOfFreeWorker = mainBld.GetResourceCount(ResourceManager.ResourceType.TOTAL_WORKER) - mainBld.GetResourceCount(ResourceManager.ResourceType.WORKER);
				// Example: a need of 3 with TOTAL_WORKER 5 and WORKER 4 gives 1 free worker, so
				// two workers are fetched and each gets a Goal_Slave for this resource.
				GameObject[] slaves = mainBld.GetWorker(needCount[resource] - countOfFreeWorker);
				foreach (var slave in slaves) {
					slave.GetComponent<BotBehaviour>().AddSubGoal(new Goal_Slave(slave, resource));
				}
			}
		}
		// A count of -1 means another instance already completed this resource, so each unit still
		// waiting on it completes on its next Process call.
		if (needCount [resource] <= currentCount [resource] || currentCount [resource] == -1) {
			Status = GoalStatus.completed;
			currentCount [resource] = -1;
			if (!isWar) {
				Worker.stopNextTask = false;
			} else {
				Knight.stopNextTask = false;
				SelectionManager.RemoveFromQueue(resource);
			}
		}
		return Status;
	}
}

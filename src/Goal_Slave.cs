/*
 * Runs one helper unit's share of work on a master object. It notifies itself to load resources,
 * walks to the master object, unloads, and processes the work. It then notifies the master that
 * the action is done and tells itself to go to the next task. The goal completes once all these
 * subgoals report completed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Goal_Slave:GoalComposite {
	private readonly GameObject _masterObject;
	public Goal_Slave(GameObject owner, GameObject masterObject) : base(owner) {
		_masterObject = masterObject;
	}

	public override void Activate() {
		var goals = new List<Goal>();
		goals.Add(new Goal_Notify(Owner, Owner, "LoadResoures", _masterObject));
		goals.Add(new Goal_FollowTo(Owner, _masterObject));
		goals.Add(new Goal_Notify(Owner, Owner, "UnLoadResoures", _masterObject));
		goals.Add(new Goal_ProcessSlave(Owner, _masterObject));
		goals.Add(new Goal_Notify(Owner, _masterObject, "OnActionDone"));
		goals.Add(new Goal_Notify(Owner, Owner, "GoToNextTask"));
		
		AddSubgoals(goals.ToArray());
		Status = GoalStatus.active;
	}

	public override GoalStatus Process() {
		ActivateIfInactive();
		if (ProcessSubgoals() == GoalStatus.completed) {
			Status = GoalStatus.completed;
		}
		return Status;
	}
}

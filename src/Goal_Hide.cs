using UnityEngine;


/// <summary>
/// Hides the owner with its children: a worker back home is inside the main building until it is
/// sent out again.
/// </summary>
public class Goal_Hide : GoalComposite {
	public Goal_Hide (GameObject owner) : base(owner) {
	}

	public override void Activate () {
		Status = GoalStatus.active;
		Owner.SetActiveRecursively(false);
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		Status = GoalStatus.completed;
		return Status;
	}
}

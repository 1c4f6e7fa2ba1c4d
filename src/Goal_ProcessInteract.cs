using UnityEngine;


/// <summary>
/// Tells the object worked at that the work is done by sending it OnInteract; objects without a
/// handler ignore it.
/// </summary>
public class Goal_ProcessInteract : GoalComposite {
	private GameObject _target;

	public Goal_ProcessInteract (GameObject owner, GameObject target) : base(owner) {
		_target = target;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		// The target can be gone by now, e.g. a resource another unit took first.
		if (_target != null) {
			_target.SendMessage("OnInteract", SendMessageOptions.DontRequireReceiver);
		}
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		Status = GoalStatus.completed;
		return Status;
	}
}

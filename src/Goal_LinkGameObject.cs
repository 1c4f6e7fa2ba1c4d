using UnityEngine;


/// <summary>
/// Attaches the owner to a waypoint, so it counts as an object standing there; the counterpart of
/// Goal_UnlinkGameObject.
/// </summary>
public class Goal_LinkGameObject : GoalComposite {
	GameObject attachObject;
	GameObject toObject;
	WayPoint wayPoint;

	/// <summary>
	/// In this form the goal's owner is the attached object itself.
	/// </summary>
	public Goal_LinkGameObject (GameObject attachObject, WayPoint wayPoint) : base(attachObject) {
		this.attachObject = attachObject;
		this.wayPoint = wayPoint;
	}

	/// <summary>
	/// The owner is attached to the waypoint that holds toObject, looked up when the goal starts.
	/// </summary>
	public Goal_LinkGameObject (GameObject owner, GameObject toObject) : base(owner) {
		this.attachObject = owner;
		this.toObject = toObject;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		if (wayPoint == null && toObject != null) {
			wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(toObject);
		}
		// Attaches only when both the waypoint and the object are known, and only once.
		if (wayPoint != null && attachObject != null && !wayPoint.HasGameObject(attachObject)) {
			wayPoint.AttachGameObject(attachObject);
		}
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (ProcessSubgoals () == GoalStatus.completed) {
			Status = GoalStatus.completed;
		}
		return Status;
	}
}

/*
 * Detaches the owner from a waypoint once, at activation, and adds no subgoals. The waypoint
 * either comes from the constructor or is looked up as the one holding deattachObject. Nothing is
 * detached when no waypoint is found or deattachObject is null.
 */
using UnityEngine;


public class Goal_UnlinkGameObject : GoalComposite {
	GameObject deattachObject;
	WayPoint wayPoint;
	
	/// <summary>
	/// The owner is detached from the waypoint that holds deattachObject, looked up when the goal
	/// starts.
	/// </summary>
	public Goal_UnlinkGameObject (GameObject owner, GameObject deattachObject) : base(owner) {
		this.deattachObject = deattachObject;
	}
	
	/// <summary>
	/// Here the detached object is also the owner, so it removes itself from the given waypoint.
	/// </summary>
	public Goal_UnlinkGameObject (GameObject deattachObject, WayPoint wayPoint) : base(deattachObject) {
		this.deattachObject = deattachObject;
		this.wayPoint = wayPoint;
	}
	
	public override void Activate () {
		Status = GoalStatus.active;		
		if (deattachObject != null && wayPoint == null) {
			wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(deattachObject);
		} 
		if (wayPoint != null && deattachObject != null) {
			wayPoint.DetachGameObject (Owner);					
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

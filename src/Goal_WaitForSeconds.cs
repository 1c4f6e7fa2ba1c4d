using UnityEngine;


/// <summary>
/// Completes once the given seconds of game time have passed since it became active.
/// </summary>
public class Goal_WaitForSeconds : GoalComposite {
	private float _seconds;
	private float _endTime;

	public Goal_WaitForSeconds (GameObject owner, float seconds) : base(owner) {
		_seconds = seconds;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		_endTime = Time.time + _seconds;
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (Time.time >= _endTime) {
			Status = GoalStatus.completed;
		}
		return Status;
	}
}

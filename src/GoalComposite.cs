using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A goal made of subgoals that run first-in first-out, the front one each frame.
/// </summary>
public class GoalComposite : Goal {
	private List<Goal> _subgoals = new List<Goal>();

	public GoalComposite (GameObject owner) : base(owner) {
	}

	public override void Activate () {
		Status = GoalStatus.active;
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		Status = ProcessSubgoals ();
		return Status;
	}

	/// <summary>
	/// Drops finished goals from the front, then processes the new front goal. A front goal that
	/// completes while others wait reports active, so the next one starts on the following frame;
	/// a failed front goal reports failed for that frame and is dropped on the next. An empty list
	/// is completed.
	/// </summary>
	protected GoalStatus ProcessSubgoals () {
		while (_subgoals.Count > 0 && (_subgoals[0].Status == GoalStatus.completed || _subgoals[0].Status == GoalStatus.failed)) {
			_subgoals.RemoveAt(0);
		}
		if (_subgoals.Count == 0) {
			return GoalStatus.completed;
		}
		GoalStatus status = _subgoals[0].Process();
		if (status == GoalStatus.completed && _subgoals.Count > 1) {
			return GoalStatus.active;
		}
		return status;
	}

	protected void AddSubgoal (Goal goal) {
		_subgoals.Add(goal);
	}

	protected void AddSubgoals (Goal[] goals) {
		_subgoals.AddRange(goals);
	}
}

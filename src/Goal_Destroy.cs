using UnityEngine;


/// <summary>
/// Destroys the owner: a unit home again, a defeated enemy, an NPC that has left.
/// </summary>
public class Goal_Destroy : GoalComposite {
	public Goal_Destroy (GameObject owner) : base(owner) {
	}

	/// <summary>
	/// The tutorial recounts its objects half a second later, once the removal has taken effect.
	/// An owner already destroyed by another unit is left alone.
	/// </summary>
	public override void Activate () {
		Status = GoalStatus.active;
		if (Owner != null) {
			Object.Destroy(Owner);
			if (TutorialManager.GetInstance() != null) {
				TutorialManager.GetInstance().SendMessage("OnChangeObjectState", false);
			}
		}
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		Status = GoalStatus.completed;
		return Status;
	}
}

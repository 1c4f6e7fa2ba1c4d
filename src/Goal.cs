using UnityEngine;


/// <summary>
/// One step of a unit's behaviour. Owner is the object the goal acts on, and Bot is the owner's
/// BotBehaviour taken when the goal is made (null for an owner without one).
/// </summary>
public abstract class Goal {
	public GameObject Owner;
	public BotBehaviour Bot;
	public GoalStatus Status;

	protected Goal (GameObject owner) {
		Owner = owner;
		Bot = owner.GetComponent<BotBehaviour>();
		Status = GoalStatus.inactive;
	}

	public abstract void Activate ();

	/// <summary>
	/// Runs one frame of the goal and returns its status.
	/// </summary>
	public abstract GoalStatus Process ();

	/// <summary>
	/// Activation happens on the first Process, so a queued goal sets itself up only when its turn
	/// comes.
	/// </summary>
	protected void ActivateIfInactive () {
		if (Status == GoalStatus.inactive) {
			Activate();
		}
	}
}

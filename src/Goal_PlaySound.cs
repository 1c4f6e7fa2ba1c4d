using UnityEngine;


/// <summary>
/// Starts or stops the sound of the owner's own AudioSource, e.g. a knight's fight.
/// </summary>
public class Goal_PlaySound : GoalComposite {
	private bool _stop;

	/// <summary>
	/// With stop false the sound starts, with stop true it ends.
	/// </summary>
	public Goal_PlaySound (GameObject owner, bool stop) : base(owner) {
		_stop = stop;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		AudioSource source = Owner.GetComponent<AudioSource>();
		if (source == null) {
			return;
		}
		if (_stop) {
			source.Stop();
		} else {
			source.Play();
		}
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		Status = GoalStatus.completed;
		return Status;
	}
}

using UnityEngine;


/// <summary>
/// Sends a message to the receiver and completes. Receivers without a handler ignore it.
/// </summary>
public class Goal_Notify : GoalComposite {
	private GameObject _receiver;
	private string _message;
	private object _argument;

	public Goal_Notify (GameObject owner, GameObject receiver, string message) : base(owner) {
		_receiver = receiver;
		_message = message;
		_argument = null;
	}

	public Goal_Notify (GameObject owner, GameObject receiver, string message, object argument) : base(owner) {
		_receiver = receiver;
		_message = message;
		_argument = argument;
	}

	/// <summary>
	/// The handler runs inside this call, so a GoToNextTask that replaces the owner's queue does
	/// so while this goal is still the front one.
	/// </summary>
	public override void Activate () {
		Status = GoalStatus.active;
		_receiver.SendMessage(_message, _argument, SendMessageOptions.DontRequireReceiver);
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		Status = GoalStatus.completed;
		return Status;
	}
}

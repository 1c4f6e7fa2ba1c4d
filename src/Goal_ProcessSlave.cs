using UnityEngine;


/// <summary>
/// The work a unit does once it has reached its task: it talks to a quest character, runs the
/// goals of a clicked action icon on the icon's object, or runs the goals of the master object.
/// </summary>
public class Goal_ProcessSlave : GoalComposite {
	private GameObject _masterObject;
	private GameObject _context;

	public Goal_ProcessSlave (GameObject owner, GameObject masterObject) : base(owner) {
		_masterObject = masterObject;
	}

	/// <summary>
	/// The master is told it has been reached first. A quest character starts the dialog about its
	/// active task and then carries that task out; the dialog reads the task's texts, so it must
	/// start before the task completes. A master gone meanwhile leaves nothing to do.
	/// </summary>
	public override void Activate () {
		Status = GoalStatus.active;
		if (_masterObject == null) {
			return;
		}
		_masterObject.SendMessage("OnDestinationReached", SendMessageOptions.DontRequireReceiver);

		BaseNpc npc = _masterObject.GetComponent<BaseNpc>();
		if (npc != null) {
			if (DialogManager.GetInstance() != null) {
				DialogManager.GetInstance().Dialog(Owner, _masterObject);
			}
			TaskNpc task = npc.GetActiveTask();
			if (task != null) {
				task.Do();
			}
			return;
		}

		IconButton iconButton = IconButton.GetIconButton(_masterObject);
		if (iconButton != null && iconButton.GetAction() != null) {
			_context = iconButton.GetContext();
			Goal[] goals = iconButton.GetAction().GetGoals(Owner, _context).ToArray();
			// An action without goals for the unit (destruct) acts on the object itself.
			if (goals.Length == 0) {
				iconButton.GetAction().Act(_context);
			}
			AddSubgoals(goals);
			return;
		}

		MasterObject master = _masterObject.GetComponent<MasterObject>();
		if (master != null) {
			AddSubgoals(master.GetGoals(Owner));
		}
	}

	/// <summary>
	/// A click on an icon locked the icon's object; once the action's goals are done the object is
	/// unlocked so its icons take clicks again. An object the action replaced is gone and stays so.
	/// The task's check marker goes, so no later revision of the queues takes the task again.
	/// </summary>
	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (ProcessSubgoals () == GoalStatus.completed) {
			Status = GoalStatus.completed;
			SelectionManager.HideMarker(_masterObject);
			BaseBehaviour context = BaseBehaviour.GetBaseBehaviour(_context);
			if (context != null) {
				context.UnlockObject();
			}
		}
		return Status;
	}
}

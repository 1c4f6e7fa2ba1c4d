/*
 * Hands an action's resources to the bot and then clears the action markers. Activate loads each
 * positive amount from the action's ResourceGiver onto the bot and adds no subgoals. Once
 * ProcessSubgoals reports completed, Process removes the action marker of each child of the master
 * object that carries an IconButton.
 */
using UnityEngine;
using System.Collections.Generic;

public class Goal_Exchange:GoalComposite {
	private GameObject _masterObject;
	private GameObject _action;
	public Goal_Exchange(GameObject owner, GameObject masterObject, GameObject action) : base(owner) {
		_masterObject = masterObject;
		_action = action;
	}

	public override void Activate () {
		var resourceGiver = ResourceGiver.GetResourceGiver (_action);
		foreach (KeyValuePair<ResourceManager.ResourceType, int> pair in resourceGiver.giveResourceTypeAndAmount) {
			if (pair.Value <= 0) {
				continue;
			}
			Bot.LoadResource (pair.Key, pair.Value);
		}
		Status = GoalStatus.active;
	}
	
	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (ProcessSubgoals () == GoalStatus.completed) {
			Status = GoalStatus.completed;
			foreach (Transform actionGo in _masterObject.transform) {
				var actionBtn = actionGo.GetComponent<IconButton>();
				if (actionBtn != null) {
					SelectionManager.GetInstance().RemoveActionMarker(actionBtn.gameObject);
				}
			}
		}
		return Status;
	}
}

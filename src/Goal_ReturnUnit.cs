using UnityEngine;


/// <summary>
/// Hands a unit that has come home back to its pool: the main building for workers and the hero,
/// the barrack for knights.
/// </summary>
public class Goal_ReturnUnit : GoalComposite {
	private GameObject _barrack;

	public Goal_ReturnUnit (GameObject owner) : base(owner) {
		_barrack = null;
	}

	public Goal_ReturnUnit (GameObject owner, GameObject barrack) : base(owner) {
		_barrack = barrack;
	}

	/// <summary>
	/// At the main building the unit first unloads what it carries, so the store is full before
	/// the building sends the next units out; a worker is inside by then (hidden, nothing left to
	/// do), so the building can send it out again at once.
	/// </summary>
	public override void Activate () {
		Status = GoalStatus.active;
		if (_barrack != null) {
			_barrack.GetComponent<Barrack>().ReturnUnit(Bot);
		} else {
			Bot.UnloadResources();
			if (!Bot.IsQuestPerson) {
				Bot.RemoveAllSubGoals();
				Owner.SetActiveRecursively(false);
			}
			MainBuilding.GetInstance().ReturnUnit(Bot);
		}
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		Status = GoalStatus.completed;
		return Status;
	}
}

using UnityEngine;


/// <summary>
/// Raises the master building one level: the unit works at it for a while, then the building's
/// emitter yields more, it switches to the action's sprite collection and its icons are rebuilt
/// with the next level's price.
/// </summary>
public class Goal_Improve : GoalComposite {
	/// <summary>
	/// Seconds of work before the building improves.
	/// </summary>
	private const float ImproveTime = 2f;
	private ImproveBuildingAction _action;
	private GameObject _masterObject;
	private float _resourceIncreaseStep;

	public Goal_Improve (GameObject owner, ImproveBuildingAction action, GameObject masterObject, float resourceIncreaseStep) : base(owner) {
		_action = action;
		_masterObject = masterObject;
		_resourceIncreaseStep = resourceIncreaseStep;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		// Without a master there is nothing to improve.
		if (_masterObject == null) {
			Status = GoalStatus.completed;
			return;
		}
		AudioManager.GetInstance().PlaySound("SoundBuild");
		AudioManager.GetInstance().PlaySound("SoundHammer");
		AddSubgoals(new Goal[]{new Goal_PlayInteractAnimation(Owner, _masterObject, "interact_"), new Goal_WaitForSeconds(Owner, ImproveTime)});
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (Status == GoalStatus.completed) {
			return Status;
		}
		if (ProcessSubgoals () == GoalStatus.completed) {
			Improve();
			Status = GoalStatus.completed;
		}
		return Status;
	}

	/// <summary>
	/// The emitter's amount grows by the step as a share, rounded: 10 at step 0.2 becomes 12. The
	/// sprite keeps its id in the new collection.
	/// </summary>
	private void Improve () {
		BaseBehaviour behaviour = BaseBehaviour.GetBaseBehaviour(_masterObject);
		behaviour.UpgradeLevel++;

		ResourceEmitter emitter = ResourceEmitter.GetResourceEmmiter(_masterObject);
		if (emitter != null) {
			emitter.amount = Mathf.RoundToInt(emitter.amount * (1 + _resourceIncreaseStep));
		}

		if (!string.IsNullOrEmpty(_action.spriteCollection)) {
			GameObject collection = Resources.Load(_action.spriteCollection) as GameObject;
			tk2dSprite sprite = _masterObject.GetComponent<tk2dSprite>();
			if (collection != null && sprite != null) {
				sprite.SwitchCollectionAndSprite(collection.GetComponent<tk2dSpriteCollectionData>(), sprite.spriteId);
			}
		}

		// The upgrade price is read for the new UpgradeLevel when the icons are rebuilt.
		behaviour.CreateActionIcons();

		AnimationEffects.GetInstance().MakeBuildingEmit(_masterObject.transform.position);
		AudioManager.GetInstance().StopSound("SoundBuild");
		AudioManager.GetInstance().StopSound("SoundHammer");
		AudioManager.GetInstance().PlaySound("SoundBuildFinal");
	}
}

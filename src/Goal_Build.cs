using UnityEngine;


/// <summary>
/// Builds a construction in place of the master object (a build spot): the unit works facing it
/// while the scaffolding and a progress bar show, the bar filling by step percent a second, e.g.
/// 2 seconds at step 50. At 100 the new construction stands on the master's waypoint.
/// </summary>
public class Goal_Build : GoalComposite {
	private const float ProgressEnd = 100f;
	private BuildConstructionAction _action;
	private GameObject _masterObject;
	private BuildingManager.ConstructionType _constructionType;
	private float _step;
	private bool _removeFromPath;
	private float _progress;
	private ProgressBar _progressBar;

	/// <summary>
	/// With removeFromPath the master is taken off its waypoint and destroyed; otherwise it is only
	/// hidden and stays on the waypoint, so destroying the construction later can show it again.
	/// </summary>
	public Goal_Build (GameObject owner, BuildConstructionAction action, GameObject masterObject, BuildingManager.ConstructionType constructionType, float step, bool removeFromPath) : base(owner) {
		_action = action;
		_masterObject = masterObject;
		_constructionType = constructionType;
		_step = step;
		_removeFromPath = removeFromPath;
		_progress = 0;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		// Without a master there is nothing to build on.
		if (_masterObject == null) {
			Status = GoalStatus.completed;
			return;
		}
		AddSubgoal(new Goal_PlayInteractAnimation(Owner, _masterObject, "interact_"));
		// The scaffolding is the master's "Build" child; not every object has one.
		if (_masterObject.transform.FindChild("Build") != null) {
			BuildingManager.GetInstance().ShowDust(_masterObject, true);
		}
		_progressBar = ProgressBar.Create();
		_progressBar.transform.parent = _masterObject.transform;
		_progressBar.Show(_masterObject);
		_progressBar.UpdateProgress(_progress);
		AudioManager.GetInstance().PlaySound("SoundBuild");
		AudioManager.GetInstance().PlaySound("SoundHammer");
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (Status == GoalStatus.completed) {
			return Status;
		}
		if (ProcessSubgoals () == GoalStatus.completed) {
			_progress += Time.deltaTime * _step;
			_progressBar.UpdateProgress(_progress);
			if (_progress >= ProgressEnd) {
				Build();
				Status = GoalStatus.completed;
			}
		}
		return Status;
	}

	/// <summary>
	/// The construction keeps the action's price, one entry per resource type, so that destroying
	/// it can refund a part.
	/// </summary>
	private void Build () {
		_progressBar.Hide();
		GameObject prefab = Util.GetConstructionPrefabByType(_constructionType);
		GameObject construction = (GameObject)Object.Instantiate(prefab, _masterObject.transform.position, _masterObject.transform.rotation);

		ResourceRequire require = ResourceRequire.GetResourceRequire(_action.gameObject);
		BaseBehaviour behaviour = construction.GetComponent<BaseBehaviour>();
		if (require != null && behaviour != null) {
			behaviour.SetPrice(require.needResourceTypeAndAmount);
		}

		WayPoint wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(_masterObject);
		if (wayPoint != null) {
			wayPoint.AttachGameObject(construction);
		}
		if (_removeFromPath) {
			if (wayPoint != null) {
				wayPoint.DetachGameObject(_masterObject);
			}
			Object.Destroy(_masterObject);
		} else {
			_masterObject.SetActiveRecursively(false);
		}

		AnimationEffects.GetInstance().MakeBuildingEmit(construction.transform.position);
		AudioManager.GetInstance().StopSound("SoundBuild");
		AudioManager.GetInstance().StopSound("SoundHammer");
		AudioManager.GetInstance().PlaySound("SoundBuildFinal");
		// The tutorial recounts its objects half a second later.
		if (TutorialManager.GetInstance() != null) {
			TutorialManager.GetInstance().SendMessage("OnChangeObjectState", true);
		}
	}
}

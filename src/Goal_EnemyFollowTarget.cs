/*
 * Sends an enemy along a path to its target and then triggers an interaction with what it reached.
 * Activate finds the route from the waypoint nearest the owner to the target's waypoint, or to the
 * given object when the target has none. It also records that start waypoint for the brain in the
 * shared band-point dictionary. A non-empty route adds wait, bomb animation, bomb notification,
 * path-following and linking subgoals, in that order. An empty route marks the goal failed.
 * Process reports a failed goal as completed, and once the subgoals complete it sends
 * OnEnemyInteract to the reached objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Goal_EnemyFollowTarget : GoalComposite {
	private GameObject ToGameObject;
	private WayPoint ToWayPoint;
	private bool useBarriers;
	private Dictionary<EnemyBrain, WayPoint> _bandPoints;
	private EnemyBrain _brain;
	private Target _target;

	public Goal_EnemyFollowTarget (GameObject owner, Target target, GameObject To, bool useBarriers, Dictionary<EnemyBrain, WayPoint> bandPoints, EnemyBrain brain) : base(owner) {
		_target = target;
		ToGameObject = To;
		// The target's waypoint takes priority over To in both the path search and the linking; To
		// is used only when this is null.
		ToWayPoint = target.TargetPoint;
		this.useBarriers = useBarriers;
		_bandPoints = bandPoints;
		_brain = brain;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		var from = PathManager.GetInstance().GetNearWayPoint(Owner.transform.position);
		PathCollection path;
		if (ToWayPoint != null) {
			path = PathManager.GetInstance().FindPath(from, ToWayPoint, useBarriers);
		} else {
			path = PathManager.GetInstance().FindPath(from, ToGameObject, useBarriers);
		}
		if (_bandPoints != null) {
			if (_brain == null) {
				Logger.LogError("Goal_FollowPath: EnemyBrain not set for Enemy(set container forregitration points)!Registration target points for ememy is fail! You may setting 'null' for \"bandPoint\", so as to disabled registration points for Enemy, or set to 'brain' BrainEnemy component this Enemy.");
			} else {
				_bandPoints[_brain] = from;
			}
		}

		if (path.GetLength() > 0) {
			AddSubgoal(new Goal_WaitForSeconds(Owner, 0.5f));
			// Sender is set before the notify subgoal that carries _target, so the EmitBomb
			// receiver gets a target whose sender is this owner.
			_target.Sender = Owner;
			AddSubgoal(new Goal_PlayAnimation(Owner, "bomb_", ToGameObject, false));
			AddSubgoal(new Goal_Notify(Owner, AnimationEffects.GetInstance().gameObject, "EmitBomb", _target));
			AddSubgoal(new Goal_FollowPath(Owner, path, _bandPoints, _brain));
			if (ToWayPoint != null) {
				AddSubgoal(new Goal_LinkGameObject(Owner, ToWayPoint));
			} else {
				AddSubgoal (new Goal_LinkGameObject (Owner, ToGameObject));
			}
		} else 
			Status = GoalStatus.failed;			
	}
	
	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (Status == GoalStatus.failed) {
			return GoalStatus.completed;
		}
		if (ProcessSubgoals () == GoalStatus.completed) {
			Status = GoalStatus.completed;
			if (ToWayPoint != null) {
				List<GameObject> listOfObject = ToWayPoint.GetGameObjects ();
				for (int i = 0; i < listOfObject.Count; i++) {
					GameObject go = listOfObject [i];
					// Null entries and the owner itself are skipped, so the enemy never messages
					// itself even when it is attached to the same waypoint.
					if (go != null && go != Owner)
						go.SendMessage ("OnEnemyInteract", SendMessageOptions.DontRequireReceiver);
				}
			} else {
				if (ToGameObject != null && ToGameObject != Owner)						
					ToGameObject.SendMessage ("OnEnemyInteract", SendMessageOptions.DontRequireReceiver);
			}
		}
		return Status;
	}
}

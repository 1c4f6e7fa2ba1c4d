/*
 * Walks the owner to a game object or a waypoint by computing a route and handing the movement to
 * a single Goal_FollowPath subgoal. The constructors choose the destination and whether barriers
 * are respected. They also set whether to stop short of the last waypoint, an optional fixed start
 * waypoint, an optional ready-made path, and the band-point dictionary with its brain. The goal
 * completes as soon as its subgoals report completed.
 */
using System.Collections.Generic;
using UnityEngine;


public class Goal_FollowTo : GoalComposite {
	private GameObject ToGameObject;
	private WayPoint ToWayPoint;
	private bool useBarriers;
	private bool _stopBeforeEndWayPoint;
	/// <summary>
	/// When a path comes in through the constructor, Activate skips the path search and the
	/// band-point registration and just follows it.
	/// </summary>
	private PathCollection _path;
	private Dictionary<EnemyBrain, WayPoint> _bandPoints;
	private EnemyBrain _brain;
	private WayPoint _from;

	public Goal_FollowTo (GameObject owner, GameObject To) : base(owner) {
		ToGameObject = To;		
		useBarriers = true;
		_stopBeforeEndWayPoint = false;
		_path = null;
		_brain = null;
		_bandPoints = null;
		_from = null;
	}

	public Goal_FollowTo (GameObject owner, WayPoint To) : base(owner) {
		ToWayPoint = To;		
		useBarriers = true;
		_stopBeforeEndWayPoint = false;
		_path = null;
		_brain = null;
		_bandPoints = null;
		_from = null;
	}

	public Goal_FollowTo (GameObject owner, WayPoint To, bool useBarriers) : base(owner) {
		ToWayPoint = To;		
		this.useBarriers = useBarriers;
		_stopBeforeEndWayPoint = false;
		_path = null;
		_brain = null;
		_bandPoints = null;
		_from = null;
	}

	public Goal_FollowTo (GameObject owner, WayPoint To, bool useBarriers, Dictionary<EnemyBrain, WayPoint> bandPoints, EnemyBrain brain) : base(owner) {
		ToWayPoint = To;		
		this.useBarriers = useBarriers;
		_stopBeforeEndWayPoint = false;
		_path = null;
		_brain = brain;
		_bandPoints = bandPoints;
		_from = null;
	}


	public Goal_FollowTo (GameObject owner, GameObject To, bool useBarriers) : base(owner) {
		ToGameObject = To;
		ToWayPoint = null;
		this.useBarriers = useBarriers;
		_stopBeforeEndWayPoint = false;
		_path = null;
		_brain = null;
		_bandPoints = null;
		_from = null;
	}

	public Goal_FollowTo (GameObject owner, WayPoint To, bool useBarriers, bool stopBeforeEndWayPoint) : base(owner) {
		ToWayPoint = To;
		this.useBarriers = useBarriers;
		_stopBeforeEndWayPoint = stopBeforeEndWayPoint;
		_path = null;
		_brain = null;
		_bandPoints = null;
		_from = null;
	}

	public Goal_FollowTo (GameObject owner, WayPoint To, bool useBarriers, bool stopBeforeEndWayPoint, Dictionary<EnemyBrain, WayPoint> bandPoints, EnemyBrain brain) : base(owner) {
		ToWayPoint = To;
		this.useBarriers = useBarriers;
		_stopBeforeEndWayPoint = stopBeforeEndWayPoint;
		_path = null;
		_brain = brain;
		_bandPoints = bandPoints;
		_from = null;
	}

	public Goal_FollowTo (GameObject owner, bool stopBeforeEndWayPoint, PathCollection path) : base(owner) {
		ToWayPoint = null;
		useBarriers = false;
		_stopBeforeEndWayPoint = stopBeforeEndWayPoint;
		_path = path;
		_brain = null;
		_bandPoints = null;
		_from = null;
	}

	public Goal_FollowTo (GameObject owner, GameObject To, bool useBarriers, WayPoint From) : base(owner) {
		ToGameObject = To;		
		ToWayPoint = null;
		this.useBarriers = useBarriers;
		_stopBeforeEndWayPoint = false;
		_path = null;
		_brain = null;
		_bandPoints = null;
		_from = From;
	}

	public override void Activate () {
		Status = GoalStatus.active;
		if (_path == null) {
			// An explicit start waypoint overrides the one nearest the owner's current position.
			WayPoint from = _from == null ? PathManager.GetInstance().GetNearWayPoint(Owner.transform.position) : _from;
			if (ToWayPoint != null) {
				_path = PathManager.GetInstance().FindPath(from, ToWayPoint, useBarriers);
			} else {
				// The found path is kept in _path, so a later Activate reuses it instead of
				// searching again.
				_path = PathManager.GetInstance().FindPath(from, ToGameObject, useBarriers);
			}
			if (_bandPoints != null) {
				if (_brain == null) {
					Logger.LogError("Goal_FollowPath: EnemyBrain not set for Enemy(set container forregitration points)!Registration target points for ememy is fail! You may setting 'null' for \"bandPoint\", so as to disabled registration points for Enemy, or set to 'brain' BrainEnemy component this Enemy.");
				} else {
					// The brain's band point starts as this start waypoint; Goal_FollowPath then
					// overwrites it with each waypoint it moves toward.
					_bandPoints[_brain] = from;
				}
			}
		}
		// The stop-short flag, band points and brain are passed through; with null band points the
		// subgoal skips registration.
		AddSubgoal (new Goal_FollowPath(Owner, _path, _stopBeforeEndWayPoint, _bandPoints, _brain));
	}
	
	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (ProcessSubgoals () == GoalStatus.completed) {
			Status = GoalStatus.completed;
		}
		return Status;
	}
}

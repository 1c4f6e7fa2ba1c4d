/*
 * Moves the owner along a precomputed waypoint path, one point at a time. Activate turns the path
 * into arrays of positions and visibility flags, forward or reversed, and completes at once when
 * there is no path or it is empty. On each Process call where the subgoals report completed, the
 * goal either finishes at the last point or steps the owner toward the current point at Bot.speed
 * per second. Reaching a point switches the target to the next one, updates the owner's visibility
 * and queues a walk animation for the new direction. When band points are given, it also records
 * the new waypoint for the brain.
 */
using System.Collections.Generic;
using UnityEngine;


public class Goal_FollowPath :GoalComposite {
	/// <summary>
	/// This distance on x is subtracted from the final point when stopping short; for example, a
	/// last waypoint at (500, 200) becomes a target of (460, 200).
	/// </summary>
	private const float StopXBeforePoint = 40;
	private Vector2 _position;
	private PathCollection _path;
	private bool _stopBeforeWayPoint;
	private bool _toBack;
	private int _index;
	private Vector2[] _points;
	private bool[] _pointVisible;
	private bool _visible;
	private Dictionary<EnemyBrain, WayPoint> _bandPoints;
	private EnemyBrain _brain;

	public Goal_FollowPath (GameObject owner, PathCollection path) : base(owner) {
		_path = path;
		_stopBeforeWayPoint = false;
		_toBack = false;
	}

	public Goal_FollowPath (GameObject owner, PathCollection path, Dictionary<EnemyBrain, WayPoint> bandPoints, EnemyBrain brain) : base(owner) {
		_path = path;
		_stopBeforeWayPoint = false;
		_toBack = false;
		_bandPoints = bandPoints;
		_brain = brain;
	}

	public Goal_FollowPath (GameObject owner, bool back, PathCollection path) : base(owner) {
		_path = path;
		_stopBeforeWayPoint = false;
		_toBack = back;
	}

	public Goal_FollowPath (GameObject owner, PathCollection path, bool stopBeforeWayPoint, Dictionary<EnemyBrain, WayPoint> bandPoints, EnemyBrain brain) : base(owner) {
		_path = path;
		_stopBeforeWayPoint = stopBeforeWayPoint;
		_toBack = false;
		_bandPoints = bandPoints;
		_brain = brain;
	}

	public Goal_FollowPath (GameObject owner, PathCollection path, bool stopBeforeWayPoint) : base(owner) {
		_path = path;
		_stopBeforeWayPoint = stopBeforeWayPoint;
		_toBack = false;
	}

	public Goal_FollowPath (GameObject owner, PathCollection path, bool stopBeforeWayPoint, bool back) : base(owner) {
		_path = path;
		_stopBeforeWayPoint = stopBeforeWayPoint;
		_toBack = back;
	}
	
	private void SetAnim () {
		string directionAnimPostfix = Bot.GetDirectionDouble(_position);
		string animationName = Bot.walkAnimPrefix + directionAnimPostfix;
		AddSubgoal (new Goal_PlayAnimation(Owner, animationName, false));
	}
	
	public override void Activate () {
		if (initPoints())
			Status = GoalStatus.completed;
		else
			Status = GoalStatus.active;		
		SetAnim ();
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (ProcessSubgoals () == GoalStatus.completed) {
			// Finishing needs both conditions: _index past the array means the last point is
			// already the target, and the owner must also have arrived there.
			if (Bot.isAtPosition(_position) && _index >= _points.Length) {
				Status = GoalStatus.completed;
			} else {
				Vector2 toPos = new Vector2 (Owner.transform.position.x, Owner.transform.position.y);
				toPos = Vector2.MoveTowards(toPos, _position, Bot.speed * Time.deltaTime);
				Owner.transform.position = new Vector3(toPos.x, toPos.y, Owner.transform.position.z);
				if (Bot == null) {
					Bot = Owner.GetComponent<BotBehaviour>();
				}
				if (Bot.isAtPosition (_position) && _index < _points.Length) {
					_position = _points [_index];					
					setOwnerVisible (_pointVisible[_index]);
					SetAnim ();
					if (_bandPoints != null) {
						if (_brain == null) {
							Logger.LogError("Goal_FollowPath: EnemyBrain not set for Enemy(set container forregitration points)!Registration target points for ememy is fail! You may setting 'null' for \"bandPoint\", so as to disabled registration points for Enemy, or set to 'brain' BrainEnemy component this Enemy.");
						} else {
							// Post-increment: the stored waypoint has the same index as the point
							// just chosen, and then _index moves on; without band points the index
							// advances without any registration.
							_bandPoints[_brain] = _path.GetWayPoint(_index++);							
						}
					} else {
						_index++;
					}
				}
			}
		}
		return Status;
	}
	
	private bool initPoints() {
		if (_path == null) {
			Logger.LogWarning ("== THIS OBJECT IS NOT PROBABLY LINKED ===");
			return true;
		}
		if (_path.GetLength () == 0) {
			return true;
		}
		// Example: a forward path of three waypoints fills _points[0..2]; the owner then heads to
		// _points[0] with _index 1, so later steps take points 1 and 2.
		_points = new Vector2[_path.GetLength()];
		_pointVisible = new bool[_path.GetLength()];
		 // A reverse walk starts past the end because pashNextPoint decrements before reading,
		 // which yields waypoints len-1 down to 0.
		 _index = _toBack ? _path.GetLength() : 0;
		int i = 0; 
		while (pashNextPoint()) {
			_pointVisible[i] = _visible;
			_points[i++] = _position;
		}
		_index = 0;
		_position = _points[_index++];
		return false;
	}

	private bool pashNextPoint() {
		WayPoint point;
		int len = _path.GetLength();
		if ((!_toBack && _index < len) || (_toBack && _index > 0)) {
			if (_toBack) {
				_index--;
			}
			point = _path.GetWayPoint (_index);
			WayPoint prePoint = _path.GetWayPoint(_index - 1);
			// A point is hidden only when both it and the previous waypoint in path order are
			// hidden. So the first hidden point after a visible one still shows the owner, and the
			// second one hides it.
			_visible = !(point.IsHide && prePoint != null && prePoint.IsHide);
			_position = point.GetPosition ();			
			if (_stopBeforeWayPoint && !_toBack && (_index + 1) == len) {
				_position = _position - new Vector2 (StopXBeforePoint, 0);
			}
			if (!_toBack) {
				_index++;				
			}
			return true;
		} else {
			return false;
		}
	}

	private void setOwnerVisible(bool flag) {
		foreach (Transform child in Owner.transform) {
			// Children whose names start with "shadow" keep their current renderer state.
			if (child.name.StartsWith("shadow")) {
				continue;
			}
			if (child.renderer != null) {
				child.renderer.enabled = flag;
			}
		}
		Owner.renderer.enabled = flag;
	}
	
}

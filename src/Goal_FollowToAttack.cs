/*
 * Sends the owner to a spot beside a target object. Activate picks a point 60 to 100 units to the
 * right of the target's position at that moment and queues a walk animation. Process then moves
 * the owner toward that point each frame until it is within 50 units of it.
 */
using UnityEngine;


public class Goal_FollowToAttack : GoalComposite {
	private GameObject _to;
	private Vector2 _position;
	
	public Goal_FollowToAttack (GameObject owner, GameObject To) : base(owner) {
		_to = To;
	}
	
	private void setAnim () {
		string directionAnimPostfix = Bot.GetDirectionDouble(_position);
		string animationName = Bot.walkAnimPrefix + directionAnimPostfix;
		AddSubgoal (new Goal_PlayAnimation(Owner, animationName, false));
	}
	
	public override void Activate () {	
		// The point is fixed at activation and does not follow the target if the target moves
		// afterwards.
		_position =  new Vector2(_to.transform.position.x + Random.Range(60f, 100f), _to.transform.position.y);
		setAnim ();		
		Status = GoalStatus.active;		
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (ProcessSubgoals () == GoalStatus.completed) {
			if (Bot.isAtPosition(_position, 50)) {
				Status = GoalStatus.completed;
			} else {
				Vector2 toPos = new Vector2 (Owner.transform.position.x, Owner.transform.position.y);
				toPos = Vector2.MoveTowards(toPos, _position, Bot.speed * Time.deltaTime);
				Owner.transform.position = new Vector3(toPos.x, toPos.y, Owner.transform.position.z);
			}
		}
		return Status;
	}
}

using UnityEngine;


/// <summary>
/// Plays a clip of the owner's animated sprite. With a face target, the clip name is the given
/// prefix plus the side the target is on, e.g. "fight_" becomes "fight_left".
/// </summary>
public class Goal_PlayAnimation : GoalComposite {
	protected string animName;
	protected GameObject faceTarget;
	protected bool waitForEnd;
	private tk2dAnimatedSprite _sprite;

	/// <summary>
	/// Completes at once, leaving the clip playing.
	/// </summary>
	public Goal_PlayAnimation (GameObject owner, string animName) : base(owner) {
		this.animName = animName;
		waitForEnd = false;
	}

	/// <summary>
	/// With waitForEnd the goal completes only when the clip has stopped.
	/// </summary>
	public Goal_PlayAnimation (GameObject owner, string animName, bool waitForEnd) : base(owner) {
		this.animName = animName;
		this.waitForEnd = waitForEnd;
	}

	public Goal_PlayAnimation (GameObject owner, string animName, GameObject faceTarget, bool waitForEnd) : base(owner) {
		this.animName = animName;
		this.faceTarget = faceTarget;
		this.waitForEnd = waitForEnd;
	}

	/// <summary>
	/// A clip that is already playing goes on rather than restarting, so walking on between two
	/// waypoints in the same direction does not jump back to the first frame.
	/// </summary>
	public override void Activate () {
		Status = GoalStatus.active;
		string clip = animName;
		if (faceTarget != null) {
			clip += Bot.GetDirectionDouble(faceTarget.transform.position);
		}
		// The owner can be gone by now, e.g. an enemy another knight has already destroyed.
		_sprite = Owner.GetComponent<tk2dAnimatedSprite>();
		if (_sprite != null && (_sprite.clipName != clip || !_sprite.isPlaying())) {
			_sprite.Play(clip);
		}
	}

	public override GoalStatus Process () {
		ActivateIfInactive ();
		if (!waitForEnd || _sprite == null || !_sprite.isPlaying()) {
			Status = GoalStatus.completed;
		}
		return Status;
	}
}

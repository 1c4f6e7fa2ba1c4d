using UnityEngine;


/// <summary>
/// Starts the owner's work animation facing the object worked at: the prefix plus the side, e.g.
/// "interact_right". It completes at once and the clip keeps playing during the work.
/// </summary>
public class Goal_PlayInteractAnimation : Goal_PlayAnimation {
	public Goal_PlayInteractAnimation (GameObject owner, GameObject target, string animPrefix) : base(owner, animPrefix, target, false) {
	}
}

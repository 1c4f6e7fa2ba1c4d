/*
 * Turns a bridge into a buildable resource target. When gathering starts it plays the build sounds
 * and the "fix" animation and shows the Dust child. When the resource is got it completes the task
 * and closes out the effects.
 */
using UnityEngine;

public class Bridge : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnStartGetting()
	{
		AudioManager.GetInstance().PlaySound("SoundBuild");
		AudioManager.GetInstance().PlaySound("SoundHammer");
		
		GetComponent<tk2dAnimatedSprite>().Play("fix");
		transform.FindChild("Dust").gameObject.SetActiveRecursively(true);
	}
	
	void OnGotResource()
	{
		GetComponent<TaskCompleterObject>().isComplete = true;
		// The dust fades over half a second and then calls OnDustEnd on this object, which hides
		// it again.
		AnimationEffects.GetInstance().FadeChangeSprite(1.0f, 0.0f, 0.5f, transform.FindChild("Dust").gameObject, "OnDustEnd", gameObject);
		AnimationEffects.GetInstance().MakeBuildingEmit(transform.position);
		
		SelectionManager.HideMarker(gameObject);
		
		BoxCollider collider = GetComponent<BoxCollider>();
		if (collider != null)
		{
			collider.enabled = false;
		}
		
		AudioManager.GetInstance().StopSound("SoundBuild");
		AudioManager.GetInstance().StopSound("SoundHammer");
		AudioManager.GetInstance().PlaySound("SoundBuildFinal");
	}
	
	void OnDustEnd()
	{
		transform.FindChild("Dust").gameObject.SetActiveRecursively(false);
	}
}

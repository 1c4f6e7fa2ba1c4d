using UnityEngine;

[AddComponentMenu("Epic Journey/Prefabs/System/Hint/ResourceIcon")]
public class ResourceIcon : MonoBehaviour {

	// Use this for initialization
	void Start () {
			AnimationEffects.GetInstance().PlayClipOn(gameObject, "ResourceIconAnim", "OnAnimationEnd");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnAnimationEnd()
	{
		// Destroys the parent, so this icon is expected to sit under a container object that is
		// removed with it after the animation.
		Destroy(gameObject.transform.parent.gameObject);
	}	
}

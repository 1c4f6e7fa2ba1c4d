/*
 * Shows a Dust child while a resource is being gathered, fades it out over half a second when
 * gathering ends, then hides it; each step skips a missing Dust child.
 */
using UnityEngine;

public class DustResource : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnStartGetting()
	{
		Transform dust = transform.FindChild("Dust");
		if (dust != null)
			dust.gameObject.SetActiveRecursively(true);
	}
	
	void OnGotResource()
	{
		Transform dust = transform.FindChild("Dust");
		if (dust != null)
			AnimationEffects.GetInstance().FadeChangeSprite(1.0f, 0.0f, 0.5f, dust.gameObject, "OnDustEnd");
		
		AnimationEffects.GetInstance().MakeBuildingEmit(transform.position);
	}
	
	void OnDustEnd()
	{
		Transform dust = transform.FindChild("Dust");
		if (dust != null)
			dust.gameObject.SetActiveRecursively(false);
	}
}

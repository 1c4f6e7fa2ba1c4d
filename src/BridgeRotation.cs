/*
 * Swings a bridge between two orientations, and on interaction turns on the linked switcher's
 * RotationBridgeSwitcher component.
 */
using UnityEngine;

public class BridgeRotation : MonoBehaviour {
	public GameObject switcher;
	public WayPoint wayPoint1;
	public WayPoint wayPoint2;

    bool directionIsUp = true;
	
	public void StartRotateBridge(){
		tk2dAnimatedSprite anim = GetComponent<tk2dAnimatedSprite>();
        // Without an animated sprite the direction flag is left unchanged.
        if(anim == null)
            return;
		
		if (directionIsUp)
			anim.Play("rotation_ToUp");
		else
			anim.Play("rotation_ToRight");
		
		TranslateToWayPoint();
		// The flag flips after playing, so calls alternate: the first plays "rotation_ToUp" and
		// the next plays "rotation_ToRight".
		directionIsUp = !directionIsUp;
		
	}
	
	void TranslateToWayPoint(){
	}
	
	void OnInteract(){
		Logger.Log("BridgeRotation: OnInteract");
		var rotSwitcher = switcher.GetComponent<RotationBridgeSwitcher>();
		if (rotSwitcher != null)
		{
			rotSwitcher.enabled = true;
		}
		else
		{
			Logger.Log("is not found");
		}
	}
}

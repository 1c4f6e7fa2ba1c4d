using UnityEngine;

public class RotationBridgeSwitcher : MonoBehaviour
{

    public GameObject architect;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Forwards the click to the architect's StartRotateBridge (BridgeRotation) only while enabled;
	/// architect must be assigned.
	/// </summary>
	void OnMouseUp()
	{
		Logger.Log("RotationBridgeSwitcher: Mouse Click");
		if (enabled)
		{
			architect.SendMessage("StartRotateBridge");
		}
	}
	
	void OnInteract()
	{
	}

}

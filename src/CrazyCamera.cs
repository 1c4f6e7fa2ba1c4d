using UnityEngine;

/// <summary>
/// While shake is set, the camera jumps to a random integer offset in -10..9 each frame; otherwise
/// it snaps back to the origin, keeping z.
/// </summary>
public class CrazyCamera : MonoBehaviour {
	
	public bool shake;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (shake) {
			transform.position = new Vector3(Random.Range(-10, 10), Random.Range(-10, 10),
				transform.position.z);
		} else {
			transform.position = new Vector3(0f, 0f, transform.position.z);
		}
	}

    private void OnSceneTaskComplete() {
        Logger.Log("OnSceneTaskComplete: camera detonator");
    }
}

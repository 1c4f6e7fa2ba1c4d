using UnityEngine;

/// <summary>
/// Marks this object's music theme; holds no logic, only the tag.
/// </summary>
public class MusicTheme : MonoBehaviour {
	/// <summary>
	/// Defaults to empty, never null, so unset objects compare safely.
	/// </summary>
	public string theme = string.Empty;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

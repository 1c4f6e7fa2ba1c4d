using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// When destroyed, it asks its emitter to spawn a replacement.
/// </summary>
public class EmittedResource : MonoBehaviour {
	public ResourceEmitter parent = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnDestroy()
	{
		// Placed resources have no parent and respawn nothing.
		if (parent == null)
			return;
		
		parent.Emit(true);
	}
}

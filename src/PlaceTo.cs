/*
 * Holds a target object, logs a warning at start when it is unset, and only logs on interaction.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlaceTo : MonoBehaviour {
  public GameObject PlaceToObject;

	// Use this for initialization
  private void Start () {
    if (PlaceToObject == null) {
      Logger.Log("PlaceToObject is not set!");
    }
  }
	
	private void OnInteract() {
		Logger.Log("OnInteract");
		
	}
}

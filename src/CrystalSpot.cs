/*
 * Marks the attached TaskCompleterObject complete once a unit reaches this spot.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class CrystalSpot : MonoBehaviour {
	
	// Use this for initialization
	public CrystalSpot () {
	
	}
	
	public void OnDestinationReached(){
		Logger.Log("CrystalSpot: OnDestinationReached");
		GetComponent<TaskCompleterObject>().isComplete = true;	
	}
}

/*
 * Fast-forwards the particle emitter at start in one-second steps; initialTime 10 runs ten steps.
 */
using UnityEngine;

public class InitParticles : MonoBehaviour {
	public float initialTime = 10f;
	// Use this for initialization
	void Start () {
		
		for(int i = 0; i < initialTime;i++){
			particleEmitter.Simulate(1.0f);
		}
	}
}

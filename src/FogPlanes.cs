/*
 * Places this object at a set start point, then circles each fog plane around it every frame.
 */
using UnityEngine;

public class FogPlanes : MonoBehaviour {

	public Transform[] Planes;
	public float[] Radiuses;
	public Vector3 StartPosition;
	public float speed = 0.5f;

	// Use this for initialization
	void Start () {
		this.transform.position = StartPosition;
	}
	
	// Update is called once per frame
	void Update () {
		for(int s = 0; s < Planes.Length; ++s){

			float t = speed * Time.time;
			float sinT =  Mathf.Sin(t);
			float cosT =  Mathf.Cos(t);

			// All planes share one angle; z stays near -30, wobbling by up to 1 at a speed scaled
			// by the radius.
			Planes[s].localPosition = new Vector3 (Radiuses[s]*sinT,Radiuses[s]*cosT,-30f + Mathf.Sin(Radiuses[s]*t));
		}
	}
}

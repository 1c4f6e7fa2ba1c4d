/*
 * On Start, records the rock's placed position and lifts it to y=500. OnRockFall stops the first
 * Gendalf's animation, waits a second, then moves the rock down at 700 units a second until it
 * reaches the recorded height. It then snaps the rock into place and plays sound, camera shake,
 * rockfall and dust effects.
 */
using System.Collections;
using UnityEngine;

public class Rockfall : MonoBehaviour
{
	private Vector3 destinationPos;
	
	private float rockSpeed = 100f;
	
	private float rockAcceleration = 7f;
	
	void Start() 
	{
		destinationPos = transform.position;
		transform.position = new Vector3(transform.position.x, 500, transform.position.z);
	}
	
	public void OnRockFall()
	{
		StartCoroutine(Fall());
	}
	
	private IEnumerator Fall() 
	{
		Gendalf[] gandalfs = (Gendalf[]) GameObject.FindSceneObjectsOfType(typeof(Gendalf));
		if (gandalfs != null && gandalfs.Length > 0)
		{
			tk2dAnimatedSprite sprite = gandalfs[0].GetComponent<tk2dAnimatedSprite>();
			sprite.Play("stop");
		}
		
		yield return new WaitForSeconds(1);
		
		while (transform.position.y > destinationPos.y) 
		{
			// Each frame moves deltaTime × 100 × 7; at 0.02 s per frame that is 14 units, so the
			// rock can overshoot before the snap below.
			transform.Translate(-transform.up * Time.deltaTime * rockSpeed * rockAcceleration);
			yield return new WaitForEndOfFrame();
		}

		transform.position = destinationPos;

		AudioManager.GetInstance().PlaySound("pick");
		AnimationEffects.GetInstance().CrazyCamera(1f);
		AnimationEffects.GetInstance().RockfallEffect(1f);
		AnimationEffects.GetInstance().ShowDust(gameObject, 2);
		yield return null;
	}
	
}

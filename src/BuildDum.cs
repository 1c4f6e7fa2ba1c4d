/*
 * Task NPC action that runs once its dependent task is complete. It fades in a stone prefab at a
 * fixed position with a building effect, starts the level's water particle, waterfall and lake
 * animations, then reveals the canal water sprite over twelve seconds before completing.
 */
using System;
using UnityEngine;

/// <summary>
/// Make dum
/// </summary>
public class BuildDum : TaskNpc
{
	
	private GameObject waterParticles;
	private GameObject waterFall;
	private GameObject lakeSprite;
		
    public override void Do()
    {
		// Returning here leaves the task incomplete, so nothing is built until Do runs again after
		// the dependency finishes.
		if (!IsDependentTaskComplete()) {
		return;
		}
        UnityEngine.Object dumToBuildPrefab = Resources.Load("Resources/DumpFixStone");
        Vector3 pos = new Vector3(450, -76, -20);
        GameObject buildableSprite = (GameObject)MonoBehaviour.Instantiate(dumToBuildPrefab);
        buildableSprite.transform.position = pos;

        AnimationEffects.GetInstance().FadeChangeSprite(0,1,0.5f,buildableSprite, null);
        AnimationEffects.GetInstance().MakeBuildingEmit(buildableSprite.transform.position);
		
		waterParticles = GameObject.Find("WaterParticlesLevel9");
		waterFall = GameObject.Find("WaterfallLevel9");
		lakeSprite = GameObject.Find("LakeSprite");
		waterParticles.GetComponent<ParticleEmitter>().emit = true;
		waterParticles.GetComponent<Animation>().Play();
		waterFall.GetComponent<Animation>().Play();
		lakeSprite.GetComponent<Animation>().Play();
		
		GameObject canal = GameObject.Find("CanalGround");
		GameObject canelWater = canal.transform.FindChild("canal_water_sprite").gameObject;
		canelWater.active = true;
		AnimationEffects.GetInstance().FadeChangeSprite(0,1,12f, canelWater,null);
		CompleteTask(this);
    }
}

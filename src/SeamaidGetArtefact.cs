/*
 * Task NPC action that checks the dependent task and required resources. It then brings Magic_ball
 * forward and plays a star track from it to a fixed point before completing.
 */
using UnityEngine;

/// <summary>
/// Seamaid will get the artefact after delivering Food for Aquarians to the boat
/// </summary>
public class SeamaidGetArtefact : TaskNpc
{
    private GameObject artefact;

    public override void Do()
    {
		if (!IsDependentTaskComplete()) {
		return;
		}
        ResourceRequire requires = GetComponent<ResourceRequire>();
        // Resources are only checked here and never taken from the main building.
        if (!MainBuilding.GetInstance().HasResources(requires.needResourceTypeAndAmount))
        {
            Logger.Log("Not enough resouces");
            return;
        }
        artefact = GameObject.Find("Magic_ball");
        // If Magic_ball is missing, the effect is skipped but the task still completes.
        if (artefact != null)
        {
            artefact.transform.position = new Vector3(artefact.transform.position.x, artefact.transform.position.y, -30);
            AnimationEffects.GetInstance().ShowStarTrack2(artefact.transform.position, new Vector3(52,318,-30));   
        }
        
        CompleteTask(this);
        
    }
}

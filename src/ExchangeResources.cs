/*
 * Task NPC action that trades with the main building once the dependent task is complete. It takes
 * the ResourceRequire amounts, adds the ResourceGiver amounts and plays a building effect.
 */
using UnityEngine;

public class ExchangeResources : TaskNpc
{
    public bool IsArtefactReceived;
    public bool CompleteAfter = true;

    public override void Do()
    {
		if (!IsDependentTaskComplete()) {
		return;
		}
        ResourceRequire requires = GetComponent<ResourceRequire>();
        ResourceGiver giver = GetComponent<ResourceGiver>();
        MainBuilding.GetInstance().GetResources(requires.needResourceTypeAndAmount);
        MainBuilding.GetInstance().AddResources(giver.giveResourceTypeAndAmount);
        AnimationEffects.GetInstance().MakeBuildingEmit(MainBuilding.GetInstance().transform.position);
        // Clearing CompleteAfter lets the trade repeat without completing the task.
        if (CompleteAfter)
        {
            CompleteTask(this);
        }
    }
}

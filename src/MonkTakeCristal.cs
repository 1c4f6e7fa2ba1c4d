using UnityEngine;

/// <summary>
/// Monk will take the crital if resources are ok
/// 
/// </summary>
public class MonkTakeCristal : TaskNpc
{
    private GameObject monk;
    
    public override void Do()
    {
		if (!IsDependentTaskComplete()) {
		return;
		}		
        ResourceRequire requires = GetComponent<ResourceRequire>();
        // Nothing is taken unless all required resources are present.
        if (!MainBuilding.GetInstance().HasResources(requires.needResourceTypeAndAmount))
        {
            Logger.Log("Not enough resouces");
            return;
        }
        monk = GameObject.Find("Monk");

        // If no Monk object exists, nothing is taken and the task stays incomplete.
        if (monk == null)
        {
            Logger.Log("Monk is not found");
            return;
        }
        MainBuilding.GetInstance().GetResources(requires.needResourceTypeAndAmount);
        WayPoint waypoint = PathManager.GetInstance().FindGameObjectWayPoint(monk);
        // Completion does not require the Monk to be on a waypoint.
        if (waypoint != null)
        {
            waypoint.DetachGameObject(monk);
        }
        CompleteTask(this);
        
    }
}

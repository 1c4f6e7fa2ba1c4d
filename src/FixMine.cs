using UnityEngine;

/// <summary>
/// Fix the mine
/// </summary>
public class FixMine : TaskNpc
{

    private GameObject mine;
    private GameObject marker;

    /// <summary>
    /// Activates the mine and its Marker child, then completes the task.
    /// </summary>
    public override void Do()
    {
        base.Do();
        mine = GetMine();                                                     
        mine.active = true;                 
        marker.active = true;
        CompleteTask(this);
        
    }

    /// <summary>
    /// Cached after the first lookup; the mine is found while still inactive. Throws if "Mine" or
    /// its "Marker" child is missing.
    /// </summary>
    private GameObject GetMine()
    {
        if (mine != null)
        {
            return mine;
        }
        mine = System.Array.Find((GameObject[])FindSceneObjectsOfType(typeof(GameObject)), go => go.name == "Mine");
        marker = mine.transform.FindChild("Marker").gameObject;
        
        return mine;
    }
}

using UnityEngine;

public class OpenField : TaskNpc
{
    private GameObject mine;
    private GameObject marker;

    /// <summary>
    /// Activates "Field" and its Marker child and completes the task. The lookup, which finds the
    /// field while still inactive, is cached after first use.
    /// </summary>
    public override void Do()
    {
        base.Do();
        mine = GetField();
        mine.active = true;
        marker.active = true;
        CompleteTask(this);
        
    }

    private GameObject GetField()
    {
        if (mine != null)
        {
            return mine;
        }
        mine = System.Array.Find((GameObject[])FindSceneObjectsOfType(typeof(GameObject)), go => go.name == "Field");
        marker = mine.transform.FindChild("Marker").gameObject;
        return mine;
    }
}

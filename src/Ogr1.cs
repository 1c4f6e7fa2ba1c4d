/*
 * Task NPC action that, after the base action, detaches Ogr from its waypoint and sends it Act. If
 * Ogr has no waypoint, neither step happens.
 */
using UnityEngine;

/// <summary>
/// talk to Ogr in level1
/// </summary>
public class Ogr1 : TaskNpc
{
    public override void Do()
    {
        base.Do();
        Logger.Log("Ogr: Get out");
        GameObject go = GameObject.Find("Ogr");
        WayPoint waypoint = PathManager.GetInstance().FindGameObjectWayPoint(go);
        if (waypoint == null)
        {
            return;
        }
        waypoint.DetachGameObject(go);
        go.SendMessage("Act");
        
    }

}

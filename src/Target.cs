/*
 * Names a target waypoint and the construction type wanted there.
 */
using UnityEngine;

public class Target : ScriptableObject
{
    public WayPoint TargetPoint;
    public BuildingManager.ConstructionType TypeObjects;

    public GameObject Sender;
}

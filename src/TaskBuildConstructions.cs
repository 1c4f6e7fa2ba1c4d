/*
 * Checks whether enough buildings of each required construction type stand on the listed
 * waypoints. Start copies only the positive requirements out of constructions. Each IsCompleted
 * call then rebuilds the object list from the waypoints, counts matching BaseBehaviour types per
 * requirement and completes only if every count is met. Serialize and Unserialize pass
 * constructions and the constructionAmount array to base-class helpers, and the array they return
 * replaces the stored one.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class TaskBuildConstructions:TaskAtom
{
    public WayPoint[] wayPoints;

    private List<bool> results;
 
    [SerializeField]
    public Dictionary<BuildingManager.ConstructionType, int> constructions =
        new Dictionary<BuildingManager.ConstructionType, int>();

    /// <summary>
    /// Only requirements with an amount above zero from constructions; filled once in Start, so
    /// changes to constructions after Start are not seen.
    /// </summary>
    private Dictionary<BuildingManager.ConstructionType, int> constructionTypes
        = new Dictionary<BuildingManager.ConstructionType, int>();

    [SerializeField]
    [HideInInspector]
    private int[] constructionAmount = new int[BuildingManager.GetAsArray().Length];

    private List<GameObject> objects = new List<GameObject>();

    void Start()
    {
        foreach (var entry in constructions)
        {
            if (entry.Value <= 0) continue;

            constructionTypes.Add(entry.Key, entry.Value);
        }

        // The capacity is a hint only; IsCompleted clears and refills the list on every call.
        results = new List<bool>(constructionTypes.Count);
    }

    public override bool IsCompleted()
    {
        // The object list must be rebuilt first, because CheckBuildingType counts only what
        // UpdateBuildings last gathered.
        UpdateBuildings();

        results.Clear();

        foreach (var entry in constructionTypes)
        {
            results.Add(CheckBuildingType(entry.Key, entry.Value));
        }

        // With no positive requirements the list is empty, and LINQ All on an empty sequence
        // returns true, so the task completes at once.
        return IfAllTrue(results);
    }

    /// <summary>
    /// Identity predicate, so All simply asks whether every stored result is true.
    /// </summary>
    static Func<bool,bool> co = r => r;

    private static bool IfAllTrue(List<bool> res)
    {
        return res.All(co);
    }


    /// <summary>
    /// Counts gathered objects whose BaseBehaviour has the given type, skipping destroyed objects
    /// and objects without the component. For example, three matching buildings against an amount
    /// of 2 gives 3 &gt;= 2, so true.
    /// </summary>
    private bool CheckBuildingType(BuildingManager.ConstructionType type, int amount)
    {
        int counter = 0;

        foreach (var i in objects)
        {
            if (i == null) continue;

            BaseBehaviour behaviour = i.GetComponent<BaseBehaviour>();
            if (behaviour == null || behaviour.contructionType != type)
                continue;

            counter++;
        }

        return counter >= amount;
    }


    private void UpdateBuildings()
    {
        // Clearing first keeps objects from earlier calls from being counted twice.
        objects.Clear();

        if (wayPoints == null) return;

        foreach (WayPoint wp in wayPoints)
        {
            if (wp == null) continue;

            if (wp.GetGameObjects() != null && wp.GetGameObjects().Count > 0)
            {
                objects.AddRange(wp.GetGameObjects());
            }
        }
    }

    public override void Serialize()
    {
        constructionAmount = SerializeConstructionTypeAmountDictionary(constructions, constructionAmount);
    }

    public override void Unserialize()
    {
        constructionAmount = UnserializeConstructionTypeAmountDictionary(constructions, constructionAmount);
    }
}

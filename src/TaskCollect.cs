/*
 * Requires given resource amounts in the main building and shows progress while waiting. On the
 * first IsCompleted the amounts are unpacked from resourceStoreArray into resourceStore. After
 * that, each call optionally shows a "have/need" status and returns MainBuilding's verdict on the
 * whole dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskCollect : TaskAtom
{
    [SerializeField]
    public Dictionary<ResourceManager.ResourceType, int> resourceStore =
        new Dictionary<ResourceManager.ResourceType, int>();

    private static System.Array resourceTypeArray;

    [HideInInspector]
    [SerializeField]
    private int[] resourceStoreArray = new int[ResourceManager.GetAsArray().Length];

    public bool ShowStatus = true;

    private bool isSerialized = false;

    public override bool IsCompleted()
    {
        // Unpacks the stored array into the dictionary once, before the first check reads
        // resourceStore.
        if (!isSerialized)
        {
            Unserialize();
            isSerialized = true;
        }

        if (ShowStatus)
        {
            string status = null;
            foreach (KeyValuePair<ResourceManager.ResourceType, int> entry in resourceStore)
            {
                // The store holds every type; those not asked for are left out of the status.
                if (entry.Value <= 0) continue;
                int mainBuildingValue = MainBuilding.GetInstance().GetResourceCount(entry.Key);
                // The shown amount is capped at the target. For example, 7 held against 5 needed
                // shows "5/5".
                if (mainBuildingValue > entry.Value)
                {
                    mainBuildingValue = entry.Value;
                }
                // Entries are joined with ", ", giving for example "3/10, 5/5" for two requested
                // types.
                status = (status == null ? "" : status + ", ") + mainBuildingValue + "/" + entry.Value;
            }
            // When no type is requested, status stays null and the shown status is left unchanged.
            if (status != null)
            {
                UpdateStatus(status);
            }
        }

        bool isComplete = MainBuilding.GetInstance().HasResources(resourceStore);

        return isComplete;
    }

    public override void Serialize()
    {
        resourceStoreArray = SerializeResourceTypeAmountDictionary(resourceStore, resourceStoreArray);
    }

    public override void Unserialize()
    {
        resourceStoreArray = UnserializeResourceTypeAmountDictionary(resourceStore, resourceStoreArray);
    }
}

/*
 * Stores a tutorial step's resource thresholds as parallel key and amount arrays, sized to the
 * number of resource types. OnCreate must run before any resource check: it creates succesMap,
 * marks the object as initialized and rebuilds needResourceAmountAndTypes. During that rebuild
 * each positive amount is checked against MainBuilding, and unmet types are counted in
 * countNotSuccess. FromDictionary writes into the arrays only before initialization.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TutorialResourceRequire: ScriptableObject
{
    public int Length = ResourceManager.GetAsArray().Length;
    public int[] needResourceAmount = new int[ResourceManager.GetAsArray().Length];
    public ResourceManager.ResourceType[] needResourceKeys = new ResourceManager.ResourceType[ResourceManager.GetAsArray().Length];

    public Dictionary<ResourceManager.ResourceType, int> needResourceAmountAndTypes;

    public void FromDictionary(Dictionary<ResourceManager.ResourceType, int> resources)
    {
        if (!_isInit)
        {
            if (resources == null || resources.Count < 1) return;

            int counter = 0;
            // Copies entries in dictionary order and stops after Length of them; slots that are
            // not overwritten keep their old values.
            foreach (KeyValuePair<ResourceManager.ResourceType, int> entry in resources)
            {
                needResourceAmount[counter] = entry.Value;
                needResourceKeys[counter++] = entry.Key;
                if (counter >= Length) return;
            }
        }

    }

    public Dictionary<ResourceManager.ResourceType, int> ToDictionary()
    {
        Dictionary<ResourceManager.ResourceType, int> all =
          new Dictionary<ResourceManager.ResourceType, int>(Length);
        // Reset before recounting, so repeated calls do not add up.
        countNotSuccess = 0;
        for (int i = 0; i < Length; i++)
        {
            ResourceManager.ResourceType type = needResourceKeys[i];
            int val = needResourceAmount[i];
            // A key repeated in needResourceKeys keeps the later amount.
            all[type] = val;
            if (_isInit && val > 0)
            {
                // Needing 10 wood while holding 4 stores false and raises countNotSuccess to 1.
                succesMap[type] = MainBuilding.GetInstance().HasResource(type, val);
                if (!succesMap[type]) countNotSuccess++;
            }
        }

        return all;
        
    }

    public Dictionary<ResourceManager.ResourceType, bool> succesMap;
    public void OnCreate()
    {
        succesMap = new Dictionary<ResourceManager.ResourceType, bool>(Length);
        _isInit = true;
        needResourceAmountAndTypes = ToDictionary();
    }

    private bool _isInit = false;
    public int countNotSuccess = 0;



    
}

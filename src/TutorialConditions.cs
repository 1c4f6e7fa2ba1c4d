/*
 * Holds the trigger conditions of one tutorial step: counts of objects found by tag or name, and
 * optional resource thresholds. HasObjct compares each TutorialTagCount with what FindObjects
 * finds in the scene. The resource checks keep a per-type met flag in resourceRequire.succesMap
 * and the number of unmet types in countNotSuccess, updating them one type at a time. A step
 * counts as met when countNotSuccess reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialConditions : ScriptableObject
{
    public bool UseResourceRequire = false;
    public TutorialResourceRequire resourceRequire;
    public TutorialTagCount[] ObjectsInstances;
    public int CountTagInstances;

    

    /// <summary>
    /// Outside dynamic mode, entries that already passed are skipped. testCreated requires at least
    /// the expected count, !testCreated requires no objects when the expected count is 0, and
    /// replace applies both checks. For example, an expected count of 2 with 1 found under
    /// testCreated returns false. The method returns at the first failure, so entries checked
    /// earlier stay marked; an empty list returns true.
    /// </summary>
    public bool HasObjct(bool isDinamic, bool testCreated, bool replace)
    {        
        int count;
        foreach (TutorialTagCount obj in ObjectsInstances)
        {
            if (!isDinamic && obj.isChecked)
                continue;

            count = obj.CountObjectsInScene;

            if (replace || testCreated)
                if (count > 0 && FindObjects(obj) < count)
				{
                    return false;
				}
			if (replace || !testCreated)
				if (count == 0 && FindObjects(obj) > 0)
				{
					return false;
				}

            obj.isChecked = true;
        }

        return true;

    }

    private int FindObjects(TutorialTagCount _obj)
    {
        // By tag, only active objects count. By name, GameObject.Find finds only active objects,
        // so the result is 0 or 1.
        if (_obj.UseTag)
        {
            int count = 0;
            GameObject[] objs = GameObject.FindGameObjectsWithTag(_obj.ObjectTag);
            foreach (var obj in objs)
            {

                if (obj.active)
                    count++;
            }
            return count;
        }
        else
        {
            GameObject obj = GameObject.Find(_obj.ObjectName);

            if (obj != null) return 1;

            return 0;

        }
    }

    /// <summary>
    /// Updates every positive requirement. The result is the return of the last call, which reports
    /// countNotSuccess == 0 after all updates. With no positive requirements it returns false.
    /// </summary>
    public bool InitResorceHas()
    {
        bool has = false;
        foreach (KeyValuePair<ResourceManager.ResourceType, int> entry in resourceRequire.needResourceAmountAndTypes)
        {
            if (entry.Value > 0)
                has = HasResouceForVal(entry.Key, entry.Value);
        }
        return has;
    }

    public bool HasResource(ResourceManager.ResourceType type)
    {
        // Steps without resource requirements are met by any resource update.
        if (!UseResourceRequire) return true;
        int value;
        // A type that is not listed leaves value at 0, so only the overall state is reported.
        resourceRequire.needResourceAmountAndTypes.TryGetValue(type, out value);

        return HasResouceForVal(type, value);
    }

    /// <summary>
    /// Only a change of state moves the counter. For example, with two unmet types countNotSuccess
    /// is 2; one becoming met gives 1 and false, the second gives 0 and true. The type must already
    /// be in succesMap, which ToDictionary fills for positive requirements.
    /// </summary>
    private bool HasResouceForVal(ResourceManager.ResourceType type, int val)
    {
        if (val == 0)
            return resourceRequire.countNotSuccess == 0;

        bool has = MainBuilding.GetInstance().HasResource(type, val);

        if (resourceRequire.succesMap[type] == has)
            return resourceRequire.countNotSuccess == 0;

        if (has) resourceRequire.countNotSuccess--;
        else resourceRequire.countNotSuccess++;

        resourceRequire.succesMap[type] = has;


        return resourceRequire.countNotSuccess == 0;
    }
}

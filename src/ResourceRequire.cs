/*
 * Holds the resources an action needs as a dictionary mirrored into a serialized int array.
 * GetResourceRequire looks first on a building's default action and then on the object itself, and
 * restores the dictionary from the array before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
    public class ResourceRequire : SerializedBehaviour
    {
    	public string actName;
    	[SerializeField]
    	public  Dictionary<ResourceManager.ResourceType, int> needResourceTypeAndAmount = new Dictionary<ResourceManager.ResourceType, int>();

    	[SerializeField]
    	[HideInInspector]
    	private int[] needResourceAmount = new int[ResourceManager.GetAsArray().Length];

    	void Start()
    	{
    	}

    	public override void Serialize()
    	{
    		needResourceAmount = SerializeResourceTypeAmountDictionary(
    			needResourceTypeAndAmount, needResourceAmount);
    	}
    	
    	public override void Unserialize()
    	{
    		needResourceAmount = UnserializeResourceTypeAmountDictionary(
    			needResourceTypeAndAmount, needResourceAmount);
    	}
    	
        /// <summary>
        /// Unserialize runs on every lookup, so callers always get the dictionary rebuilt from the
        /// serialized array.
        /// </summary>
        public static ResourceRequire GetResourceRequire(GameObject go) 
		{
        	var res = GetResourceRequireFromDefaultAction(go);
        	if (res != null)
        	{
        		res.Unserialize();
        		return res;
        	}
        	if ((res = go.GetComponent<ResourceRequire>()) != null) 
        	{
        		res.Unserialize();
        		return res;
        	} 
        	else 
        	{
				return null;
        	}
        }

        /// <summary>
        /// Used only when the building uses its default action or is a barracks and the index is
        /// below the actions length; a null action yields null.
        /// </summary>
        private static ResourceRequire GetResourceRequireFromDefaultAction(GameObject go)
        {
        	var build = go.GetComponent<BaseBehaviour>();
        	if (build == null)
        	{
        		return null;
        	}
        	if (build.useDefaultAct || build.contructionType == BuildingManager.ConstructionType.BARRACK)
        	{
        		if (build.actions != null && build.actions.Length > build.defaultActIdx)
        		{
        			var action = build.actions[build.defaultActIdx];
        			if (action != null)
        			{
        				return action.GetComponent<ResourceRequire>();
        			}
        		}
        	}
        	return null;
        }
   
		/// <summary>
		/// An enabled ResourceRequire's actName overrides an enabled Resource's; with neither, the
		/// result is null.
		/// </summary>
		public static string GetRequireText(GameObject go)
		{
            string text = null;
            
			var resource = go.GetComponent<Resource>();
			if (resource != null && resource.enabled) 
			{
                text = resource.actName;
            }

			var resourceRequire = GetResourceRequire(go);
			if (resourceRequire != null && resourceRequire.enabled)
			{
                text = resourceRequire.actName;
			}
            
            return text;
        }

		/// <summary>
		/// Merges the entries and overwrites matching keys without removing others; a null or empty
		/// input leaves both the dictionary and the array unchanged.
		/// </summary>
		public void FromDictionary(Dictionary<ResourceManager.ResourceType, int> resources)
		{
			if (resources == null || resources.Count < 1) 
			{
				return;
			}	

			foreach (KeyValuePair<ResourceManager.ResourceType, int> kv in resources)
			{
				needResourceTypeAndAmount[kv.Key] = kv.Value;
			}

			Serialize();
		}
    }

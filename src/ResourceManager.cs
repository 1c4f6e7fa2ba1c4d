/*
 * Holds the player's resource counts in a dictionary keyed by ResourceType and mirrors them into a
 * serialized int array for saving. Level setup loads the counts from config and records the
 * starting worker and soldier totals. Each add or take notifies the active hint, the registered
 * objects and the tutorial by SendMessage. Access goes through a singleton set in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class ResourceManager : SerializedBehaviour
{
	/// <summary>
	/// The serialized arrays here and in ResourceRequire are sized from the number of members, so
	/// adding a member changes their length.
	/// </summary>
	public enum ResourceType
	{
		WOOD,  // 0
		FOOD,  // 1
		MONEY, // 2
		STONE, // 3
		WORKER, // 4
		ROOM,  // 5
		AX, // 6
		CRYSTAL, // 7
		HERO, // 8
		MAGIC_BALL, // 9
		CORN, // 10
		OGR, // 11
		IRON, // 12
		ARMOR, // 13
		TIME, // 14
		SOLDIER, // 15
		EMPTY, // 16
		TOTAL_WORKER, // 17
		TOTAL_SOLDIER, // 18
	};
	
	// static
	
	private static ResourceManager _instance;
	
	// variables
	
	// Artefacts need to disapear
	private ResourceType[] Artefacts = {
		ResourceType.AX
	};
	
	/// <summary>
	/// Every resource change sends OnResourceUpdate to each entry; null entries such as destroyed
	/// objects are skipped, not removed.
	/// </summary>
	private List<GameObject> _registerObjects = new List<GameObject>(50);
	private GameObject _activeHint = null;
	
	private TutorialManager _tutorialInsatce = null;
	
	private GameObject resourceHintIcon;
	
	/**
	* An actual resource store. Easy part - we got a dictionary of resource id to count of that resource.
	* This dictionary's content will be added
	* to serializer function Serialize(), so it'll be serialized/deserialized each time
	*/
	[SerializeField] public Dictionary<ResourceType, int> resourceStore = new Dictionary<ResourceType, int>();
	
	/**
	* Only needed for serialization, since it can't serialize dictionaries as value - so we 
	* convert the resources to the array - to be able to save them between the scenes - first, we procedure the 
	* resources of the previous scene - and after switching - unserialize back to dictionary
	* @see resourceStore
	* @see Serialize()
	* @see Unserialize()
	*/
	[HideInInspector]
	[SerializeField]
	private int[] resourceStoreArray = new int[GetAsArray().Length];
	
    private void Awake()
    {
		_instance = this;
    }

	void Start()
	{
		_tutorialInsatce = TutorialManager.GetInstance();
	}
	 
	public void StopHint()
	{
		if (_activeHint != null)
		{
			_activeHint.GetComponent<ResourceHint>().HideHint(); 
		}
	}

	public void RegisterActiveHiht(GameObject hint)
	{
		RegisterActiveHiht(hint, true);
	}	
	
	public void RegisterObject(GameObject obj)
	{
		_registerObjects.Add(obj);
	}
	
	public void UnregisterObject(GameObject obj)
	{
		_registerObjects.Remove(obj);
	}
	
	public void RegisterActiveHiht(GameObject hint, bool isRegister)
	{
		if (isRegister)
		{
			_activeHint = hint;
		}
		else
		{
			_activeHint = null;
		}
	}
        
	/// <summary>
	/// An absent type counts as not held, even when count is 0.
	/// </summary>
	public bool HasResource(ResourceType type, int count)
	{
		if (resourceStore.ContainsKey(type))
		{
			return resourceStore[type] >= count;
		}
		else
		{
			return false;
		}
	}
	
	public bool IsArtefact(ResourceType type)
	{
		foreach (ResourceType artefact in Artefacts)
		{
			if (artefact == type)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Subtracts only when enough is held and the type is not an artefact; otherwise nothing
	/// changes and no one is notified. With WOOD at 5, taking 3 leaves 2, while taking 6 does
	/// nothing. The hint and the tutorial hear only about nonzero counts.
	/// </summary>
	public void GetResource(ResourceType type, int count)
	{
		if (HasResource(type, count) && !IsArtefact(type))
		{
			resourceStore[type] -= count;

			if (_activeHint != null && count != 0)
			{
				_activeHint.SendMessage("OnHintResourceUpdate", type);
			}

			foreach (GameObject go in _registerObjects)
			{
				if (go != null)
				{
					go.SendMessage("OnResourceUpdate", type, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			if (_tutorialInsatce != null && count != 0)
			{
				_tutorialInsatce.SendMessage("OnResourceUpdate", type);
			}
		}
	}
	
	public int GetCount(ResourceType type)
	{
		if (resourceStore.ContainsKey(type))
		{
			return resourceStore[type];
		}		
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// The type must already be a key, which GetConfigResource ensures for every type. When WORKER
	/// returns to its starting total, for example 3 + 1 reaching 4, SelectionManager gets
	/// RunRevision. Unlike GetResource, the tutorial is notified even when count is 0.
	/// </summary>
	public void AddResource(ResourceType type, int count)
	{
		resourceStore[type] += count;
		if (type == ResourceType.WORKER)
		{
			if (resourceStore[type] == _totalWorkers)
			{
				SelectionManager.GetInstance().SendMessage("RunRevision");
			}
		}
		
		if (_activeHint != null && count != 0)
		{
			_activeHint.SendMessage("OnHintResourceUpdate", type, SendMessageOptions.DontRequireReceiver);
		}
		
		foreach (GameObject go in _registerObjects)
		{
			if (go != null)
			{
				go.SendMessage("OnResourceUpdate", type, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if (_tutorialInsatce != null)
		{
			_tutorialInsatce.SendMessage("OnResourceUpdate", type);
		}
	}
    
	/// <summary>
	/// Caches Enum.GetValues on first use; the field initializers that size the serialized arrays
	/// call it too.
	/// </summary>
	public static Array GetAsArray()
	{
		if (resourceTypeArray == null)
		{
			resourceTypeArray = Enum.GetValues(typeof(ResourceType));
		}
		return resourceTypeArray;
	}
	
	[SerializeField] 
	private static Array resourceTypeArray;
	
	/**
	* @see ConfigManager.GetLevel(String);
	*/
	public void GetConfigResource(LevelConfig level)
	{
		if (level == null) 
		{
			return;
		}
		Array resourceTypeArray = ResourceManager.GetAsArray();
		foreach (ResourceManager.ResourceType rt in resourceTypeArray) 
		{
			int amount;
			level.MainBuildingResources.TryGetValue(rt, out amount);
			resourceStore[rt] = amount;
		}
    	
		Serialize();
		
		resourceStore.TryGetValue(ResourceType.WORKER, out _totalWorkers);
		resourceStore.TryGetValue(ResourceType.SOLDIER, out _totalKnights);

		resourceStore[ResourceType.TOTAL_WORKER] = _totalWorkers;
		resourceStore[ResourceType.TOTAL_SOLDIER] = _totalKnights;
	}
    
	public override void Serialize()
	{
		resourceStoreArray = SerializeResourceTypeAmountDictionary(resourceStore, resourceStoreArray);
	}
    
	public override void Unserialize()
	{
		resourceStoreArray = UnserializeResourceTypeAmountDictionary(resourceStore, resourceStoreArray);
	}
    
	/// <summary>
	/// Raises both the recorded starting total and the TOTAL_WORKER entry, so later AddResource
	/// calls compare WORKER against the new total.
	/// </summary>
	public void IncreaseTotalWorker()
	{
		_totalWorkers++;
		MainBuilding.GetInstance().AddWorker();
		Logger.Log("== IncreaseTotalWorker == " + _totalWorkers);
		resourceStore[ResourceType.TOTAL_WORKER] = _totalWorkers;
	}
	
	public void IncreaseTotalKnights()
	{
		_totalKnights++;
		Logger.Log("== IncreaseTotalKnights == " + _totalKnights);
		resourceStore[ResourceType.TOTAL_SOLDIER] = _totalKnights;
	}
	
	public int GetTotalWorkerCount()
	{
		return _totalWorkers;
	}
	
	public int GetTotalKnightCount()
	{
		return _totalKnights;
	}
	
	// atstrint resursus, isskyrus darbininkus
	public bool HasResourcesWithoutWorkers(Dictionary<ResourceType, int> resources)
	{
		if (resources == null)
		{
			return true;
		}
		
		return resources.Where(kv => kv.Key != ResourceType.WORKER)
						.All(kv => HasResource(kv.Key, kv.Value));
	}
	
	public static ResourceManager GetInstance()
	{
		return _instance;
	}

	private int _totalWorkers;
	
	private int _totalKnights;
}

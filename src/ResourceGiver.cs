/*
 * Finds the resource giver for a game object and keeps its resource amounts in two forms: a
 * dictionary used by code and an int array that Unity can store. The lookup tries the object's
 * default action, then its first improve or sell-buy action, then the object itself. Whatever is
 * found is unserialized before it is returned, so its dictionary matches the stored array.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceGiver : SerializedBehaviour
{

	public string actName;

	public Dictionary<ResourceManager.ResourceType, int> giveResourceTypeAndAmount = new Dictionary<ResourceManager.ResourceType, int>();

	// complex containers are not serialized by Unity,
	// so make serializable copies of dictionaries
	// and use "normal" containers from above within the code
	// and use below only for serialization
	[SerializeField] [HideInInspector] int[] giveResourceAmounts = new int[ResourceManager.GetAsArray().Length];

	public override void Serialize() {
		giveResourceAmounts = SerializeResourceTypeAmountDictionary(giveResourceTypeAndAmount, giveResourceAmounts);
	}

	public override void Unserialize() {
		giveResourceAmounts = UnserializeResourceTypeAmountDictionary(giveResourceTypeAndAmount, giveResourceAmounts);
	}



	/// <summary>
	/// Each found giver is unserialized here, so callers can read the dictionary without restoring
	/// it themselves.
	/// </summary>
	public static ResourceGiver GetResourceGiver(GameObject go){
		ResourceGiver g = GetResourceGiverFromDefaultAction(go);
		if (g != null) {
			g.Unserialize();
			return g;
		}

		g = go.GetComponent<ResourceGiver>();
		if(g != null){
			g.Unserialize();
			return g;  	
		}
		return null; 
	}

	private static ResourceGiver GetResourceGiverFromDefaultAction(GameObject go){
		BaseBehaviour behaviourComponent = go.GetComponent<BaseBehaviour>();
		if(behaviourComponent == null)
			return null;
		
		// If the default action slot exists and holds an action, its giver is returned even when
		// null, and the search of other actions below is skipped.
		if(behaviourComponent.useDefaultAct && behaviourComponent.actions != null && behaviourComponent.actions.Length > behaviourComponent.defaultActIdx){
			BaseAction b = behaviourComponent.actions[behaviourComponent.defaultActIdx];
			if(b!= null){
				return b.GetComponent<ResourceGiver>();

			}

		}

		
		List<BaseAction> actions = new List<BaseAction>();
		if (behaviourComponent.actions == null)
			return null;
		foreach (BaseAction a in behaviourComponent.actions)
		{
			// Only improve and sell-buy actions count, and the first one in array order wins.
			if (a is ImproveBuildingAction || a is SellBuyAction)
			{
				actions.Add(a);
			}
			
		}
		if (actions.Count < 1)
			return null;
		BaseAction act1 = actions[0];
		ResourceGiver resourcesGiven = act1.gameObject.GetComponent<ResourceGiver>();
		return resourcesGiven;
	}
	
	
	/// <summary>
	/// получим строку для конкретного обьекта
	/// </summary>
	/// <param name="go">обьект</param>
	/// <returns>строку назавания</returns>
	public static string GetGiverText(GameObject go){
		string a = null;				
		ResourceGiver rg = GetResourceGiver(go);
		// A disabled giver gives null, the same as having no giver.
		if(rg != null && rg.enabled){
			a = rg.actName;
		}
		return a;
	}

	/// <summary>
	/// Merges into the dictionary, overwriting keys that match and keeping the rest, then
	/// serializes so the array stays in step; null or empty input changes nothing.
	/// </summary>
	public void FromDictionary(Dictionary<ResourceManager.ResourceType, int> resources) {
		if (resources == null || resources.Count < 1)
			return;
		foreach (KeyValuePair<ResourceManager.ResourceType, int> kv in resources) {
			giveResourceTypeAndAmount[kv.Key] = kv.Value;
		}
		Serialize();
	}

}

/*
 * Maps each resource type to an integer amount for one configured action.
 */
using System.Collections.Generic;

public class ActionsConfig
{
	public Dictionary<ResourceManager.ResourceType, int> ResourceTypeAndAmount
		= new Dictionary<ResourceManager.ResourceType, int>();

	public ActionsConfig()
	{

	}
}

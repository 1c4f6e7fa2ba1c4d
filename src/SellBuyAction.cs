/*
 * Gives an action object its goals. When its resource giver hands out neither workers nor soldiers
 * it counts as a shop, and it yields a single exchange goal. Hiring actions fall back to the goals
 * built by BaseAction.
 */
using UnityEngine;
using System.Collections.Generic;

public class SellBuyAction: BaseAction
{
	public SellBuyAction(): base()
	{
	}

    public override List<Goal> GetGoals(GameObject worker, GameObject masterObject)
	{		
		// A shop here means the giver yields neither workers nor soldiers (see IsShopAction).
		if (IsShopAction()) {
			List<Goal> goalList = new List<Goal>(1);
			// The goal gets the worker, the master object and this action's own object, which
			// serves as the exchange target.
			goalList.Add(new Goal_Exchange(worker, masterObject, this.gameObject));			
			return goalList;
		} else {
			return base.GetGoals(worker, masterObject);
		}
	}

    public bool IsHireWorkerAction()
    {
      	ResourceGiver resGiver = ResourceGiver.GetResourceGiver(this.gameObject);
        int count;    
        // TryGetValue leaves count at 0 when the dictionary has no WORKER entry, so a missing
        // entry reads as "not a hiring action".
        resGiver.giveResourceTypeAndAmount.TryGetValue(ResourceManager.ResourceType.WORKER, out count);
        return count > 0;
    }

    public bool IsHireKnightAction()
    {
       	ResourceGiver resGiver = ResourceGiver.GetResourceGiver(this.gameObject);
        
        int count;    
        resGiver.giveResourceTypeAndAmount.TryGetValue(ResourceManager.ResourceType.SOLDIER, out count);
        return count > 0;
    }

    public bool IsShopAction()
    {
        // An action that hires nothing is treated as a shop.
        return !this.IsHireWorkerAction() && !this.IsHireKnightAction();
    }
}

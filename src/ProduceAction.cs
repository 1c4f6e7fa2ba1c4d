/*
 * Act without a target only logs this action and each child action, then returns false.
 */
using UnityEngine;

public class ProduceAction : BaseAction {
    public override bool Act() {
        Logger.Log("Current Act: " + this.ToString());

        foreach (BaseAction action in actions) {
            Logger.Log("Child act: " + action.ToString());
        }

        return false;
    }
}

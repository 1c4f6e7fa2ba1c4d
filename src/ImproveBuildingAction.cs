/*
 * Turns an improve action into one improve goal for the worker and target, carrying
 * resourceIncreaseStep.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImproveBuildingAction : BaseAction {
    public string spriteCollection;

    public float resourceIncreaseStep = 0.2f;

    public override List<Goal> GetGoals(GameObject worker, GameObject masterObject) {
        List<Goal> goals = new List<Goal>();
        goals.Add(new Goal_Improve(worker, this, masterObject, resourceIncreaseStep));

        return goals;
    }
}

/*
 * Turns a build action into one build goal carrying the construction type, step size and
 * path-clearing flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildConstructionAction : BaseAction {
    public BuildingManager.ConstructionType constructionType;
    public bool isRemoveObjectWromPath;
    public float buildingStep = 50f;

    public override List<Goal> GetGoals(GameObject worker, GameObject masterObject) {
        List<Goal> goals = new List<Goal>();
        goals.Add(new Goal_Build(worker, this, masterObject, constructionType, buildingStep, isRemoveObjectWromPath));

        return goals;
    }
}

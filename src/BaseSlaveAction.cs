/*
 * Sends the hero or workers to the target as slave goals once resource and path checks pass.
 */
using UnityEngine;

public class BaseSlaveAction : BaseAction {
    /// <summary>
    /// Quest targets go to the hero alone, others to as many workers as the target's MasterObject
    /// asks (1 by default); resources are checked here but not taken.
    /// </summary>
    public override bool Act(GameObject go) {
        if (!CheckDepends(ResourceRequire.GetResourceRequire(go))) {
            return false;
        }

        bool hasPath = MainBuilding.GetInstance().CanWalk(go, true);

        if (!hasPath) {
            Logger.Log("Can't walk to object: " + go.ToString());
            return false;
        }

        if (IsQuestTask(go)) {
            GameObject hero = MainBuilding.GetInstance().GetHero();

            BotBehaviour botBehaviour = hero.GetComponent<BotBehaviour>();
            botBehaviour.AddSubGoal(new Goal_Slave(hero, go));
           
            return true;
        }

        int workCount = GetWorkerCount(go);

        // Checking first means GetWorker is only asked for workers that exist.
        if (!MainBuilding.GetInstance().HasWorkers(workCount)) { 
                return false; 
        }

        GameObject[] workers = MainBuilding.GetInstance().GetWorker(workCount);

        foreach (GameObject worker in workers) {
            worker.GetComponent<BotBehaviour>().AddSubGoal(new Goal_Slave(worker, go));
        }

        Logger.Log("CALL ACT");
        return true;
    }
}

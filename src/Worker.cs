/*
 * Runs a worker's task loop: it takes the next task, walks a path to it, works on it, notifies it
 * and calls GoToNextTask again. When returnToMain is set and the worker carries a resource or has
 * no task, it walks to the main building and hides instead. War and quest persons return at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Worker : Person {

    private BotBehaviour _bot;
    private GameObject _prevTask = null;
    private PathCollection _path;
    /// <summary>
    /// Static for all workers: while it is set no task is fetched, so a worker goes home if
    /// returnToMain is set and otherwise keeps idling and asking again.
    /// </summary>
    public static bool stopNextTask = false;
    public override void GoToNextTask() {
        _bot = GetComponent<BotBehaviour>();
        if (_bot.IsWarPerson || _bot.IsQuestPerson) {
            return;
        }                
        _bot.RemoveAllSubGoals();
        // определяем цель юнита
        var goals = new List<Goal>();
        var task = stopNextTask ? null : GetNextTask();

        var returnHome = MainBuilding.GetInstance().returnToMain
            && (_bot.isCarryingResource || task == null || !Worker.IsEnoughWorkerForTask(task));
        if (returnHome) {
            goals.Add(new Goal_FollowTo(gameObject, MainBuilding.GetInstance().gameObject, true));
            goals.Add(new Goal_ReturnUnit(gameObject));
            goals.Add(new Goal_Hide(gameObject));
        } else if (task != null && task != _prevTask) {
            _path = SelectionManager.GetPathToTarget(gameObject, task, false, true);
            SelectionManager.RemoveFromQueue(task);
            goals.Add(new Goal_FollowTo(gameObject, false, _path));
            goals.Add(new Goal_ProcessSlave(gameObject, task));
            goals.Add(new Goal_Notify(gameObject, task, "OnActionDone"));
            goals.Add(new Goal_PlayAnimation(gameObject, "idle_down", false));            
            goals.Add(new Goal_Notify(gameObject, gameObject, "GoToNextTask"));
            _prevTask = task;

        } else {
            goals.Add(new Goal_PlayAnimation(gameObject, "idle_down", false));
            goals.Add(new Goal_Notify(gameObject, gameObject, "GoToNextTask"));
        }
        // устанавливаем цели для юнита
        _bot.AddSubGoals((goals).ToArray());
    }

    private static bool IsEnoughWorkerForTask(GameObject task)
    {
        if (task == null)
        {
            return false;
        }
        var masterObject = task.GetComponent<MasterObject>();
        if (masterObject == null)
        {
            return true;
        }
        return true;
    }

    public override GameObject GetNextTask() {
        return SelectionManager.GetInstance().GetNextTaskForWorker();
    }
}

/*
 * Drives a quest hero through a loop of tasks. Each task gets a goal chain that walks to it, works
 * on it, notifies it and ends by calling GoToNextTask on the hero again. With no task and
 * returnToMain set, the hero walks home and is destroyed. It also loads and unloads the resources
 * a quest requires.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hero : Person {

    private BotBehaviour _bot;
    private GameObject _prevTask = null;

    public override void GoToNextTask() {
        _bot = GetComponent<BotBehaviour>();
        if (!_bot.IsQuestPerson) {
            return;
        }
        _bot.RemoveAllSubGoals();
        // определяем цель юнита
        var goals = new List<Goal>();
        var task = GetNextTask();

        if (MainBuilding.GetInstance().returnToMain && (task == null)) {
            goals.Add(new Goal_FollowTo(gameObject, MainBuilding.GetInstance().gameObject));
            goals.Add(new Goal_ReturnUnit(gameObject));
            goals.Add(new Goal_Destroy(gameObject));
        } else if (task != null && task != _prevTask) {
            Logger.Log("== REMOVE TASK ==" + task);
            SelectionManager.RemoveFromQueue(task);
            goals.Add(new Goal_FollowTo(gameObject, task));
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

    public override GameObject GetNextTask() {
        return SelectionManager.GetInstance().GetNextTaskForHero();
    }

    public void UnLoadResoures(GameObject quest) {
        _bot = GetComponent<BotBehaviour>();
        if (!_bot.IsQuestPerson) {
            return;
        }
        _bot.UnloadResources();
        AnimationEffects.GetInstance().ShowOutcomeText(quest, null);
    }

    public void LoadResoures(GameObject quest) {
        _bot = GetComponent<BotBehaviour>();
        if (!_bot.IsQuestPerson) {
            return;
        }
        ResourceRequire rr = quest.GetComponent<ResourceRequire>();
        if (rr != null) {
            // Each required amount is loaded as a negative value, and HERO entries and amounts of
            // zero or less are skipped; a requirement of 3 for some type gives LoadResource(type,
            // -3).
            foreach(var pair in rr.needResourceTypeAndAmount) {
                if (pair.Key != ResourceManager.ResourceType.HERO && pair.Value > 0) {
                    _bot.LoadResource(pair.Key, -pair.Value);
                }
            }
        }
    }
}

/*
 * Sends war knights against enemies. Each attack is a goal chain that walks the path, fights,
 * waits for the enemy's worker count of units, kills the enemy and then asks for the next task.
 * With no enemy left, the knight walks back to the barrack and is destroyed. The static
 * stopNextTask halts that loop for every knight at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Knight : Person {

    private BotBehaviour _bot;
    private PathCollection _path;
    /// <summary>
    /// Passed to GetPathToTarget for the first path only, then cleared for every later one.
    /// </summary>
    private bool           _fromBarrack = true;
    public static bool     stopNextTask = false;

    public void GoToEnemy(GameObject warTask, bool isRemoveFromQueue) {
        _bot = GetComponent<BotBehaviour>();
        if (_bot.IsWarPerson) {
            var goals = new List<Goal>();

            _bot.RemoveAllSubGoals();

            // The enemy task is expected to carry EnemyBrain and MasterObject components, which
            // the chain reads directly.
            if (warTask != null) {
                _path = SelectionManager.GetPathToTarget(gameObject, warTask, _fromBarrack, false);
                _fromBarrack = false;

                if (isRemoveFromQueue) {
                    SelectionManager.RemoveFromQueue(warTask);
                }
                goals.Add(new Goal_Notify(gameObject, warTask, "StopWalking"));
                goals.Add(new Goal_FollowTo(gameObject, false, _path));
                goals.Add(new Goal_FollowToAttack(gameObject, warTask));
                goals.Add(new Goal_PlayAnimation(warTask, warTask.GetComponent<EnemyBrain>().fightAnimation, gameObject, false));
                goals.Add(new Goal_PlayAnimation(gameObject, "fight_", warTask, false));
                goals.Add(new Goal_PlaySound(gameObject, false));
                goals.Add(new Goal_WaitAllUnits(gameObject, warTask, warTask.GetComponent<MasterObject>().WorkerCount, true));
                goals.Add(new Goal_ProcessInteract(gameObject, warTask));
                goals.Add(new Goal_WaitForSeconds(gameObject, 2));
                goals.Add(new Goal_PlaySound(gameObject, true));
                goals.Add(new Goal_PlayAnimation(gameObject, "idle_down"));
                goals.Add(new Goal_PlayAnimation(warTask, "death_", gameObject, true));
                goals.Add(new Goal_Destroy(warTask));
                if (EnemyManager.GetInstance() != null) {
                    goals.Add(new Goal_Notify(gameObject, EnemyManager.GetInstance().gameObject, "OnEmemyDestroy"));    
                }
                
                goals.Add(new Goal_WaitForSeconds(gameObject, Random.Range(0.7f, 1f)));
                goals.Add(new Goal_Notify(gameObject, gameObject, "GoToNextTask"));
            } else {
                goals.Add(new Goal_WaitForSeconds(gameObject, Random.Range(0.1f, 0.9f)));
                // Reuses the last path and walks back from its second to last waypoint; a knight
                // that has not fought yet starts from the waypoint nearest him.
                goals.Add(new Goal_FollowTo(gameObject, Barrack.GetInstance().gameObject, true, _path != null ? _path.GetWayPoint(_path.GetLength() - 2) : null));
                goals.Add(new Goal_ReturnUnit(gameObject, Barrack.GetInstance().gameObject));
                goals.Add(new Goal_Destroy(gameObject));
            }
            
            _bot.AddSubGoals(goals.ToArray());
        }
    }

    public override void GoToNextTask() {
        // Static flag: while it is set, no knight fetches a new task and its current goals are
        // left as they are.
        if (stopNextTask) { return; }
        GameObject task = GetNextTask();
        // A missing task counts as one worker, so the knight goes home through GoToEnemy(null,
        // true). Only a single-worker enemy is removed from the selection queue here; one with
        // WorkerCount 2 stays queued.
        int workers = task != null ? task.GetComponent<MasterObject>().WorkerCount : 1;
        if (workers == 1) {
            GoToEnemy(task, true);
        } else {
            GoToEnemy(task, false);
        }
        
    }

    public override GameObject GetNextTask() {
        return SelectionManager.GetInstance().GetNextTaskForKnight();
    }
}

/*
 * Task NPC action that halts bandit attacks. It stops enemy sending, returns enemies to their
 * start, destroys the scene object named BanditRingleader, then completes the task.
 */
using UnityEngine;

public class BanditRingleader : TaskNpc
{
    public BanditRingleader()
    {
            
    }

    public override void Do()
    {
        StopAttack();
        CompleteTask(this);
    }

    private void StopAttack()
    {
        Logger.Log("BanditRingleader: StopAttack");
        // Stop the shoot of bandits
        EnemyManager.GetInstance().SendType = EnemyManager.SendingType.NONE;
        EnemyManager.GetInstance().SendEnemiesToStart();

        
        GameObject ringleader = GameObject.Find("BanditRingleader");
        Destroy(ringleader);
    }

} 

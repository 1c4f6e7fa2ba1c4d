/*
 * Sends this NPC away once: a wait, a walk to endPoint, then removal of the object.
 */
using UnityEngine;

public class EscapeNPC : MonoBehaviour {
    public float WAIT_TILL_ACTION = 2.0f;
    public WayPoint endPoint;

    /// <summary>
    /// Set after the goals are queued, so later calls add nothing.
    /// </summary>
    private bool IsDone = false;

    public void Act() {
        if (IsDone) {
            return;
        }

        GetComponent<BotBehaviour>().AddSubGoals(new Goal[] { 
            new Goal_WaitForSeconds(gameObject, WAIT_TILL_ACTION),
            new Goal_FollowTo(gameObject, endPoint),
            new Goal_Destroy(gameObject)
        });

        IsDone = true;
    }

    public void OnSceneTaskComplete() {
        Act();
    }
}

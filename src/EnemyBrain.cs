/*
 * Drives one enemy by filling its BotBehaviour with a queue of goals, clearing whatever was queued
 * before. Go builds the raid route: visit each target whose waypoint holds an object with a
 * BaseBehaviour of the target's construction type, walk to the end point, and, if IsNeedToReturn,
 * walk back to the start. GoToStart, GoToEnd and StopWalking queue shorter plans. EnemyManager
 * fills StartPosition, EndPosition, Targets and Delay right after instantiating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBrain : MonoBehaviour
{
    public EnemyManager.EnemyType enemyType;
    public bool IsNeedToReturn = false;
    public GameObject StartPosition;
    public GameObject EndPosition;
    public Target[] Targets;
    public int TargetCount;
    public string fightAnimation = "fight_";
    public string deathAnimation = "death_";
    public float Delay = 3.0f;

    void Start()
    {
        if (StartPosition != null)
        {
            // With the start at (100, 50, 0) the enemy spawns at (80, 40, 0), about 22.4 units
            // away, so IsAtStartPosition is false right after Start.
            transform.position = StartPosition.transform.position - new Vector3(20, 10, 0);
        }
    }
    public void OnInteract()
    {

    }

    public void StopWalking()
    {
        BotBehaviour bot = BotBehaviour.GetBotBehaviour(gameObject);
        // Dropping queued goals first leaves only the idle animation, so the enemy halts where it
        // stands.
        bot.RemoveAllSubGoals();
        var goals = new List<Goal>(1);
        goals.Add(new Goal_PlayAnimation(gameObject, "idle_down"));
        bot.AddSubGoals(goals.ToArray());
    }

    public void Go(Dictionary<EnemyBrain, WayPoint> bandPoints)
    {
        // Both endpoints must be set and carry a WayPoint, because the plan below uses them.
        WayPoint endPos = EndPosition.GetComponent<WayPoint>();

        WayPoint startPos = StartPosition.GetComponent<WayPoint>();

        var botGoals = new List<Goal>(10);
        botGoals.Add(new Goal_UnlinkGameObject(gameObject, startPos));
        botGoals.Add(new Goal_UnlinkGameObject(gameObject, endPos));


        // Holds the farm chosen for the previous target, so its unlink goal is queued just before
        // heading to the next one.
        GameObject freeMogila = null;

        foreach (var t in Targets)
        {
            if (t == null)
                continue;
            if (t.TargetPoint == null)
                continue;
            var gameObjectsAtPoint = t.TargetPoint.GetGameObjects();

            GameObject farm = null;

            BaseBehaviour bb = null;
            if (gameObjectsAtPoint != null && gameObjectsAtPoint.Count > 0)
            {
                int i = 0;
                // Scans objects at the point until one has a BaseBehaviour of the wanted type; if
                // the list runs out, there is no farm and the target is skipped.
                do
                {
                    if (i >= gameObjectsAtPoint.Count)
                    {
                        farm = null;
                        break;
                    }
                    farm = gameObjectsAtPoint[i++];
                    // A null entry keeps bb unchanged, so the loop test still fails and scanning
                    // goes on; with [house, null, matching farm] the scan stops at index 2.
                    if (farm == null)
                        continue;
                    bb = farm.transform.GetComponent<BaseBehaviour>();
                }
                while (bb == null || bb.contructionType != t.TypeObjects);
            }
            else
            {
                farm = null;
            }

            // A target whose point holds no matching object adds no goals.
            if (farm == null)
                continue;

            if (freeMogila != null)
            {
                botGoals.Add(new Goal_UnlinkGameObject(gameObject, freeMogila));
            }

            botGoals.Add(new Goal_EnemyFollowTarget(gameObject, t, farm.gameObject, false, bandPoints, this));
            botGoals.Add(new Goal_WaitForSeconds(gameObject, Delay));

            freeMogila = farm;
        }

        // Releases the last visited farm before the walk to the end point.
        botGoals.Add(new Goal_UnlinkGameObject(gameObject, freeMogila));
        botGoals.Add(new Goal_FollowTo(gameObject, endPos, false, true, bandPoints, this));
        botGoals.Add(new Goal_LinkGameObject(gameObject, endPos));
        botGoals.Add(new Goal_PlayAnimation(gameObject, "idle_down"));
        botGoals.Add(new Goal_WaitForSeconds(gameObject, Delay));

        // The return leg mirrors the outbound ending, with the start waypoint in place of the end
        // one.
        if (IsNeedToReturn)
        {
            botGoals.Add(new Goal_UnlinkGameObject(gameObject, endPos));
            botGoals.Add(new Goal_FollowTo(gameObject, startPos, true, bandPoints, this));
            botGoals.Add(new Goal_LinkGameObject(gameObject, startPos));
            botGoals.Add(new Goal_PlayAnimation(gameObject, "idle_down"));
            botGoals.Add(new Goal_WaitForSeconds(gameObject, Delay));
        }

        BotBehaviour bot = BotBehaviour.GetBotBehaviour(gameObject);
        // Because goals are replaced, calling Go again restarts the route from the first target.
        bot.RemoveAllSubGoals();
        bot.AddSubGoals(botGoals.ToArray());
    }


    public bool IsAtStartPosition()
    {
        if (StartPosition == null)
            return false;
        
        // Within 10 world units of the start point counts as being there.
        return Vector3.Distance(transform.position, StartPosition.transform.position) < 10;
    }

    public void GoToStart()
    {
        GoToPoint(StartPosition, EndPosition);
    }

    public void GoToEnd()
    {
        GoToPoint(EndPosition, StartPosition);
    }

    /// <summary>
    /// pos is the destination and unlinkPos the opposite endpoint, which must have a WayPoint; this
    /// plan visits no targets and passes no band points.
    /// </summary>
    private void GoToPoint(GameObject pos, GameObject unlinkPos)
    {
        const bool IGNORE_PASS = true;
        var goal = pos.GetComponent<WayPoint>();
        var goals = new List<Goal>(5);
        goals.Add(new Goal_UnlinkGameObject(gameObject, unlinkPos.GetComponent<WayPoint>()));
        goals.Add(new Goal_FollowTo(gameObject, goal, false, IGNORE_PASS));
        goals.Add(new Goal_LinkGameObject(gameObject, goal));
        goals.Add(new Goal_PlayAnimation(gameObject, "idle_down"));
        goals.Add(new Goal_WaitForSeconds(gameObject, Delay));

        BotBehaviour bot = BotBehaviour.GetBotBehaviour(gameObject);
        bot.RemoveAllSubGoals();
        bot.AddSubGoals(goals.ToArray());
    }
}

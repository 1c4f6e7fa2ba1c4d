using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit's goal queue: every Update the front goal is processed and, once it has finished, taken
/// off. Also holds what the unit carries and how fast it walks.
/// </summary>
public class BotBehaviour : MonoBehaviour {
    /// <summary>
    /// Walking speed in world units per second; Util.SetUpSpeed may replace it from config.
    /// </summary>
    public int speed = 100;
    public string walkAnimPrefix = "walk_";
    /// <summary>
    /// Set on the hero: quest tasks are its own, and it returns as a HERO.
    /// </summary>
    public bool IsQuestPerson;
    /// <summary>
    /// Set on knights: they fight war targets and return to the barrack.
    /// </summary>
    public bool IsWarPerson;

    /// <summary>
    /// Closer than this to a position counts as being there.
    /// </summary>
    private const int DefaultPrecision = 1;

    private List<Goal> _goals = new List<Goal>();
    private Dictionary<ResourceManager.ResourceType, int> _resources = new Dictionary<ResourceManager.ResourceType, int>();

    public bool isCarryingResource {
        get { return _resources.Count > 0; }
    }

    private void Start() {
        Util.SetUpSpeed(gameObject);
    }

    /// <summary>
    /// The goal is taken off by reference, so a goal that replaced the whole queue while it ran
    /// (GoToNextTask) leaves the new goals in place.
    /// </summary>
    private void Update() {
        if (_goals.Count == 0) {
            return;
        }
        Goal goal = _goals[0];
        GoalStatus status = goal.Process();
        if (status == GoalStatus.completed || status == GoalStatus.failed) {
            _goals.Remove(goal);
        }
    }

    public static BotBehaviour GetBotBehaviour(GameObject go) {
        return go.GetComponent<BotBehaviour>();
    }

    public void AddSubGoal(Goal goal) {
        _goals.Add(goal);
    }

    public void AddSubGoals(Goal[] goals) {
        _goals.AddRange(goals);
    }

    public void RemoveAllSubGoals() {
        _goals.Clear();
    }

    /// <summary>
    /// Idle means out in the world with nothing to do; a hidden unit is inside its building, not
    /// idle.
    /// </summary>
    public bool IsIdle() {
        return gameObject.active && _goals.Count == 0;
    }

    /// <summary>
    /// Adds to what the unit carries; the hero loads quest requirements as negative amounts.
    /// </summary>
    public void LoadResource(ResourceManager.ResourceType type, int count) {
        int carried;
        _resources.TryGetValue(type, out carried);
        _resources[type] = carried + count;
    }

    /// <summary>
    /// Hands the load to the main building, which shows what came in; amounts below 1 (the
    /// hero's quest load) add nothing there. The unit carries nothing afterwards.
    /// </summary>
    public void UnloadResources() {
        if (_resources.Count > 0) {
            MainBuilding.GetInstance().AddResources(_resources);
        }
        _resources = new Dictionary<ResourceManager.ResourceType, int>();
    }

    /// <summary>
    /// Returns the side the position lies on as a clip suffix: "left" or "right" (the same x
    /// counts as right).
    /// </summary>
    public string GetDirectionDouble(Vector2 position) {
        return position.x < transform.position.x ? "left" : "right";
    }

    public bool isAtPosition(Vector2 position) {
        return isAtPosition(position, DefaultPrecision);
    }

    /// <summary>
    /// Compares x and y only; e.g. with precision 50 a unit at (100, 0) is at (140, 30).
    /// </summary>
    public bool isAtPosition(Vector2 position, int precision) {
        Vector2 current = new Vector2(transform.position.x, transform.position.y);
        return Vector2.Distance(current, position) <= precision;
    }
}

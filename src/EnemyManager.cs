/*
 * Spawns one enemy per Enemies entry at Start and dispatches them in random order, one every
 * DelayBetweenEnemies seconds. Slot i of _enemyInstances matches Enemies[i], which lets ALWAYS
 * mode rebuild exactly the destroyed enemies and send only those. A static instance set in Awake
 * gives other code access, and one band-point dictionary is handed to every EnemyBrain.Go.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake; GetInstance returns null before any manager wakes.
    /// </summary>
    private static EnemyManager instance;
    public enum EnemyType
    {
        BANDIT,
        BEAR,
        SKELETON,
        GARGOYLE
    }

    public enum SendingType
    {
        NONE,
        ON_START,
        ALWAYS
    }

    public TaskDestroyObjects taskDestroyObjects;
    public SendingType SendType;
    public int EnemyCount;
    public float SendInterval = 5.0f;
    public float DelayBetweenEnemies = 2.0f;

    public Enemy[] Enemies;

    /// <summary>
    /// Parallel to Enemies; a destroyed enemy leaves its slot equal to null instead of shrinking
    /// the list.
    /// </summary>
    List<GameObject> _enemyInstances;

    float _timer;

    /// <summary>
    /// Created empty and never filled by this class; the same instance goes to each Go, and
    /// GetEnemyWayPoint reads it.
    /// </summary>
    Dictionary<EnemyBrain, WayPoint> _bandPoints;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _enemyInstances = CreateEnemies(Enemies);
        _bandPoints = new Dictionary<EnemyBrain, WayPoint>(Enemies.Length);

        if (taskDestroyObjects != null)
        {
            // A snapshot array, so enemies re-created later are not in it.
            taskDestroyObjects.gameObjects = _enemyInstances.ToArray();
        }

        if (SendType == SendingType.ON_START)
        {
            SendAllEnemies();
        }
    }

    public void OnEmemyDestroy()
    {
        // In NONE and ON_START modes destroyed enemies stay gone.
        if (SendType != SendingType.ALWAYS)
        {
            return;
        }

        var tempEnemyInstances = RecreateEnemyInstancesIfNeed();

        bool anyRecreated = tempEnemyInstances.Count > 0;

        if (anyRecreated)
        {
            SendEnemies(tempEnemyInstances);
        }
    }

    private List<GameObject> RecreateEnemyInstancesIfNeed()
    {
        int enemyCount = _enemyInstances.Count;
        var tempEnemyInstances = new List<GameObject>(enemyCount);

        for (int i = 0; i < enemyCount; i++)
        {
            GameObject enemy = _enemyInstances[i];

            // A destroyed Unity object compares equal to null, which marks the slot for
            // rebuilding.
            if (enemy == null)
            {
                _enemyInstances[i] = CreateEnemy(Enemies[i]);
                // The one-based suffix, as CreateEnemies gave the original in this slot.
                _enemyInstances[i].name += (i + 1).ToString();
                tempEnemyInstances.Add(_enemyInstances[i]);
            }
        }

        return tempEnemyInstances;
    }

    public WayPoint GetEnemyWayPoint(EnemyBrain enemy)
    {
        if (enemy == null)
            return null;
        try
        {
            // A missing key yields null instead of throwing.
            return _bandPoints[enemy];
        }
        catch (KeyNotFoundException)
        {
            return null;
        }
    }

    public static EnemyManager GetInstance()
    {
        return instance;
    }

    public void SendAllEnemies()
    {
        StartCoroutine(_SendEnemies(null));
    }

    public void SendEnemies(List<GameObject> qEnemy)
    {
        // Unlike SendAllEnemies, this does nothing while the component is disabled.
        if (enabled)
            StartCoroutine(_SendEnemies(qEnemy));
    }

    IEnumerator _SendEnemies(List<GameObject> lEnemy)
    {
        System.Random rand = new System.Random();
        List<GameObject> enemies;

        // Null or empty means every live instance. Example: three enemies with a 2 second delay
        // start at 0, 2 and 4 seconds.
        if (lEnemy == null || lEnemy.Count == 0)
        {
            enemies = CreateEnemyTemproraryList(_enemyInstances);
        }
        else
        {
            enemies = lEnemy;
        }

        while (enemies.Count > 0)
        {
            int randomIdx = rand.Next(0, enemies.Count);
            EnemyBrain enemyBrain = enemies[randomIdx].GetComponent<EnemyBrain>();
            enemyBrain.Go(_bandPoints);
            // This empties a caller's list as enemies are sent.
            enemies.Remove(enemies[randomIdx]);
            yield return new WaitForSeconds(DelayBetweenEnemies);
        }
    }

    public void SendEnemiesToEnd()
    {
        // Iterates a copy of the list without the destroyed slots.
        foreach (GameObject obj in CreateEnemyTemproraryList(_enemyInstances))
        {
            EnemyBrain enemyBrain = obj.GetComponent<EnemyBrain>();
            enemyBrain.GoToEnd();
        }
    }

    public void SendEnemiesToStart()
    {
        foreach (GameObject obj in CreateEnemyTemproraryList(_enemyInstances))
        {
            EnemyBrain enemyBrain = obj.GetComponent<EnemyBrain>();
            enemyBrain.GoToStart();
        }
    }

    /// <summary>
    /// Returns a new list of the non-null entries, so callers can change it without touching
    /// _enemyInstances.
    /// </summary>
    private static List<GameObject> CreateEnemyTemproraryList(List<GameObject> enemyInstances)
    {
        var tempEnemyInstances = new List<GameObject>(enemyInstances.Count);

        foreach (GameObject obj in enemyInstances)
        {
            if (obj != null)
            {
                tempEnemyInstances.Add(obj);
            }
        }

        return tempEnemyInstances;
    }

    private static List<GameObject> CreateEnemies(Enemy[] enemies)
    {
        var enemyInstances = new List<GameObject>(enemies.Length);

        foreach (Enemy enemy in enemies)
        {
            var enemyObj = CreateEnemy(enemy);
            enemyInstances.Add(enemyObj);
            // Count after Add gives a one-based suffix: the first enemy gets 1.
            enemyObj.name += enemyInstances.Count;
        }

        return enemyInstances;
    }

    private static GameObject CreateEnemy(Enemy enemy)
    {
        // The prefab comes from the enemy's type and must carry an EnemyBrain.
        var obj = (GameObject) GameObject.Instantiate(Util.GetEnemyPrefab(enemy.enemyType));

        var enemyBrain = obj.GetComponent<EnemyBrain>();
        enemyBrain.StartPosition = enemy.StartPosition;

        if (enemy.StartPosition != null)
        {
            var pwp = enemy.StartPosition.GetComponent<WayPoint>();

            if (pwp != null)
                pwp.AttachGameObject(obj);
        }

        enemyBrain.EndPosition = enemy.EndPosition;
        enemyBrain.TargetCount = enemy.Targets.Length;
        // The brain shares the Enemy's Targets array, which must not be null since its Length is
        // read above.
        enemyBrain.Targets = enemy.Targets;
        enemyBrain.IsNeedToReturn = enemy.IsNeedToReturn;
        enemyBrain.Delay = enemy.Delay;

        return obj;
    }

    public List<GameObject> GetEnemyInstances()
    {
        // Returns the live list itself, null slots included.
        return _enemyInstances;
    }
}

/*
 * Runs the barrack that dispatches soldier units to war tasks. SendKnight takes the next task from
 * SelectionManager and starts the SendKnights coroutine. That coroutine checks soldier counts in
 * the ResourceManager found on the main building, takes soldiers out of the pool and spawns one
 * knight per soldier taken. ReturnUnit puts a returning war unit back into the pool and at once
 * tries to dispatch again. The instance reached through GetInstance is set in Awake, and Start
 * must run before any dispatch because it is where the ResourceManager is fetched.
 */
using System.Collections;
using UnityEngine;

public class Barrack : MonoBehaviour {
    private static Barrack _instance;


    private ResourceManager _resourceManager;

    private void Awake() {
        _instance = this;
    }

    private void Start() {
        _resourceManager = MainBuilding.GetInstance().GetComponent< ResourceManager >();
    }

    public static Barrack GetInstance() {
        return _instance;
    }

    /// <summary>
    /// Send all Knights at war location
    /// </summary>
    public void SendKnight() {

        // Soldiers currently away from the barrack are the total minus those available; for
        // example, a total of 8 with 6 available gives 2 already sent.
        MainBuilding mb = MainBuilding.GetInstance();
        SendKnight(mb.GetResourceCount(ResourceManager.ResourceType.TOTAL_SOLDIER) - mb.GetResourceCount(ResourceManager.ResourceType.SOLDIER)
                  );
    }

    /// <summary>
    /// Send the Knight at war location
    /// </summary>
    public void SendKnight(int countSended) {

        GameObject warTask = SelectionManager.GetInstance().GetNextTaskForKnight();

        if ( warTask == null ) {
            return;
        }

        StartCoroutine(SendKnights(warTask, countSended));
    }

    private IEnumerator SendKnights( GameObject warTask, int countSended ) {
        var knightCount = warTask.GetComponent< MasterObject >().WorkerCount;
        if ( _resourceManager.HasResource(ResourceManager.ResourceType.TOTAL_SOLDIER, knightCount) ) {
            Logger.Log("== SEND KNIGHT ==" + knightCount);
            Vector3 pos = gameObject.transform.position;
            pos.z = -30f;
            if ( knightCount == 1 ) {
                if ( _resourceManager.HasResource(ResourceManager.ResourceType.SOLDIER, 1) ) {
                    var knight = ( GameObject )Instantiate(Init.KnightPrefab);
                    _resourceManager.GetResource(ResourceManager.ResourceType.SOLDIER, 1);
                    knight.transform.position = pos;
                    knight.GetComponent< Knight >().GoToNextTask();
                }
            } else {
                // Only the shortfall is spawned: a task needing 5 with 2 soldiers already sent
                // spawns 3, one every 0.3 seconds. The single-soldier branch above does not use
                // countSended.
                var count = knightCount - countSended;
                if ( _resourceManager.HasResource(ResourceManager.ResourceType.SOLDIER, count) ) {
                    _resourceManager.GetResource(ResourceManager.ResourceType.SOLDIER, count);
                    for ( int i = 0; i < count; i++) {
                        var knight = ( GameObject )Instantiate(Init.KnightPrefab);
                        knight.transform.position = pos;
                        knight.GetComponent< Knight >().GoToNextTask();
                        yield return new WaitForSeconds(0.3f);
                    }
                }
            }
        } else {
            Logger.Log("== NOT enough knights! ==" + knightCount);
        }
    }

    /// <summary>
    /// Return Unit to pool of barracks
    /// </summary>
    public void ReturnUnit(BotBehaviour unit) {
        if ( unit == null ) {
            return;
        }

        // Only war units return to the pool, and the added soldier then triggers SendKnight so a
        // freed knight can go straight to the next task.
        if (unit.IsWarPerson) {
            _resourceManager.AddResource(ResourceManager.ResourceType.SOLDIER, 1);
            SendKnight();
        }
    }

    public int GetTotalKnightCount() {
        return _resourceManager.GetTotalKnightCount();
    }
}

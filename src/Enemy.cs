/*
 * Data-only ScriptableObject for one enemy: its type, return flag, start and end objects, targets
 * and delay.
 */
using UnityEngine;

public class Enemy : ScriptableObject {

    public EnemyManager.EnemyType enemyType;
    public bool IsNeedToReturn = false;
	public GameObject StartPosition;
	public GameObject EndPosition;
	public Target[] Targets;
	public int TargetCount= 0;
	
	public float Delay = 3.0f;

}

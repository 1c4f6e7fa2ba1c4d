/*
 * Component holding a single isComplete flag, false by default, with no behaviour.
 */
using UnityEngine;

public class TaskCompleterObject : MonoBehaviour {
	
    public bool isComplete = false;
}

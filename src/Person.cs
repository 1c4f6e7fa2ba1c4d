/*
 * Base unit type; subclasses override task lookup and task dispatch.
 */
using UnityEngine;

public class Person : MonoBehaviour {

    public virtual void GoToNextTask() {
    }

    public virtual GameObject GetNextTask() { return null; }
}

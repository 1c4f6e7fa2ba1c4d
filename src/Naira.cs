/*
 * On an OnInteract message, marks the object's TaskCompleterObject complete, if it has one.
 */
using UnityEngine;

public class Naira : MonoBehaviour {
    void Start() {

    }

    void Update() {

    }

    //-------------
    void OnInteract() {
        TaskCompleterObject tr = this.GetComponent<TaskCompleterObject>();
        if (tr != null) {
            tr.isComplete = true;
        }
    }
}

/*
 * When destroyed, a goblin carrying a TIME resource gives its count to the TaskManager as extra
 * time.
 */
using UnityEngine;

public class Goblin : MonoBehaviour {
    void OnDestroy() {
        Resource resource = this.GetComponent<Resource>();
        if ((resource != null) && (resource.Type == ResourceManager.ResourceType.TIME) && (TaskManager.GetInstance() != null)) {
            TaskManager.GetInstance().SendMessage("AddTime", resource.Count);
        }
    }
}

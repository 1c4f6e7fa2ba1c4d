using UnityEngine;

/// <summary>
/// One goal line in a TaskGroup. The base IsCompleted always returns false, so subclasses supply
/// the condition.
/// </summary>
public class TaskAtom : SerializedBehaviour {

    // Description of the task.
    public string Description;
    
    // Unique identifier for the atomic task within the parent task group. For serialization only.
    public int idTaskAtom;
    
    // Status delegate. Atomic task can mark itself as completed.
    public bool markAsCompleted;
    
    // Script that will receive events when this atom is completed.
    public GameObject Recipient;

    // Is hide from user
    public bool isHide = false;
    
    // Current status of the atomic task. Corresponds and primarily the same as animation name in the prefab.
    // The real status is unknown to the atom until its IsCompleted method is called. Keep the owner of the atom up to date for correct rendering.
    private string Status = string.Empty;
    
    public virtual bool IsCompleted() {
        return false;
    }

    /// <summary>
    /// Shows frame 1 of the "states" clip as the done mark, plays the star track and fade-out, then
    /// notifies Recipient. A tk2dAnimatedSprite child is required.
    /// </summary>
    public virtual void OnTaskComplete() {
        base.GetComponentInChildren<tk2dAnimatedSprite>().GotoAndStop("states", 1);
        HighlightAtom(true);

        if (Recipient != null) {
            Recipient.SendMessage("OnSceneTaskComplete");
        }
    }

    /// <summary>
    /// The star track runs 20 above the text, from its start to twice its width to the right. With
    /// destroy, the atom fades out and UpdateAtomPos is called on the parent group so the remaining
    /// goals move.
    /// </summary>
    public void HighlightAtom(bool destroy) {
        var textMesh = base.gameObject.GetComponent<tk2dTextMesh>();

        Vector3 position = base.gameObject.transform.position;
        Vector3 track1 = new Vector3(position.x, position.y + 20, position.z);
        Vector3 track2 = new Vector3(position.x + textMesh.renderer.bounds.size.x*(2), position.y + 20, position.z);
        AnimationEffects.GetInstance().ShowStarTrack(track1, track2);
		
        if (destroy)
        {
            AnimationEffects.GetInstance().FadeChangeSpiteAndText(2, 1, 0, new Color(0,0,0,0),
                                                                     new Color(0.996f, 0.72156f, 0.396f, 0), 1, base.gameObject,
                                                                     "UpdateAtomPos", base.transform.parent.gameObject, true);
        }
    }

    /// <summary>
    /// Description holds the localized text once TaskGroup.UpdateGoalTexts has run.
    /// </summary>
    public void UpdateStatus(string status) {
        Status = status;
        tk2dTextMesh text = this.GetComponent<tk2dTextMesh>();
        text.text = Description + " (" + Status + ")";
        text.Commit();
    }
}

// Replacement for the 2D Toolkit library's tk2dButton, written from the game's callers. A click on
// the object's collider shows the down sprite while the button is held, then the pressed sprite
// and the pressed sound; a moment later the up sprite comes back and messageName (with
// messageData when set) goes to targetObject. That moment runs in game time, so it waits while the
// game is paused (Time.timeScale 0), unless updateOnPause, which runs it in real time.
using System.Collections;
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
    private const float PressedWaitTime = 0.1f;

    public GameObject targetObject;
    public string messageName = "";
    public string messageData;
    public string buttonDownSprite = "";
    public string buttonUpSprite = "";
    public string buttonPressedSprite = "";
    public AudioClip buttonPressedSound;
    public bool updateOnPause;

    void OnMouseDown() { SetSprite(buttonDownSprite); }

    void OnMouseUp() { SetSprite(buttonUpSprite); }

    void OnMouseUpAsButton() { StartCoroutine(Press()); }

    private float Now { get { return updateOnPause ? Time.realtimeSinceStartup : Time.time; } }

    private IEnumerator Press()
    {
        SetSprite(buttonPressedSprite);
        if (buttonPressedSound != null)
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source == null) { source = gameObject.AddComponent<AudioSource>(); source.playOnAwake = false; }
            source.PlayOneShot(buttonPressedSound);
        }
        float end = Now + PressedWaitTime;
        while (Now < end) yield return null;
        SetSprite(buttonUpSprite);
        if (targetObject != null && !string.IsNullOrEmpty(messageName))
        {
            if (messageData != null) targetObject.SendMessage(messageName, messageData);
            else targetObject.SendMessage(messageName);
        }
    }

    private void SetSprite(string name)
    {
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteId = sprite.GetSpriteIdByName(name);
    }
}

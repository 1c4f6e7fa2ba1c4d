using System;

using UnityEngine;

/// <summary>
/// A check box. A click toggles it and sends messageName with the new state to targetObject, the
/// way the buttons send theirs. A disabled box ignores clicks and shows faded.
/// </summary>
public class UICheckbox : MonoBehaviour
{
    private const string CheckedSprite = "checkbox_on";
    private const string UncheckedSprite = "checkbox_off";
    private const float DisabledAlpha = 0.5f;

    public GameObject targetObject = null;
    /// <summary>
    /// Empty for a box that is only read later, such as on Save.
    /// </summary>
    public String messageName = String.Empty;

    private bool _state = false;
    private bool _enable = true;

    /// <summary>
    /// Setting it only shows the state; the message goes out for clicks alone.
    /// </summary>
    public bool State
    {
        get { return _state; }
        set
        {
            _state = value;
            UpdateSprite();
        }
    }

    public bool Enable
    {
        set
        {
            _enable = value;
            UpdateSprite();
        }
    }

    private void OnMouseUpAsButton()
    {
        if (!_enable)
        {
            return;
        }
        State = !_state;
        if (targetObject != null && !String.IsNullOrEmpty(messageName))
        {
            targetObject.SendMessage(messageName, _state);
        }
    }

    private void UpdateSprite()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        sprite.spriteId = sprite.GetSpriteIdByName(_state ? CheckedSprite : UncheckedSprite);
        sprite.colorAlpha = _enable ? 1 : DisabledAlpha;
    }
}

using UnityEngine;

/// <summary>
/// The icon of one action beside the object the action works on, its context. It shows the
/// action's sprite; its price shows in the hint over it. A click on it goes through
/// SelectionManager like a click on any object, and the unit sent runs the action's goals on the
/// context.
/// </summary>
public class IconButton : MonoBehaviour
{
    /// <summary>
    /// An icon that cannot be used shows faded.
    /// </summary>
    private const float UnavailableAlpha = 0.5f;

    private BaseAction _action;

    private GameObject _context;

    public static IconButton GetIconButton(GameObject go)
    {
        if (go == null)
        {
            return null;
        }
        return go.GetComponent<IconButton>();
    }

    public void SetAction(BaseAction action, GameObject context)
    {
        _action = action;
        _context = context;

        tk2dSprite sprite = GetComponent<tk2dSprite>();
        sprite.spriteId = sprite.GetSpriteIdByName(action.spriteId);

        UpdateActionButtons();
    }

    public GameObject GetContext()
    {
        return _context;
    }

    public BaseAction GetAction()
    {
        return _action;
    }

    /// <summary>
    /// Brings every icon of the context in line with the context's status. A locked icon copies
    /// its lock to the context before calling this, so while one task of an object is under way
    /// none of its icons takes a click: they fade and their colliders are off until the object is
    /// unlocked.
    /// </summary>
    public void UpdateActionButtons()
    {
        BaseBehaviour context = BaseBehaviour.GetBaseBehaviour(_context);

        UpdateButton(context);
        foreach (IconButton button in context.GetIconButtons())
        {
            // The list can still hold icons destroyed by an earlier rebuild.
            if (button != null && button != this)
            {
                button.UpdateButton(context);
            }
        }
    }

    /// <summary>
    /// Usable while the context is not locked and the action is active and available.
    /// </summary>
    private void UpdateButton(BaseBehaviour context)
    {
        bool usable = !context.IsObjectLocked() && _action.IsActive && _action.IsAvailable();

        GetComponent<tk2dSprite>().colorAlpha = usable ? 1 : UnavailableAlpha;
        collider.enabled = usable;
    }
}

using UnityEngine;

/// <summary>
/// A bar that fills from 0 to 100 percent: over a building while it works or hires, and on the
/// loader screen while a scene loads.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    private const string PrefabPath = "UI/Game/ProgressBar";

    /// <summary>
    /// In front of the action icons (-70) and the income texts (-71), behind the hints (-82).
    /// </summary>
    private const float ZLayer = -75f;

    private tk2dSprite _fill;

    public static ProgressBar Create()
    {
        GameObject go = (GameObject)Instantiate(Resources.Load(PrefabPath));
        return go.GetComponent<ProgressBar>();
    }

    /// <summary>
    /// Shows the bar on the top edge of the object's collider, or at its position without one. The
    /// bar is not made a child of the object; callers that want it to follow set the parent.
    /// </summary>
    public void Show(GameObject go)
    {
        Vector3 pos = go.transform.position;
        if (go.collider != null)
        {
            pos.y = go.collider.bounds.max.y;
        }
        pos.z = ZLayer;
        transform.position = pos;
        gameObject.SetActiveRecursively(true);
    }

    public void Hide()
    {
        gameObject.SetActiveRecursively(false);
    }

    public bool IsShow()
    {
        return gameObject.active;
    }

    /// <summary>
    /// Progress in percent, 0 to 100. The sprite of the "Fill" child shows that share of itself
    /// from its left edge, whether the bar is shown or not.
    /// </summary>
    public void UpdateProgress(float progress)
    {
        if (_fill == null)
        {
            _fill = transform.FindChild("Fill").GetComponent<tk2dSprite>();
        }
        _fill.ProgressValue = progress / 100;
    }
}

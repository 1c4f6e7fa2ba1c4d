using UnityEngine;

/// <summary>
/// Base of the menu windows that WindowManager keeps as its children. Open shows the window and
/// fills it in; Close hides it again.
/// </summary>
public class UIWindow : MonoBehaviour
{
    /// <summary>
    /// Height of the localized "title" child, 0 when the window has none. Subclasses lay out below
    /// it.
    /// </summary>
    protected float _titleHeight = 0;

    /// <summary>
    /// The prefab gives the title its localization key as text; it is kept here on the first
    /// InitText, because the text is replaced by the localized one.
    /// </summary>
    private string _titleKey = null;

    /// <summary>
    /// Shows the whole object tree, then lets the window read its settings and set its texts.
    /// Children a window hides (buttons, the check marks) are set again by those steps.
    /// </summary>
    public virtual void Open()
    {
        gameObject.SetActiveRecursively(true);
        InitWindow();
        InitText();
    }

    public virtual void Close()
    {
        gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Runs on every Open before InitText. The base window has no settings to read.
    /// </summary>
    public virtual void InitWindow()
    {
    }

    /// <summary>
    /// Localizes the "title" child and measures its height.
    /// </summary>
    public virtual void InitText()
    {
        Transform titleTransform = transform.FindChild("title");
        if (titleTransform == null)
        {
            _titleHeight = 0;
            return;
        }

        tk2dTextMesh title = titleTransform.GetComponent<tk2dTextMesh>();
        if (_titleKey == null)
        {
            _titleKey = title.text;
        }
        title.text = LocalizationManager.GetInstance().Get(_titleKey);
        title.Commit();

        float width = 0;
        title.CalcSize(out width, out _titleHeight);
    }

    /// <summary>
    /// A window with nothing to keep just closes.
    /// </summary>
    public virtual void Save()
    {
        Close();
    }
}

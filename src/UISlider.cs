using System;

using UnityEngine;

/// <summary>
/// A slider whose value runs from 0 at the left edge of its collider to 1 at the right edge; the
/// "Thumb" child sits at the value. A click sets the value at the clicked point and sends
/// messageName to targetObject, the way the buttons send theirs.
/// </summary>
public class UISlider : MonoBehaviour
{
    public GameObject targetObject = null;
    public String messageName = String.Empty;

    private float _value = 0;

    /// <summary>
    /// Values outside 0..1 are held at the ends. Setting it only moves the thumb; the message goes
    /// out for clicks alone.
    /// </summary>
    public float Value
    {
        get { return _value; }
        set
        {
            _value = Mathf.Clamp01(value);
            UpdateThumb();
        }
    }

    private void OnMouseDown()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        Vector3 point = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        // Example: a box 200 wide centred on 0 clicked at x 50 gives (50 + 100) / 200 = 0.75.
        Value = (point.x - (box.center.x - box.size.x / 2)) / box.size.x;
        if (targetObject != null && !String.IsNullOrEmpty(messageName))
        {
            targetObject.SendMessage(messageName);
        }
    }

    private void UpdateThumb()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        Transform thumb = transform.FindChild("Thumb");
        Vector3 pos = thumb.localPosition;
        pos.x = box.center.x - box.size.x / 2 + box.size.x * _value;
        thumb.localPosition = pos;
    }
}

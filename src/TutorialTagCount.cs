/*
 * One object-count condition: match by tag or by name, expected count, and a checked flag.
 */
using UnityEngine;

public class TutorialTagCount:ScriptableObject
{
    public string ObjectTag;
    public string ObjectName;
    public int CountObjectsInScene;
    public bool isChecked;
    public bool UseTag;

}

/*
 * One tutorial hint: a localization key for its text, and the tags and names of the objects to
 * point at. GetObjects gathers all objects with the listed tags plus the named ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTagText : ScriptableObject
{
    public int CountTags;
    public string[] ShowObjectTags;

    public int CountNames;
    public string[] ShowObjectNames;
    public string ShowText;

    public bool isShowed;


    public GameObject[] GetObjects()
    {
        List<GameObject> goList = new List<GameObject>(10);

        foreach (string s in ShowObjectTags)
            goList.AddRange(GameObject.FindGameObjectsWithTag(s));

        // GameObject.Find returns null for missing or inactive names, so the array can contain
        // nulls.
        foreach (string s in ShowObjectNames)
            goList.Add(GameObject.Find(s));

        return goList.ToArray();
    }
}

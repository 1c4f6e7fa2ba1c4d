/*
 * Loads the scene named in SceneName through the Preloader on button click. A null or empty name
 * is logged and ignored.
 */
using System;

using UnityEngine;

public class SceneLoadButton : MonoBehaviour
{
    [SerializeField]
    public string SceneName;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnButtonClick()
    {
        if (SceneName == null || ("".Equals(SceneName)))
        {
            Logger.Log("SceneName is Null");
            return;
        }
        Preloader.GetInstance().LoadLevel(SceneName);
    }
}

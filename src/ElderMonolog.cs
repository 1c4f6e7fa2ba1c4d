/*
 * Shows elderText as a monolog with the _elder_1 portrait on receiving OnSceneTaskComplete, which
 * TaskAtom sends.
 */
using UnityEngine;

public class ElderMonolog : MonoBehaviour {

    public string elderText;
	
    private void OnSceneTaskComplete()
	{
		DialogManager.GetInstance().Monolog("_elder_1", elderText);
	}
}

/*
 * Skips the current dialog message when the pointer is pressed on this object.
 */
using UnityEngine;

public class DialogItem : MonoBehaviour
{
	void OnPointerDown()
	{
		DialogManager.GetInstance().SkipCurrentMessage();
	}
}

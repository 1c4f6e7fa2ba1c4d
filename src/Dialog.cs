using UnityEngine;


public class Dialog : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Any press on the dialog skips the current message.
	/// </summary>
	void OnPointerDown()
	{
		DialogManager.GetInstance().SkipCurrentMessage();
	}
}

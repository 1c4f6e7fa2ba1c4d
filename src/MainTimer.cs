using UnityEngine;

//Implements the countdown timer

public class MainTimer : MonoBehaviour {
	public int TimeLength;
	public float _TimeElapsed;			//length of time elapsed since last triggered event
	public GameObject MessageReceiver;	//object to receive message on event
	public string Message;				//name of message to send
	private bool paused=false;
	private tk2dSprite sprite;
		
	void Start () {
		sprite = GetComponent<tk2dSprite>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!paused)//if not paused
		{
			//always increment the timer, so this will even apply to a new level with a new timelimit (i.e., less time)
			_TimeElapsed+=Time.deltaTime;
			// A TimeLength of zero or less fires on every unpaused frame.
			if(_TimeElapsed>=TimeLength)
			{
				sprite.ProgressValue=1f;
				// Overshoot is dropped: 3.02 seconds elapsed on a length of 3 restarts at 0, not
				// 0.02.
				_TimeElapsed=0f;	//reset this value only after timer event, can't be reset at level start
				MessageReceiver.SendMessage(Message,SendMessageOptions.DontRequireReceiver);
				audio.Play();
				AnimationEffects.GetInstance().PlayClipOn(gameObject,"Highlight","OnHighlightEnd");
				
				// Stays paused until OnHighlightEnd runs, so animation time never counts toward
				// the next cycle.
				paused=true;
			}
			else
			{
				//sprite progress goes from 0 to 1 as the elapsed time approaches TimeLength
				sprite.ProgressValue=_TimeElapsed/TimeLength;
			}
		}
	}
	
	//callback, sent when sprite animation ends
	void OnHighlightEnd()
	{
		paused=false;	//resume
	}
}

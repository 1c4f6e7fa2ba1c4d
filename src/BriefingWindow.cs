/*
 * Handles the briefing window's buttons: enabling the window disables PauseManager, and Close
 * forwards to BriefingManager.Close.
 */
using System;
using UnityEngine;

public class BriefingWindow : MonoBehaviour 
{
	public BriefingWindow()
	{
	}

	public void OnEnable()
	{
		PauseManager.GetInstance().enabled = false;
	}

	public void Close()
	{
		BriefingManager.GetInstance().Close();
	}

	public void NextScene()
	{
		BriefingManager.GetInstance().CloseFinal();
 	    StopAllCoroutines();
		AudioManager.GetInstance().StopSound("SoundBriefing");

        // Only level55 loads the next build index directly; every other level returns to the map.
        if (Application.loadedLevelName.Equals("level55"))
        {
            Preloader.GetInstance().LoadLevel(Application.loadedLevel + 1);
        }
        else
        {
            Preloader.GetInstance().ShowMap();
        }

	}

}

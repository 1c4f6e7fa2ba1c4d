using UnityEngine;

public class Logo : MonoBehaviour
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
	/// A click on the logo advances to the next logo when the logos are skippable.
	/// </summary>
	private void OnPointerDown()
	{
		if (LogoManager.GetInstance().Skippable)
			StartCoroutine(LogoManager.GetInstance().NextLogo());
	}
}

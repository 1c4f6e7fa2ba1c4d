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
	/// Any click on the logo advances to the next logo.
	/// </summary>
	private void OnPointerDown()
	{
		StartCoroutine(LogoManager.GetInstance().NextLogo());
	}
}

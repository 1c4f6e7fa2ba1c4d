using UnityEngine;

public class Tree : MonoBehaviour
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
	/// The path is relative to a Resources folder. The tree itself is left in place.
	/// </summary>
	void OnGotResource()
	{
		Instantiate(Resources.Load("Resources/CuttedTree"), 
			gameObject.transform.position, 
			gameObject.transform.rotation);
	}
}

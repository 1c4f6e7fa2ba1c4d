/*
 * Forwards an interaction to the assigned rock as an OnRockFall message.
 */
using UnityEngine;

public class StartRockFall : MonoBehaviour
{
	public GameObject rock;

    public void OnInteract()
    {
    	rock.SendMessage("OnRockFall");
    }
}

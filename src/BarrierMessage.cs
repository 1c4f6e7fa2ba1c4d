using UnityEngine;

/// <summary>
/// Holds only a hint text and a sprite id; it has no behaviour.
/// </summary>
public class BarrierMessage : MonoBehaviour
{
	public string hint;
	public string spriteId;

	// Use this for initialization
	void Start ()
	{
	}
}

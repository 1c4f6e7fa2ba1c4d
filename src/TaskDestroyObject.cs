/*
 * Completes once the target object is unassigned, destroyed or inactive.
 */
using UnityEngine;

public class TaskDestroyObject : TaskAtom
{
    public GameObject go;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	public override bool IsCompleted()
    {
		return go == null || !go.active;
    }
}

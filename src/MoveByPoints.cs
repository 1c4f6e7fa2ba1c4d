/*
 * Moves MoveObject through this object's child points in a loop, easing in x and y while keeping
 * MoveObject's own z.
 */
using UnityEngine;

/// <summary>
/// Moves an object along the child points of this object.
/// </summary>
public class MoveByPoints : MonoBehaviour
{
    public Transform MoveObject;
    private Transform[] points;
    public float MoveSpeed = 0.5f;
    private int numTargetPoint = 1;

    private void Start()
    {
        // Index 0 holds this object's own transform, so targets start at 1 and wrap back to 1.
        points = GetComponentsInChildren<Transform>();
    }

    private void Update()
    {
        Vector3 target = new Vector3(points[numTargetPoint].position.x, points[numTargetPoint].position.y, MoveObject.position.z);
        if (Vector3.Distance(MoveObject.position, target) < 0.5f)
        {
            numTargetPoint++;
            if (numTargetPoint >= points.Length)
            {
                numTargetPoint = 1;
            }
        }
        // Each frame covers a share of the remaining distance, so motion slows near each point;
        // the next target is taken within 0.5 units.
        MoveObject.position = Vector3.Lerp(MoveObject.position, target, MoveSpeed * Time.deltaTime);
    }
}

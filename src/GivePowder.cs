/*
 * Task NPC action that, after the base action, brings PowderBags forward to z -30 and plays a
 * building effect there.
 */
using UnityEngine;

public class GivePowder : TaskNpc
{

    public override void Do()
    {
        base.Do();
        var powderObject = GameObject.Find("PowderBags");
        powderObject.transform.position = new Vector3(powderObject.transform.position.x, powderObject.transform.position.y, -30);
        AnimationEffects.GetInstance().MakeBuildingEmit(powderObject.transform.position);   
    }
}

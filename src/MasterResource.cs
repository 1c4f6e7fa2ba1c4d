using UnityEngine;

public class MasterResource : MasterObject  {
  // Use this for initialization
  private void Start () {
	
  }
	
  // Update is called once per frame
  private void Update () {
	
  }

  public override Goal[] GetGoals(GameObject Owner) {
    // Each worker gets one gather goal built from this object's mining settings.
    return new Goal[] {new Goal_GetResource(Owner, gameObject, miningTime, animationPrefix, isDustEnabled, WorkerCount)};
  }
}

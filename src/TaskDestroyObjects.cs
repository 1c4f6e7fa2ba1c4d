/*
 * Completes when the listed objects are gone, where gone means null or inactive. With OR false
 * every object must be gone; with OR true any single one is enough. Once it has completed, IsDone
 * keeps it complete without checking again.
 */
using UnityEngine;

	public class TaskDestroyObjects : TaskAtom
	{
		public bool OR;
    public GameObject[] gameObjects;
        private bool IsDone;
    
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

    public override bool IsCompleted()
        {
            

        // Latched result, so objects that come back or reactivate later cannot undo the
        // completion.
        if (IsDone) return true;
        
			bool done = true;
			int undestroyed = 0;

            foreach (var go in gameObjects)
            {
				if (!OR)
                {
					if (go != null && go.active == true) {
						done = false;
						continue;
					}
					// Counts gone objects in AND mode only, so the status reads "2/5" when two of
					// five are gone; in OR mode it stays 0.
					undestroyed++;
                }
				else
                {
					if (go == null || !go.active)
                    {
						done = true;
						break;
                    }
					done = false;
                }
            }
		// An empty array leaves done true in both modes and shows "0/0".
		UpdateStatus(undestroyed + "/" + gameObjects.Length);
        if(done) IsDone = done;
        return done;
    
}
}

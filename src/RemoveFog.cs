using UnityEngine;

/// <summary>
/// Remove the fog. Magic of builder.
/// </summary>
public class RemoveFog : TaskNpc
{

    public RemoveFog()
    {
       
    }

    /// <summary>
    /// Completes at once, without waiting for Stonemanson to arrive, and also when Stonemanson is
    /// absent.
    /// </summary>
    public override void Do()
    {
        GotoMagicPlate();
        CompleteTask(this);
    }

    /// <summary>
    /// Make Stonemanson going to the Magic plate
    /// </summary>
    private void GotoMagicPlate()
    {
        GameObject stonemanson = GameObject.Find("Stonemanson");
        if (stonemanson != null)
        {
            stonemanson.SendMessage("Act");
        }
        
    }

}

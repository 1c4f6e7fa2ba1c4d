// Stand-in for the outside OS cursor helper UnityWinUtility: it applies no system cursor, it only
// records which one the game chose (0 the system arrow, 1 the game's cursor) and logs it.
public static class UnityWinUtility
{
    public static int AppliedCursor = -1;

    public static void ApplyCursor(int cursor)
    {
        AppliedCursor = cursor;
        UnityEngine.Debug.Log("Cursor applied: " + (cursor == 1 ? "the game's" : "the system arrow"));
    }
}

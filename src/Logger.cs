/*
 * Passes log messages and debug lines straight on to the engine's Debug class through static
 * methods, keeping no state between calls.
 */
using UnityEngine;

/// <summary>
/// The game's log: every line goes to the engine's Debug log.
/// </summary>
public static class Logger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void DrawLine(Vector3 start, Vector3 end)
    {
        Debug.DrawLine(start, end);
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
        Debug.DrawLine(start, end, color);
    }

    /// <summary>
    /// The line stays drawn for duration seconds; the overloads without it draw it for one frame
    /// only.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
    {
        Debug.DrawLine(start, end, color, duration);
    }
}

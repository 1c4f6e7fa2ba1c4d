/*
 * Wraps four native functions from the Monitor library as static methods that return screen and
 * desktop sizes as integers.
 */
using System.Runtime.InteropServices;


public class ScreenInfo {

    /// <summary>
    /// If Monitor cannot be loaded, calls throw at runtime.
    /// </summary>
    [DllImport ("Monitor", EntryPoint = "GetScreenHeight")]
    public static extern int GetScreenHeight ();

    [DllImport ("Monitor", EntryPoint = "GetScreenWidth")]
    public static extern int GetScreenWidth ();

    [DllImport ("Monitor", EntryPoint = "GetDesktopHeight")]
    public static extern int GetDesktopHeight ();

    [DllImport ("Monitor", EntryPoint = "GetDesktopWidth")]
    public static extern int GetDesktopWidth ();

}

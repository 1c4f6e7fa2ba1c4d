// The start: the host's part of the engine player. It registers the scenes in build order, loads
// the first, then runs frames while reading commands from standard input (see README.md).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Hosting;

public static class Program
{
    public static int Main(string[] args)
    {
        // The scenes are registered before scene 0 is loaded, because loading looks a scene up by
        // its build index.
        Host.Reset();
        Scenes.Register();
        Host.LoadScene(0);
        string line;
        // Input ends when the game asks to quit or standard input reaches its end, where ReadLine
        // returns null.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            // A line that Run rejects is echoed back with a "? " prefix.
            if (!Run(line)) Console.WriteLine("? " + line);
        }
        if (Host.QuitRequested) Console.WriteLine("The game quit.");
        return 0;
    }

    private static bool Run(string line)
    {
        // The first word is the command and the trimmed rest is its argument; e.g. "gui 10 20"
        // gives command "gui", arg "10 20" and nums {"10","20"}.
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        string[] nums = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        // point is true only when there are exactly two words and both parse as invariant-culture
        // floats, so "gui 1.5 2" gives (1.5, 2).
        bool point = nums.Length == 2 && float.TryParse(nums[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(nums[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
        switch (command)
        {
            // The wait, frames, screen and monitor commands return early and skip the frame step
            // at the end.
            case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return true;
            case "frames": Host.Step(int.Parse(arg)); return true;
            case "screen": Console.Write(Host.Describe()); return true;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key)) return false;
                Host.PressKey(key);
                break;
            case "type": Host.Type(arg.Replace("\\n", "\n")); break;
            case "gui":
                if (!point) return false;
                Host.ClickGui(new Vector2(x, y));
                break;
            case "focus":
                if (arg != "on" && arg != "off") return false;
                Host.Focus(arg == "on");
                break;
            case "window":
                // && binds tighter than ||, so this rejects any word count but three, and any mode
                // word other than full or windowed.
                if (nums.Length != 3 || nums[2] != "full" && nums[2] != "windowed") return false;
                Host.SetScreen(int.Parse(nums[0]), int.Parse(nums[1]), nums[2] == "full", Screen.resolutions);
                break;
            case "monitor":
                if (nums.Length != 3) return false;
                Host.Monitor(int.Parse(nums[0]), int.Parse(nums[1]), int.Parse(nums[2]));
                return true;
            case "hover":
                Vector2? over = point ? new Vector2(x, y) : Host.PointOf(arg);
                // An unknown name still counts as handled, so the line is not echoed with "?".
                if (over == null) { Console.WriteLine("Nothing named " + arg + " to hover."); return true; }
                Host.MoveMouse(over.Value);
                break;
            case "click":
                if (point) Host.ClickAt(new Vector2(x, y));
                else if (!Host.Click(arg)) { Console.WriteLine("Nothing named " + arg + " to click."); return true; }
                break;
            default: return false;
        }
        // The input commands that reach this point then step Host.PendingInput frames.
        Host.Step(Host.PendingInput);
        return true;
    }
}

// Stand-in for the Unity engine's immediate-mode GUI: the controls the game draws in OnGUI, fed with
// the frame's click and typed text, and remembered so the host can print them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin : Object
    {
        public GUIStyle textField = new GUIStyle();
    }

    public static class GUI
    {
        private static string _nextName;
        private static string _focused;
        /// <summary>Where this frame's click lands, in GUI space (y down), if there was one.</summary>
        internal static Vector2? click;
        internal static string typed = "";
        internal static readonly List<string> drawn = new List<string>();

        public static GUISkin skin { get; set; } = new GUISkin();

        internal static void BeginFrame(Vector2? clickAt, string text)
        {
            click = clickAt;
            typed = text ?? "";
            drawn.Clear();
        }

        public static void SetNextControlName(string name) { _nextName = name; }
        public static void FocusControl(string name) { _focused = name; }

        private static string TakeName()
        {
            string n = _nextName;
            _nextName = null;
            return n;
        }

        private static bool Clicked(Rect r)
        {
            if (click == null || !r.Contains(click.Value)) return false;
            click = null;
            return true;
        }

        /// <summary>When focused, takes the frame's typed characters (backspace removes one).</summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            string name = TakeName() ?? "#textfield" + drawn.Count;
            if (Clicked(position)) _focused = name;
            text = text ?? "";
            if (_focused == name)
            {
                foreach (char c in typed)
                {
                    if (c == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
                    else if (maxLength < 0 || text.Length < maxLength) text += c;
                }
            }
            drawn.Add("TextField \"" + text.Replace("\n", "\\n") + "\"" + (_focused == name ? " (focused)" : "") + " at " + position);
            return text;
        }

        /// <summary>Cells laid out xCount to a row; a click on one selects it.</summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            TakeName();
            int rows = (texts.Length + xCount - 1) / System.Math.Max(1, xCount);
            float w = position.width / System.Math.Max(1, xCount), h = position.height / System.Math.Max(1, rows);
            for (int i = 0; i < texts.Length; i++)
            {
                Rect cell = new Rect(position.x + (i % xCount) * w, position.y + (i / xCount) * h, w, h);
                if (Clicked(cell)) selected = i;
            }
            for (int i = 0; i < texts.Length; i++)
                drawn.Add("SelectionGrid cell " + i + (i == selected ? " [selected]" : "") + ": " + texts[i].Replace("\n", " "));
            return selected;
        }
    }
}

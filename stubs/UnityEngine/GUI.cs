// Stand-in for the Unity engine's immediate-mode GUI: the controls the game draws in OnGUI, fed with
// the frame's click and typed text, and remembered so the host can print them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = Color.white;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public Font font;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize; font = other.font; fontStyle = other.fontStyle;
            alignment = other.alignment; wordWrap = other.wordWrap; normal = other.normal;
        }
    }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle box = new GUIStyle();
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
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }

        internal static void BeginFrame(Vector2? clickAt, string text)
        {
            click = clickAt;
            typed = text ?? "";
            drawn.Clear();
        }

        public static void SetNextControlName(string name) { _nextName = name; }
        public static void FocusControl(string name) { _focused = name; }
        public static string GetNameOfFocusedControl() { return _focused ?? ""; }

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

        public static string TextField(Rect position, string text) { return TextField(position, text, -1, skin.textField); }
        public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, maxLength, skin.textField); }
        public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1, style); }

        /// <summary>When focused, takes the frame's typed characters (backspace removes one).</summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            string name = TakeName() ?? "#textfield" + drawn.Count;
            if (Clicked(position)) _focused = name;
            text = text ?? "";
            if (_focused == name && enabled)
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

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return SelectionGrid(position, selected, texts, xCount, skin.button); }

        /// <summary>Cells laid out xCount to a row; a click on one selects it.</summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
        {
            TakeName();
            int rows = (texts.Length + xCount - 1) / System.Math.Max(1, xCount);
            float w = position.width / System.Math.Max(1, xCount), h = position.height / System.Math.Max(1, rows);
            for (int i = 0; i < texts.Length; i++)
            {
                Rect cell = new Rect(position.x + (i % xCount) * w, position.y + (i / xCount) * h, w, h);
                if (enabled && Clicked(cell)) selected = i;
            }
            for (int i = 0; i < texts.Length; i++)
                drawn.Add("SelectionGrid cell " + i + (i == selected ? " [selected]" : "") + ": " + texts[i].Replace("\n", " "));
            return selected;
        }

        public static void Label(Rect position, string text) { TakeName(); drawn.Add("Label \"" + text + "\" at " + position); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

        public static bool Button(Rect position, string text)
        {
            TakeName();
            drawn.Add("Button \"" + text + "\" at " + position);
            return enabled && Clicked(position);
        }

        public static void Box(Rect position, string text) { TakeName(); drawn.Add("Box \"" + text + "\" at " + position); }
        public static void DrawTexture(Rect position, Texture image) { drawn.Add("Texture " + (image == null ? "" : image.name) + " at " + position); }
    }
}

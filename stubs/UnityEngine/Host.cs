// The host's side of the Unity engine stand-in (not part of the engine's API): it registers scenes,
// loads the first, steps frames with a fixed delta, feeds keys, typed text and clicks, and prints
// what is on screen as text. Play/ and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace UnityEngine.Hosting
{
    /// <summary>Implemented by components that show something (a sprite, a text) so the host can
    /// print it.</summary>
    public interface IShown
    {
        string Shown { get; }
    }

    public static class Host
    {
        private static readonly Queue<Action> Inputs = new Queue<Action>();
        private static GameObject _hover;
        private static GameObject _pressed;

        /// <summary>Seconds of game time per frame at time scale 1.</summary>
        public static float FrameTime = 1f / 30f;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static bool QuitRequested { get { return Application.quitRequested; } }
        public static IList<string> Errors { get { return Debug.errors; } }

        /// <summary>Receives every log line (kind is "", "Warning: " or "Error: ").</summary>
        public static Action<string, string> Log { set { Debug.sink = value; } }

        public static RuntimePlatform Platform { set { Application.platform = value; } }

        /// <summary>Where Application.dataPath points; created if missing.</summary>
        public static string DataPath
        {
            get { return Application.dataPath; }
            set { Directory.CreateDirectory(value); Application.dataPath = value; }
        }

        /// <summary>A fresh world: no objects, scenes, time or input; default screen and paths.</summary>
        public static void Reset()
        {
            Runtime.Clear();
            Resources.ClearCache();
            Inputs.Clear();
            ClearInput();
            _hover = _pressed = null;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Application.quitRequested = false;
            Debug.errors.Clear();
            GUI.BeginFrame(null, "");
            GUI.FocusControl(null);
            SetScreen(1280, 800, false, new[] { Mode(800, 600), Mode(1024, 768), Mode(1280, 800), Mode(1366, 768), Mode(1920, 1080) });
            DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        }

        private static Resolution Mode(int w, int h) { return new Resolution { width = w, height = h, refreshRate = 60 }; }

        /// <summary>The window size, the mode and the monitor's modes (smallest first; the last is current).</summary>
        public static void SetScreen(int width, int height, bool fullScreen, Resolution[] modes)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullScreen;
            Screen.modes = modes;
            Screen.currentResolution = modes[modes.Length - 1];
        }

        /// <summary>Registers a scene under the next build index; build creates its objects.</summary>
        public static void AddScene(string name, Action build)
        {
            Runtime.Scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Loads a scene at once, as the player does with the first one.</summary>
        public static void LoadScene(int index) { Runtime.LoadNow(index); }

        public static void LoadScene(string name) { Runtime.LoadNow(Runtime.SceneIndex(name)); }

        /// <summary>Runs frames of the player loop.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames for that many seconds of real time.</summary>
        public static void Run(float seconds) { Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4))); }

        private static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            Runtime.Frame(TakeInput, DrawGui);
        }

        private static void ClearInput()
        {
            Input.down.Clear();
            Input.up.Clear();
            Input.inputString = "";
            Array.Clear(Input.mouseDown, 0, Input.mouseDown.Length);
            Array.Clear(Input.mouseUp, 0, Input.mouseUp.Length);
        }

        private static void TakeInput()
        {
            ClearInput();
            if (Inputs.Count > 0) Inputs.Dequeue()();
            MouseEvents();
        }

        /// <summary>OnMouseEnter/Exit/Down/Up to the collider under the mouse, seen from the main camera.</summary>
        private static void MouseEvents()
        {
            GameObject over = null;
            Camera cam = Camera.main;
            RaycastHit hit;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit)) over = hit.collider.gameObject;
            if (over != _hover)
            {
                if (_hover != null) _hover.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                _hover = over;
                if (over != null) over.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.mouseDown[0] && over != null)
            {
                _pressed = over;
                over.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.mouseUp[0] && _pressed != null)
            {
                GameObject p = _pressed;
                _pressed = null;
                p.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                if (p == over) p.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
            }
        }

        private static void DrawGui()
        {
            Vector2? click = Input.mouseDown[0] ? new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) : (Vector2?)null;
            GUI.BeginFrame(click, Input.inputString);
            Runtime.CallStarted("OnGUI");
        }

        // ---- input ----

        /// <summary>A key goes down in the next frame and up in the one after.</summary>
        public static void PressKey(KeyCode key) { PressKey(key, ""); }

        private static void PressKey(KeyCode key, string text)
        {
            Inputs.Enqueue(() => { Input.down.Add(key); Input.inputString = text; });
            Inputs.Enqueue(() => Input.up.Add(key));
        }

        /// <summary>Types text, one character per key press ('\n' is Return, '\b' Backspace).</summary>
        public static void Type(string text)
        {
            foreach (char c in text) PressKey(KeyFor(c), c.ToString());
        }

        private static KeyCode KeyFor(char c)
        {
            char l = char.ToLowerInvariant(c);
            if (l >= 'a' && l <= 'z') return KeyCode.A + (l - 'a');
            if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
            if (c == '\n' || c == '\r') return KeyCode.Return;
            if (c == '\b') return KeyCode.Backspace;
            if (c == ' ') return KeyCode.Space;
            return KeyCode.None;
        }

        public static void MoveMouse(Vector2 screenPoint) { Inputs.Enqueue(() => Input.mousePosition = screenPoint); }

        /// <summary>The left button goes down at a screen point (pixels, y up) and comes up a frame later.</summary>
        public static void ClickAt(Vector2 screenPoint)
        {
            Inputs.Enqueue(() => { Input.mousePosition = screenPoint; Input.mouseDown[0] = true; });
            Inputs.Enqueue(() => Input.mouseUp[0] = true);
        }

        /// <summary>A click in GUI space (pixels from the top left), as the immediate GUI measures.</summary>
        public static void ClickGui(Vector2 guiPoint) { ClickAt(new Vector2(guiPoint.x, Screen.height - guiPoint.y)); }

        /// <summary>Clicks over the centre of a named active object's collider; false when it or the
        /// main camera is missing.</summary>
        public static bool Click(string objectName)
        {
            Vector2? p = PointOf(objectName);
            if (p != null) ClickAt(p.Value);
            return p != null;
        }

        /// <summary>The screen point over the centre of a named active object's collider (or its
        /// position); null when it or the main camera is missing.</summary>
        public static Vector2? PointOf(string objectName)
        {
            GameObject go = GameObject.Find(objectName);
            Camera cam = Camera.main;
            if (go == null || cam == null) return null;
            Collider c = go.GetComponent<Collider>();
            return cam.WorldToScreenPoint(c != null ? c.bounds.center : go.transform.position);
        }

        /// <summary>Tells every script the window gained or lost focus.</summary>
        public static void Focus(bool focus) { Runtime.Broadcast("OnApplicationFocus", focus); }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>Plugs in another monitor: the native Monitor plug-in reads these at each call.</summary>
        public static void Monitor(int width, int height, int desktopHeight)
        {
            setenv("MONITOR_WIDTH", width.ToString(), 1);
            setenv("MONITOR_HEIGHT", height.ToString(), 1);
            setenv("DESKTOP_HEIGHT", desktopHeight.ToString(), 1);
        }

        /// <summary>Input still waiting for its frame.</summary>
        public static int PendingInput { get { return Inputs.Count; } }

        // ---- what is on screen ----

        /// <summary>The active objects that show something (sprites, texts, images, clickable boxes)
        /// in their hierarchy, and the GUI controls of the last frame; the header tells when the
        /// main camera has moved (a shake).</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            Camera cam = Camera.main;
            Vector3 view = cam != null ? cam.transform.position : Vector3.zero;
            sb.AppendLine("== scene " + Application.loadedLevel + " \"" + Application.loadedLevelName + "\", " + Time.time.ToString("F1") + " s"
                + (view.x != 0 || view.y != 0 ? ", camera moved to " + view.x + " " + view.y : "") + " ==");
            foreach (GameObject root in Runtime.LiveGameObjects().Where(g => g.transform.parent == null))
                Describe(root, 0, sb);
            foreach (string control in GUI.drawn) sb.AppendLine("GUI " + control);
            return sb.ToString();
        }

        private static bool Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return false;
            List<string> shown = new List<string>();
            Renderer own = go.GetComponent<Renderer>();
            bool onScreen = own == null || OnScreen(own.bounds);
            foreach (Component c in go.components)
            {
                if (c.destroyed || !onScreen && !(c is GUIElement)) continue;
                IShown s = c as IShown;
                if (s != null && !string.IsNullOrEmpty(s.Shown)) shown.Add(s.Shown);
                GUIText gt = c as GUIText;
                if (gt != null && gt.enabled && !string.IsNullOrEmpty(gt.text)) shown.Add("text \"" + gt.text.Replace("\n", "\\n") + "\"");
                GUITexture tx = c as GUITexture;
                if (tx != null && tx.enabled && tx.color.a > 0.01f) shown.Add("overlay alpha " + tx.color.a.ToString("F2"));
                Renderer r = c as Renderer;
                if (r != null && r.enabled && r.material.mainTexture != null) shown.Add("image " + Image(r.material.mainTexture));
            }
            StringBuilder inner = new StringBuilder();
            bool any = false;
            foreach (Transform child in go.transform.Children) any |= Describe(child.gameObject, depth + 1, inner);
            if (shown.Count == 0 && !any) return false;
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            if (shown.Count > 0) sb.Append(": ").Append(string.Join("; ", shown));
            sb.AppendLine();
            sb.Append(inner);
            return true;
        }

        /// <summary>Whether a box is in the main camera's view (everything is, without a camera).</summary>
        private static bool OnScreen(Bounds b)
        {
            Camera cam = Camera.main;
            if (cam == null) return true;
            Vector3 lo = cam.WorldToScreenPoint(b.min), hi = cam.WorldToScreenPoint(b.max);
            return Math.Max(lo.x, hi.x) >= 0 && Math.Min(lo.x, hi.x) <= Screen.width && Math.Max(lo.y, hi.y) >= 0 && Math.Min(lo.y, hi.y) <= Screen.height;
        }

        private static string Image(Texture t)
        {
            Texture2D t2 = t as Texture2D;
            return (t2 != null && t2.source != null ? t2.source : string.IsNullOrEmpty(t.name) ? "(blank)" : t.name);
        }
    }
}

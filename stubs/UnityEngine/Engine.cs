// Stand-in for the Unity engine's global services: Time, Input, Screen, Application, Debug,
// Physics, Resources and the attributes scripts carry. Values are set by the host (Hosting.Host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F12 = 293, RightAlt = 307, LeftAlt, AltGr = 313
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly bool[] mouseDown = new bool[8];
        internal static readonly bool[] mouseUp = new bool[8];

        public static Vector3 mousePosition { get; internal set; }
        public static string inputString { get; internal set; } = "";

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool anyKeyDown { get { return down.Count > 0 || mouseDown.Any(b => b); } }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed defaults until the host sets them, while in Unity they report the actual
        /// window size.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 800;
        public static bool fullScreen { get; set; }
        internal static Resolution[] modes = new Resolution[0];
        /// <summary>The monitor's modes, smallest first.</summary>
        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
        public static Resolution currentResolution { get; internal set; }

        /// <summary>
        /// Applied at once here, while Unity changes the resolution at the end of the current
        /// frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
            Debug.Log("Screen set to " + w + "x" + h + (full ? " full screen" : " windowed"));
        }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7 }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;
        public static string dataPath { get; internal set; } = "";
        public static bool runInBackground { get; set; }
        public static int loadedLevel { get { return Runtime.loadedLevel; } }
        public static string loadedLevelName { get { return Runtime.loadedLevelName; } }
        internal static bool quitRequested;

        /// <summary>
        /// Here Quit only sets a flag for the host and broadcasts OnApplicationQuit itself, instead
        /// of ending the player as Unity does.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Runtime.Broadcast("OnApplicationQuit");
            Debug.Log("Application.Quit");
        }

        public static void LoadLevel(int index) { Runtime.RequestLoad(index); }

        public static void LoadLevel(string name) { Runtime.RequestLoad(IndexOf(name)); }

        public static AsyncOperation LoadLevelAsync(int index) { return Runtime.RequestLoadAsync(index); }

        public static AsyncOperation LoadLevelAsync(string name) { return Runtime.RequestLoadAsync(IndexOf(name)); }

        private static int IndexOf(string name)
        {
            int i = Runtime.SceneIndex(name);
            if (i < 0)
            {
                // Not registered by the host: it gets an index of its own and loads empty.
                Runtime.Scenes.Add(new KeyValuePair<string, Action>(name, null));
                i = Runtime.Scenes.Count - 1;
            }
            return i;
        }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; the host may redirect them.</summary>
        internal static Action<string, string> sink = (kind, text) => Console.Error.WriteLine(kind + text);
        internal static readonly List<string> errors = new List<string>();

        public static void Log(object message) { sink("", message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { sink("Warning: ", message == null ? "Null" : message.ToString()); }

        public static void LogError(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            errors.Add(text);
            sink("Error: ", text);
        }

        public static void LogException(Exception e) { LogError(e.ToString()); }

        /// <summary>
        /// The DrawLine overloads and Gizmos.DrawIcon below draw nothing here, unlike Unity, which
        /// shows them in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider of an active object along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            // Each collider is tested only by its axis-aligned world bounds, whereas Unity hits
            // the collider's actual shape.
            foreach (Collider c in Runtime.AllLiveObjects(typeof(Collider), false).Cast<Collider>())
            {
                float d;
                if (!c.enabled || !c.bounds.IntersectRay(ray, out d)) continue;
                if (found && d >= hit.distance) continue;
                hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                found = true;
            }
            return found;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        /// <summary>A file under the host's Resources folder, by path without extension:
        /// .prefab gives a GameObject template, text gives a TextAsset, an image a Texture2D,
        /// a sound an AudioClip, .font a Font, .mat a Material. A path with no file is
        /// remembered as null.</summary>
        public static Object Load(string path)
        {
            Object found;
            if (Cache.TryGetValue(path, out found) && (ReferenceEquals(found, null) || found != null)) return found;
            string file = FindFile(path);
            found = file == null ? null : LoadFile(file, Path.GetFileNameWithoutExtension(path));
            Cache[path] = found;
            return found;
        }

        internal static void ClearCache() { Cache.Clear(); }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Hosting.Host.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f).FirstOrDefault();
        }

        internal static Object LoadFile(string file, string name)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object result;
            switch (ext)
            {
                case ".prefab": result = Prefabs.Load(file); break;
                case ".png": case ".jpg": case ".jpeg": case ".tga": result = Texture2D.FromFile(file); break;
                case ".wav": case ".ogg": case ".mp3": result = AudioClip.FromFile(file); break;
                case ".font": result = new Font(); break;
                case ".mat": result = new Material((Shader)null); break;
                // Any extension not listed becomes a TextAsset here, while Unity makes TextAssets
                // only from its text file types.
                default: result = new TextAsset(File.ReadAllBytes(file)); break;
            }
            result.name = name;
            return result;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

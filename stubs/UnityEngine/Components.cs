// Stand-in for the Unity engine's built-in components and assets: rendering, colliders, camera,
// audio, animation, particles and GUI elements keep state only (what is shown or playing, for how
// long); nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a name with no shader, but this stub always returns a new Shader
        /// that carries the name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4, DXT1 = 10 }

    /// <summary>An image: its size, and the pixels only where a script set them. Loaded images are
    /// placeholders with a name; their size is read from the PNG header when there is one.</summary>
    public class Texture2D : Texture
    {
        private Dictionary<int, Color> _pixels = new Dictionary<int, Color>();
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored here, while Unity creates the texture in
        /// that format and with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) { _pixels[y * width + x] = c; }
        /// <summary>
        /// Empty here, while in Unity Apply uploads the pixels set since the last call to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>The file the image came from, if any.</summary>
        public string source { get; internal set; }

        internal static Texture2D FromFile(string file)
        {
            Texture2D t = new Texture2D(0, 0) { source = Path.GetFileName(file) };
            t.ReadSize(File.ReadAllBytes(file));
            return t;
        }

        internal void ReadSize(byte[] data)
        {
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        /// <summary>
        /// The property name is ignored and the main color is always set, whereas Unity sets only
        /// the named shader property.
        /// </summary>
        public void SetColor(string property, Color c) { color = c; }
        internal override Object CloneShallow() { return new Material(this) { name = name }; }
    }

    public class Font : Object
    {
        public Material material { get; set; } = new Material((Shader)null);
        internal override Object CloneShallow() { return new Font { name = name, material = material }; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset(byte[] bytes) { _bytes = bytes; }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];

        /// <summary>The box around the vertices.</summary>
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices) b.Encapsulate(v);
                return b;
            }
        }

        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;
        public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        private Material _material;
        /// <summary>
        /// Without an assigned material the getter makes a new one with no shader, where Unity
        /// hands out a copy of the renderer's shared material.
        /// </summary>
        public Material material { get { return _material ?? (_material = new Material((Shader)null)); } set { _material = value; } }

        /// <summary>The world box of the object's mesh (a point at its position without one).</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.mesh.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Vector3[] v = mf.mesh.vertices;
                Bounds b = new Bounds(transform.TransformPoint(v[0]), Vector3.zero);
                foreach (Vector3 p in v) b.Encapsulate(transform.TransformPoint(p));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>A box in the object's local space; its world box follows position and scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 h = size * 0.5f;
                Bounds b = new Bounds(transform.TransformPoint(center - h), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                // A flat box (zero depth) still takes clicks.
                if (b.extents.z < 0.5f) b.extents = new Vector3(b.extents.x, b.extents.y, 0.5f);
                return b;
            }
        }
    }

    /// <summary>A camera looking down +z (rotated with its transform); orthographic or perspective.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; }
        /// <summary>
        /// Here aspect is always the screen's and pixelRect always the whole screen, whereas Unity
        /// derives both from the camera's viewport rectangle.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Runtime.AllLiveObjects(typeof(Camera), false).Cast<Camera>()
                    .FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
            }
        }

        public static Camera mainCamera { get { return main; } }

        public float GetScreenHeight() { return Screen.height; }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            Quaternion rot = transform.rotation;
            if (orthographic)
            {
                Vector3 offset = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0);
                return new Ray(transform.position + rot * offset, rot * Vector3.forward);
            }
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Ray(transform.position, rot * new Vector3(nx * t * aspect, ny * t, 1f));
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Ray r = ScreenPointToRay(p);
            return orthographic ? r.origin + r.direction * p.z : r.GetPoint(p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            if (orthographic)
                return new Vector3((local.x / (orthographicSize * aspect) + 1f) / 2f * Screen.width,
                    (local.y / orthographicSize + 1f) / 2f * Screen.height, local.z);
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float z = local.z == 0 ? 1e-6f : local.z;
            return new Vector3((local.x / (z * t * aspect) + 1f) / 2f * Screen.width, (local.y / (z * t) + 1f) / 2f * Screen.height, local.z);
        }
    }

    /// <summary>A sound: its name and length. Loaded clips are placeholders; a WAV header gives the length.</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;

        /// <summary>
        /// Only a WAV header gives a length here, so any other sound keeps the default of one
        /// second, where Unity reports the clip's real length.
        /// </summary>
        internal static AudioClip FromFile(string file)
        {
            AudioClip clip = new AudioClip();
            byte[] d = File.ReadAllBytes(file);
            if (d.Length >= 44 && d[0] == 'R' && d[8] == 'W')
            {
                int byteRate = BitConverter.ToInt32(d, 28), dataSize = BitConverter.ToInt32(d, 40);
                if (byteRate > 0) clip.length = (float)dataSize / byteRate;
            }
            return clip;
        }
    }

    /// <summary>Plays nothing aloud: it keeps what plays, how loud, and until when.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        private float _playingUntil = -1f;

        public bool isPlaying { get { return clip != null && (loop ? _playingUntil >= 0 : Time.time < _playingUntil); } }
        public void Play() { _playingUntil = clip == null ? -1f : Time.time + clip.length; }
        public void Stop() { _playingUntil = -1f; }
        /// <summary>
        /// Unity plays the clip once over whatever is playing, but here it only logs the clip's
        /// name, ignores volume and leaves isPlaying unchanged.
        /// </summary>
        public void PlayOneShot(AudioClip c) { if (c != null) Debug.Log("Sound " + c.name); }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }
    public enum AnimationPlayMode { Mix = 2 }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        /// <summary>Local positions the clip moves its object through, evenly spaced over its length (none: it moves nothing).</summary>
        internal Vector3[] positions = new Vector3[0];

        internal Vector3 PositionAt(float t)
        {
            if (positions.Length == 1 || length <= 0) return positions[positions.Length - 1];
            float f = Mathf.Clamp01(t / length) * (positions.Length - 1);
            int i = Math.Min((int)f, positions.Length - 2);
            return Vector3.Lerp(positions[i], positions[i + 1], f - i);
        }
    }

    internal class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
    }

    /// <summary>Named clips with lengths; Play starts one, time runs it on, a clip that does not
    /// loop stops at its end.</summary>
    public class Animation : Behaviour, Hosting.IShown
    {
        private readonly List<AnimationState> _states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        internal AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip c, string name)
        {
            _states.RemoveAll(s => s.name == name);
            _states.Add(new AnimationState { name = name, clip = c, wrapMode = c.wrapMode });
            if (clip == null) clip = c;
        }

        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        public bool Play() { return clip != null && Play(this[clip.name] != null ? clip.name : _states[0].name); }
        public bool Play(string name, AnimationPlayMode mode) { return Play(name); }

        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState o in _states) o.enabled = false;
            s.enabled = true;
            s.time = 0;
            _startedAt = Time.time;
            return true;
        }

        private float _startedAt;

        private void Advance()
        {
            foreach (AnimationState s in _states)
            {
                if (!s.enabled) continue;
                s.time = Time.time - _startedAt;
                WrapMode w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (s.time >= s.length && w != WrapMode.Loop)
                    s.enabled = false;
            }
        }

        /// <summary>Each frame: the playing clips move their object along their positions.</summary>
        internal void Tick()
        {
            foreach (AnimationState s in _states.ToArray())
            {
                if (!s.enabled || s.clip.positions.Length == 0) continue;
                Advance();
                WrapMode w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                float t = w == WrapMode.Loop && s.length > 0 ? s.time % s.length : s.time;
                transform.localPosition = s.clip.PositionAt(t);
            }
        }

        public bool isPlaying { get { Advance(); return _states.Any(s => s.enabled); } }

        string Hosting.IShown.Shown { get { return isPlaying ? "playing " + _states.First(s => s.enabled).name : null; } }
        public bool IsPlaying(string name) { Advance(); AnimationState s = this[name]; return s != null && s.enabled; }
    }

    public struct Particle
    {
        public Vector3 position;
        public float energy;
        public float size;
        public Color color;
    }

    /// <summary>Keeps whether it emits and its particles (where scripts put them).</summary>
    public class ParticleEmitter : Component, Hosting.IShown
    {
        private Particle[] _particles = new Particle[0];
        public Particle[] particles { get { return (Particle[])_particles.Clone(); } set { _particles = value ?? new Particle[0]; particleCount = _particles.Length; } }
        public bool emit { get; set; } = true;
        public float maxEmission { get; set; }
        public int particleCount { get; private set; }
        public void Emit(int count) { Array.Resize(ref _particles, _particles.Length + count); particleCount = _particles.Length; }
        /// <summary>
        /// Only raises the count, by at least one per call while emitting, and particles never move
        /// or expire, unlike Unity's legacy emitter.
        /// </summary>
        public void Simulate(float deltaTime) { if (emit) particleCount += Math.Max(1, (int)(maxEmission * deltaTime)); }

        string Hosting.IShown.Shown { get { return emit || particleCount > 0 ? "particles " + particleCount + (emit ? " emitting" : "") : null; } }
    }

    public enum TextAnchor { UpperLeft, UpperRight = 2 }
    public enum TextAlignment { Left, Right = 2 }
    public enum FontStyle { Bold = 1 }

    public class GUIElement : Behaviour
    {
        /// <summary>The screen box: the transform's x and y are viewport fractions.</summary>
        public virtual Rect GetScreenRect() { return new Rect(transform.position.x * Screen.width, transform.position.y * Screen.height, 0, 0); }
    }

    public class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Vector2 pixelOffset { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1f;

        /// <summary>Its lines at fontSize (13 without one) times lineSpacing, and its widest line.</summary>
        public override Rect GetScreenRect()
        {
            string[] lines = (text ?? "").Split('\n');
            float size = fontSize > 0 ? fontSize : 13;
            // Width is guessed as half the font size per character of the longest line, not
            // measured from the font's glyphs as Unity does.
            float h = lines.Length * size * lineSpacing, w = lines.Max(l => l.Length) * size * 0.5f;
            Rect r = base.GetScreenRect();
            return new Rect(r.x + pixelOffset.x, r.y + pixelOffset.y - h, w, h);
        }
    }

    public class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    /// <summary>A download; here only file:// addresses, read at once.</summary>
    public class WWW
    {
        public string url { get; private set; }
        public byte[] bytes { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring("file://".Length));
            }
            catch (Exception)
            {
                // A file that cannot be read, as a failed download, leaves no bytes.
            }
        }

        /// <summary>The file is read as the request is made, so it is done at once.</summary>
        public bool isDone { get { return true; } }

        public void Dispose() { bytes = null; }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (bytes == null) return;
            tex.source = Path.GetFileName(url);
            tex.name = Path.GetFileNameWithoutExtension(url);
            tex.ReadSize(bytes);
        }
    }
}

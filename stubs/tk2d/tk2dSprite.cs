// Replacement for the 2D Toolkit library's tk2dBaseSprite and tk2dSprite, written from the game's
// callers. A sprite shows one sprite of a collection as a quad mesh (MeshFilter + MeshRenderer on
// its object) of the sprite's size times scale, centred on the object, so Renderer.bounds works.
using UnityEngine;
using UnityEngine.Hosting;

public class tk2dBaseSprite : MonoBehaviour, IShown
{
    public tk2dSpriteCollectionData collection;
    /// <summary>For prefab authors: the sprite by name, resolved against the collection at Awake.</summary>
    public string spriteName = "";
    [SerializeField] private int _spriteId;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private float _progress = 1f;

    protected virtual void Awake()
    {
        if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
        // A mesh of its own: Instantiate copies the MeshFilter's reference.
        GetComponent<MeshFilter>().mesh = new Mesh();
        if (!string.IsNullOrEmpty(spriteName) && collection != null) _spriteId = GetSpriteIdByName(spriteName);
        Build();
    }

    public int spriteId
    {
        get { return _spriteId; }
        set
        {
            _spriteId = value;
            tk2dSpriteDefinition def = collection != null ? collection.Get(value) : null;
            spriteName = def != null ? def.name : "";
            Build();
        }
    }

    public Vector3 scale { get { return _scale; } set { _scale = value; Build(); } }
    public Color color { get { return _color; } set { _color = value; Build(); } }

    /// <summary>The alpha of color.</summary>
    public float colorAlpha
    {
        get { return _color.a; }
        set { _color.a = value; Build(); }
    }

    /// <summary>How much of the sprite is filled, 0 to 1, from its left edge (a timer's fill).</summary>
    public float ProgressValue { get { return _progress; } set { _progress = Mathf.Clamp01(value); Build(); } }

    public Mesh mesh
    {
        get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.mesh : null; }
    }

    /// <summary>The id of the named sprite in the collection; 0 with a warning when it is missing.</summary>
    public int GetSpriteIdByName(string name)
    {
        int id = collection != null ? collection.IndexOf(name) : -1;
        if (id >= 0) return id;
        Debug.LogWarning("Sprite collection " + (collection != null ? collection.name : "(none)") + " has no sprite " + name + " (" + gameObject.name + ")");
        return 0;
    }

    public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        spriteId = newSpriteId;
    }

    protected tk2dSpriteDefinition Definition { get { return collection != null ? collection.Get(_spriteId) : null; } }

    /// <summary>Rebuilds the quad: size, fill and colour. Does nothing before Awake.</summary>
    public void Build()
    {
        MeshFilter f = GetComponent<MeshFilter>();
        if (f == null) return;
        Mesh m = f.mesh;
        tk2dSpriteDefinition def = Definition;
        if (def == null) { m.Clear(); return; }
        float w = def.width * _scale.x, h = def.height * _scale.y;
        float x0 = -w / 2, x1 = x0 + w * _progress, y0 = -h / 2, y1 = h / 2;
        m.vertices = new[] { new Vector3(x0, y0, 0), new Vector3(x1, y0, 0), new Vector3(x0, y1, 0), new Vector3(x1, y1, 0) };
        m.uv = new[] { new Vector2(0, 0), new Vector2(_progress, 0), new Vector2(0, 1), new Vector2(_progress, 1) };
        m.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        m.colors = new[] { _color, _color, _color, _color };
    }

    /// <summary>"sprite name", with the alpha below 1, the fill below 1 and a width scale other than
    /// 1 (a timer's bar); nothing when hidden.</summary>
    protected virtual string Shown
    {
        get
        {
            tk2dSpriteDefinition def = Definition;
            Renderer r = GetComponent<Renderer>();
            if (def == null || r == null || !r.enabled || _color.a <= 0.01f) return null;
            string s = "sprite " + def.name;
            if (_color.a < 1f) s += " alpha " + _color.a.ToString("F2");
            if (_progress < 1f) s += " fill " + _progress.ToString("F2");
            if (_scale.x != 1f) s += " scale " + _scale.x.ToString("F2");
            return s;
        }
    }

    string IShown.Shown { get { return Shown; } }
}

public class tk2dSprite : tk2dBaseSprite
{
}

// Replacement for the 2D Toolkit library's tk2dTextMesh, written from the game's callers. Changes
// to text, maxChars, scale and font show after Commit (or SetLines / SetWith, which commit). The
// text runs right and down from the object (upper left anchor); its mesh is one quad of the text's
// size so Renderer.bounds works. Characters measure with the font data's advances when there is
// one, else a fixed width.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Hosting;

public class tk2dTextMesh : MonoBehaviour, IShown
{
    private const float FixedCharWidth = 10f, FixedLineHeight = 24f;

    [SerializeField] private string _text = "";
    [SerializeField] private Color _color = Color.white;
    public tk2dFontData font;
    /// <summary>Characters beyond this many are not shown.</summary>
    public int maxChars = 255;
    public Vector3 scale = Vector3.one;
    [SerializeField] private string _shown = "";
    [SerializeField] private float _lineWidth;
    [SerializeField] private bool _wordWrap;
    [SerializeField] private float _fit = 1f;

    void Awake()
    {
        if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
        GetComponent<MeshFilter>().mesh = new Mesh();
        Commit();
    }

    public string text { get { return _text; } set { _text = value ?? ""; } }

    public Color color
    {
        get { return _color; }
        set { _color = value; MeshFilter f = GetComponent<MeshFilter>(); if (f != null) f.mesh.colors = new[] { value, value, value, value }; }
    }

    /// <summary>Lays out the text (cut at maxChars, wrapped at the line width set by SetLines) and rebuilds the mesh.</summary>
    public void Commit()
    {
        string s = _text.Length > maxChars ? _text.Substring(0, maxChars) : _text;
        _shown = _lineWidth > 0 ? Wrap(s) : s;
        MeshFilter f = GetComponent<MeshFilter>();
        if (f == null) return;
        float w, h;
        CalcSize(out w, out h);
        Mesh m = f.mesh;
        m.vertices = new[] { new Vector3(0, -h, 0), new Vector3(w, -h, 0), new Vector3(0, 0, 0), new Vector3(w, 0, 0) };
        m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        m.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        m.colors = new[] { _color, _color, _color, _color };
    }

    /// <summary>Wraps the text into lines no wider than width (breaking between words when
    /// wordWrap, else at the character that overflows) and commits; later commits keep it.</summary>
    public void SetLines(float width, bool wordWrap)
    {
        _lineWidth = width;
        _wordWrap = wordWrap;
        Commit();
    }

    /// <summary>Commits, then shrinks the text evenly when it is wider than width.</summary>
    public void SetWith(float width)
    {
        _fit = 1f;
        Commit();
        float w, h;
        CalcSize(out w, out h);
        if (w > width && w > 0) { _fit = width / w; Commit(); }
    }

    /// <summary>The size of the shown text: its widest line, and its lines' height.</summary>
    public void CalcSize(out float width, out float height)
    {
        width = height = 0;
        if (_shown.Length == 0) return;
        string[] lines = _shown.Split('\n');
        foreach (string line in lines) width = Mathf.Max(width, Width(line));
        width *= scale.x * _fit;
        height = lines.Length * (font != null && font.lineHeight > 0 ? font.lineHeight : FixedLineHeight) * scale.y * _fit;
    }

    private float CharWidth(char c)
    {
        if (font != null && font.chars != null && c < font.chars.Length && font.chars[c] != null) return font.chars[c].advance;
        return FixedCharWidth;
    }

    private float Width(string line)
    {
        float w = 0;
        foreach (char c in line) w += CharWidth(c);
        return w;
    }

    private string Wrap(string s)
    {
        float limit = _lineWidth / (scale.x * _fit);
        List<string> lines = new List<string>();
        foreach (string paragraph in s.Split('\n'))
        {
            StringBuilder line = new StringBuilder();
            float w = 0;
            foreach (char c in paragraph)
            {
                if (line.Length > 0 && w + CharWidth(c) > limit)
                {
                    if (c == ' ') { lines.Add(line.ToString()); line.Length = 0; w = 0; continue; }
                    string current = line.ToString();
                    int cut = _wordWrap ? current.LastIndexOf(' ') : -1;
                    if (cut > 0)
                    {
                        lines.Add(current.Substring(0, cut));
                        line = new StringBuilder(current.Substring(cut + 1));
                    }
                    else
                    {
                        lines.Add(current);
                        line.Length = 0;
                    }
                    w = Width(line.ToString());
                }
                line.Append(c);
                w += CharWidth(c);
            }
            lines.Add(line.ToString());
        }
        return string.Join("\n", lines);
    }

    /// <summary>"text "…"" with the alpha below 1 and "red" for red text (a price that is short);
    /// nothing when hidden or empty.</summary>
    string IShown.Shown
    {
        get
        {
            Renderer r = GetComponent<Renderer>();
            if (_shown.Length == 0 || r == null || !r.enabled || _color.a <= 0.01f) return null;
            string s = "text \"" + _shown.Replace("\n", "\\n") + "\"";
            if (_color.r == 1f && _color.g == 0f && _color.b == 0f) s += " red";
            return _color.a < 1f ? s + " alpha " + _color.a.ToString("F2") : s;
        }
    }
}

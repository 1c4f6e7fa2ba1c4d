// Replacement for the 2D Toolkit library's tk2dSpriteAnimation, tk2dSpriteAnimationClip and
// tk2dAnimatedSprite, written from the game's callers. An animation (a component in a prefab under
// Resources/) holds named clips; a clip's frames are sprite names (or ids) of the animated
// sprite's collection, shown at fps frames per second of game time.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode { Loop, Once }

    public string name = "";
    public float fps = 30f;
    /// <summary>Sprite names of the collection; a number is a sprite id.</summary>
    public string[] frames = new string[0];
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    internal int GetClipIdByName(string clipName)
    {
        for (int i = 0; i < clips.Length; i++) if (clips[i].name == clipName) return i;
        return -1;
    }
}

public class tk2dAnimatedSprite : tk2dSprite
{
    public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

    public tk2dSpriteAnimation anim;
    /// <summary>The clip playing or last shown; with playAutomatically it plays from Start.</summary>
    public string clipName = "";
    public bool playAutomatically;
    /// <summary>Called when a Once clip has shown its last frame.</summary>
    public AnimationCompleteDelegate animationCompleteDelegate;
    [SerializeField] private bool _playing;
    [SerializeField] private float _clipTime;

    void Start()
    {
        if (playAutomatically && !string.IsNullOrEmpty(clipName)) Play(clipName);
    }

    public bool isPlaying() { return _playing; }

    /// <summary>Starts the named clip from its first frame; a missing clip stops the sprite.</summary>
    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = FindClip(name);
        if (clip == null) { _playing = false; return; }
        clipName = name;
        _clipTime = 0f;
        _playing = true;
        ShowFrame(clip, 0);
    }

    public void Stop() { _playing = false; }

    /// <summary>Shows a frame (counted from 0) of the named clip and stops there.</summary>
    public void GotoAndStop(string name, int frame)
    {
        tk2dSpriteAnimationClip clip = FindClip(name);
        if (clip == null) return;
        clipName = name;
        _playing = false;
        _clipTime = frame;
        ShowFrame(clip, frame);
    }

    void Update()
    {
        if (!_playing) return;
        tk2dSpriteAnimationClip clip = FindClip(clipName);
        if (clip == null) { _playing = false; return; }
        _clipTime += Time.deltaTime * clip.fps;
        int count = clip.frames.Length, frame = (int)_clipTime;
        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= count)
        {
            ShowFrame(clip, count - 1);
            _playing = false;
            if (animationCompleteDelegate != null) animationCompleteDelegate(this, anim.GetClipIdByName(clipName));
            return;
        }
        if (count > 0) ShowFrame(clip, frame % count);
    }

    private tk2dSpriteAnimationClip FindClip(string name)
    {
        int id = anim != null ? anim.GetClipIdByName(name) : -1;
        if (id >= 0) return anim.clips[id];
        Debug.LogWarning("Animated sprite " + gameObject.name + " has no clip " + name);
        return null;
    }

    private void ShowFrame(tk2dSpriteAnimationClip clip, int frame)
    {
        if (frame < 0 || frame >= clip.frames.Length) return;
        string f = clip.frames[frame];
        int id;
        if (!int.TryParse(f, out id)) id = GetSpriteIdByName(f);
        if (id != spriteId) spriteId = id;
    }

    protected override string Shown
    {
        get
        {
            string s = base.Shown;
            return s != null && _playing ? s + " (clip " + clipName + ")" : s;
        }
    }
}

/*
 * Builds a full-screen black overlay and two text columns under a parent object, then drives them
 * with coroutines: FadeIn and FadeOut ramp the overlay's alpha, and ShowTexts scrolls the columns
 * up the screen before messaging a given object. The overlay and the texts are GUI elements placed
 * in viewport coordinates, and the texts sit at a larger z so they draw above the overlay. The
 * constructor leaves the overlay inactive, so callers enable it with MakeActiveFade and set its
 * alpha before starting a fade.
 */
using System.Collections;
using UnityEngine;

public class Fade
{
    /// <summary>
    /// Alpha change per second in the fade coroutines; at 2, a full fade between 0 and 1 takes
    /// about half a second.
    /// </summary>
    private const float TimeMul = 2f;

    private GameObject _fade;

    private GameObject _texts;

    private GUIText _leftText;

    private GUIText _rigthText;

    private readonly GameObject _parent;

    /// <summary>
    /// Reference screen width for text scaling: font size is 18 scaled by Screen.width over this,
    /// so a 1582-pixel-wide screen gives 36.
    /// </summary>
    private float _initWidth = 791;

    public Fade(GameObject parent)
    {
        _parent = parent;

        InitFade(_parent, null, null);
    }

    public Fade(GameObject parent, Font textFont, Font textFont2)
    {
        _parent = parent;

        InitFade(_parent, textFont, textFont2);
    }

    private void InitFade(GameObject parent, Font textFont, Font textFont2)
    {
        // A single black pixel, shown by a GUITexture at unit scale, covers the whole screen.
        Texture2D tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, Color.black);
        tex.Apply();
        // Screen.width is an int but the divisor is a float, so the ratio keeps its fraction
        // before rounding.
        int size = Mathf.RoundToInt(18 * (Screen.width / _initWidth));

        _fade = new GameObject("Fade");
        _texts = new GameObject("TextShower");

        _fade.transform.parent = parent.transform;
        _texts.transform.parent = parent.transform;
        // create left text
        GameObject leftObj = new GameObject("LeftText");
        leftObj.transform.parent = _texts.transform;
        // Both texts share the horizontal center x 0.5; the anchors and pixel offsets set below
        // split them into a right-aligned column ending 20 pixels left of center and a
        // left-aligned column starting 20 pixels right of it.
        leftObj.transform.localPosition = new Vector3(0.5f, -0f, 20f);
        _fade.AddComponent<GUITexture>();
        _leftText = leftObj.AddComponent<GUIText>();

        // create right text
        var rightObj = new GameObject("RightText");
        rightObj.transform.parent = _texts.transform;
        rightObj.transform.localPosition = new Vector3(0.5f, -0f, 20f);
        _rigthText = rightObj.AddComponent<GUIText>();
        _texts.transform.position = Vector3.zero;
        // Centered at z 10, below the texts' z 20, so the texts draw on top of the overlay.
        _fade.transform.position = new Vector3(0.5f, 0.5f, 10f);
        // setup fade
        _fade.guiTexture.texture = tex;
        // setup texts
        _leftText.anchor = TextAnchor.UpperRight;
        _rigthText.anchor = TextAnchor.UpperLeft;
        _leftText.alignment = TextAlignment.Right;
        _leftText.pixelOffset = new Vector2(-20, 0);
        _rigthText.alignment = TextAlignment.Left;
        _rigthText.pixelOffset = new Vector2(20, 0);
        _leftText.fontSize = size;
        _rigthText.fontSize = size;
        _leftText.lineSpacing = 1.5f;
        _rigthText.lineSpacing = 1.5f;

        _leftText.fontStyle = FontStyle.Bold;
        // Fonts are applied only when both are given; otherwise the texts keep their default font.
        if (textFont != null && textFont2 != null)
        {
            // The left font and its material are copied, so the grey tint below does not change
            // the passed-in font; the right text uses the passed font itself, so its white color
            // is set on that font's own material.
            _leftText.font = (Font)Object.Instantiate(textFont);
            _leftText.font.name = "FontLeft";
            _leftText.font.material = (Material)Object.Instantiate(textFont.material);
            _leftText.font.material.color = new Color(225 / 255f, 225 / 255f, 225 / 255f);

            _rigthText.font = textFont2;
            _rigthText.font.material.color = new Color(255 / 255f, 255 / 255f, 255 / 255f);
        }
        MakeActiveFade(false);
    }

    public void OnGUI()
    {
    }

    public IEnumerator ShowTexts(string textLeft, string textRight, GameObject go, string msg)
    {
        _leftText.text = textLeft;
        _rigthText.text = textRight;
        // Font size is recomputed here, so a resolution change since construction is picked up.
        int size = Mathf.RoundToInt(18 * (Screen.width / _initWidth));
        _leftText.fontSize = size;
        _rigthText.fontSize = size;
        // With upper anchors, starting at y 0 puts the top of the text at the bottom edge, so it
        // scrolls in from below.
        _texts.transform.localPosition = Vector3.zero;
        _texts.gameObject.SetActiveRecursively(true);

        Rect rect = _leftText.GetScreenRect();

        // Target y in viewport units is one screen height plus the text height and 140 pixels, so
        // the text's bottom ends about 140 pixels above the top edge; for a 300-pixel text on an
        // 800-pixel screen, (300 + 140) / 800 + 1 = 1.55.
        float proc = (rect.height + 140) / Camera.mainCamera.GetScreenHeight() + 1f;

        Vector3 currentPos = new Vector3(_texts.transform.localPosition.x, _texts.transform.localPosition.y, 0);

        Vector3 endPos = new Vector3(_texts.transform.localPosition.x, proc, 0);

        // The texts move 0.03 screen heights per second and stop within 0.1 of the target, so the
        // 1.55 example runs about 48 seconds before the message is sent.
        while (Vector2.Distance(currentPos, endPos) > .1f)
        {
            currentPos = Vector3.MoveTowards(currentPos, endPos, Time.deltaTime * 0.03f);
            _texts.transform.localPosition = currentPos;
            yield return new WaitForEndOfFrame();
        }

        // The named method is called on the given object only once the scroll has ended.
        go.SendMessage(msg);
        yield return 0;
    }

    public void MakeActiveFade(bool flag)
    {
        if (_fade != null)
        {
            _fade.SetActiveRecursively(flag);
        }
    }

    public IEnumerator FadeIn()
    {
        // Runs until alpha exceeds 1, so it ends just above full opacity.
        while (_fade.guiTexture.color.a <= 1f)
        {
            SetFadeAlpha(_fade.guiTexture.color.a + (Time.deltaTime * TimeMul));
            yield return 1;
        }
    }

    public IEnumerator FadeOut()
    {
        // Hides the scrolling texts before the overlay clears.
        _texts.gameObject.SetActiveRecursively(false);
        // Runs until alpha drops below 0.
        while (_fade.guiTexture.color.a >= 0f)
        {
            SetFadeAlpha(_fade.guiTexture.color.a - (Time.deltaTime * TimeMul));
            yield return 1;
        }
    }

    public IEnumerator FadeOut2()
    {
        // Loops only while alpha is at or above 1, so it does nothing when the overlay starts
        // below full opacity and stops after the first step that takes it under 1.
        while (_fade.guiTexture.color.a >= 1f)
        {
            SetFadeAlpha(_fade.guiTexture.color.a - (Time.deltaTime * TimeMul));
            yield return 1;
        }
    }

    public void SetFadeAlpha(float a)
    {
        // Color is a struct, so it is copied, changed and assigned back; setting color.a on the
        // property directly would not compile.
        var tempColor = _fade.guiTexture.color;
        tempColor.a = a;
        _fade.guiTexture.color = tempColor;
    }

    public GameObject GetGameObject()
    {
        return _fade;
    }
}

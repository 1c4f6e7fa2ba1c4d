/*
 * Font data read at render time: line height, glyph table, kerning pairs, material and gradient
 * settings.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Backend/tk2dFontData")]
	public class tk2dFontData : MonoBehaviour {
	public float lineHeight; 
    public tk2dFontChar[] chars;  
    public tk2dFontKerning[] kerning;  
	public float largestWidth; 
	public Material material; 
	public Texture2D gradientTexture;
	public bool textureGradients = false;
	public int gradientCount = 1;
}

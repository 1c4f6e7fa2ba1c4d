using UnityEngine;

[AddComponentMenu("2D Toolkit/Backend/tk2dFont")]
public class tk2dFont : MonoBehaviour {
	public Object bmFont;
	public Material material;
	public Texture texture;
	public Texture2D gradientTexture;
	
	public bool dupeCaps = false; // force capitals to also be lower case
	public int targetHeight = 640;
	public float targetOrthoSize = 1.0f;
	public int gradientCount = 1;
	public bool flipTextureY = false;

	public bool manageMaterial = false;
	
	// Actual data used to render
	public tk2dFontData data;
	
	[System.NonSerialized, HideInInspector]
	public int numCharacters = 2048;
}

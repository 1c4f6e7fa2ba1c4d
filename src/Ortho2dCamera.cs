/*
 * Forces the attached camera to orthographic at (0, 0, -100) on Awake, in edit mode as well. It
 * sets the main camera's background to black and, when uniform is on, sets the orthographic size
 * to half of resolution.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Ortho2dCamera : MonoBehaviour {
	
	private static Ortho2dCamera _instance;
	
	[SerializeField]
	private bool autoSetUniform = false;
	
	[SerializeField]
	private bool uniform = true;
	
	[SerializeField]
	private int resolution = 800;
	
	private readonly Vector3 InitPosition = new Vector3(0, 0, -100);
	
	private void Awake() {
		_instance = this;
		Init();
	}
	
	private void SetUniform() {
		// A resolution of 800 gives 400. The division is on ints, so 801 also gives 400.
		float halfWidth = resolution / 2;
		if (halfWidth != camera.orthographicSize) {
			camera.orthographicSize = halfWidth;
		}
	}
	
	public static Ortho2dCamera GetInstance() {
		return _instance;
	}
	
	private void Init() {
		camera.orthographic = true;
		camera.transform.position = InitPosition;
		
		if (uniform) {
			SetUniform();
		}
		Camera.main.backgroundColor = Color.black;
	}
	
}

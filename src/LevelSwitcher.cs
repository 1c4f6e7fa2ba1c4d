/*
 * Debug cheat keys that persist across scenes. The first instance survives scene loads and later
 * copies destroy themselves. When the current or default profile allows cheats, Update polls the
 * keyboard each frame to switch scenes, finish the level, grant resources, workers or soldiers,
 * reveal the map, or toggle tenfold game speed.
 */
using UnityEngine;

public class LevelSwitcher : MonoBehaviour {
	
	/// <summary>
	/// Set in Start, not Awake, so GetInstance returns null until the first instance has started.
	/// </summary>
	private static LevelSwitcher _instance;
	private bool _cheatEnabled;
	private ResourceManager _resourceManager;
	
	private void Start() {
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
		
		_cheatEnabled = ProfileSystem.GetInstance().
            GetCurrentOrDefaultProfile().IsCheatEnabled();
		Logger.Log("== CHEAT ENABLED =="+_cheatEnabled);
	}
	
	private void Update() {
		if (_cheatEnabled ) {
			CheckKeys();	
		}
	}
	
	public void SetCheatEnabled(bool flag) {
		_cheatEnabled = flag;
	}
	
	public static LevelSwitcher GetInstance() {
		return _instance;
	}
	
	/// <summary>
	/// With a TaskManager present, the level is finished through it. Otherwise the next scene by
	/// build index is loaded, so index 3 loads 4.
	/// </summary>
	private static void NextScene() {
		if (TaskManager.GetInstance() != null) {
			TaskManager.GetInstance().FinishLevel();
		} else {
			Application.LoadLevel(Application.loadedLevel + 1);
		}
		
	}
	
	private static void SwitchScene(string levelName) {
		Application.LoadLevel(levelName);
	}
	
	/// <summary>
	/// The else-if chain handles at most one key per frame, checked in the order M, N, R, W, S, A,
	/// F12. F12 fires on release and the others on press.
	/// </summary>
	private void CheckKeys() {
		
		if (Input.GetKeyDown(KeyCode.M)) {
			SwitchScene("MainScreen");
		} else if (Input.GetKeyDown(KeyCode.N)) {
			Logger.Log("== KEY DOWN N ==");
			NextScene();
		} else if (Input.GetKeyDown(KeyCode.R)) {		//get a lot of resource
			Logger.Log("== KEY DOWN R ==");
			
			
			_resourceManager = ResourceManager.GetInstance();	
			if (_resourceManager != null) {
				_resourceManager.AddResource(ResourceManager.ResourceType.WOOD, 1000);
				_resourceManager.AddResource(ResourceManager.ResourceType.FOOD, 1000);
				_resourceManager.AddResource(ResourceManager.ResourceType.STONE, 1000);
				_resourceManager.AddResource(ResourceManager.ResourceType.MONEY, 1000);
			}
		} else if (Input.GetKeyDown(KeyCode.W)) {		//get worker
			Logger.Log("== KEY DOWN W ==");
			
			_resourceManager = ResourceManager.GetInstance();
			if (_resourceManager != null) {
				_resourceManager.AddResource(ResourceManager.ResourceType.WORKER, 1);
				_resourceManager.AddResource(ResourceManager.ResourceType.TOTAL_WORKER, 1);
				_resourceManager.IncreaseTotalWorker();
			}
		} else if (Input.GetKeyDown(KeyCode.S)) {		//get soldier
			Logger.Log("== KEY DOWN S ==");
			
			_resourceManager = ResourceManager.GetInstance();
			if (_resourceManager != null) {
				_resourceManager.AddResource(ResourceManager.ResourceType.SOLDIER, 1);
                _resourceManager.AddResource(ResourceManager.ResourceType.TOTAL_SOLDIER, 1);
				_resourceManager.IncreaseTotalKnights();
			}
		} else if (Input.GetKeyDown(KeyCode.A)) {
			Logger.Log("== KEY DOWN A ==");
			
			MapManager mapManager = MapManager.GetInstance();	
			if (mapManager != null) {
				mapManager.OpenEntireMap();
			}
		} else if (Input.GetKeyUp(KeyCode.F12)) {
			
			Logger.Log("== KEY DOWN F12 ==");
			SwitchTimeSpeed();			
		}
	}

	/// <summary>
	/// Tracks the toggle's own state rather than Time.timeScale, so the first F12 sets 10 and the
	/// next one restores 1.
	/// </summary>
	private bool NormSpeed = true;
	
	private void SwitchTimeSpeed() {
		if (NormSpeed) {
			Time.timeScale = 10f;
			NormSpeed = false;

		} else {
			Time.timeScale = 1f;
			NormSpeed = true;

		}
	}
}

using UnityEngine;

/// <summary>
/// Root of the managers that live for the whole run: audio, texts, briefings and pause. Init makes
/// them once from a Resources prefab and keeps them across scene loads; GetInstance returns null
/// before that.
/// </summary>
public class Managers : MonoBehaviour
{
    private const string ManagersPrefab = "Utils/Managers";

    private static Managers _instance;

    private GameObject _audioManager;

    private void Awake()
    {
        _instance = this;
        _audioManager = transform.FindChild("AudioManager").gameObject;
    }

    /// <summary>
    /// Only the first call creates the managers; later calls, from every scene's start, do nothing.
    /// </summary>
    public static void Init()
    {
        if (_instance != null)
        {
            return;
        }
        var managers = (GameObject) Instantiate(Resources.Load(ManagersPrefab), Vector3.zero, Quaternion.identity);
        DontDestroyOnLoad(managers);
        Logger.Log("== Managers Created ==");
    }

    public static Managers GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Switches the audio manager's object, its sound children included, on or off.
    /// </summary>
    public void SetActiveAudioManager(bool state)
    {
        _audioManager.SetActiveRecursively(state);
    }
}

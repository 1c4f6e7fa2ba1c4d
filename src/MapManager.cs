using UnityEngine;

/// <summary>
/// The world map. Its markers show as far as the current profile has got: the first level, and
/// each level after one with a recorded time. OpenEntireMap shows them all.
/// </summary>
public class MapManager : MonoBehaviour
{
    private static MapManager _instance;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        foreach (MapMarker marker in GetMarkers())
        {
            marker.gameObject.SetActiveRecursively(IsOpen(marker));
        }
    }

    /// <summary>
    /// The map of the loaded scene; null when the scene has none.
    /// </summary>
    public static MapManager GetInstance()
    {
        return _instance;
    }

    public void OpenEntireMap()
    {
        foreach (MapMarker marker in GetMarkers())
        {
            marker.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Every marker of the scene, hidden ones too.
    /// </summary>
    private static MapMarker[] GetMarkers()
    {
        return (MapMarker[])FindSceneObjectsOfType(typeof(MapMarker));
    }

    /// <summary>
    /// Markers unknown to ConfigManager.Markers, or of levels not active there, stay hidden.
    /// </summary>
    private static bool IsOpen(MapMarker marker)
    {
        ConfigManager.LevelInfo level = ConfigManager.GetLevelInfo(marker);
        if (level == null || !level.IsActive)
        {
            return false;
        }
        if (level.Order == 1)
        {
            return true;
        }

        Profile profile = ProfileSystem.GetInstance().GetCurrentProfile();
        if (profile == null)
        {
            return false;
        }
        foreach (ConfigManager.LevelInfo previous in ConfigManager.Markers.Values)
        {
            if (previous.Order == level.Order - 1)
            {
                LevelInfo saved = profile.GetLevelInfo(previous.Name);
                return saved != null && saved.BestTime > 0;
            }
        }
        return false;
    }
}

using UnityEngine;

/// <summary>
/// A level's place on the world map.
/// </summary>
public class MapMarker : MonoBehaviour
{
    /// <summary>
    /// The marker's key in ConfigManager.Markers, Marker1 to Marker55, which names its level and
    /// gives its order on the map.
    /// </summary>
    public string SceneName;
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs and tables the game builds its objects from. Prefabs are loaded from Resources/ by
/// path when asked for; a prefab that is not there gives null.
/// </summary>
public static class Init {
    public static GameObject WorkerPrefab { get { return Load("Units/Worker"); } }
    public static GameObject HeroPrefab { get { return Load("Units/Hero"); } }
    /// <summary>
    /// Knights in the scene are "Soldier(Clone)", the name SelectionManager looks for.
    /// </summary>
    public static GameObject KnightPrefab { get { return Load("Units/Soldier"); } }

    /// <summary>
    /// Icons in the scene are "IconButton(Clone)", the name BuildingManager and SelectionManager
    /// look for.
    /// </summary>
    public static GameObject IconButtonPrefab { get { return Load("UI/Game/IconButton"); } }
    /// <summary>
    /// The check or cross over a clicked object: a tk2dSprite with the sprites "check" and "cross".
    /// </summary>
    public static GameObject ActionMarkerPrefab { get { return Load("UI/Game/Marker"); } }
    public static GameObject TutorialArrow { get { return Load("UI/Game/TutorialArrow"); } }
    public static GameObject PathContainerPrefab { get { return Load("UI/Game/PathContainer"); } }
    public static GameObject MarkerForPathPrefab { get { return Load("UI/Game/MarkerForPath"); } }

    public static GameObject HintPrefab { get { return Load("UI/Hint/Hint"); } }
    public static GameObject HintLinePrefab { get { return Load("UI/Hint/HintLine"); } }
    public static GameObject HintIconPrefab { get { return Load("UI/Hint/HintIcon"); } }
    public static GameObject HintIconMarkerPrefab { get { return Load("UI/Hint/HintIconMarker"); } }

    public static GameObject bomb { get { return Load("Effects/Bomb"); } }
    public static GameObject TailPrefab { get { return Load("Effects/Tail"); } }
    public static GameObject SteamPrefab { get { return Load("Effects/Steam"); } }
    public static GameObject AtGroundPrefab { get { return Load("Effects/AtGround"); } }

    public static GameObject EnemyBanditPrefab { get { return Load("Enemies/Bandit"); } }
    public static GameObject EnemyBearPrefab { get { return Load("Enemies/Bear"); } }
    public static GameObject EnemySkeletonPrefab { get { return Load("Enemies/Skeleton"); } }
    public static GameObject EnemyGargoylePrefab { get { return Load("Enemies/Gargoyle"); } }

    /// <summary>
    /// The menu button: a tk2dButton with an AudioSource and a "text" child with a tk2dTextMesh.
    /// </summary>
    public static GameObject ButtonPrefab { get { return Load("UI/Button"); } }

    /// <summary>
    /// Sprite names of the resource icons.
    /// </summary>
    public static readonly Dictionary<ResourceManager.ResourceType, string> ResourceIcons = new Dictionary<ResourceManager.ResourceType, string> {
        {ResourceManager.ResourceType.WOOD, "wood"},
        {ResourceManager.ResourceType.FOOD, "food"},
        {ResourceManager.ResourceType.MONEY, "money"},
        {ResourceManager.ResourceType.STONE, "stone"},
        {ResourceManager.ResourceType.WORKER, "worker"},
        {ResourceManager.ResourceType.ROOM, "room"},
        {ResourceManager.ResourceType.AX, "ax"},
        {ResourceManager.ResourceType.CRYSTAL, "crystal"},
        {ResourceManager.ResourceType.HERO, "hero"},
        {ResourceManager.ResourceType.MAGIC_BALL, "magic_ball"},
        {ResourceManager.ResourceType.CORN, "corn"},
        {ResourceManager.ResourceType.OGR, "ogr"},
        {ResourceManager.ResourceType.IRON, "iron"},
        {ResourceManager.ResourceType.ARMOR, "armor"},
        {ResourceManager.ResourceType.TIME, "time"},
        {ResourceManager.ResourceType.SOLDIER, "soldier"}
    };

    /// <summary>
    /// Resource paths of what emitters produce; the resource objects live under
    /// Resources/Resources/.
    /// </summary>
    public static readonly Dictionary<ResourceManager.ResourceType, string> EmmitTypes = new Dictionary<ResourceManager.ResourceType, string> {
        {ResourceManager.ResourceType.WOOD, "Resources/Wood"},
        {ResourceManager.ResourceType.FOOD, "Resources/Food"},
        {ResourceManager.ResourceType.MONEY, "Resources/Money"},
        {ResourceManager.ResourceType.STONE, "Resources/Stone"},
        {ResourceManager.ResourceType.CORN, "Resources/Corn"},
        {ResourceManager.ResourceType.IRON, "Resources/Iron"},
        {ResourceManager.ResourceType.ARMOR, "Resources/Armor"}
    };

    /// <summary>
    /// The construction prefabs there are, each at "Constructions/" plus its type's name, e.g.
    /// "Constructions/HOVEL_BROKEN"; types without a prefab are left out.
    /// </summary>
    public static Dictionary<BuildingManager.ConstructionType, GameObject> ConstructionTypes {
        get {
            var types = new Dictionary<BuildingManager.ConstructionType, GameObject>();
            foreach (BuildingManager.ConstructionType type in BuildingManager.GetAsArray()) {
                GameObject prefab = Load("Constructions/" + type);
                if (prefab != null) {
                    types.Add(type, prefab);
                }
            }
            return types;
        }
    }

    /// <summary>
    /// The game's own cursor is shown through the Windows cursor helper, so only the Windows
    /// player has it.
    /// </summary>
    public static bool InitCustomCursor {
        get { return Application.platform == RuntimePlatform.WindowsPlayer; }
    }

    public static GameObject GetPrefabButton() {
        return ButtonPrefab;
    }

    public static AudioSource GetPrefabButtonAudioSource() {
        return GetPrefabButton().GetComponent<AudioSource>();
    }

    public static tk2dTextMesh GetPrefabButtonTextMesh() {
        return GetPrefabButton().transform.FindChild("text").GetComponent<tk2dTextMesh>();
    }

    private static GameObject Load(string path) {
        return Resources.Load(path) as GameObject;
    }
}

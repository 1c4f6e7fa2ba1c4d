/*
 * Keeps the list of construction types and a singleton that persists across scene loads and
 * reveals building effects. GetAsArray caches the enum values in declaration order, and
 * SerializedBehaviour uses that order as the index for stored construction counts. ShowSpot starts
 * a coroutine that, after a delay, hides everything under a spot except its root and its icon
 * button.
 */
using System;
using UnityEngine;


public class BuildingManager : MonoBehaviour {
    public enum ConstructionStatus {
        NONE = 0, IN_PROGRESS, FINISHED
    };

    /// <summary>
    /// Position in this list is the array index used when counts are saved. New types belong at the
    /// end, because inserting or reordering would shift saved values onto other types.
    /// </summary>
    public enum ConstructionType {
        HOVEL, SAWMILL, STORE, FORESTRY, GARDEN, BRIDGE_TO_NAIRA, WINDMILL, KING_STATUE_STONE, KING_STATUE_WOOD, WOOD_HOUSE,
        STONE_HOUSE, TAVERN, BRIDGE_UP_LEVEL_7, BRIDGE_UP_RIGHT_2, HOUSE, ROPE_BRIDGE_LEVEL2, BRIDGE_LEVEL3,
        BRIDGE_HORIZONTAL_1, BRIDGE_UP_LEFT_2, SANCTUM, DEFAULT, HOVEL_BROKEN, SPOT_BUILDS, BRIDGE_UP_RIGHT_1, HOTEL,
        GNOMES_DEVICE, HOTEL_BROKEN, GNOMES_DEVICE_BROKEN, BRIDGE_HORIZONTAL_3, TOWER, BRIDGE_UP_RIGHT_5, BRIDGE_UP_LEFT_5,
        BRIDGE_UP_RIGHT_6, SMITHY, BRIDGE_LEVEL_20, BRIDGE_LEFT_LEVEL_7, BARRACK, GARDEN_BROKEN, STONE_HOUSE_BROKEN, WOOD_HOUSE_BROKEN,
        HOUSE_BROKEN, BRIDGE_UP_LEFT_1, BRIDGE_HORIZONTAL_2, BRIDGE_UP_LEFT_3, BRIDGE_UP_LEFT_4, BRIDGE_UP_RIGHT_3, BRIDGE_UP_RIGHT_4,
        BRIDGE_HORIZONTAL_4, BRIDGE_HORIZONTAL_5, BRIDGE_UP_1, BRIDGE_UP_LEFT_6, BRIDGE_HORIZONTAL_6, BRIDGE_HORIZONTAL_7, BRIDGE_UP_2,
        BRIDGE_HORIZONTAL_8, BRIDGE_HORIZONTAL_9, BRIDGE_HORIZONTAL_10, BRIDGE_HORIZONTAL_11, BRIDGE_UP_RIGHT_7, BRIDGE_UP_RIGHT_8,
        BRIDGE_UP_RIGHT_9, BRIDGE_UP_RIGHT_10, BRIDGE_UP_RIGHT_11, BRIDGE_HORIZONTAL_12, BRIDGE_UP_3, BRIDGE_HORIZONTAL_13, BRIDGE_UP_LEFT_7,
        SPOT_HOTEL, SPOT_HOVEL, SPOT_GARDEN, SPOT_HOUSE, BRIDGE_HORIZONTAL_14, BRIDGE_UP_RIGHT_12, BRIDGE_UP_RIGHT_13, BRIDGE_UP_RIGHT_14,
        BRIDGE_HORIZONTAL_15, BRIDGE_UP_4, BRIDGE_UP_RIGHT_15, BRIDGE_UP_LEFT_8
    };

    [SerializeField] private static Array constractionTypeArray;
    private static BuildingManager instance;

    /// <summary>
    /// The instance is set in Start, so GetInstance returns null until then; the object survives
    /// scene loads.
    /// </summary>
    private void Start() {
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    public static BuildingManager GetInstance() {
        return instance;
    }

    /// <summary>
    /// Returns array with all possible construction types
    /// </summary>
    public static Array GetAsArray() {
        if (constractionTypeArray == null) {
            constractionTypeArray = Enum.GetValues( typeof( ConstructionType ));
        }
        return constractionTypeArray;
    }

    public void ShowDust( GameObject _go, bool showScaffolding ) {
        _go.SetActiveRecursively( true );

        // Expects a child named Build; the whole hierarchy has already been activated above.
        GameObject particle = _go.transform.FindChild( "Build" ).gameObject;

        if ( showScaffolding ) {
            particle.active = true;
        }
    }

    public void ShowSpot(GameObject _go, bool showeffect ) {
        StartCoroutine( _ShowSpot( _go, showeffect ));
    }

    /// <summary>
    /// About 3 seconds after it starts, the whole hierarchy is deactivated. Then the root alone and
    /// the icon subtree, found at the 2-second mark, are reactivated, which leaves every other
    /// child hidden.
    /// </summary>
    private System.Collections.IEnumerator _ShowSpot( GameObject _go, bool showeffect ) {
        yield return new WaitForSeconds( 2f );
        var icon = _go.transform.FindChild( "IconButton(Clone)" );

        yield return new WaitForSeconds( 1f );
        _go.SetActiveRecursively( false );
        _go.active = true;

        if ( icon != null ) {
            icon.gameObject.SetActiveRecursively( true );
        }

        if ( showeffect ) {
            AnimationEffects.GetInstance().MakeBuildingEmit( _go.transform.position );
        }
    }
}

/*
 * Holds a building's or an icon's actions and builds the clickable icon buttons for them. On Start
 * it loads action requirements and scale from ConfigManager, creates a child icon for each shown
 * action, and unlocks the object. Each icon gets its own BaseBehaviour with no actions, plus the
 * action's ResourceRequire and ResourceGiver data. Lock state set on the parent is pushed down to
 * its icons, and from an icon up to its context object. DestructBuilding replaces certain building
 * types with a broken prefab at the same waypoint.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseBehaviour : SerializedBehaviour {
    public enum ActionStatus {
        NONE = 0, STARTED, IN_PROGRESS, FINISHED, UNAVAILABLE, AVAILABLE
    };

    [HideInInspector]
    public ActionStatus Status = ActionStatus.NONE;
    public BaseAction[] actions;
    public string description;
    public int defaultActIdx;
    public bool useDefaultAct;
    public bool ShowIcons = true;
    public BuildingManager.ConstructionType contructionType;
    public Vector3 positionForEmit;
    public Vector2 IconPosition;
    public bool IconVerticalOrientation;
    public bool playDefaultAnim = true;
    private Object iconButtonPrefab;
    /// <summary>
    /// Icons made by CreateActionIcons, cleared and rebuilt on each call.
    /// </summary>
    private List<IconButton> _iconButtons = new List<IconButton>(5);
    // resource
    [SerializeField]private List<int> prices = new List<int>();
    public int UpgradeLevel;

    void Awake () {
        UpgradeLevel = 1;
    }

    void Start() {
        // Requirements are loaded before the icons are built because CreateActionIcons copies each
        // action's ResourceRequire onto its icon.
        GetConfig();

        CreateActionIcons();
        HideDust();
        HideScaffold();
        // Unlocking last sets Status to AVAILABLE and pushes it to the newly created icons.
        UnlockObject();
    }

    /// <summary>
    /// Editor markers at the emit offset and at the icon anchor, both relative to this object's
    /// position.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position + positionForEmit, "typeicon.png");
        Gizmos.DrawIcon(new Vector3(IconPosition.x, IconPosition.y, 0) + transform.position, "typeicon.png");
    }

    private void HideDust() {
        Transform dustTransform = transform.FindChild("Dust");
        if (dustTransform == null) {
            return;
        }
        dustTransform.gameObject.SetActiveRecursively(false);
    }

    private void HideScaffold() {
        Transform dustTransform = transform.FindChild("Build");
        if (dustTransform == null) {
            return;
        }
        dustTransform.gameObject.SetActiveRecursively(false);
    }

    void OnPointerDown() {
   
    }

    private BaseAction[] GetActions() {
        return actions;
    }


    /// <summary>
    /// Appends rather than replaces, so a second call adds to the existing prices.
    /// </summary>
    public void SetPrice(Dictionary<ResourceManager.ResourceType, int> price) {
        foreach (KeyValuePair<ResourceManager.ResourceType, int> pair in price) {
            prices.Add(pair.Value);
        }
    }

    /// <summary>
    /// Returns the live list, so a caller's changes affect this object.
    /// </summary>
    public List<int> GetPrice() {
        return prices;
    }

    public static BaseBehaviour GetBaseBehaviour(GameObject obj) {
        if (obj == null) {
            return null;
        }
        return obj.GetComponent<BaseBehaviour>();
    }

    public void CreateActionIcons() {

        // Old icons are destroyed first so repeated calls do not leave duplicates.
        foreach (IconButton btn in _iconButtons) {
            Destroy(btn.gameObject);
        }
        _iconButtons.Clear();

        if (actions == null || !ShowIcons) {
            return;
        }

		var waypoint = PathManager.GetInstance().FindGameObjectWayPoint(gameObject);

        float incrementX = 0;
        float incrementY = 0;

        foreach (BaseAction act in actions) {

            // Slave actions get no icon. Every other non-null action gets one, laid out in a row
            // or a column.
            if (act is BaseSlaveAction) {
                continue;
            }

            if (act == null) { continue; }

            // Upgrade actions read their price for the current UpgradeLevel before it is copied to
            // the icon below.
            if (act is ImproveBuildingAction) {
                UpdateUpgradePrice(act);
            }
            var go = (GameObject)Instantiate(Init.IconButtonPrefab);
            go.transform.parent = gameObject.transform;

            var goCollider = go.GetComponent<BoxCollider>();
            float goSizeX = goCollider.size.x;
            float goSizeY = goCollider.size.y;
			if (waypoint != null){
				waypoint.AttachGameObject(go);
			}

            go.AddComponent<ResourceHint>();
            // The icon's own BaseBehaviour is given an empty action list, so when its own Start
            // runs it creates no further icons.
            var acBehavior = (BaseBehaviour)go.AddComponent(typeof(BaseBehaviour));
            acBehavior.useDefaultAct = true;
            acBehavior.contructionType = BuildingManager.ConstructionType.DEFAULT;
            acBehavior.description = act.description;
            acBehavior.actions = new BaseAction[0];

            ResourceRequire resourceRequire = ResourceRequire.GetResourceRequire(act.gameObject);

            // Requirement and giver data are passed through FromDictionary onto components on the
            // icon itself.
            if (resourceRequire != null) {
                ResourceRequire enableResourceRequire = go.AddComponent<ResourceRequire>();
                enableResourceRequire.actName = resourceRequire.actName;
                enableResourceRequire.FromDictionary(resourceRequire.needResourceTypeAndAmount);
            }

            ResourceGiver resourceGiver = ResourceGiver.GetResourceGiver(act.gameObject);

            if (resourceGiver != null) {
                ResourceGiver enableResourceGiver = go.AddComponent<ResourceGiver>();
                enableResourceGiver.actName = resourceGiver.actName;
                enableResourceGiver.FromDictionary(resourceGiver.giveResourceTypeAndAmount);
            }

            IconButton iconButton = go.GetComponent<IconButton>();
            iconButton.SetAction(act, gameObject);

            var collider = GetComponent< BoxCollider > ();

            // With no IconPosition set, the first icon sits at the collider's top-right corner,
            // because size.y - size.y/2 + center.y is the top edge. For example, size (4,2) with
            // center (0,1) puts it at (2,2). A horizontal layout makes incrementX more negative,
            // so each later icon moves right by an icon's width; a vertical layout moves each one
            // down by an icon's height.
            Vector3 pos = Vector3.zero;
            if (IconPosition.x != 0 || IconPosition.y != 0) {
                pos.y = IconPosition.y - incrementY;
                pos.x = IconPosition.x - incrementX;
            } else {
                pos.y += collider.size.y - incrementY - collider.size.y / 2 + collider.center.y;
                pos.x += collider.size.x - incrementX - collider.size.x / 2 + collider.center.x;
            }
            go.transform.localPosition = pos;

            Util.SetGlobalZLayer(go, -70);

            _iconButtons.Add(iconButton);

            if (IconVerticalOrientation) {
                incrementY += goSizeY;
            } else {
                incrementX -= goSizeX;
            }
        }
    }

    public void OnEnemyInteract() {
        DestructBuilding();
    }

    /// <summary>
    /// Only these six types have broken variants; any other type is left unchanged.
    /// </summary>
    public void DestructBuilding() {
        switch (contructionType) {
            case BuildingManager.ConstructionType.HOVEL:
                BreakBuild(gameObject, BuildingManager.ConstructionType.HOVEL_BROKEN);
                break;
            case BuildingManager.ConstructionType.HOTEL:
                BreakBuild(gameObject, BuildingManager.ConstructionType.HOTEL_BROKEN);
                break;
            case BuildingManager.ConstructionType.HOUSE:
                BreakBuild(gameObject, BuildingManager.ConstructionType.HOUSE_BROKEN);
                break;
            case BuildingManager.ConstructionType.GARDEN:
                BreakBuild(gameObject, BuildingManager.ConstructionType.GARDEN_BROKEN);
                break;
            case BuildingManager.ConstructionType.WOOD_HOUSE:
                BreakBuild(gameObject, BuildingManager.ConstructionType.WOOD_HOUSE_BROKEN);
                break;
            case BuildingManager.ConstructionType.STONE_HOUSE:
                BreakBuild(gameObject, BuildingManager.ConstructionType.STONE_HOUSE_BROKEN);
                break;
        }
    }

    /// <summary>
    /// The old object is detached from its waypoint, and its emit offset and tag are copied to the
    /// replacement, all before the old object is destroyed at the end.
    /// </summary>
    void BreakBuild(GameObject _go, BuildingManager.ConstructionType createSpot) {

        _go.SendMessage("StopEmitter", SendMessageOptions.DontRequireReceiver);

        var spot = (GameObject)Instantiate(Util.GetConstructionPrefabByType(createSpot),
                                           transform.position,
                                           transform.rotation);
        AnimationEffects.GetInstance().ShowDust(spot, 2f);
        var waypoint = PathManager.GetInstance().FindGameObjectWayPoint(_go);
        waypoint.GetComponent<WayPoint>().DetachGameObject(_go);

        InheritEmmiter(spot, _go);

        spot.tag = _go.tag;
        BuildingManager.GetInstance().ShowSpot(spot, false);
        waypoint.GetComponent<WayPoint>().AttachGameObject(spot);

        if (TutorialManager.GetInstance() != null) {
            TutorialManager.GetInstance().SendMessage("OnReplaceObject");
        }
        Destroy(_go);
    }

    virtual public void GetConfig() {
        ConfigManager configManager = ConfigManager.GetInstance();
        // The scale key is game.scale plus the lowercased type, for example game.scale.hovel for
        // HOVEL, with the current scale as the fallback.
        transform.localScale = configManager.GetVector3GameParam("game.scale." + contructionType.ToString().ToLower(),
                                                                 transform.localScale
                                                                );
        if (actions == null) { return; }
        foreach (BaseAction act in actions) {

            if (act == null) { continue; }

            // The key joins the action's tag, its lowercased construction type and require; for
            // example, an action of type SAWMILL gives its tag followed by .sawmill.require.
            var key = act.tag +
                      "." +
                      act.contructionType.ToString().ToLower() +
                      ".require";
            ResourceRequire resourceRequire = ResourceRequire.GetResourceRequire(act.gameObject);
            if (resourceRequire != null) {
                resourceRequire.FromDictionary(configManager.GetActionConfig(key));
            }
        }
    }

    /// <summary>
    /// Copies only positionForEmit, and only when both objects carry a BaseBehaviour.
    /// </summary>
    static void InheritEmmiter(GameObject go, GameObject inheritFromGo) {
        var BaseBehaviour = go.GetComponent<BaseBehaviour>();
        var behaviour = inheritFromGo.GetComponent<BaseBehaviour>();
        if (BaseBehaviour == null || behaviour == null) {
            return;
        }
        BaseBehaviour.positionForEmit = behaviour.positionForEmit;
    }

    /// <summary>
    /// Lock object - while object is locked, user can't interact with the one
    /// </summary>
    public void LockObject() {
        SwitchLockState(true);
    }

    public void UnlockObject() {
        SwitchLockState(false);
    }

    public static void LockObject(GameObject go) {
        if ( go == null ) {
            return;
        }
        BaseBehaviour behaviour = go.GetComponent< BaseBehaviour >();
        if ( behaviour != null ) {
            behaviour.LockObject();
        }
    }

    public static void UnlockObject(GameObject go) {
        if ( go == null ) {
            return;
        }
        // Unlocking also removes the object from SelectionManager's queue; the static LockObject
        // has no matching step.
        SelectionManager.GetInstance().RemoveFromQueue(go, true);
        BaseBehaviour behaviour = go.GetComponent< BaseBehaviour >();
        if ( behaviour != null ) {
            behaviour.UnlockObject();
        }
    }

    public bool IsObjectLocked() {
        return ( Status == ActionStatus.IN_PROGRESS );
    }

    public List<IconButton> GetIconButtons() {
        return _iconButtons;
    }
    /// <summary>
    /// An icon, meaning an object with an IconButton that has a context, copies its new Status to
    /// its context object's BaseBehaviour. Any other object locks or unlocks each of its icons,
    /// which takes the icon branch, and then sets the context status and refreshes the buttons
    /// again. It goes no deeper because each icon's own icon list is empty.
    /// </summary>
    private void SwitchLockState(bool isLocked) {
        Status = isLocked ? ActionStatus.IN_PROGRESS : ActionStatus.AVAILABLE;
        var iconButton = GetComponent< IconButton >();
        if ( iconButton != null && iconButton.GetContext() != null) {   
            iconButton.GetContext().GetComponent< BaseBehaviour >().Status = Status;
            iconButton.UpdateActionButtons();
        } else {
            foreach ( IconButton iconBtn in _iconButtons ) {
                if ( iconBtn == null ) {
                    continue;
                }
                BaseBehaviour behaviour = GetBaseBehaviour(iconBtn.gameObject);
                if (isLocked)
                    behaviour.LockObject();
                else
                    behaviour.UnlockObject();
                iconBtn.GetContext().GetComponent< BaseBehaviour >().Status = Status;
                iconBtn.UpdateActionButtons();
            };
        }
    }

    public void UpdateActionButtons() {
        foreach (IconButton btn in _iconButtons) {
            btn.UpdateActionButtons();
        }
    }

    /// <summary>
    /// Update upgrade price from config for supplied action
    /// </summary>
    public void UpdateUpgradePrice( BaseAction act ) {
        // The key ends with the level; for example, UpgradeLevel 1, set in Awake, reads
        // actions.upgrade.building.require.1.
        var actionkey = "actions.upgrade.building.require." + UpgradeLevel;
        var resources = ConfigManager.GetInstance().GetActionConfig(actionkey);
        if ( act != null ) {
            // A null action, or one without a ResourceRequire, is left unchanged.
            ResourceRequire resourceRequire = ResourceRequire.GetResourceRequire(act.gameObject);
            if (resourceRequire != null) {
                resourceRequire.FromDictionary(resources);
            }
        }
    }
}

/*
 * Demolishes what stands on the target's waypoint and puts a spot or broken hovel in its place.
 * Act scans the waypoint's objects to pick one to delete and one to show instead, creating
 * whichever is missing from a prefab. It then starts the replacement's display on the building
 * manager, detaches and destroys the old object and pays back part of its price to the main
 * building. BreakBuild is a separate path that swaps an object for a given construction type with
 * dust and spot effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestructBuildingAction : BaseAction {
    private GameObject buildingPrefab;
    private GameObject buildingInstance;
    public float destroyTime = 2f;
    public int percentOfPriceToReturn = 30;

    public override bool Act(GameObject go) {
        // Set once the delete and replace pair is settled, so only one object after a spot is
        // looked at.
        bool isFullfiled = false;

        Logger.Log("DestructBuildingAct");

        if (go == null) {
            return false;
        }

        WayPoint wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(go);
        
        if (wayPoint == null) {
            return false;
        }

        GameObject deleteObject = null;
        GameObject replaceObject = null;

        List<GameObject> objects = wayPoint.GetGameObjects();

        foreach (GameObject obj in objects) {
            // Icons and other objects without a construction type on the waypoint are neither
            // spots nor buildings.
            if (GetConstructionType(obj) == BuildingManager.ConstructionType.DEFAULT) {
                continue;
            }
            // Until a spot or broken hovel is found, it becomes the replacement, and a building
            // becomes the object to delete; a later building overwrites an earlier one.
            if (replaceObject == null) {
                if (GetConstructionType(obj) == BuildingManager.ConstructionType.HOVEL_BROKEN ||
                    GetConstructionType(obj) == BuildingManager.ConstructionType.SPOT_BUILDS) {
                    replaceObject = obj;
                }
                else if(isBuildingType(obj)) {
                    deleteObject = obj;
                }
            }
            else if (!isFullfiled && GetConstructionType(replaceObject) == BuildingManager.ConstructionType.SPOT_BUILDS) {
                if (isBuildingType(obj)) { 
                   deleteObject = obj;
                }
                else {
                    deleteObject = replaceObject;
                    replaceObject = obj;
                }

                isFullfiled = true;
            }
        }

        // Only a spot or broken hovel was found: it is swapped for its counterpart, a broken hovel
        // for a spot and a spot for a broken hovel.
        if (replaceObject != null && deleteObject == null) {

            buildingInstance = (GameObject)Instantiate(GetBuildingPrefab(replaceObject), GetBuildingPosition(replaceObject), GetBuildingRotation(replaceObject));
            wayPoint.GetComponent<WayPoint>().AttachGameObject(buildingInstance);
            
            deleteObject = replaceObject;
            replaceObject = buildingInstance;
            isFullfiled = true;
        }

        // Only a building was found: a new spot is created in its place and takes over its emit
        // position.
        if (deleteObject != null && replaceObject == null) {
            GameObject prefab = Util.GetConstructionPrefabByType(BuildingManager.ConstructionType.SPOT_BUILDS);
            replaceObject = (GameObject)Instantiate(prefab, GetBuildingPosition(deleteObject), GetBuildingRotation(deleteObject));

            BaseBehaviour replBehaviour = replaceObject.GetComponent<BaseBehaviour>();
            BaseBehaviour delBehaviour = deleteObject.GetComponent<BaseBehaviour>();

            if(replBehaviour != null && delBehaviour != null) {
                replBehaviour.positionForEmit = delBehaviour.positionForEmit;
            }

            wayPoint.GetComponent<WayPoint>().AttachGameObject(replaceObject);
        }

        // Nothing on the waypoint had a building, spot or broken hovel type.
        if (deleteObject == null) {
            return false;
        }

        // Starts the spot display before the old object is destroyed; the coroutine runs on the
        // building manager, since this action goes with the destroyed object.
        BuildingManager.GetInstance().StartCoroutine(ShowSpot(replaceObject));

        // The refund is computed before the object is destroyed, while its price can still be
        // read.
        Dictionary<ResourceManager.ResourceType, int> prices = GetPartOfPriceToReturn(deleteObject.GetComponent<BaseBehaviour>().GetPrice()); 
        
        Logger.Log("Destroy: " + deleteObject);

        // Detaching first keeps the waypoint from holding the destroyed object.
        wayPoint.GetComponent<WayPoint>().DetachGameObject(deleteObject);
        Destroy(deleteObject);

        
        // No refund and no effect when the price list is null or empty.
        if (prices != null) {
            MainBuilding.GetInstance().AddResources(prices);
            AnimationEffects.GetInstance().MakeBuildingEmit(MainBuilding.GetInstance().transform.position);
        }

        return true;
    }

    /// <summary>
    /// Shows the whole replacement for destroyTime seconds, then turns off its children but keeps
    /// the root active, brings back the icon and emits an effect at its position.
    /// </summary>
    IEnumerator ShowSpot(GameObject _go) {
        _go.SetActiveRecursively(true);
        yield return new WaitForSeconds(destroyTime);
        _go.SetActiveRecursively(false);
        _go.active = true;
        // The spot's icon comes back with it, as BuildingManager shows a spot.
        Transform icon = _go.transform.FindChild("IconButton(Clone)");
        if (icon != null) {
            icon.gameObject.SetActiveRecursively(true);
        }
        AnimationEffects.GetInstance().MakeBuildingEmit(_go.transform.position);
    }

    /// <summary>
    /// Pairs prices with resource types by position in GetAsArray order, so the list needs an entry
    /// per type. Each share is truncated: 55 at 30% gives 55 / 100 * 30 = 16.5, stored as 16.
    /// WORKER and HERO always get 0.
    /// </summary>
    private Dictionary<ResourceManager.ResourceType, int> GetPartOfPriceToReturn(List<int> prices) {
        if(prices == null || prices.Count < 1) {
            Logger.Log("Price is null or empty");
            return null;
        }

        int index = 0;

        Dictionary<ResourceManager.ResourceType, int> result = new Dictionary<ResourceManager.ResourceType, int>();

        foreach(ResourceManager.ResourceType type in ResourceManager.GetAsArray()) {
            int temp =  (int)(((float)prices[index]) / 100 * percentOfPriceToReturn);
            if(type == ResourceManager.ResourceType.WORKER || type == ResourceManager.ResourceType.HERO) {
                temp = 0;
            }
            result.Add(type, temp);
            index++; 
        }

        return result;
 
    }

    /// <summary>
    /// True for any type other than broken hovel, spot or DEFAULT; DEFAULT also covers null objects
    /// and ones without BaseBehaviour.
    /// </summary>
    private bool isBuildingType(GameObject _go) {
        if (GetConstructionType(_go) == BuildingManager.ConstructionType.HOVEL_BROKEN ||
            GetConstructionType(_go) == BuildingManager.ConstructionType.SPOT_BUILDS ||
            GetConstructionType(_go) == BuildingManager.ConstructionType.DEFAULT) {
            return false;
        }
       
        return true;
    }
   
    
    private Quaternion GetBuildingRotation(GameObject _go) {
        Quaternion qrt = _go.transform.rotation;
        return qrt;
    }

    private Vector3 GetBuildingPosition(GameObject _go) {
        Vector3 rpos = _go.transform.position;
        Vector3 buildingPosition = new Vector3(rpos.x, rpos.y, rpos.z);
        return buildingPosition;
    }

    /// <summary>
    /// Keeps the chosen prefab in buildingPrefab as well as returning it.
    /// </summary>
    private GameObject GetBuildingPrefab(GameObject _go) {
        BuildingManager.ConstructionType type = _go.GetComponent<BaseBehaviour>().contructionType;
        buildingPrefab = Util.GetConstructionPrefabByType(ParentConstructionTypeBySpotType(type));
        return buildingPrefab;
    }

    /// <summary>
    /// Maps a broken hovel to the spot type and every other type to the broken hovel type.
    /// </summary>
    private BuildingManager.ConstructionType ParentConstructionTypeBySpotType(BuildingManager.ConstructionType spottype) {
    	return spottype == BuildingManager.ConstructionType.HOVEL_BROKEN ?
				BuildingManager.ConstructionType.SPOT_BUILDS : 
            	BuildingManager.ConstructionType.HOVEL_BROKEN;
    }

    /// <summary>
    /// A null object or one without BaseBehaviour is logged and gives DEFAULT.
    /// </summary>
    private BuildingManager.ConstructionType GetConstructionType(GameObject _go) {
        BaseBehaviour bb = null;

        if (_go != null) {
            bb = _go.GetComponent<BaseBehaviour>();
        }

        if (bb == null) {
            Logger.Log("BaseBehaviour is null! " + _go);
            return BuildingManager.ConstructionType.DEFAULT;
        }
        else {
            return bb.contructionType;
        }
    }

    private void UpdateActionMenu(GameObject _go) {
        BaseBehaviour bb = _go.GetComponent<BaseBehaviour>();
        if (bb == null) {
            return;
        }
        Logger.Log("Action Menu has been updated");
    }

    /// <summary>
    /// Unlike the one-argument overload, does not activate the object first: after destroyTime it
    /// turns off the children, keeps the root active and emits only when showeffect is true.
    /// </summary>
    IEnumerator ShowSpot(GameObject _go, bool showeffect) {
        Logger.Log("ShowSpot: " + _go);

        yield return new WaitForSeconds(destroyTime);
        
        _go.SetActiveRecursively(false);
        _go.active = true;

        if (showeffect == true) {
            AnimationEffects.GetInstance().MakeBuildingEmit(_go.transform.position);
        }
    }

    /// <summary>
    /// Swaps _go on its waypoint for a new object of type createSpot at the same position and
    /// rotation; the waypoint is found while _go is still attached, and the new object is attached
    /// after the dust and spot display start.
    /// </summary>
    public void BreakBuild(GameObject _go, BuildingManager.ConstructionType createSpot) {
        buildingInstance = (GameObject)Instantiate(Util.GetConstructionPrefabByType(createSpot), GetBuildingPosition(_go), GetBuildingRotation(_go));

        WayPoint wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(_go);
        wayPoint.GetComponent<WayPoint>().DetachGameObject(_go);

        Logger.Log("Break Build: " + _go);
        Destroy(_go);

        BuildingManager.GetInstance().ShowDust(buildingInstance, false);
        BuildingManager.GetInstance().ShowSpot(buildingInstance, false);

        wayPoint.GetComponent<WayPoint>().AttachGameObject(buildingInstance);
    }
}

/*
 * Base for behaviours that restore state, with helpers that convert resource or construction
 * dictionaries to and from flat int arrays indexed by enum position. Awake runs Unserialize, and
 * Start hides the Dust and Build children. Restore runs Unserialize again only while
 * compileDetector is still null. Arrays follow the order of ResourceManager.GetAsArray or
 * BuildingManager.GetAsArray, so a saved array shorter than the enum is padded with zeros.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SerializedBehaviour : MonoBehaviour {
    protected class CompileDetector {
    }


    protected SerializedBehaviour() {
    }

    /// <summary>
    /// Protected and of a class not marked serializable, so Unity does not serialize it; Restore
    /// uses its null state to decide whether to unserialize.
    /// </summary>
    protected SerializedBehaviour.CompileDetector compileDetector;

    void Awake() {
        Unserialize();
    }

    void Start() {
        HideUnusedChildren();
    }

    void HideUnusedChildren() {
        Transform dustTransform = transform.FindChild("Dust");

        if (dustTransform != null) {
            dustTransform.gameObject.SetActiveRecursively(false);
        }

        Transform buildTransform = transform.FindChild("Build");

        if (buildTransform != null) {
            buildTransform.gameObject.SetActiveRecursively(false);
        }
    }

    virtual public void Restore() {
        if (compileDetector == null) {
            // the object was not serialized, deserialize it.
            compileDetector = new SerializedBehaviour.CompileDetector();
            Unserialize();
        }
    }

    virtual public void Serialize() {
    }

    virtual public void Unserialize() {
    }

    /// <summary>
    /// Pads with zeros to the enum length; for example, [3,5] with four types gives [3,5,0,0]. A
    /// longer input is cut to that length.
    /// </summary>
    protected int[] ExpandResourceAmount(int[] resourceAmount) {
        int[] result = new int[ResourceManager.GetAsArray().Length];
        for (int i = 0; i < result.Length; i++)
            if (i < resourceAmount.Length)
                result[i] = resourceAmount[i];
            else
                result[i] = 0;
        resourceAmount = result;
        return resourceAmount;
    }

    /// <summary>
    /// Writes each type's value at its enum position, using 0 for types missing from the
    /// dictionary. An array that is long enough is filled in place and returned, and any entries
    /// past the enum length keep their values.
    /// </summary>
    protected int[] SerializeResourceTypeAmountDictionary(Dictionary<ResourceManager.ResourceType, int> resources, int[] amounts) {
        if (amounts.Length < ResourceManager.GetAsArray().Length) {
            amounts = ExpandResourceAmount(amounts);
        }

        int i = 0;
        foreach (ResourceManager.ResourceType resourceName in ResourceManager.GetAsArray()) {
            int resourceValue;

            resources.TryGetValue(resourceName, out resourceValue);
            amounts[i] = resourceValue;
            i++;
        }

        return amounts;
    }

    /// <summary>
    /// Replaces each type's entry, using 0 past the end of the array, so every enum value ends with
    /// an entry; the array itself is returned unchanged.
    /// </summary>
    protected int[] UnserializeResourceTypeAmountDictionary(Dictionary<ResourceManager.ResourceType, int> resources, int[] amounts) {
        int i = 0;
        foreach (ResourceManager.ResourceType resourceName in ResourceManager.GetAsArray()) {
            int value = i < amounts.Length ? amounts[i] : 0;
            resources.Remove(resourceName);
            resources.Add(resourceName, value);
            i++;
        }

        return amounts;
    }

    /// <summary>
    /// Same padding as ExpandResourceAmount, but sized to the construction types.
    /// </summary>
    protected int[] ExpandConstructonsAmount(int[] resourceAmount) {
        int[] result = new int[BuildingManager.GetAsArray().Length];
        for (int i = 0; i < result.Length; i++)
            if (i < resourceAmount.Length)
                result[i] = resourceAmount[i];
            else
                result[i] = 0;
        resourceAmount = result;
        return resourceAmount;
    }

    protected int[] SerializeConstructionTypeAmountDictionary(Dictionary<BuildingManager.ConstructionType, int> resources, int[] amounts) {
        if (amounts.Length < BuildingManager.GetAsArray().Length) {
            amounts = ExpandConstructonsAmount(amounts);
        }

        int i = 0;
        foreach (BuildingManager.ConstructionType constName in BuildingManager.GetAsArray()) {
            int resourceValue;

            resources.TryGetValue(constName, out resourceValue);
            amounts[i] = resourceValue;
            i++;
        }

        return amounts;
    }

    protected int[] UnserializeConstructionTypeAmountDictionary(Dictionary<BuildingManager.ConstructionType, int> resources, int[] amounts) {
        int i = 0;
        foreach (BuildingManager.ConstructionType constName in BuildingManager.GetAsArray()) {
            int value = i < amounts.Length ? amounts[i] : 0;
            resources.Remove(constName);
            resources.Add(constName, value);
            i++;
        }

        return amounts;
    }
}

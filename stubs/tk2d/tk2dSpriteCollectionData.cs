// Replacement for the 2D Toolkit library's tk2dSpriteCollectionData and tk2dSpriteDefinition,
// written from the game's callers. A collection is a component in a prefab under Resources/ that
// lists its sprites by name and size; there are no pixels (missing art is a blank placeholder).
using System;
using UnityEngine;

/// <summary>One sprite of a collection: its name and its size in world units.</summary>
[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
    public float width;
    public float height;
}

/// <summary>The sprites a tk2dBaseSprite can show; a sprite id is an index into spriteDefinitions.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int Count { get { return spriteDefinitions.Length; } }

    /// <summary>The id of the sprite with that name, or -1.</summary>
    internal int IndexOf(string spriteName)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i].name == spriteName) return i;
        return -1;
    }

    internal tk2dSpriteDefinition Get(int spriteId)
    {
        return spriteId >= 0 && spriteId < spriteDefinitions.Length ? spriteDefinitions[spriteId] : null;
    }
}

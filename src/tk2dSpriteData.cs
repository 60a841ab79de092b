using System;
using UnityEngine;

/// <summary>
/// A serializable reference to one sprite: the collection it lives in and its name there. Set on a
/// sprite with <c>sprite.SetSprite(spriteData)</c>; a sprite's current one is read with
/// <c>sprite.GetCurrentSpriteData()</c>. A missing collection means the sprite's own collection.
/// </summary>
[Serializable]
public class tk2dSpriteData
{
    [SerializeField] private tk2dSpriteCollectionData collection;
    [SerializeField] private string spriteName;

    public tk2dSpriteData()
    {
    }

    public tk2dSpriteData(tk2dSpriteCollectionData collection, string spriteName)
    {
        this.collection = collection;
        this.spriteName = spriteName;
    }

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    public string SpriteName
    {
        get { return spriteName; }
        set { spriteName = value; }
    }

    public override string ToString()
    {
        return (collection != null ? collection.spriteCollectionName : "?") + "/" + spriteName;
    }
}

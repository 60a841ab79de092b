using System;
using UnityEngine;

public class CreatureSkinController : MonoBehaviour
{
    [Serializable]
    public class SkinData
    {
        public string name;
        public tk2dSpriteData spriteData;
        public string animationClipName;
        public VisualEffect effect;
    }

    public Creature creature;
    public tk2dBaseSprite sprite;
    public tk2dSpriteAnimator animator;
    private CreatureSkinData currentSkinData;

    /// <summary>
    /// Applies the slot's selected skin once, then subscribes so each later OnCreatureChanged event
    /// reapplies it; with no creature assigned, nothing is applied or subscribed.
    /// </summary>
    private void Start()
    {
        if (creature != null)
        {
            ApplySkinFromCreatureSlot(creature.OriginCreatureSlot);
            creature.OriginCreatureSlot.OnCreatureChanged += CreatureSlotCreatureChangedHandler;
        }
    }

    private void CreatureSlotCreatureChangedHandler(CreatureSlot creatureSlot)
    {
        ApplySkinFromCreatureSlot(creatureSlot);
    }

    /// <summary>
    /// The slot passed in only supplies the skin name; ApplySkin looks the data up again through
    /// creature's own origin slot.
    /// </summary>
    private void ApplySkinFromCreatureSlot(CreatureSlot creatureSlot)
    {
        string selectedSkin = creatureSlot.SelectedSkin;
        ApplySkin(selectedSkin);
    }

    public void ApplySkin(string name)
    {
        CreatureSkinData skinData = creature.OriginCreatureSlot.GetSkinData(name);
        // If GetSkinData returns null for a name, nothing changes and currentSkinData keeps the
        // previous skin.
        if (skinData != null)
        {
            if (currentSkinData != null)
            {
            }
            // The animator takes priority: when one is assigned, only the clip plays and the
            // sprite is never set directly; an empty clip name leaves the running animation as it
            // is.
            if (animator != null)
            {
                if (skinData.animationClipName != string.Empty)
                {
                    animator.Play(skinData.animationClipName);
                }
            }
            else if (sprite != null)
            {
                sprite.SetSprite(skinData.unlockedSpriteData);
            }
            // Updated only after a skin was found.
            currentSkinData = skinData;
        }
    }
}

/*
 * Represents one clickable skill node. It looks up its skill by skillNodeId and counts as
 * learnable when any adjacent node's skill is learned. It colours its icon and frame for the
 * learned, learnable and locked states and refreshes its connecting lines. Clicks are passed on
 * through OnClick to a listener such as SkillTreeManager.
 */
using UnityEngine;
using System;

public class SkillTreeNodeItem : MonoBehaviour
{
    public int skillNodeId;

    public bool isBaseNode;

    public tk2dBaseSprite iconSprite;

    public tk2dBaseSprite frameSprite;

    public tk2dBaseSprite iconOverlaySprite;

    public CircleCollider2D circleCollider;
    
    public tk2dUIItem uiItem;
    
    public System.Collections.Generic.List<SkillTreeNodeItem> adjacentItems;

    public System.Collections.Generic.List<SkillTreeLine> connectedLines;
    
    /// <summary>
    /// Cached skill, filled on the first read of Skill.
    /// </summary>
    protected SkillManager.Skill _skill;
    
    public event Action<SkillTreeNodeItem> OnClick;
    
    /// <summary>
    /// Looks the skill up once by skillNodeId; if the lookup returns null, it is repeated on every
    /// read.
    /// </summary>
    public virtual SkillManager.Skill Skill
    {
        get
        {
            if (_skill == null)
            {
                _skill = SkillManager.Instance.FindSkillByID(skillNodeId);
            }
            
            return _skill;
        }
    }
    
    /// <summary>
    /// True when at least one adjacent node's skill is learned, whatever this node's own state; a
    /// null or empty adjacency list gives false.
    /// </summary>
    public virtual bool CanBeLearned
    {
        get
        {
            if (adjacentItems != null)
            {
                for (int i = 0; i < adjacentItems.Count; i++)
                {
                    if (adjacentItems[i].Skill.learned)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public virtual bool IsLearned => Skill.learned;

    protected virtual void Start()
    {
        uiItem.OnClick += UiItemClickHandler;
    }

    protected virtual void UiItemClickHandler()
    {
        OnClick?.Invoke(this);
    }

    /// <summary>
    /// Unlearned icons are dimmed to 0.3 grey, with a learnable or locked frame colour; learned
    /// icons are white. Connected lines are recoloured on every call.
    /// </summary>
    public virtual void UpdateNode()
    {
        if (Skill.learned == false)
        {
            if (CanBeLearned)
            {
                iconSprite.color = new Color(0.3f, 0.3f, 0.3f);
                frameSprite.color = ColorSettingManager.Instance.uiSkillTreeCanLearnColor;

            }
            else
            {
                iconSprite.color = new Color(0.3f, 0.3f, 0.3f);
                frameSprite.color = ColorSettingManager.Instance.uiSkillTreeCannotLearnColor;
            }
        }
        else
        {
            iconSprite.color = Color.white;
            frameSprite.color = ColorSettingManager.Instance.uiSkillTreeHasLearnedColor;
        }
        
        for (int i = 0; i < connectedLines.Count; i++)
        {
            connectedLines[i].UpdateLineColor();
        }
    }
    
    /// <summary>
    /// Applies the icon, size, frame sprite and collider radius from the skill's settings; without
    /// settings, only the icon scale is set, to 1.5. Lines are redrawn either way.
    /// </summary>
    public virtual void UpdateNodeSettings(SkillManager.Skill skill)
    {
        if (skill.settings != null)
        {
            iconSprite.SetSprite(skill.settings.icon);
            
            iconSprite.scale = Vector3.one * skill.settings.GetSize();
            
            frameSprite.SetSprite(skill.settings.GetFrameSprite());
            
            circleCollider.radius = skill.settings.GetColliderRadius();
        }
        else
        {
            iconSprite.scale = Vector3.one * 1.5f;
        }
        
        for (int i = 0; i < connectedLines.Count; i++)
        {
            connectedLines[i].UpdateLine();
        }
    }

    /// <summary>
    /// Returns a non-base node to the locked look and resets its lines, leaving the base node as
    /// is. The skill's learned flag is not touched here.
    /// </summary>
    public void ResetNode()
    {
        if (isBaseNode == false)
        {
            iconSprite.color = new Color(0.3f, 0.3f, 0.3f);
            frameSprite.color = ColorSettingManager.Instance.uiSkillTreeCannotLearnColor;

            for (int i = 0; i < connectedLines.Count; i++)
            {
                connectedLines[i].ResetLine();
            }
        }
    }
}

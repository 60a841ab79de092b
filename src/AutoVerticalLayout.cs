/*
 * Stacks sections top to bottom under this object and sets the scroll area's content length to
 * their total height. CreateSections walks the list in order with a running top offset, builds a
 * Bounds for each slot from the layout and section margins, and passes it to that section's
 * CreateSection, which creates and places its own objects. Sections must be added through the
 * list, AppendSection or AppendSpace before CreateSections runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoVerticalLayout : MonoBehaviour {
    public tk2dUIScrollableArea scrollableArea;
    public float width;
    public float marginLeft;
    public float marginRight;
    public float marginTop;
    public float marginBottom;
    public float spacing;

    public List<AutoLayoutSection> sections = new List<AutoLayoutSection>();

    void Start() {
        
    }

    void Update() {
        
    }

    /// <summary>
    /// Positions run downward: currentY is a distance from the top and becomes negative local y.
    /// The scroll area's ContentLength ends up at the bottom of the last section plus that
    /// section's marginBottom.
    /// </summary>
    public void CreateSections() {
        var currentY = marginTop;
        for (var i = 0; i < sections.Count; i++) {
            var section = sections[i];
            // The first section's own marginTop is skipped, so it starts right at the layout's
            // marginTop; later sections get spacing plus their marginTop.
            if (i > 0) {
                currentY += spacing + section.marginTop;
            }
            // Example: width 100, layout margins 10 and 10, section margins 5 and 5, Height 40 and
            // currentY 20 give a slot 70 wide centred at x 50, y -40.
            var bounds = new Bounds(new Vector3((width - marginLeft - marginRight - section.marginLeft - section.marginRight) / 2f + marginLeft + section.marginLeft, -currentY - section.Height / 2f, 0f), new Vector3(width - marginLeft - marginRight - section.marginLeft - section.marginRight, section.Height, section.Depth));
            section.CreateSection(this, bounds);
            currentY += section.Height + section.marginBottom;
        }
        scrollableArea.ContentLength = currentY;
    }

    public void AppendSection(AutoLayoutSection section) {
        sections.Add(section);
    }

    /// <summary>
    /// Adds an EmptyLayoutSection as a gap of this height; spacing still applies before it unless
    /// it is first.
    /// </summary>
    public void AppendSpace(float space) {
        sections.Add(new EmptyLayoutSection {
            height = space
        });
    }
}

[System.Serializable]
public abstract class AutoLayoutSection {
    public float marginLeft;
    public float marginRight;
    public float marginTop;
    public float marginBottom;

    public abstract float Width { get; }
    public abstract float Height { get; }
    public abstract float Depth { get; }
    public abstract void CreateSection(AutoVerticalLayout parent, Bounds bounds);
}

[System.Serializable]
public class EmptyLayoutSection : AutoLayoutSection {
    public float width;
    public float height;

    public override float Width { get { return width; } }
    public override float Height { get { return height; } }
    public override float Depth { get { return 0; } }
    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds) {}
}

[System.Serializable]
public class GameObjectLayoutSection : AutoLayoutSection {
    public GameObject gameObjectPrefab;
    public float width;
    public float height;

    public override float Width { get { return width; } }
    public override float Height { get { return height; } }
    public override float Depth { get { return 0; } }
    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds) {
        // Puts the new instance at the slot's centre, in this layout's local space.
        var instance = Object.Instantiate(gameObjectPrefab);
        instance.transform.SetParent(parent.transform);
        instance.transform.localPosition = bounds.center;
    }
}

[System.Serializable]
public class tk2dTextMeshLayoutSection : AutoLayoutSection {
    public tk2dTextMesh textMeshPrefab;
    public string text;
    public bool isLocalizedText;
    public string localizationId;
    public string localizationSheetName;
    public TextAnchor textAnchor;

    /// <summary>
    /// Created on first use by GetTextMesh and reused, so Width, Height and CreateSection all act
    /// on the same instance.
    /// </summary>
    private tk2dTextMesh _textMesh = null;

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds) {
        var textMesh = GetTextMesh();
        var go = textMesh.gameObject;
        go.transform.SetParent(parent.transform);
        // UpperLeft moves to the slot's top-left corner: centre minus the x extent, plus the y
        // extent. MiddleCenter uses the centre; other anchors leave the position as instantiated.
        switch (textAnchor) {
            case TextAnchor.UpperLeft:
                go.transform.localPosition = bounds.center - new Vector3(bounds.extents.x, -bounds.extents.y, bounds.extents.z);
                break;
            case TextAnchor.MiddleCenter:
                go.transform.localPosition = bounds.center;
                break;
        }
        textMesh.anchor = textAnchor;
    }

    /// <summary>
    /// Measured from the estimated bounds of the current Text, so reading either one instantiates
    /// the text mesh.
    /// </summary>
    public override float Width { get { return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.x; } }
    public override float Height { get { return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.y; } }
    public override float Depth { get { return 0; } }

    public string Text {
        get {
            if (isLocalizedText) {
                return Evmevan.Language.Get(localizationId, localizationSheetName);
            } else {
                return text;
            }
        }
    }

    public tk2dTextMesh GetTextMesh() {
        if (_textMesh == null) {
            _textMesh = Object.Instantiate(textMeshPrefab.gameObject).GetComponent<tk2dTextMesh>();
            _textMesh.SetText(Text, true);
        }
        return _textMesh;
    }
}

[System.Serializable]
public class tk2dSpriteHorizontalListLayoutSection : AutoLayoutSection {
    public tk2dBaseSprite spritePrefab;
    public tk2dSpriteData[] spriteDataList;
    public float spriteWidth;
    public float spriteHeight;
    public float spacing;
    public float offsetY;
    public float offsetX;
    public float scale = 1f;

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds) {
        // Example: 3 sprites 20 wide with spacing 5 give Width 70, so the first sprite's centre is
        // 25 left of the slot centre, then shifted by offsetX and raised by offsetY; each next one
        // is 25 further right.
        var currentOffset = bounds.center - new Vector3(Width / 2 - spriteWidth / 2 - offsetX, 0 - offsetY, 0);
        for (var i = 0; i < spriteDataList.Length; i++) {
            var instance = Object.Instantiate(spritePrefab.gameObject);
            instance.transform.SetParent(parent.transform);
            instance.transform.localPosition = currentOffset + new Vector3(i * (spriteWidth + spacing), 0, 0);
            var sprite = instance.GetComponent<tk2dBaseSprite>();
            sprite.SetSprite(spriteDataList[i]);
            sprite.scale = Vector3.one * scale;
        }
    }

    public override float Width { get { return spriteWidth * spriteDataList.Length + spacing * (spriteDataList.Length - 1); } }
    public override float Height { get { return spriteHeight; } }
    public override float Depth { get { return 0; } }
}

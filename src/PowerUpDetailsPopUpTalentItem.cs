/*
 * Visual state of one talent row: it sets the icon and texts and toggles brightness and the
 * selection ring.
 */
using UnityEngine;

public class PowerUpDetailsPopUpTalentItem : MonoBehaviour {
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;

    public tk2dBaseSprite selectTalentOnSprite;
    public tk2dBaseSprite selectTalentOffSprite;
    public tk2dBaseSprite shadowOverlaySprite;

    public void UpdateIconSprite(tk2dSpriteData spriteData) {
        iconSprite.SetSprite(spriteData);
    }

    public void UpdateNameText(string name) {
        nameText.SetText(name);
    }

    public void UpdateDescriptionText(string description) {
        descriptionText.SetText(description);
    }

    /// <summary>
    /// Inactive rows get half-alpha text, an opaque shadow and fully transparent select sprites, so
    /// even a selected ring stays invisible until the row is made active again.
    /// </summary>
    public void SetActive(bool active) {
        if (active) {
            nameText.SetAlpha(1.0f);
            descriptionText.SetAlpha(1.0f);
            shadowOverlaySprite.SetAlpha(0.0f);
            selectTalentOnSprite.SetAlpha(1.0f);
            selectTalentOffSprite.SetAlpha(1.0f);
        } else {
            nameText.SetAlpha(0.5f);
            descriptionText.SetAlpha(0.5f);
            shadowOverlaySprite.SetAlpha(1.0f);
            selectTalentOnSprite.SetAlpha(0.0f);
            selectTalentOffSprite.SetAlpha(0.0f);
        }
    }

    /// <summary>
    /// Shows or hides the on sprite's object, separately from the alpha that SetActive sets.
    /// </summary>
    public void SetSelected(bool selected) {
        selectTalentOnSprite.gameObject.SetActive(selected);
    }
}

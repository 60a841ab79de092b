/*
 * Shows one artifact's details and keeps them current: SetArtifact moves the OnUpdated
 * subscription from the old artifact to the new one and redraws, PrepareBeforeShowPopUp redraws
 * before showing, and HidePopUp clears the artifact so the handler is detached. UpdateDisplay
 * skips any text or sprite field left unassigned.
 */
using UnityEngine;

/// <summary>
/// Details of one artifact: icon, name, level, description and its bonuses at the current level.
/// The caller sets the artifact, then shows the pop-up; it follows the artifact's updates while set.
/// </summary>
public class ArtifactPopUp : PopUp
{
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh statsText;

    public Artifact CurrentArtifact { get; private set; }

    public void SetArtifact(Artifact artifact)
    {
        // Unsubscribing first keeps one handler per artifact, so setting the same artifact again
        // does not add a second subscription.
        if (CurrentArtifact != null)
        {
            CurrentArtifact.OnUpdated -= ArtifactUpdatedHandler;
        }
        CurrentArtifact = artifact;
        if (CurrentArtifact != null)
        {
            CurrentArtifact.OnUpdated += ArtifactUpdatedHandler;
        }
        UpdateDisplay();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        UpdateDisplay();
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        // Clearing the artifact detaches the handler; UpdateDisplay then returns early and leaves
        // the old texts in place.
        SetArtifact(null);
    }

    private void ArtifactUpdatedHandler()
    {
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        if (CurrentArtifact == null)
        {
            return;
        }
        if (iconSprite != null)
        {
            iconSprite.SetSprite(CurrentArtifact.Icon);
        }
        if (nameText != null)
        {
            nameText.SetText(CurrentArtifact.Name, true);
        }
        if (levelText != null)
        {
            // With a cap of 5 at level 3 this shows "3/5"; with MaxLevel 0 (no cap) it shows just
            // "3".
            levelText.SetText(CurrentArtifact.MaxLevel > 0
                ? string.Format("{0}/{1}", CurrentArtifact.Level, CurrentArtifact.MaxLevel)
                : CurrentArtifact.Level.ToString());
        }
        if (descriptionText != null)
        {
            descriptionText.SetText(CurrentArtifact.Description, true);
        }
        if (statsText != null)
        {
            var lines = new System.Text.StringBuilder();
            // GetStats() gives the current level's bonuses, so an unowned artifact at level 0 gets
            // an empty text; lines are joined with no trailing newline.
            foreach (var stat in CurrentArtifact.GetStats())
            {
                if (lines.Length > 0)
                {
                    lines.Append('\n');
                }
                lines.Append(stat.GetDescription(false, true));
            }
            statsText.SetText(lines.ToString(), true);
        }
    }
}

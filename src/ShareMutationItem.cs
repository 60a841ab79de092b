/*
 * Shows one artifact: the frame uses the background sprite for the artifact's family, and the icon
 * uses the artifact's own icon.
 */
using UnityEngine;

public class ShareMutationItem : MonoBehaviour {
    
    public tk2dBaseSprite   frameSprite;
    public tk2dBaseSprite   iconSprite;

	public void UpdateItem( Artifact artifact ) {
        frameSprite.SetSprite( SpriteSettingManager.Instance.GetArtifactItemBackgroundSprite( artifact.parentSet.data.family ) );
        iconSprite.SetSprite( artifact.Icon );
	}
}

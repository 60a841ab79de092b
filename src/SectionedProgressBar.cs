/*
 * Draws a progress bar split into sections, with one sliced sprite per section laid along maxWidth
 * and separators between them. sections holds cumulative end fractions ending at 1. Setting Value
 * clamps it to 0..1, and UpdateSprites then fills each section's sprite up to that point.
 */
using UnityEngine;

public class SectionedProgressBar : MonoBehaviour {
    
    public tk2dSlicedSprite[]   barSprites;

    [Range( 0, 1 )]
    public float[]              sections;
    
    public Transform[]          separators;

    public float                maxWidth;

    private float               percent;
    
    public float Value {
        get { return percent;  }
        set {
            percent = Mathf.Clamp( value, 0, 1 );

            UpdateSprites();
        }
    }

    /// <summary>
    /// Copies the dividers and appends 1 as the last end, so [0.3, 0.7] becomes [0.3, 0.7, 1].
    /// Unlike SetSections, it moves no sprites or separators.
    /// </summary>
    public void SetDividers( float[] dividers ) {
        sections = new float[dividers.Length+1];

        for( int i = 0; i < dividers.Length; i++ ) {
            sections[i] = dividers[i];
        }

        sections[sections.Length-1] = 1;
    }

    public void SetSections( float[] sections ) {
        this.sections = sections;

        for ( int i = 0; i < separators.Length; i++ ) {
            // Separator i sits at the end of section i, and separators beyond the last inner
            // boundary are hidden.
            if( i < sections.Length-1 ) {
                separators[i].SetLocalPositionX( (sections[i]) * maxWidth );
                separators[i].gameObject.SetActiveWithCheck( true );
            } else  {
                separators[i].gameObject.SetActiveWithCheck( false );
            }
        }

        for( int i = 0; i < barSprites.Length; i++ ) {
            if ( sections.HasIndex( i ) ) {
                if ( i == 0 ) {
                    barSprites[i].transform.SetLocalPositionX( 0 );
                } else {
                    barSprites[i].transform.SetLocalPositionX( sections[i-1] * maxWidth );   
                }
            } else {
                // Sprites with no matching section are collapsed to zero width.
                barSprites[i].SetDimensionX( 0 );
            }
        }

        percent = 1;
        UpdateSprites();
    }

    private void UpdateSprites() {
        for ( int i = 0; i < sections.Length; i++ ) {
            if ( barSprites.HasIndex( i ) ) {
                float newSectionPercent = sections[i];
                float currentSectionPercent = (i == 0 ? 0 : sections[i-1]);

                // With sections [0.3, 0.7, 1] and percent 0.5, sprite 0 is 0.3 of maxWidth wide,
                // sprite 1 is 0.2, and sprite 2 is 0.
                if ( percent >= newSectionPercent ) {
                    barSprites[i].SetDimensionX( (newSectionPercent - currentSectionPercent ) * maxWidth );
                } else if ( percent <= currentSectionPercent ) {
                    barSprites[i].SetDimensionX( 0 );
                } else {
                    barSprites[i].SetDimensionX( (percent - currentSectionPercent ) * maxWidth );
                }
            }
        }
    }
}

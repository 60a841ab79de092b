using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Evmevan;

public class ProgressRuler : MonoBehaviour {
    public tk2dTextMesh textPrefab;
    public int          numberOfMetrics;
    public Color        normalColor;
    public Color        miniBossColor;
    public Color        bossColor;

    private const string METRIC_UNIT = "M";
    
    private Transform   thisTransform;

    private tk2dTextMesh[] metricsText;
    
    private float distancePerMetric;
    private Sequence sequence;

    private static Vector3 CURRENT_PROGRESS_SCALE = new Vector3( 1, 1, 1 );
    private static Vector3 PAST_PROGRESS_SCALE = new Vector3( 0.6f, 0.6f, 0.6f );


    private ObjectPool      _rulerTextPool;
    private ObjectPool      RulerTextPool {
        get {
            if ( _rulerTextPool == null ) {
                _rulerTextPool = ObjectPoolManager.Instance.GetPool( "ProgressRulerText" );
            }

            return _rulerTextPool;
        }
    }

    /// <summary>
    /// Progress shown at the bottom of the ruler, advanced by MoveRulerForward.
    /// </summary>
    private int currentProgress = 1;
    private List<tk2dTextMesh> rulerTextList = new List<tk2dTextMesh>();

    private void Awake() {
        thisTransform = transform;
        distancePerMetric = GameManager.Instance.distancePerProgress;

        thisTransform.ClearChildren();
    }

    public void SetProgress( int progress ) {
        currentProgress = progress;

        float lastBottomPosY;

        //Calculate last bottom position just so that the progress for each meter is even
        if ( rulerTextList.Count == 0 ) {
            lastBottomPosY = this.thisTransform.position.y;
        } else {
            lastBottomPosY = this.rulerTextList[rulerTextList.Count - 1].transform.position.y;
        }

        //Hide the current ruler texts and return them to the pool
        foreach( tk2dTextMesh textMesh in rulerTextList ) {
            textMesh.gameObject.SetActive( false );
            RulerTextPool.ReturnObject( textMesh.gameObject );
        }

        rulerTextList.Clear();

        for ( int i = 0; i < numberOfMetrics; i++ ) {

            //Set the progression value for each meter on the ruler
            int progressCount = currentProgress + i - numberOfMetrics + 1;
            
            //If progression is less then 0 then its not a true progress
            if ( progressCount < 0 ) {
                continue;
            }

            // Alpha rises from 1/numberOfMetrics for the oldest mark to 1 for the current one,
            // fading older marks.
            tk2dTextMesh rulerText = CreateRulerText( progressCount, (i - numberOfMetrics + 1) * distancePerMetric + lastBottomPosY, (i + 1f) / numberOfMetrics, PAST_PROGRESS_SCALE );

            rulerTextList.Add( rulerText );
        }

        //Scale the last item text up as the current progress
        tk2dTextMesh lastText = rulerTextList[rulerTextList.Count - 1];
        lastText.scale = CURRENT_PROGRESS_SCALE;
    }

    /// <summary>
    /// A method to move the ruler forward
    /// </summary>
    /// <param name="moveProgress">Progress to move forward</param>
    /// <param name="tweenDuration">Duration of the movement tween</param>
    public void MoveRulerForward( int moveProgress = 1, float tweenDuration = 1 ) {

        //If progress is 0 or negative number then don't move.
        if ( moveProgress <= 0 ) {
            return;
        }

        // The move is split evenly, e.g. 2 steps over 1 second gives 0.5 seconds per step.
        float durationPerProgress = tweenDuration/moveProgress;

        // Completing earlier tweens keyed to this object first puts the marks at their final
        // places before they are read. Their trimming callback is skipped, so the extra marks stay
        // in the list, which the alpha below allows for through originalListCount.
        this.DOComplete();

        float lastBottomPosY = this.rulerTextList[rulerTextList.Count - 1].transform.position.y;

        int originalListCount = rulerTextList.Count;

        sequence = DOTween.Sequence();

        sequence.SetEase( Ease.InOutSine );
        sequence.SetId( this );

        //Move the progress ruler down
        sequence.Append( thisTransform.DOMoveY( -distancePerMetric * moveProgress, tweenDuration )
                    .SetRelative() );
        
        //Add new progress to the bottom
        for ( int i = 0; i < moveProgress; i++ ) {
            //Set the progression value for each meter on the ruler
            int progressCount = currentProgress + i + 1;
            
            tk2dTextMesh rulerText = CreateRulerText( progressCount, (i+1) * distancePerMetric + lastBottomPosY, 0, CURRENT_PROGRESS_SCALE );

            rulerTextList.Add( rulerText );
        }

        // Shrinks the mark that was current and the new marks before the last, one per step,
        // leaving the newest at full size.
        for ( int i = 0; i < moveProgress; i++ ) {
            //the text that needs to be shrunk
            tk2dTextMesh rulerText = rulerTextList[rulerTextList.Count - moveProgress + i - 1];

            sequence.Insert( durationPerProgress * i, rulerText.DOToScale( PAST_PROGRESS_SCALE, durationPerProgress ) );
        }
        
        //Progressively adjust alpha on the texts that's originally there. Which multiplied by how many moves they need to make
        for ( int j = 0; j < rulerTextList.Count; j++ ) {
            float targetAlpha = ( j - moveProgress + 1 + ( numberOfMetrics - originalListCount ) ) * 1f/ numberOfMetrics;
            
            targetAlpha = Mathf.Clamp01( targetAlpha );

            // Only marks beyond index numberOfMetrics-1 get a delay, clamped to the tween length
            // so every fade ends in time.
            float delay = ( j - (numberOfMetrics - 1) )* 1f/moveProgress * tweenDuration;
            
            delay = Mathf.Clamp( delay, 0, tweenDuration );

            float duration = j * durationPerProgress;
            duration = Mathf.Clamp( duration, 0, (tweenDuration - delay) );
            
            sequence.Insert( delay, this.rulerTextList[j].DOToAlpha( targetAlpha, duration ) );
        }
        
        //Progressively increase alpha on the newly added meter text and slightly delaying them and adjust the alpha according to number of progress
        for ( int i = 0; i < moveProgress; i++ ) {
            tk2dTextMesh newRulerText = rulerTextList[rulerTextList.Count - moveProgress + i];

            float delay = i * durationPerProgress;

            sequence.Insert( delay, newRulerText.DOToAlpha( 1, durationPerProgress ) );
        }
        
        // Extra marks are pooled only after the animation finishes, so they stay visible while
        // fading.
        sequence.AppendCallback( () => {  
        while ( rulerTextList.Count > numberOfMetrics ) {
            rulerTextList[0].gameObject.SetActive( false );
            RulerTextPool.ReturnObject( rulerTextList[0].gameObject );
            rulerTextList.Remove( rulerTextList[0] );
        }
        } );

        // Advanced immediately, not when the tween ends, so a following call builds on the new
        // value.
        currentProgress += moveProgress;
        
    }

    private string GetProgressText( int progress ) {
        return string.Format(Language.Get("ui_textformat_meter", "Game"), progress);    
    }

    private tk2dTextMesh CreateRulerText( int progressCount, float positionY, float alpha, Vector3 scale ) {
        //Create each text on the progress bar and set its options
        tk2dTextMesh createdText = RulerTextPool.RequestObject().GetComponent<tk2dTextMesh>();

        createdText.SetText( GetProgressText( progressCount ), false );

        // Multiples of 50 take the boss colour first, so 50 gets bossColor and not miniBossColor.
        if ( progressCount % 50 == 0 ) {
            createdText.color = bossColor;
        } else if ( progressCount % 10 == 0 ) {
            createdText.color = miniBossColor;
        } else {
            createdText.color = normalColor;
        }

        createdText.transform.localPosition = Vector3.zero;
        createdText.transform.SetPositionY( positionY );
        createdText.SetAlpha( alpha );
        createdText.scale = scale;

        createdText.gameObject.SetActive( true );

        return createdText;
    }
}

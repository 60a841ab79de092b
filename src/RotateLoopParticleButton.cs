/*
 * A sprite button that spins its particle container without end, turning it a further -270 degrees
 * about z each second at a constant rate. OnDestroy kills that tween.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class RotateLoopParticleButton : SpriteButton {

    public Transform particleSystemContainer;

    protected override void Start() {
        base.Start();

        particleSystemContainer.DOLocalRotate( new Vector3( 0, 0, -270 ), 1, RotateMode.FastBeyond360 ).SetRelative().SetEase( Ease.Linear ).SetLoops( -1, LoopType.Incremental ).SetRecyclable( true );
    }

    private void OnDestroy() {
        particleSystemContainer.DOKill();
    }
}

/*
 * Purchase button whose particle container rocks endlessly, turning 270 degrees over one second
 * and back, with the tween killed on destroy.
 */
using UnityEngine;
using DG.Tweening;

public class ValuePackOfferButton : SpriteButton
{
	public Transform particleSystemContainer;
	public tk2dSprite buttonGraphic;

	protected override void Start ()
	{
		base.Start ();
		particleSystemContainer.DOLocalRotate(new Vector3(0, 0, -270), 1.0f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetRecyclable();

	}

	void OnDestroy()
	{
		particleSystemContainer.DOKill();
	}

	public void SetSprite(string sprite) {
		buttonGraphic.SetSprite (sprite);
	}
}

/*
 * Subscription button that rocks its particle container endlessly and shows either normal or
 * promotion sprite data.
 */
using UnityEngine;
using DG.Tweening;

public class VipSubscriptionOfferButton : SpriteButton {

	public Transform particleSystemContainer;
	public tk2dBaseSprite buttonSprite;
	public tk2dSpriteData normalSpriteData;
	public tk2dSpriteData promotionSpriteData;

	protected override void Start ()
	{
		base.Start ();
		particleSystemContainer.DOLocalRotate(new Vector3(0, 0, -270), 1.0f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetRecyclable();
	}

	void OnDestroy()
	{
		// Killing by target stops the infinite loop so it no longer drives this transform.
		particleSystemContainer.DOKill();
	}

	/// <summary>
	/// Start does not call this, so the sprite matches the promotion flag only as of the last call.
	/// </summary>
	public void RefreshSprite(){
		if (MonoSingleton<PromotionManager>.Instance.GetIsVIPPackPromoActive())
			buttonSprite.SetSprite(promotionSpriteData);
		else
			buttonSprite.SetSprite(normalSpriteData);
	}

}

/*
 * A FairyOfferPopUp for bundle offers. After the base prepare, when the offer's shop item is a
 * GemCrystalBundleShopItem, extraText is overwritten with that bundle's second quantity, so a
 * quantity2 of 3 shows "x3". It also has handlers that launch a pooled crystal particle toward the
 * settings menu button icon and deactivate it on arrival.
 */
using UnityEngine;

public class FairyBundleOfferPopUp : FairyOfferPopUp
{
	public FairyBundleOfferPopUp			() {}
	public override bool Init()
	{
		if(base.Init() == true)
		{
            return true;
		}
		return false;
	}
	
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
        // This runs after the base prepare, so for bundle items it replaces any related-item price
        // the base wrote into extraText.
        if (extraText != null)
        {
            FairyOfferData fairyOfferData = MonoSingleton<FairyManager>.Instance.GetFairyOfferData(currentFairyOffer);
            ShopItem item = MonoSingleton<ShopManager>.Instance.FindItem(fairyOfferData.shopItemIdentifier);
            if (item != null && item is GemCrystalBundleShopItem)
            {
                GemCrystalBundleShopItem gemCrystalBundleShopItem = (item) as GemCrystalBundleShopItem;
                extraText.SetText(string.Format("x{0}", gemCrystalBundleShopItem.quantity2));
            }
        }
	}
	/// <summary>
	/// Acts only while this popup is active. The particle starts at the popup, bursts in a random
	/// direction between 0 and 360 degrees about the z axis with a random strength of 500 to 800,
	/// then heads for the settings button icon.
	/// </summary>
	private void CrystalAcquiredHandler(CrystalData crystalData)
	{
		if (this.isActiveAndEnabled == true)
		{
			GameObject crystalParticleGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle").RequestObject();
			CrystalParticle crystalParticle = crystalParticleGo.GetComponent<CrystalParticle>();

			crystalParticleGo.transform.position = this.transform.position;
			crystalParticle.SetCrystal(crystalData);

			ExplosionParticle explosionParticle = crystalParticle.explosionParticle;
			explosionParticle.OnTargetReached += this.CrystalParticleTargetReached;
            explosionParticle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);
			Quaternion q = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward);
			Vector3 targetPos = q * Vector3.up;
			explosionParticle.SetExplosion(targetPos, UnityEngine.Random.Range(500f, 800f));

			crystalParticleGo.SetActive(true);
		}
	}


	private void CrystalParticleTargetReached(ExplosionParticle explosionParticle)
	{
		// Unsubscribing before deactivating stops a reused pooled particle from calling this
		// handler again.
		explosionParticle.OnTargetReached -= this.CrystalParticleTargetReached;
		explosionParticle.gameObject.SetActive(false);
	}
}

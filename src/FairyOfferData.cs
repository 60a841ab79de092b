/*
 * Describes one fairy offer: the offer kind, its weight, a localized title and description from
 * the Fairy sheet under fairyoffer_<shortKey>_title and _description, shop item identifiers, the
 * popup type and an icon.
 */
using UnityEngine;
using Evmevan;

public class FairyOfferData : ScriptableObject {
    private const string LOCALIZATION_SHEET_NAME = "Fairy";

    public Fairy.Offer offer;
    public int weight;
    public string shortKey;

    public string OfferTitle {
        get {
            string key = string.Format ("fairyoffer_{0}_{1}", shortKey, "title");
            return Language.Get (key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string OfferDescriptionFormat {
        get {
            string key = string.Format ("fairyoffer_{0}_{1}", shortKey, "description");
            return Language.Get (key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string analyticsName;

    public string shopItemIdentifier;
	public string relatedShopItemIdentifier;
    public PopUpManager.PopUpType popUpType;
    public tk2dSpriteData iconSprite;
}

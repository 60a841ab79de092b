// Stand-in for the maker's SDK (Evmevan): IAPAgent, the billing agent; every purchase is cancelled unless a test marks it paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>Results of billing requests.</summary>
public enum IAPCode
{
	SUCCESS = 0,
	PLUGIN_ERROR_MSG = 1,
	INTERNET_CONNECTION = 2,
	NOT_INITIALIZED = 3,
	PRODUCT_UNAVAILABLE = 4,
	USER_CANCELLED = 5,
}

/// <summary>A product as the store quotes it.</summary>
public class IAPProduct
{
	public string m_id;
	public string m_formattedPrice;
	public double m_currencyAmount;
	public string m_currencyCode;
}

/// <summary>A purchase the store has verified.</summary>
public class IAPVerifiedProduct
{
	/// <summary>What gem and gold purchases (no store transaction) report.</summary>
	public static readonly IAPVerifiedProduct EmptyProduct = new IAPVerifiedProduct { productId = string.Empty, transactionId = string.Empty, receipt = string.Empty };

	public string productId;
	public string transactionId;
	public string receipt;
}

/// <summary>
/// Billing. The store sells the products of the default catalog (Resources/IAPProductCatalog.json)
/// and of the server-side catalog file the game writes (temporaryCachePath/IAPProductCatalog.json).
/// No player pays here: a purchase answers USER_CANCELLED unless a test called MarkNextPurchasePaid
/// for that product. A paid purchase stays owned until confirmed (consumables) or for good
/// (non-consumables and subscriptions).
/// </summary>
public class IAPAgent
{
	private static IAPAgent instance;
	private static readonly HashSet<string> paidNext = new HashSet<string>();
	private static readonly List<KeyValuePair<ProductCatalogItem, IAPVerifiedProduct>> owned = new List<KeyValuePair<ProductCatalogItem, IAPVerifiedProduct>>();

	public static IAPAgent Instance { get { return instance ?? (instance = new IAPAgent()); } }

	private bool initialized;
	private ProductCatalog catalog = new ProductCatalog();

	/// <summary>The user id purchases are made for.</summary>
	public string UserId { get; private set; }

	/// <summary>Test hook: the next purchase of this product is paid.</summary>
	public static void MarkNextPurchasePaid(string productId)
	{
		paidNext.Add(productId);
	}

	/// <summary>Test hook: a fresh store, with no owned purchase and no paid mark.</summary>
	public static void ResetStore()
	{
		instance = null;
		paidNext.Clear();
		owned.Clear();
	}

	public void init(Action<IAPCode, string> callback)
	{
		initialized = true;
		LoadCatalog();
		Debug.Log("IAPAgent: initialized with " + catalog.allProducts.Count + " products");
		if (callback != null) callback(IAPCode.SUCCESS, string.Empty);
	}

	/// <summary>Answers the store's products and the purchases owned and not yet confirmed.</summary>
	public void requestIAPProduct(Action<IAPCode, string, List<IAPProduct>, List<IAPVerifiedProduct>> callback)
	{
		if (!initialized)
		{
			callback(IAPCode.NOT_INITIALIZED, "not initialized", null, null);
			return;
		}
		LoadCatalog();
		var products = new List<IAPProduct>();
		foreach (ProductCatalogItem item in catalog.allProducts)
		{
			products.Add(new IAPProduct
			{
				m_id = item.id,
				m_currencyAmount = (double)item.price,
				m_currencyCode = catalog.currencyCode,
				m_formattedPrice = item.price.ToString("0.00", CultureInfo.InvariantCulture) + " " + catalog.currencyCode,
			});
		}
		callback(IAPCode.SUCCESS, string.Empty, products, owned.ConvertAll(p => p.Value));
	}

	public void setUserId(string userId)
	{
		UserId = userId;
	}

	public void purchaseItem(string productId, Action<IAPCode, string, IAPVerifiedProduct> callback)
	{
		ProductCatalogItem item = Find(productId);
		if (!initialized)
		{
			callback(IAPCode.NOT_INITIALIZED, "not initialized", null);
		}
		else if (item == null)
		{
			callback(IAPCode.PRODUCT_UNAVAILABLE, "unknown product " + productId, null);
		}
		else if (item.type != ProductType.Consumable && owned.Exists(p => p.Key.id == productId))
		{
			callback(IAPCode.PLUGIN_ERROR_MSG, "already owned " + productId, null);
		}
		else if (!paidNext.Remove(productId))
		{
			Debug.Log("IAPAgent: purchase of " + productId + " cancelled (not paid)");
			callback(IAPCode.USER_CANCELLED, "cancelled", null);
		}
		else
		{
			var verified = new IAPVerifiedProduct { productId = productId, transactionId = Guid.NewGuid().ToString("N") };
			verified.receipt = "{\"productId\":\"" + productId + "\",\"transactionId\":\"" + verified.transactionId + "\",\"userId\":\"" + UserId + "\"}";
			owned.Add(new KeyValuePair<ProductCatalogItem, IAPVerifiedProduct>(item, verified));
			Debug.Log("IAPAgent: purchase of " + productId + " paid (" + verified.transactionId + ")");
			callback(IAPCode.SUCCESS, string.Empty, verified);
		}
	}

	/// <summary>Confirms delivery: an owned consumable is consumed; other products stay owned.</summary>
	public void confirmPurchase(string productId)
	{
		int i = owned.FindIndex(p => p.Key.id == productId && p.Key.type == ProductType.Consumable);
		if (i >= 0) owned.RemoveAt(i);
	}

	/// <summary>Answers the owned non-consumables and subscriptions.</summary>
	public void restorePurchases(Action<IAPCode, string, List<IAPVerifiedProduct>> callback)
	{
		if (!initialized)
		{
			callback(IAPCode.NOT_INITIALIZED, "not initialized", null);
			return;
		}
		callback(IAPCode.SUCCESS, string.Empty, owned.FindAll(p => p.Key.type != ProductType.Consumable).ConvertAll(p => p.Value));
	}

	private ProductCatalogItem Find(string productId)
	{
		LoadCatalog();
		foreach (ProductCatalogItem item in catalog.allProducts)
		{
			if (item.id == productId) return item;
		}
		return null;
	}

	private void LoadCatalog()
	{
		catalog = ProductCatalog.LoadDefaultCatalog();
		string path = Path.Combine(Application.temporaryCachePath, "IAPProductCatalog.json");
		if (File.Exists(path))
		{
			foreach (ProductCatalogItem item in ProductCatalog.Deserialize(File.ReadAllText(path)).allProducts) catalog.Add(item);
		}
	}
}

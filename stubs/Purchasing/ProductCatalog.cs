// Stand-in for Unity IAP (UnityEngine.Purchasing): the product catalog and product types; nothing is ever paid here.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

	/// <summary>One product the store sells.</summary>
	public class ProductCatalogItem
	{
		public string id;
		public ProductType type;
		/// <summary>The price the store quotes, in the catalog's currency.</summary>
		public decimal price;
	}

	/// <summary>A list of products, kept as JSON (a catalog file).</summary>
	public class ProductCatalog
	{
		/// <summary>The currency of every price in the catalog.</summary>
		public string currencyCode = "USD";

		[JsonProperty("products")]
		private List<ProductCatalogItem> products = new List<ProductCatalogItem>();

		[JsonIgnore]
		public ICollection<ProductCatalogItem> allProducts { get { return products; } }

		/// <summary>Adds a product, replacing one with the same id.</summary>
		public void Add(ProductCatalogItem item)
		{
			products.RemoveAll(p => p.id == item.id);
			products.Add(item);
		}

		public static string Serialize(ProductCatalog catalog)
		{
			return JsonConvert.SerializeObject(catalog, Formatting.Indented);
		}

		public static ProductCatalog Deserialize(string json)
		{
			return string.IsNullOrEmpty(json) ? new ProductCatalog() : (JsonConvert.DeserializeObject<ProductCatalog>(json) ?? new ProductCatalog());
		}

		/// <summary>The catalog shipped with the game (Resources/IAPProductCatalog.json), or an empty one.</summary>
		public static ProductCatalog LoadDefaultCatalog()
		{
			TextAsset asset = Resources.Load<TextAsset>("IAPProductCatalog");
			return asset == null ? new ProductCatalog() : Deserialize(asset.text);
		}
	}
}

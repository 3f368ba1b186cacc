// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB): a plain billing stand-in that
// answers unpaid. Billing is supported; an inventory query answers the asked products with no
// purchase; a purchase fails and a consume fails, since nothing was bought. The answers come as
// GoogleIABManager events on the next frame, as the store's did.
// Only a test's own call may set TestPurchaseSucceeds (default off, set by no start or setting):
// then a purchase succeeds, the product is owned until consumed, and its consume succeeds.
// The store's catalogue (the price text of each product, e.g. "¥120") is kept in SkuPrices; a
// product missing from it is answered with the price "¥0".
using System;
using System.Collections.Generic;
using PluginStandIns;

namespace Prime31
{
	public class GoogleIAB
	{
		/// <summary>
		/// For tests only: lets purchases succeed. No start, setting or game code sets it.
		/// </summary>
		public static bool TestPurchaseSucceeds = false;

		/// <summary>
		/// The store's catalogue: product id to the price text that the store shows.
		/// </summary>
		public static Dictionary<string, string> SkuPrices = new Dictionary<string, string>();

		private const int BILLING_RESPONSE_RESULT_ERROR = 6;

		private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

		public static void init(string publicKey)
		{
			NextFrame.Run(() => GoogleIABManager.RaiseBillingSupported());
		}

		public static void queryInventory(string[] skus)
		{
			List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
			List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				string price;
				if (sku == null || !SkuPrices.TryGetValue(sku, out price))
				{
					price = "¥0";
				}
				skuInfos.Add(new GoogleSkuInfo(sku, sku, price));
			}
			NextFrame.Run(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
		}

		public static void purchaseProduct(string sku)
		{
			if (!TestPurchaseSucceeds)
			{
				NextFrame.Run(() => GoogleIABManager.RaisePurchaseFailed("Purchase refused: the billing stand-in takes no payment", BILLING_RESPONSE_RESULT_ERROR));
				return;
			}
			string token = Guid.NewGuid().ToString("N");
			string json = MiniJSON.Json.Serialize(new Dictionary<string, object>
			{
				{ "orderId", "TEST." + token },
				{ "productId", sku },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "purchaseToken", token }
			});
			GooglePurchase purchase = new GooglePurchase(sku, json, string.Empty);
			owned.Add(purchase);
			NextFrame.Run(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase = owned.Find(p => p.productId == sku);
			if (purchase == null)
			{
				NextFrame.Run(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
				return;
			}
			owned.Remove(purchase);
			NextFrame.Run(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		}
	}
}

// Stand-in for Fabric's Answers analytics (Fabric.Answers.Answers): a plain service stand-in that
// prints each event to standard output instead of sending it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Fabric.Answers
{
	public class Answers
	{
		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			Console.WriteLine("[Answers] custom " + eventName + Attributes(customAttributes));
		}

		public static void LogPurchase(decimal? price = null, string currency = null, bool? success = null, string itemName = null, string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
		{
			// A missing price or success prints as nothing after its "=", and price uses the
			// invariant culture, so 9.99 prints with a dot in any locale.
			Console.WriteLine("[Answers] purchase " + itemName
				+ " price=" + (price.HasValue ? price.Value.ToString(CultureInfo.InvariantCulture) : "")
				+ " currency=" + currency
				+ " success=" + (success.HasValue ? success.Value.ToString() : "")
				+ " type=" + itemType + " id=" + itemId + Attributes(customAttributes));
		}

		private static string Attributes(Dictionary<string, object> customAttributes)
		{
			if (customAttributes == null || customAttributes.Count == 0)
			{
				return string.Empty;
			}
			return " " + MiniJSON.Json.Serialize(customAttributes);
		}
	}
}

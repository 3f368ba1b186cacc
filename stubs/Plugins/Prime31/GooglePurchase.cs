// Stand-in for Prime31's GooglePurchase: a purchase as the billing stand-in reports it.
namespace Prime31
{
	public class GooglePurchase
	{
		public string productId { get; private set; }
		public string originalJson { get; private set; }
		public string signature { get; private set; }

		internal GooglePurchase(string productId, string originalJson, string signature)
		{
			this.productId = productId;
			this.originalJson = originalJson;
			this.signature = signature;
		}

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId + ", originalJson: " + originalJson;
		}
	}
}

// Stand-in for Prime31's GoogleSkuInfo: a product of the store's catalogue as the billing
// stand-in reports it.
namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string productId { get; private set; }
		public string title { get; private set; }
		public string price { get; private set; }

		internal GoogleSkuInfo(string productId, string title, string price)
		{
			this.productId = productId;
			this.title = title;
			this.price = price;
		}
	}
}

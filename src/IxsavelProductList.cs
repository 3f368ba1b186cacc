/*
 * Loads the product list from JSON and picks the active campaign from it. Initialize maps the
 * JSON, which writes into the static productList. It then scans the products in order, passes the
 * first non-zero campaignId to APIInfo, and re-initializes the header when a campaign is set.
 */
using UnityEngine;
using LitJson;

public class IxsavelProductList
{
	public struct Product
	{
		public string	productId;
		public string	productName;
		public string	caption;
		public int		price;
		public int		campaignId;
		public int 		bonusGem;
		public long     startDate;
		public long     endDate;
        
    }


	public static Product[] productList;
    public static int purchasedAmount;
    public static bool beginner;
    public static long startingDate;
    public static long endDateOfBeginner;
    
    public static void Initialize(string json)
    {
        NetLog.Log.i("IxsavelProductList.Initialize");
        IxsavelProductList data = JsonMapper.ToObject<IxsavelProductList>(json);

        NetLog.Log.i("IxsavelProductList.Initialize ProductListCount", productList.Length);

		// The loop stops at the first campaign product, so only the products before it are logged
		// and any later campaign ids are ignored.
		for( int i = 0; i < productList.Length; i++ )
		{
            if( productList[ i ].campaignId != 0 )
            {
                APIInfo.campaignId = productList[ i ].campaignId;
                break;
            }
            else
            {
                NetLog.Log.i("Product...", i, productList[ i ].productId, productList[ i ].productName, productList[ i ].caption, productList[ i ].price, productList[ i ].campaignId, productList[ i ].bonusGem, productList[ i ].startDate, productList[ i ].endDate);
            }
		}
		
		// When no product has a campaign, APIInfo.campaignId keeps its earlier value, and this
		// check tests that value.
		if (APIInfo.campaignId != 0)
		{
			HeaderAndFooter.Instance.Header.Initialize();
		}
    }
}

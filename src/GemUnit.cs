/*
 * Fills one gem purchase button from a store product and starts the purchase when it is pressed,
 * first refusing expired campaign offers and purchases that would exceed the spending cap for the
 * two minor age groups. Campaign products also show a sale image and a countdown that Update
 * refreshes every frame.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// ジェム購入ボタン制御
/// </summary>
public class GemUnit : MonoBehaviour {
	[SerializeField] private ImageSwitcher saleImg = null;
	[SerializeField] private TextureLoader icon = null;
	[SerializeField] private Text itemName = null;
	[SerializeField] private Text priceText = null;
	[SerializeField] private Text bonusText = null;
	[SerializeField] private Text timeText = null;

	private string productId;
	private int price = 0;
	private long endDate = 0;
	
	// Update is called once per frame
	void Update ()
	{
		// endDate stays 0 for products without a campaign, which turns the countdown off; times
		// are in milliseconds and are divided by 1000 for the time string.
		if (endDate > 0)
		{
			// TIME表示更新
			long leftTime = endDate - APIBase.GetEpochMills();
			if (0 <= leftTime)
			{
				timeText.text = SystemSettings.Words.TIME_LEFT + " " + SGUtils.getMinimumTimeStringBySeconds(leftTime / 1000);
			}else {
				timeText.text = SystemSettings.Words.END;
			}
		}
	}
	
	public void Initialize(IxsavelProductList.Product p)
	{
		this.productId = p.productId;
		this.itemName.text = p.productName;
		icon.LoadImage(URLs.GetItemMiddleURL(ItemMaster.GetGemItem().itemId));
		priceText.text = SGUtils.GetPriceString(p.price);
		
		NetLog.Log.d(new object []{"product:" + productId + "price:" + priceText.text});
		bonusText.text = p.caption.Replace("\\n", "\n");;
		timeText.text = string.Empty;
		
		price = p.price;
		
		saleImg.gameObject.SetActive(p.campaignId != 0);		//	キャンペーン有りなら表示
		endDate = 0;
		if (p.campaignId != 0)
		{	//	キャンペーン有り
			// The sale image index is campaignId - 1, so campaign 1 uses image 0; campaign 3 takes
			// its end date from IxsavelProductList.endDateOfBeginner instead of from the product.
			saleImg.ChangeImage(p.campaignId - 1);
			saleImg.GetComponent<Image>().SetNativeSize();
			
			if (p.campaignId == 3)
			{	//	はじめのお買い物
				endDate = IxsavelProductList.endDateOfBeginner;
			}else {
				endDate = p.endDate;
			}
			
			// TIME表示更新
			long leftTime = endDate - APIBase.GetEpochMills();
			if (0 < leftTime)
			{
				timeText.text = SystemSettings.Words.TIME_LEFT + " " + SGUtils.getMinimumTimeStringBySeconds(leftTime / 1000);
			}
		}
	}

	public void OnPressPurchase()
	{
		NetLog.Log.d(new object []{"endTime:" + endDate});
		if (endDate > 0)
		{	// 期間限定購入時
			long leftTime = endDate - APIBase.GetEpochMills();
			if (leftTime <= 0)
			{	//購入期限過ぎ
				var key = SystemSettings.Words.Descriptions;
				
				MessageReceiveDialog.Show(key.GEM_SHOP_TIME_LIMIT);
				return;
			}
		}

		//	未成年なら購入上限チェック　
		if (UserFreeData.freeData.ageType == 1 || UserFreeData.freeData.ageType == 2) {
			// Example: 4,000 already spent plus a 1,200 price makes 5,200, refused against a limit
			// of 5,000; a total equal to the limit is allowed.
			int purchasedAmount = IxsavelProductList.purchasedAmount + price;	//	合計金額
			int ageLimit = 0;
			if (UserFreeData.freeData.ageType == 1) {	//	13歳以下
				ageLimit = SystemSettings.Parameters.AGE_LIMIT_PRICE1;
			}
			if (UserFreeData.freeData.ageType == 2) {	//	14-15歳
				ageLimit = SystemSettings.Parameters.AGE_LIMIT_PRICE2;
			}
			if (ageLimit < purchasedAmount) {	//	上限を超える
				MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.GEM_LIMIT);	//	購入上限メッセージ
				return;	//	購入なし
			}
		}
		
		// The selected price goes to the gem shop scene when one exists, otherwise to the gem shop
		// dialog, before the purchase starts.
		if (GemShopScene.Instance != null)
		{
			GemShopScene.Instance.SetSelectedGemPrice(price);
		}else if (GemShopDialog.Instance != null)
		{
			GemShopDialog.Instance.SetSelectedGemPrice(price);
		}

		PurchaseIAB.Instance.Purchase(productId);
	}
}

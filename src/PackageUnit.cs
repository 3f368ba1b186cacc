using UnityEngine;
using System;
using LitJson;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Package management class
/// </summary>
public class PackageUnit : MonoBehaviour, APIBase.IAPIBaseEventHandler
{
	public const string PACKAGEUNIT_RESOURCE = "Prefabs/UI/Package/PackageUnit";
	private const int DEFAULT_HEIGHT = 600;                         //base height.

	public delegate void OnInitialized(int iHeight);

	//------------<field start>-----------
	[SerializeField]
	TextureLoader AttachBG;
	
	[SerializeField]
	private GameObject BuyButton;					//Buy button.
	[SerializeField]
	private TextureLoader BuyButtonTextureLoader;	//Buy Button textureloader.
	
	[SerializeField]
	private GameObject BuyButtonExistLeftCount;     //Remaining limited-purchase button.
	[SerializeField]
	private TextureLoader BuyButtonExistLeftCountTextureLoader;     //Remaining limited-purchase button textureloader.
	
	[SerializeField]
	private GameObject AnchorsBottom;
	[SerializeField]
	private Text PriceText;
	[SerializeField]
	private Text PriceExistLeftCountText;           //Remaining limited-purchase button price text.
	[SerializeField]
	private Text ItemsText;
	[SerializeField]
	private Text LeftCount;
	
	[SerializeField]
	private GameObject UserRankLockIcon;           //User rank lock icon.
	[SerializeField]
	private Text UserRankLockText;           //User rank lock text.
	//------------<field end>-------------
	
	
	//------------<private field start>---------
	PackageMaster.Package MyPackageData;
	OnInitialized OnInitializedDelegate;
	float ImageHeight;
	bool IsExistLeftTime;
	long EndDate;
	int BuyableCount;

	//------------<private field end>---------

	//------------<static private field start>---------
	private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);
	private static Vector3 BOTTOMUNITPOS_EXIST_FEVERGAUGE = new Vector3(0, -206, 0);    //Gold Pocket Remains bottom unit position.
	private static Vector3 BOTTOMUNITPOS_NOEXIST_FEVERGAUGE = new Vector3(0, -283, 0);   //Gold Pocket Disappears bottom unit position.
	//------------<private field end>---------
	
	//------------<instance method start>-------
	
	public static void Initialize(Transform iParent, Vector3 iPos, PackageMaster.Package iPackageData, OnInitialized iOnInitialized)
	{
		GameObject instanceGameObject = Instantiate(Resources.Load(PACKAGEUNIT_RESOURCE)) as GameObject;
		PackageUnit instance = instanceGameObject.GetComponent<PackageUnit>();
		//Parent
		instanceGameObject.transform.SetParent(iParent);
		instanceGameObject.transform.localScale = Vector3.one;
		instanceGameObject.transform.localPosition = iPos;
		
		instance.Initialize(iPackageData, iOnInitialized);
	}
	
	/// <summary>
	/// Sets the callback and package data before the background load starts, because OnLoaded and
	/// OnLoadedButtonImage read both.
	/// </summary>
	private void Initialize(PackageMaster.Package iPackageData, OnInitialized iOnInitialized)
	{
		OnInitializedDelegate = iOnInitialized;
		MyPackageData = iPackageData;
		
		AttachBG.LoadImage(URLs.GetPackageURL(MyPackageData.id), OnLoaded);
		
		// The package end time, in epoch seconds, is the default countdown target; a repeating
		// package may move it below.
		EndDate = MyPackageData.enddate;
		
		//Calculate EndDate when Package is Interval
		if (MyPackageData.intervalLimitDay > 0 &&
		    MyPackageData.intervalLimitIntervalDay > 0 &&
		    APIBase.GetEpochMills() > MyPackageData.startdate * 1000 &&
		    APIBase.GetEpochMills() < MyPackageData.enddate * 1000)
		{
			// Only for a repeating package inside its overall start/end window: the cycle is
			// intervalLimitDay open days, then intervalLimitIntervalDay closed days.
			DateTime now = SGUtils.GetServerDateTime();
			
			DateTime startDate = UNIX_EPOCH.AddMilliseconds(MyPackageData.startdate * 1000);
			startDate = startDate.AddHours(+9);					// Adding 9 hours from UTC to Japan time.
			
			TimeSpan elapsedTime = now - startDate;
			int elapsedDays = elapsedTime.Days;
			
			int intervalTotalDay = MyPackageData.intervalLimitDay + MyPackageData.intervalLimitIntervalDay;
			
			// Example: 3 open days and 4 closed days give a 7-day cycle; after 9 elapsed days,
			// count is 1 and remainder is 2, so the package is in an open phase.
			int remainder = elapsedDays % intervalTotalDay;
			int count = elapsedDays / intervalTotalDay;
			
			if (remainder < MyPackageData.intervalLimitDay)
			{
				// End of the current open phase in epoch seconds: with the numbers above,
				// startdate + (2*7 - 4) * 86400, which is 10 days after start. In a closed phase
				// EndDate stays at enddate.
				EndDate = MyPackageData.startdate + ((count + 1) * intervalTotalDay - MyPackageData.intervalLimitIntervalDay) * 86400;
			}
		}

		// 31536000 seconds is 365 days; the countdown is shown and ticked every frame only when
		// the end time is within a year.
		long LeftTimeSec = EndDate - APIBase.GetEpochMills() / 1000;
		IsExistLeftTime = (LeftTimeSec <= 31536000);
		
		RedrawLeftCountAndTime();		//Display the remaining number of times and the remaining time.
	}
	
	/// <summary>
	/// Redraws each frame while a countdown is shown; RedrawLeftCountAndTime clears IsExistLeftTime
	/// once time runs out, which stops the ticking.
	/// </summary>
	void Update()
	{
		//Exist Left Time
		if (IsExistLeftTime)
		{
			RedrawLeftCountAndTime();
		}
	}
	
	
	#region APIBase.IAPIBaseEventHandler
	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		if (iSuccess)
		{
			if (iSender is APIGachaList)
			{
				
			}
		}
		else
		{
			Disabler.Instance.Hide();
		}
	}
	#endregion

	/// <summary>
	/// Called from OnLoaded once the background image is sized, because the items text position
	/// depends on ImageHeight.
	/// </summary>
	public void Redraw()
	{
		InitializeBottomUnitPosition();

		//Display the remaining number of times (-1 if unlimited) and the remaining time (not displayed if there is more than one year).
		BuyableCount = MyStatus.status.GetBuyableCountByPackageId(MyPackageData.id);
		
		//Buy button.
		bool isEnable = true;
		
		// A userrank of 0 or less means the package has no rank lock.
		if (MyPackageData.userrank > 0 &&
		    MyStatus.status.userRank < MyPackageData.userrank)
		{
			UserRankLockIcon.SetActive(true);
			UserRankLockText.text = "ユーザーランク" + MyPackageData.userrank;
			
			isEnable = false;
		}
		else
		{
			UserRankLockIcon.SetActive(false);
		}
		
		// A BuyableCount of 0 disables buying; -1 (unlimited) stays enabled.
		isEnable = isEnable && (BuyableCount != 0);
		
		//Prioritizes limited purchase buy button.
		if (MyPackageData.count > 0)
		{
			BuyButton.SetActive(false);
			BuyButtonExistLeftCount.SetActive(true);
			
			BuyButtonExistLeftCount.GetComponent<SGButtonEx>().SetEnabled(isEnable, false);
		}
		else
		{
			BuyButton.SetActive(true);
			BuyButtonExistLeftCount.SetActive(false);
			
			BuyButton.GetComponent<SGButtonEx>().SetEnabled(isEnable, false);
		}
		
		RedrawLeftCountAndTime();
		
		//Price.
		//Prioritize limited-purchase buy buttons.
		if (MyPackageData.count > 0)
		{
			PriceExistLeftCountText.text = SGUtils.GetPriceString(MyPackageData.price);
		}
		else
		{
			PriceText.text = SGUtils.GetPriceString(MyPackageData.price);
		}

		//<item. server data is not sending data yet, just set empty.
		string itemsString = string.Empty;
		ItemsText.text = itemsString;
		const float baseHeightItemsText = 400;
		// Moves the items text by half of the image height's difference from 400; for example, a
		// 600-high image moves it up by 100.
		float posYDiff = (ImageHeight - baseHeightItemsText) * 0.5f;
		ItemsText.transform.localPosition = new Vector3(154, 223 + posYDiff, 0);
		//item>
	}
	
	/// <summary>
	/// Also runs every frame through Update, so it must stay cheap.
	/// </summary>
	void RedrawLeftCountAndTime()
	{
		string str = string.Empty;
		
		//Number of remaining time.
		if (IsExistLeftTime)
		{
			str += "<color=#600000>" + SGUtils.GetLeftTimeString(EndDate, true) + "</color>\n";
		}
		
		//Remaining number of times.
		str += "あと" + BuyableCount + "回";
		
		LeftCount.text = str;
		
		long LeftTimeSec = EndDate - APIBase.GetEpochMills() / 1000;
		
		// Once the end time has passed, both buy buttons are turned off, whichever one is active,
		// and the per-frame redraw stops.
		if (LeftTimeSec <= 0)
		{
			//If there is no remaining number of times or a period, the buy button will be disabled.
			BuyButton.GetComponent<SGButtonEx>().SetEnabled(false, false);
			BuyButtonExistLeftCount.GetComponent<SGButtonEx>().SetEnabled(false, false);
			IsExistLeftTime = false;
		}
	}
	
	//Texture image load done.
	void OnLoaded(bool success, UnityEngine.Object obj)
	{
		Image image = (obj as GameObject).GetComponent<Image>();
		image.SetNativeSize();
		
		// ImageHeight must be set before Redraw and before the initialized callback that reports
		// it to the parent.
		ImageHeight = image.GetComponent<RectTransform>().sizeDelta.y;
		AnchorsBottom.transform.localPosition = new Vector3(0, -ImageHeight, 0);
		InitializeBottomUnitPosition();
		
		Redraw();
		
		//Button resource image load.
		if (MyPackageData.count > 0)
		{
			BuyButtonExistLeftCountTextureLoader.LoadImage(URLs.GetPackageButtonURL(MyPackageData.id), OnLoadedButtonImage);
		}
		else
		{
			BuyButtonTextureLoader.LoadImage(URLs.GetPackageButtonURL(MyPackageData.id), OnLoadedButtonImage);
		}
	}

	//Button resource image load done.
	void OnLoadedButtonImage(bool success, UnityEngine.Object obj)
	{
		//Parent side does not reflect because parent side is waiting for load during image download.
		//Image loading completion
		if (OnInitializedDelegate != null) OnInitializedDelegate((int)ImageHeight);
		
		//Sprite settings
		if (MyPackageData.count > 0)
		{
			BuyButtonExistLeftCount.GetComponent<SGButtonEx>().EnableSprite = (obj as GameObject).GetComponent<Image>().sprite;
		}
		else
		{
			BuyButton.GetComponent<SGButtonEx>().EnableSprite = (obj as GameObject).GetComponent<Image>().sprite;
		}
	}

	void InitializeBottomUnitPosition()
	{
		float posYDiff = DEFAULT_HEIGHT - AttachBG.GetComponent<RectTransform>().sizeDelta.y;
	}
	
	#region onpress
	/// <summary>
	/// Shows the input blocker before the store purchase starts; the purchase time is recorded for
	/// the payment check.
	/// </summary>
	public void OnPressBuyPackage()
	{
		Disabler.Instance.Show(false, true);
		
		APIPaymentCheck.buyDateByPackage = APIBase.GetEpochMills();
		string productId = MyPackageData.productid;
		PurchaseIAB.Instance.Purchase(productId);
	}
	#endregion onpress

	//Get your product ID.
	public string GetProductId()
	{
		return MyPackageData.productid;
	}
	//------------<instance method end>-------
}

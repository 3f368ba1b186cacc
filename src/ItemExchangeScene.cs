/*
 * Runs an exchange shop in one of two modes, chosen by whether Show receives a price-item id list.
 * With no list (normal mode) it exchanges against the empty-shell count and builds its menu from
 * the challenge area rewards. With a list it works in tower mode, where the first id in the list
 * is the currency and a tower id picks the banner and help images. PreInitialize raises the wait
 * count once for each async load (banner, currency icon, item scroll), and each completion
 * callback lowers it once. Other screens read the mode through GetIsNormalMode, GetPriceItemId and
 * GetTowerId and call UpdateUnit after an exchange.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 抜き殻交換所シーン
/// </summary>
public class ItemExchangeScene : BaseScene
{
	public static ItemExchangeScene Instance;

    [SerializeField]
	private TextureLoader AttachBanner;
	[SerializeField]
	private InfiniteScroll infiniteScroll;
	[SerializeField]
	private ItemControllerLimited itemController;
    [SerializeField]
    private TextureLoader emptyShellIcon;
    [SerializeField]
    private Text emptyShellText;
	/// <summary>
	/// Reset to -1 in PreInitialize and by ItemExchangeShimobeInfoScene.OnHidden; other code sets
	/// it through SetShimobeInfoShimobeId.
	/// </summary>
	[SerializeField]
	private int ShimobeInfoShimobeId;

	// 交換に使うアイテムのIdを引数で持っておく
	private List<int> PriceItemId;
	// タワー交換用にタワーIdも持っておく
	private int TowerId;

    void Awake()
    {
        Instance = this;
    }

    //----------------------------------------------------------------

    /// <summary>
    /// 交換に使うアイテムのIdを引数で持っておく
    /// </summary>
    public static void Show(bool iIsDeleteAllScene = false, List<int> iPriceItemId = null, int iTowerId = -1)
    {
        string tPrefabName = "ItemExchangeScene";
        GameObject tObject = Instantiate(Resources.Load("Prefabs/UI/Scene/" + tPrefabName)) as GameObject;
		// The mode fields are set on the new instance before BaseShow, so PreInitialize already
		// sees them.
		tObject.GetComponent<ItemExchangeScene>().PriceItemId = iPriceItemId;
		tObject.GetComponent<ItemExchangeScene>().TowerId = iTowerId;
        BaseScene tScene = tObject.GetComponent<BaseScene>();
        // 表示する
        tScene.BaseShow(tPrefabName, iIsDeleteAllScene);
    }

    // このシーンが開始準備に入ったときに呼ばれる
    public override void PreInitialize()
    {
        // デバッグログ
        NetLog.Log.d(SceneName + ".PreInitialize");
		ShimobeInfoShimobeId = -1;
        // Matched by OnLoadBanner, whichever of the two banner URLs is loaded.
        IncWaitInitializeCount();

		// バナー画像のロード
		if (PriceItemId == null)
		{
            AttachBanner.LoadImage(URLs.GetItemExchangeInfoTextureURL(ItemExchangeMaster.ItemExchangeBannerImageName), OnLoadBanner);
		}
		else
		{
            AttachBanner.LoadImage(URLs.GetItemExchangeInfoTextureURL("tower" + TowerId), OnLoadBanner);
		}

        // The month check runs before the usable-item master is built, so counts reset for a new
        // month are already cleared when the list is drawn.
        if (MyStatus.status.GetIsChangeItemExchangeMonth() == true)
        {
            NetLog.Log.i("ItemExchangeDialog.PreInitialize ... 月またぎによるリセット");
            MyStatus.status.ResetNotExistTimeItemExchangedCount();
            MyStatus.status.SetLastItemExchangeDate();
            MyStatus.status.UpdateFreeData();
        }

		if (PriceItemId == null)
		{
	        // 表示している項目のマスターを作成
			List<int> tMenuIdList = new List<int>();
	        // In normal mode the menu ids are the reward item ids of every challenge area reward
	        // entry, in table order.
	        SystemSettings.CHALLENGE_AREA_REWARD[] tRewards = SystemSettings.Parameters.CHALLENGE_AREA_REWARDS;
	        for (int i = 0; i < tRewards.Length; ++i)
	        {
	            tMenuIdList.Add(tRewards[i].REWARD.id);
	        }

	        ItemExchangeMaster.InitializeUseableItemsWithoutPriceItemId(tMenuIdList);
            // Matched by OnLoadedEmptyShellIcon. Tower mode uses price type 3 with PriceItemId[0],
            // so the list must hold at least one id.
            IncWaitInitializeCount();
            SGUtils.LoadPriceSmallIcon(emptyShellIcon, 9, OnLoadedEmptyShellIcon);
			DrawEmptyShellCount();
		}
		else
		{
	        ItemExchangeMaster.InitializeUseableItemsWithPriceItemId(PriceItemId);
            IncWaitInitializeCount();
            SGUtils.LoadPriceSmallIcon(emptyShellIcon, 3, OnLoadedEmptyShellIcon, PriceItemId[0]);
			DrawEmptyShellCount();
		}

        // The scroll length is taken from the master built just above, so this call must come
        // after one of the two Initialize calls.
        itemController.SetMax(ItemExchangeMaster.useableItemExchangeMaster.Count);

        IncWaitInitializeCount();
        // Matched by OnInitializedItemList, the third pending load.
        infiniteScroll.Initialize(OnInitializedItemList);
    }

    /// <summary>
    /// アイテムリストの初期化を終えたら呼ばれる
    /// </summary>
    private void OnInitializedItemList()
    {
        DecWaitInitializeCount();
    }

    private void OnLoadedEmptyShellIcon(bool success, Object obj)
    {
        DecWaitInitializeCount();
    }

    private void DrawEmptyShellCount()
    {
        if (PriceItemId == null)
        {
            emptyShellText.text = MyStatus.status.emptyShell.ToString();
        }
        else
        {
            // Tower mode shows how many of PriceItemId[0] the player owns, not the shell count.
            emptyShellText.text = SGUtils.GetHaveCountByPriceType(3, PriceItemId[0]).ToString();
        }
    }

    private void OnLoadBanner(bool success, Object obj)
    {
        DecWaitInitializeCount();
    }

    /// <summary>
    /// ShowしたあとAddSceneした直後に１回呼ばれる
    /// </summary>
    public override void Initialize()
    {
        Scenario.Instance.PlayScenario("ItemExchange");
    }

	// 最新情報に更新
	public void UpdateUnit()
	{
        DrawEmptyShellCount();
		
		// Only the units the infinite scroll currently holds are refreshed.
		for (int i = 0; i < infiniteScroll.m_itemList.Count; i++)
		{
			infiniteScroll.m_itemList[i].gameObject.GetComponent<ItemExchangeUnit>().UpdateUnit();
		}
	}

	public void SetShimobeInfoShimobeId(int iShimobeId)
	{
		ShimobeInfoShimobeId = iShimobeId;
	}

	public int GetShimobeInfoShimobeId()
	{
		return ShimobeInfoShimobeId;
	}

    /// <summary>
    /// バナーをクリックしたとき
    /// </summary>
    public void OnClickBanner()
    {
		// 抜き殻での交換の時
		if (PriceItemId == null)
		{
	        // In normal mode, a click does nothing unless the master gives a banner image name.
	        if (ItemExchangeMaster.ItemExchangeBannerImageName != "")
	        {
	            BannerData.Banner tBanner = new BannerData.Banner();
	            BannerData.Pickup tPickup = new BannerData.Pickup();
	            // A single pickup is wrapped in a banner with empty url and dialog fields, and the
	            // pickup dialog shows it under one heading.
	            tBanner.pickups = new BannerData.Pickup[1];

	            tPickup.image = ItemExchangeMaster.ItemExchangePickupImageName;
	            tPickup.url = "";
	            tPickup.dialog = "";

	            tBanner.pickups[0] = tPickup;
	            PickupDialog.ShowPickups(tBanner.pickups, null, "注目!!");
	        }
		}
		else
		{
			// タワーでの交換の時
            BannerData.Banner tBanner = new BannerData.Banner();
            BannerData.Pickup tPickup = new BannerData.Pickup();
            tBanner.pickups = new BannerData.Pickup[1];

            tPickup.image = "tower"+TowerId;
            tPickup.url = "";
            tPickup.dialog = "";

            tBanner.pickups[0] = tPickup;
            PickupDialog.ShowPickups(tBanner.pickups, null, "注目!!");
		}
    }

	public bool GetIsNormalMode()
	{
		return (PriceItemId == null);
	}

	/// <summary>
	/// Returns -1 in normal mode, the same marker ItemExchangeShimobeInfoScene uses for the shell
	/// currency.
	/// </summary>
	public int GetPriceItemId()
	{
		if (PriceItemId != null)
		{
			return PriceItemId[0];
		}
		return -1;
	}

	public int GetTowerId()
	{
		return TowerId;
	}

    /// <summary>
    /// ヘルプボタンを押したとき
    /// </summary>
    public void OnClickHelpButton()
    {
		if (PriceItemId == null)
		{
            PickupDialog.ShowImages(new string[] { URLs.GetItemExchangeInfoTextureURL("help") }, null);
		}
		else
		{
            PickupDialog.ShowImages(new string[] { URLs.GetItemExchangeInfoTextureURL("towerhelp") }, null);
		}
    }
}

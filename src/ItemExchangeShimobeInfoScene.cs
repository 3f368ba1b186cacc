/*
 * Shows one character's details opened from the item exchange, along with the exchange items tied
 * to that character and the player's currency count. Show stores the character data and the
 * currency and tower ids before BaseShow. PreInitialize looks the character up in ShimobeMaster,
 * fills the name, type, rarity, catchphrase and shields, and starts three async loads (portrait,
 * item scroll, currency icon). Each load raises the wait count, and its callback lowers it. A
 * PriceItemId of -1 means the shell currency, and any other value means that price item.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム交換所から表示するしもべ情報シーン
/// </summary>
public class ItemExchangeShimobeInfoScene : BaseScene
{
    public static ItemExchangeShimobeInfoScene Instance;

    [SerializeField]
    private Text ShimobeName;
    [SerializeField]
    private Text PlusText;
    [SerializeField]
    private TextureLoader AttachShimobe;
    [SerializeField]
    private ImageSwitcher ShimobeNameBase;
    [SerializeField]
    private ImageSwitcher TypeIcon;
    [SerializeField]
    private InvalidSickShields MyInvalidSickShields;
    [SerializeField]
    private RareStarsUnit RareStarsUnit;
    [SerializeField]
    private Camera CameraForParticle;
	// 交換できるものが無い時に表示するテキスト
    [SerializeField]
    private Text emptyError;
    [SerializeField]
    private GameObject catchPhraseBase;
    [SerializeField]
    private Text catchPhrase;
    [SerializeField]
    private GameObject OooButton;
    [SerializeField]
    private InfiniteScroll infiniteScroll;
    [SerializeField]
    private ItemControllerLimited itemController;
    [SerializeField]
    private TextureLoader emptyShellIcon;
    [SerializeField]
    private Text emptyShellText;

    /// <summary>
    /// Set only by Show; PreInitialize reads it without a null check, so the scene must be opened
    /// through Show.
    /// </summary>
    private ShimobeData MyShimobeData;
	// 交換に使うアイテムのIdを引数で持っておく
	private int PriceItemId;
	// タワー交換用にタワーIdも持っておく
	private int TowerId;


    public void Awake()
    {
        Instance = this;
    }
	
    //----------------------------------------------------------------

	/// <summary>
    /// ShowしたあとAddSceneした直後に１回呼ばれる
    /// </summary>
    public override void Initialize()
    {
    }

    /// <summary>
    /// しもべデータを渡して表示する
    /// </summary>
    public static void Show(ShimobeData iShimobeData, int iShowType, bool iIsDeleteAllScene = false, int iPriceItemId = -1, int iTowerId = -1)
    {
        string tPrefabName = "ItemExchangeShimobeInfoScene";
        GameObject tObject = Instantiate(Resources.Load("Prefabs/UI/Scene/" + tPrefabName)) as GameObject;
        ItemExchangeShimobeInfoScene tTarget = tObject.GetComponent<ItemExchangeShimobeInfoScene>();
		tObject.GetComponent<ItemExchangeShimobeInfoScene>().PriceItemId = iPriceItemId;
		tObject.GetComponent<ItemExchangeShimobeInfoScene>().TowerId = iTowerId;
        
        tTarget.MyShimobeData = iShimobeData;
        BaseScene tScene = tObject.GetComponent<BaseScene>();
        // 表示する
        tScene.BaseShow(tPrefabName, iIsDeleteAllScene);
    }

    /// <summary>
    /// このシーンが開始準備に入ったときに呼ばれる
    /// </summary>
    public override void PreInitialize()
    {
        // デバッグログ
        NetLog.Log.d(SceneName + ".PreInitialize");

		// マスターからデータ取得
        ShimobeMaster.ShimobeMasterData tMasterData = ShimobeMaster.GetShimobeDataById(MyShimobeData.shimobeId);
        // A master id of 0 ends setup before any wait count is raised, so none of the fields below
        // are filled.
        if (tMasterData.shimobeId == 0) return;

        // Matched by OnLoaded, once the portrait texture finishes loading.
        IncWaitInitializeCount();

        // タイプに応じて名前の背景を入れ替え
        ShimobeNameBase.ChangeImage(MyShimobeData.ShimobeType);

        // テクスチャのロード
        string tTextureName = MyShimobeData.GetResourceNameByDappiCount(MyShimobeData.DappiCount);
        AttachShimobe.LoadImage(URLs.GetShimobeTextureURL(tTextureName, URLs.TEXTURE_SIZE.large), OnLoaded);

        // アイコンのタイプを合わせる
        TypeIcon.ChangeImage(MyShimobeData.ShimobeType);
        // 名前とプラス値の入力
        ShimobeName.text = MyShimobeData.Name;
        // For example, Plus 3 gives "+3"; with Plus 0 or below the text is built but hidden on the
        // next line.
        PlusText.text = "+" + MyShimobeData.Plus;
        // プラス値がいるものだけ表示
        PlusText.gameObject.SetActive(MyShimobeData.Plus > 0);

        // レアリティー表示系
        RareStarsUnit.Initialize(MyShimobeData.Rarity, MyShimobeData.DappiCount);

        // Matched by OnInitializedItemList. The list for this character is built first, so SetMax
        // and the empty-error check read its count.
        IncWaitInitializeCount();
        ItemExchangeMaster.InitializeShowableForShimobeInfo(MyShimobeData.shimobeId);

        itemController.SetMax(ItemExchangeMaster.useableItemExchangeMasterForShimobeInfo.Count);
        infiniteScroll.Initialize(OnInitializedItemList);
        // The empty-list message is shown exactly when the character has no exchange entries.
        emptyError.gameObject.SetActive(ItemExchangeMaster.useableItemExchangeMasterForShimobeInfo.Count == 0);

        // 抜き殻数表示
        IncWaitInitializeCount();
		// -1 selects price type 9 with no item id; any other value uses price type 3 with that id,
		// the same split as DrawEmptyShellCount.
		if (PriceItemId == -1)
		{
	        SGUtils.LoadPriceSmallIcon(emptyShellIcon, 9, OnLoadedEmptyShellIcon);
		}
		else
		{
	        SGUtils.LoadPriceSmallIcon(emptyShellIcon, 3, OnLoadedEmptyShellIcon, PriceItemId);
		}
        DrawEmptyShellCount();
	    
		// 配下がいたら大親分のボタン
        OooButton.SetActive(ShimobeMaster.GetIsExistOoo(MyShimobeData.shimobeId));

        // 傷物表示
        MyInvalidSickShields.InitializeShields(true, tMasterData.invalidSicks);
        // キャッチフレーズ表示
        if (tMasterData.Catchphrase != null && tMasterData.Catchphrase != string.Empty)
        {
            catchPhraseBase.SetActive(true);
            catchPhrase.gameObject.SetActive(true);
            catchPhrase.text = tMasterData.Catchphrase;
        }
        else
        {
            catchPhraseBase.SetActive(false);
            catchPhrase.gameObject.SetActive(false);
            catchPhrase.text = string.Empty;
        }
    }

    /// <summary>
    /// テクスチャロード完了時
    /// </summary>
    private void OnLoaded(bool success, Object obj)
    {
        DecWaitInitializeCount();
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

	/// <summary>
	/// 閉じた時
	/// </summary>
	public override void OnHidden()
	{
		// Clears the id stored in the exchange scene, which must still exist through
		// ItemExchangeScene.Instance when this scene hides.
		ItemExchangeScene.Instance.SetShimobeInfoShimobeId(-1);
	}

    /// <summary>
    /// 戻ってきたとき
    /// </summary>
    public override void Active()
    {
        // Turning the particle camera off and on in one frame leaves it enabled; it is redone each
        // time the scene becomes active again.
        CameraForParticle.enabled = false;
        CameraForParticle.enabled = true;
    }

	/// <summary>
	/// アイテム使用などで、抜き殻数が変わったことをインフォにつたえる
	/// </summary>
    public void UpdateUnit()
    {
        DrawEmptyShellCount();

        // Only units the infinite scroll currently holds are refreshed, and the count is redrawn
        // first.
        for (int i = 0; i < infiniteScroll.m_itemList.Count; ++i)
        {
            infiniteScroll.m_itemList[i].gameObject.GetComponent<ItemExchangeUnit>().UpdateUnit();
        }
    }

    private void DrawEmptyShellCount()
    {
        if (PriceItemId == -1)
        {
            emptyShellText.text = MyStatus.status.emptyShell.ToString();
        }
        else
        {
            emptyShellText.text = SGUtils.GetHaveCountByPriceType(3, PriceItemId).ToString();
        }
    }

    /// <summary>
    /// 経験値アイテム使用ボタンを押したとき
    /// </summary>
    public void OnClickUseExpStoneButton()
    {
        // Opens the experience-stone scene for this character's id.
        UseExpStoneScene.Show(false, MyShimobeData.shimobeId);
    }

    public void OnClickOooButton()
    {
        OooInfoDialog.Show(MyShimobeData.shimobeId, null);
    }

    public void OnClickShimobeDetailButton()
    {
        ShimobeDetailScene.Show(MyShimobeData, null, ShimobeDetailScene.ShowType.PickupShimobe, false);
    }

    /// <summary>
    /// 初期化完了時
    /// </summary>
    private void OnInitialized()
    {
        DecWaitInitializeCount();
    }

    /// <summary>
    /// ヘルプボタンを押したとき
    /// </summary>
    public void OnClickHelpButton()
    {
		// -1 shows the normal help image; any price item id shows the tower help image.
		if (PriceItemId == -1)
		{
            PickupDialog.ShowImages(new string[] { URLs.GetItemExchangeInfoTextureURL("help") }, null);
		}
		else
		{
            PickupDialog.ShowImages(new string[] { URLs.GetItemExchangeInfoTextureURL("towerhelp") }, null);
		}
    }
}

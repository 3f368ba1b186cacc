/*
 * Drives the on-screen chest for one gacha result, from its creation through the final result
 * icon. Initialize builds the chest from a prefab and reads the result at the given index. It also
 * picks a displayed rarity that may be lower than the real one and works out a grid slot. Its
 * image loads run in a chain, and the last one fires OnInitialized. Show flies the chest up into
 * its slot. MoveToCenter then either plays pulse-and-upgrade cycles until the displayed rarity
 * reaches the real one, or opens the chest. MoveToTopForComplete or Skip sends it back to its
 * slot, and Complete sets IsComplete, which mutes any callbacks still pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaChest : MonoBehaviour
{
    public delegate void OnInitialized();
    public delegate void OnMoveComplete();
    public delegate void OnShowItemComplete();
    public delegate void OnBackToTop();

    /// <summary>
    /// Every chest writes itself here in Awake, so this holds whichever chest ran Awake last, not a
    /// particular result.
    /// </summary>
    public static GachaChest Instance;

    /// <summary>
    /// Grid layout for multi-result draws: 5 chests per row, 130 units apart across and 150 units
    /// down per row.
    /// </summary>
    private const int COUNT_X = 5;
    private const int OFFSET_X = 130;
    private const int OFFSET_Y = 150;

    [SerializeField]
    private ImageSwitcher ChestImage;

    [SerializeField]
    private ParticleSystem ChestTail;

    [SerializeField]
    TextureLoader GotItem;

    [SerializeField]
    TextureLoader GotItemIcon;

    [SerializeField]
    TextureLoader ConflictItemIcon;

    [SerializeField]
    Animator GachaChestAnimator;

    [SerializeField]
    ImageSwitcher ShimobeRarityStepImageSwitcher;

    [SerializeField]
    ImageSwitcher OtherRarityStepImageSwitcher;

    [SerializeField]
    GameObject NewIcon;

    [SerializeField]
    GameObject ResultNewIcon;

    [SerializeField]
    GameObject ConfrictInfo;

    [SerializeField]
    Text ConfrictInfoText;

    [SerializeField]
    GameObject ConfrictMaxInfo;

    [SerializeField]
    Text ConfrictMaxInfoText;

    [SerializeField]
    TextureLoader ConfrictMaxItemIcon;

    [SerializeField]
    Text GotFeverPointInfo;

    [SerializeField]
    RareStarsUnit RareStarsUnit;

    [SerializeField]
    RareStarsUnit GotItemIconRareStarsUnit;

    [SerializeField]
    GameObject OverlayCanvas;

    [SerializeField]
    GameObject DrawParticles;

    [SerializeField]
    GameObject DrawParticlesL;

    [SerializeField]
    GameObject HitParticle;

    [SerializeField]
    Text ItemName;

    [SerializeField]
    Text ItemCount;

    Reward MyReward;
    GachaResultData.GachaItem MyGachaResult;
    ShimobeData.AddShimobeResult MyAddShimobeResult;
    int MyIndex;

    Vector3 TargetPosition;

    OnInitialized OnInitializedDelegate;
    OnMoveComplete OnMoveCompleteDelegate;
    OnShowItemComplete OnOnShowItemCompleteDelegate;
    OnBackToTop OnBackToTopDelegate;

    /// <summary>
    /// Local positions under the parent: off-screen start, top-left grid cell, the lone slot for a
    /// single result, and the spot where the chest opens.
    /// </summary>
    private static Vector3 START_POSITION  = new Vector3(0f, -775f, 0f);
    private static Vector3 BASE_POSITION   = new Vector3(-256f, 28f, 0f);
    private static Vector3 ONE_POSITION   = new Vector3(0f, -128f, 0f);
    private static Vector3 CENTER_POSITION = new Vector3(0f, -495f, 0f);

    /// <summary>
    /// Show waits START_DELAY plus TIME_OFFSET per index, so chests leave in order; index 3 starts
    /// after 2.2 + 3 × 0.2 = 2.8 seconds.
    /// </summary>
    private static float START_DELAY = 2.2f;

    private static float TIME_OFFSET = 0.2f;

    /// <summary>
    /// Set by MoveToCenter and cleared by Complete; GetIsMoveToCenter exposes it.
    /// </summary>
    bool IsMoveToCenter;
    /// <summary>
    /// TrueRarityStep is the reward's real step; CurrentRarityStep is the step the chest image
    /// shows, and it can start lower and climb one step per upgrade cycle.
    /// </summary>
    int TrueRarityStep;
    int CurrentRarityStep;

    /// <summary>
    /// Once Complete sets this, the tween and timer callbacks that check it do nothing, so late
    /// callbacks after Skip cannot reopen or pulse the chest.
    /// </summary>
    bool IsComplete;

    bool IsNew;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns></returns>
    public static GachaChest Initialize(GameObject iTarget, Reward iReward, int iIndex, int iTotalCount, OnInitialized iOnInitialized, OnMoveComplete iOnMoveComplete, OnShowItemComplete iOnShownItemComplete, OnBackToTop iOnBackToTop)
    {
        GameObject Temp = Instantiate(Resources.Load("Prefabs/UI/Gacha/GachaChest")) as GameObject;
        Temp.transform.SetParent(iTarget.transform);
        Temp.transform.localScale = Vector3.one;
        Temp.transform.localPosition = Vector3.zero;

        // This local shadows the static Instance field; everything below configures the new chest,
        // not the static one.
        GachaChest Instance = Temp.GetComponent<GachaChest>();
        Instance.IsComplete = false;
        Instance.IsMoveToCenter = false;
        Instance.MyIndex = iIndex;
        Instance.MyReward = iReward;
        // Both result lists are read at iIndex, so each must hold at least iIndex + 1 entries; the
        // gachaResultList entry may be null, which is checked further down.
        Instance.MyGachaResult = GachaResultData.DrawResponse.resultItems[iIndex];
        Instance.MyAddShimobeResult = GachaResultData.gachaResultList[iIndex];
        Instance.Hide();

        Instance.OnInitializedDelegate = iOnInitialized;
        Instance.OnMoveCompleteDelegate = iOnMoveComplete;
        Instance.OnOnShowItemCompleteDelegate = iOnShownItemComplete;
        Instance.OnBackToTopDelegate = iOnBackToTop;

        Instance.TrueRarityStep = Instance.MyReward.GetRarityStep();
        Instance.CurrentRarityStep = Instance.TrueRarityStep;

        // Rarity fake-out: with a 5% chance the chest shows one step lower, and within that a
        // further 20% chance a second step lower. For a real step of 3 this gives 95% showing 3,
        // 4% showing 2 and 1% showing 1. Each drop needs the step above 0.
        if (Instance.CurrentRarityStep > 0 && Random.value < 0.05f)
        {
            Instance.CurrentRarityStep--;

            if (Instance.CurrentRarityStep > 0 && Random.value < 0.2f)
            {
                Instance.CurrentRarityStep--;
            }
        }
        // The chest art uses the possibly lowered step, while the rarity-step label below always
        // uses the true step.
        Instance.ChestImage.ChangeImage(Instance.CurrentRarityStep);

        if (iReward.type == Types.ITEMTYPE_SHIMOBE)
        {
            Instance.ShimobeRarityStepImageSwitcher.gameObject.SetActive(true);
            Instance.OtherRarityStepImageSwitcher.gameObject.SetActive(false);
            Instance.ShimobeRarityStepImageSwitcher.ChangeImage(Instance.TrueRarityStep);
            Instance.ShimobeRarityStepImageSwitcher.GetComponent<Image>().SetNativeSize();
        }
        else
        {
            Instance.ShimobeRarityStepImageSwitcher.gameObject.SetActive(false);
            Instance.OtherRarityStepImageSwitcher.gameObject.SetActive(true);
            Instance.OtherRarityStepImageSwitcher.ChangeImage(Instance.TrueRarityStep);
            Instance.OtherRarityStepImageSwitcher.GetComponent<Image>().SetNativeSize();
        }

        // A one-result draw uses the fixed lone slot; otherwise the index maps to a row and
        // column.
        if(iTotalCount == 1)
        {
            Instance.TargetPosition = ONE_POSITION;
        }
        else
        {
            // Example for index 7: X = 2, Y = 1, so the target is (-256 + 260, 28 − 150) = (4,
            // -122).
            int X = iIndex % COUNT_X;
            int Y = iIndex / COUNT_X;
            Instance.TargetPosition = new Vector3(BASE_POSITION.x + (X * OFFSET_X), BASE_POSITION.y - (Y * OFFSET_Y), 0f);
        }

        Instance.ChestTail.Stop();

        // The chest starts below the view at zero scale; Show's scale tween makes it visible.
        Instance.gameObject.transform.localPosition = START_POSITION;
        Instance.gameObject.transform.localScale = Vector3.zero;

        string coUrl = URLs.GetLargeResourceURLByReward(iReward);
        // Starts the load chain GotItem → GotItemIcon → ConflictItemIcon (when present) →
        // OnInitialized. Each step moves on whatever its success argument is.
        Instance.GotItem.LoadImage(coUrl, Instance.OnLoadGotItem);

        // Both star units use the shimobe style only for shimobe rewards, and both stay hidden
        // until the chest opens or completes.
        int rareStarsKind = iReward.type != Types.ITEMTYPE_SHIMOBE ? RareStarsUnit.NORMAL : RareStarsUnit.SHIMOBE;
        Instance.RareStarsUnit.Initialize(iReward.GetRarity(), rareStarsKind);
        Instance.RareStarsUnit.gameObject.SetActive(false);

        Instance.GotItemIconRareStarsUnit.Initialize(iReward.GetRarity(), rareStarsKind);
        Instance.GotItemIconRareStarsUnit.gameObject.SetActive(false);

        Instance.ItemName.text = SGUtils.GetName(iReward.type, iReward.id);
        Instance.ItemName.gameObject.SetActive(false);

        Instance.ItemCount.text = iReward.value.ToString();
        Instance.ItemCount.gameObject.SetActive(false);

        Instance.NewIcon.SetActive(false);
        Instance.ResultNewIcon.SetActive(false);
        Instance.ConfrictInfo.SetActive(false);
        Instance.ConfrictMaxInfo.SetActive(false);
        Instance.GotFeverPointInfo.gameObject.SetActive(false);

        // IsNew comes from the shimobe add result when one exists.
        Instance.IsNew = false;
        if (Instance.MyAddShimobeResult != null)
        {
            Instance.IsNew = Instance.MyAddShimobeResult.isNew;
        }

        // For accessories, IsNew is replaced by whether the user lacked the accessory, and the
        // lookup is done before GotAccessory records that same id.
        if (Instance.MyGachaResult.messageType == Types.ITEMTYPE_ACCESSORY)
        {
            Instance.IsNew = !UserAccessoryData.Instance.GetIsGotAccessory(Instance.MyGachaResult.itemId);
            UserAccessoryData.Instance.GotAccessory(Instance.MyGachaResult.itemId, false);
        }

        return Instance;
    }

    void OnLoadGotItem(bool success, Object obj)
    {
        SGUtils.LoadIcon(GotItemIcon, MyGachaResult.messageType, MyGachaResult.itemId, OnLoadedGotItemIcon);
    }

    void OnLoadedGotItemIcon(bool success, Object obj)
    {
        // When a limit-break overflow item exists, its small icon loads next. Otherwise the chain
        // is finished straight away, so OnInitialized fires in both cases.
        if (MyGachaResult.GotConfrictMaxItem != null)
        {
            SGUtils.LoadPriceSmallIcon(ConflictItemIcon, MyGachaResult.GotConfrictMaxItem.type, OnLoadedConflictItemIcon, MyGachaResult.GotConfrictMaxItem.id);
        }
        else
        {
            GotItemIcon.gameObject.SetActive(false);
            OnLoadedConflictItemIcon(true, null);
        }

    }

    void OnLoadedConflictItemIcon(bool success, Object obj)
    {
        // Both icons stay hidden after loading; Complete and the overflow branch turn them back on
        // at the end.
        GotItemIcon.gameObject.SetActive(false);
        ConflictItemIcon.gameObject.SetActive(false);

        if(OnInitializedDelegate != null)
        {
            OnInitializedDelegate();
        }
    }

    public void Show()
    {
        ChestTail.Play();
        HitParticle.SetActive(false);

        // Uses the per-index stagger described at START_DELAY.
        float Delay = START_DELAY + (MyIndex * TIME_OFFSET);

        // The move takes 1 second and plays its sound at start. The scale tween shares the same
        // delay but reaches full size in 0.1 seconds, so the chest pops in as it starts flying.
        LeanTween.moveLocal(gameObject, TargetPosition, 1f).setDelay(Delay).setOnStart(OnStartMove).setOnComplete(OnCompleteMove).setEase(LeanTweenType.easeOutCubic);
        LeanTween.scale(gameObject, Vector3.one, 0.1f).setDelay(Delay).setEase(LeanTweenType.easeOutCubic);
    }

    /// <summary>
    /// 指定場所に移動開始
    /// </summary>
    void OnStartMove()
    {
        SoundManager.Instance.PlaySe("SE_GACHA1");
    }

    /// <summary>
    /// 中央に移動させる
    /// </summary>
    public void MoveToCenter()
    {
        // Ignored after Complete, so a skipped chest is not pulled back to the center.
        if (!IsComplete)
        {
            IsMoveToCenter = true;

            LeanTween.moveLocal(gameObject, CENTER_POSITION, 0.6f).setOnComplete(OnCompleteMoveToCenter).setEase(LeanTweenType.easeInOutSine);
        }
    }

    /// <summary>
    /// 中央に移動中かどうか
    /// </summary>
    public bool GetIsMoveToCenter()
    {
        return IsMoveToCenter;
    }

    void OnCompleteMove()
    {
        if (OnMoveCompleteDelegate != null)
        {
            OnMoveCompleteDelegate();
        }
    }

    void OnCompleteMoveToCenter()
    {
        if (!IsComplete)
        {
            // A lowered display first runs the upgrade cycles; StartChangeRarityStep comes back
            // here once the steps match, and then this else branch opens the chest.
            if (TrueRarityStep != CurrentRarityStep)
            {
                StartChangeRarityStep();
            }
            else
            {
                // Reads the step from the reward again, so the art and effects match the real
                // rarity.
                int RarityStep = MyReward.GetRarityStep(); // 上書き
                ChestImage.ChangeImage(RarityStep);

                GachaChestAnimator.SetTrigger("Open");

                // Steps 0–2 use the normal draw particles; step 3 and above use the large set.
                if (RarityStep < 3)
                {
                    DrawParticles.SetActive(true);
                    DrawParticlesL.SetActive(false);
                }
                else
                {
                    DrawParticles.SetActive(false);
                    DrawParticlesL.SetActive(true);
                }

                // The voice line plays 0.6 seconds after the open; the timer callback checks
                // IsComplete itself.
                UITimerController.Instance.AddTimer(0.6f, OnWaitResultVoice, gameObject);

                // Steps outside 0–3 play no open sound.
                switch (RarityStep)
                {
                case 0:
                    SoundManager.Instance.PlaySe("SE_GACHA2_0");
                    break;
                case 1:
                    SoundManager.Instance.PlaySe("SE_GACHA2_1");
                    break;
                case 2:
                    SoundManager.Instance.PlaySe("SE_GACHA2_2");
                    break;
                case 3:
                    SoundManager.Instance.PlaySe("SE_GACHA2_3");
                    break;
                }
            }
        }
    }

    void OnWaitResultVoice(UITimerController.TIMER iTimer)
    {
        if (!IsComplete)
        {
            // Voice choice depends on reward type and real step; steps outside 0–3 stay silent.
            int RarityStep = MyReward.GetRarityStep(); // 上書き

            if (MyReward.type == Types.ITEMTYPE_SHIMOBE)
            {
                switch (RarityStep)
                {
                case 0:SoundManager.Instance.PlayTopCharacterVoice("voice-sget0");break;
                case 1:SoundManager.Instance.PlayTopCharacterVoice("voice-sget1");break;
                case 2:SoundManager.Instance.PlayTopCharacterVoice("voice-sget2");break;
                case 3:SoundManager.Instance.PlayTopCharacterVoice("voice-sget3");break;
                }
            }
            else
            {
                switch (RarityStep)
                {
                case 0:SoundManager.Instance.PlayTopCharacterVoice("voice-get0");break;
                case 1:SoundManager.Instance.PlayTopCharacterVoice("voice-get1");break;
                case 2:SoundManager.Instance.PlayTopCharacterVoice("voice-get2");break;
                case 3:SoundManager.Instance.PlayTopCharacterVoice("voice-get3");break;
                }
            }
        }
    }

    /// <summary>
    /// レア度変化開始
    /// </summary>
    void StartChangeRarityStep()
    {
        if (!IsComplete)
        {
            // Guards the loop's exit: when the steps are equal, OnCompleteMoveToCenter runs the
            // open branch.
            if (TrueRarityStep != CurrentRarityStep)
            {
                // All these tweens start at once and are sequenced only by their delays. There are
                // three shrink-and-grow pulses between 0.2 and 0.8 seconds. At 1.2 seconds the
                // chest shrinks to zero over 0.3 seconds, and then OnChangeRarityStep1 runs.
                Vector3 Scale1 = new Vector3(0.85f, 0.85f, 1f);
                Vector3 Scale2 = new Vector3(1f, 1f, 1f);

                LeanTween.scale(gameObject, Scale1, 0.1f).setDelay(0.2f).setEase(LeanTweenType.linear);
                LeanTween.scale(gameObject, Scale2, 0.1f).setDelay(0.3f).setEase(LeanTweenType.linear);
                LeanTween.scale(gameObject, Scale1, 0.1f).setDelay(0.4f).setEase(LeanTweenType.linear);
                LeanTween.scale(gameObject, Scale2, 0.1f).setDelay(0.5f).setEase(LeanTweenType.linear);
                LeanTween.scale(gameObject, Scale1, 0.1f).setDelay(0.6f).setEase(LeanTweenType.linear);
                LeanTween.scale(gameObject, Scale2, 0.1f).setDelay(0.7f).setEase(LeanTweenType.linear);

                LeanTween.scale(gameObject, Vector3.zero, 0.3f).setDelay(1.2f).setOnComplete(OnChangeRarityStep1).setEase(LeanTweenType.easeOutQuart);
            }
            else
            {
                OnCompleteMoveToCenter();
            }

        }
    }

    /// <summary>
    /// Raises the displayed step by one and swaps the art while the chest is at zero scale. It then
    /// grows back over 1.2 seconds and loops through OnChangeRarityStep2. A true step of 3 shown as
    /// 1 takes two full cycles.
    /// </summary>
    void OnChangeRarityStep1()
    {
        if (!IsComplete)
        {
            CurrentRarityStep++;

            ChestImage.ChangeImage(CurrentRarityStep);

            LeanTween.scale(gameObject, Vector3.one, 1.2f).setOnComplete(OnChangeRarityStep2).setEase(LeanTweenType.easeOutBack);
        }
    }

    void OnChangeRarityStep2()
    {
        if (!IsComplete)
        {
            StartChangeRarityStep();
        }
    }

    /// <summary>
    /// 全完了時用の位置に移動させる
    /// </summary>
    public void MoveToTopForComplete()
    {
        if (!IsComplete)
        {
            // Closes the chest and clears the center-stage effects before sending it back to its
            // grid slot; Complete runs when the 0.3-second move ends.
            GachaChestAnimator.SetTrigger("Close");

            DrawParticles.SetActive(false);
            DrawParticlesL.SetActive(false);
            OverlayCanvas.SetActive(false);

            LeanTween.moveLocal(gameObject, TargetPosition, 0.3f).setOnComplete(OnCompleteMoveToTopForComplete).setEase(LeanTweenType.easeOutCubic);
        }
    }

    void OnCompleteMoveToTopForComplete()
    {
        Complete();
    }

    /// <summary>
    /// Shared end state for both the normal return and Skip. It sets IsComplete first, so pending
    /// callbacks see it.
    /// </summary>
    void Complete()
    {
        IsMoveToCenter = false;
        IsComplete = true;

        ChestTail.Stop();

        // Shimobe and accessory results count as cards and show no quantity; other items show
        // ItemCount.
        bool IsCard = (MyGachaResult.messageType == Types.ITEMTYPE_SHIMOBE || MyGachaResult.messageType == Types.ITEMTYPE_ACCESSORY);

        ChestImage.gameObject.SetActive(false);
        GotItemIcon.gameObject.SetActive(true);
        if (!IsCard)
        {
            ItemCount.gameObject.SetActive(true);
        }
        GotItemIconRareStarsUnit.gameObject.SetActive(true);
        ItemName.gameObject.SetActive(false);

        // GachaList decides whether the result gets the hit highlight.
        bool IsHit = GachaList.GetIsHit(MyGachaResult.messageType, MyGachaResult.itemId);
        HitParticle.SetActive(IsHit);

        ResultNewIcon.SetActive(IsNew);

        // OnBackToTop fires before the limit-break overflow display below is applied.
        if (OnBackToTopDelegate != null)
        {
            OnBackToTopDelegate();
        }

        //限界突破上限
        if (MyAddShimobeResult != null && MyAddShimobeResult.isPlusLevelOver)
        {
            ItemCount.gameObject.SetActive(true);
            ConflictItemIcon.gameObject.SetActive(true);
            ItemCount.text = MyGachaResult.GotConfrictMaxItem.value.ToString();
        }
    }

    /// <summary>
    /// 初期位置に戻す
    /// </summary>
    public void Hide()
    {
        gameObject.transform.localScale = Vector3.zero;
        ChestTail.Stop();
    }

    /// <summary>
    /// 宝箱オープン完了
    /// </summary>
    public void OnCompleteOpened()
    {
        // The fever point line appears only when the drawn gacha has a fever gacha id and the draw
        // itself was not a fever gacha.
        if (APIGachaDraw.DrawedGacha.feverGachaId > 0 && !APIGachaDraw.IsFeverGacha)
        {
            GotFeverPointInfo.gameObject.SetActive(true);
            GotFeverPointInfo.text = "<size=32>" + MyGachaResult.feverPoint + "</size>フィーバーポイントゲット";
        }

        bool IsCard = (MyGachaResult.messageType == Types.ITEMTYPE_SHIMOBE || MyGachaResult.messageType == Types.ITEMTYPE_ACCESSORY);

        RareStarsUnit.gameObject.SetActive(true);
        ItemName.gameObject.SetActive(true);

        if (MyAddShimobeResult != null)
        {
            // A duplicate below the cap shows ConfrictInfo, and a duplicate at the cap shows
            // ConfrictMaxInfo. A new shimobe shows neither.
            ConfrictInfo.gameObject.SetActive(!IsNew && !MyAddShimobeResult.isPlusLevelOver);
            ConfrictMaxInfo.gameObject.SetActive(!IsNew && MyAddShimobeResult.isPlusLevelOver);

            if (!IsNew)
            {
                if (!MyAddShimobeResult.isPlusLevelOver)
                {
                    int MaxLevel = MyAddShimobeResult.maxLevel;

                    int BeforeToAddLevel = ShimobeRankMasterData.GetPlusToAddLevel(MyAddShimobeResult.beforePlus);
                    int AfterToAddLevel = ShimobeRankMasterData.GetPlusToAddLevel(MyAddShimobeResult.afterPlus);

                    // AddLevel is the part of maxLevel that limit breaks don't give. The before
                    // value shown is therefore maxLevel, and the after value adds the extra levels
                    // from the new plus. Example: maxLevel 60 with 10 levels from the old plus and
                    // 15 from the new gives AddLevel 50, shown as Lv60 ➡ Lv65.
                    int AddLevel = MaxLevel - BeforeToAddLevel;

                    ConfrictInfoText.text =
                        "既に入手済みのシモベのため\n限界突破しました。\n\n" +
                        "限界突破回数: +" + MyAddShimobeResult.beforePlus + "<color=#00ffff>➡+" + MyAddShimobeResult.afterPlus + "</color>\n\n" +
                        "レベル上限: Lv" + (BeforeToAddLevel + AddLevel) + "<color=#00ffff>➡Lv" + (AfterToAddLevel + AddLevel) + "</color>";
                }
                else
                {
                    ItemMaster.ItemData ItemData = ItemMaster.GetItemMasterDataById(MyGachaResult.GotConfrictMaxItem.id);

                    // A master lookup whose itemId is 0 is treated as not found, and the text is
                    // left unchanged.
                    if (ItemData.itemId != 0)
                    {
                        ConfrictMaxInfoText.text =
                            "このシモベは限界突破回数の上限に達したため\nこれ以上限界突破出来ません。\n" +
                            "<color=#00ffff>" + ItemData.itemName + "</color>を<color=#00ffff>" + MyGachaResult.GotConfrictMaxItem.value + "</color>個入手しました。";
                    }

                    // The overflow item icon loads with no callback; nothing waits on it.
                    SGUtils.LoadIcon(ConfrictMaxItemIcon, MyGachaResult.GotConfrictMaxItem.type, MyGachaResult.GotConfrictMaxItem.id, null);
                }
            }
        }

        // Accessories are recorded as obtained again once the item is shown.
        if (MyGachaResult.messageType == Types.ITEMTYPE_ACCESSORY)
        {
            UserAccessoryData.Instance.GotAccessory(MyGachaResult.itemId, false);
        }

        NewIcon.SetActive(IsNew);

        // OnShowItemComplete fires only after the info panels, NEW badge and accessory record are
        // set.
        if(OnOnShowItemCompleteDelegate != null)
        {
            OnOnShowItemCompleteDelegate();
        }
    }

    /// <summary>
    /// アイコン押した
    /// </summary>
    public void OnPressIcon()
    {
        // Taps on the chest icon are forwarded only while GachaEffect allows chest icon presses.
        if (GachaEffect.Instance.GetIsEnableChestIcon())
        {
            OnPressDetail(); 
        }
    }

    /// <summary>
    /// 詳細押した
    /// </summary>
    public void OnPressDetail()
    {
        if (MyGachaResult.messageType == Types.ITEMTYPE_SHIMOBE)
        {
            // Builds fresh data from the item id alone, so the detail view shows the base shimobe
            // rather than a user-owned copy.
            ShimobeData ShimobeDataTemp = new ShimobeData();

            ShimobeDataTemp.Init(MyGachaResult.itemId);

            ShimobeDetailScene.Show(ShimobeDataTemp, null, ShimobeDetailScene.ShowType.PickupShimobe, false);
        }
        else if (MyGachaResult.messageType == Types.ITEMTYPE_ACCESSORY)
        {
            // Accessories likewise open on initial data for the item id; other item types use the
            // generic item info popup.
            UserAccessoryData.UserAccessory UserAccessoryTemp = UserAccessoryData.Instance.GetInitialUserAccessory(MyGachaResult.itemId);

            AccessoryDetailScene.Show(UserAccessoryTemp, null, AccessoryDetailScene.ShowType.PickupAccessory, false);
        }
        else
        {
            ItemInfoUnit.ShowItemInfo(MyGachaResult.messageType, MyGachaResult.itemId, false, Vector3.zero, true, true);
        }
    }

    /// <summary>
    /// スキットボタン押す
    /// </summary>
    public void Skip()
    {
        // Cancels every tween on this chest, including delayed ones not yet started, then snaps it
        // to full size in its grid slot.
        LeanTween.cancel(gameObject);
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = TargetPosition;

        // Hides every label and panel that Initialize or OnCompleteOpened may have turned on, so
        // Complete can lay out the final icon state.
        ShimobeRarityStepImageSwitcher.gameObject.SetActive(false);
        OtherRarityStepImageSwitcher.gameObject.SetActive(false);
        RareStarsUnit.gameObject.SetActive(false);
        GotItemIconRareStarsUnit.gameObject.SetActive(false);
        ItemName.gameObject.SetActive(false);
        NewIcon.SetActive(false);
        ConfrictInfo.SetActive(false);
        ConfrictMaxInfo.SetActive(false);
        GotFeverPointInfo.gameObject.SetActive(false);
        GotItem.gameObject.SetActive(false);

        GachaChestAnimator.Stop();

        DrawParticles.SetActive(false);
        DrawParticlesL.SetActive(false);

        // Skip has no IsComplete check, so calling it again repeats the whole end state.
        Complete();
    }
}

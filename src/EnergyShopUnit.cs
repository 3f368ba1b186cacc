/*
 * Renders one row of the energy shop inside an infinite scroll list, filled from the
 * EnergyShopItem.energyShopItem entry at the row's index, and lets the player get energy either by
 * paying gems or items or by watching an ad. UpdateItem shows either the paid button or the ad
 * button. For ad rows it reads the last ad-recovery time from BigPrefs, and while the cooldown
 * runs it sets IsShowRecoverTime and RecoverDate so that Update redraws a countdown each frame
 * until the ad button comes back. Each image load raises the row's pending count and OnLoaded
 * lowers it, so the parent scroll learns when the row is ready. Purchases go through a confirm
 * dialog and ConsumeItem and end in OnEnergyHealComplete; ad views end in OnShownUnityAds, which
 * saves a new timestamp and starts the cooldown.
 */
using UnityEngine;

public class EnergyShopUnit : InfiniteScrollBaseItem
{
    [SerializeField]
    private UnityEngine.UI.Text titleText;
    [SerializeField]
    private UnityEngine.UI.Text priceText;
    [SerializeField]
    private UnityEngine.UI.Text descriptionText;
    [SerializeField]
    private TextureLoader energyIcon;
    [SerializeField]
    private TextureLoader priceIcon;
    [SerializeField]
    private GameObject saleIcon;
    [SerializeField]
    private SGButton button;
    [SerializeField]
    private SGButtonEx buttonForMovie;
    [SerializeField]
    private GameObject buttonForMovieDisabled;
    [SerializeField]
    private UnityEngine.UI.Text buttonForMovieDisabledText;//宣伝終了後のバッファ中表示するテキスト

    private bool IsShowRecoverTime;//バッファ中か否かのフラグ
    /// <summary>
    /// Held in seconds since the epoch, since it is compared with GetEpochMills() / 1000 and built
    /// from the stored seconds value.
    /// </summary>
    private long RecoverDate;//バッファ終了時のタイムスタンプ

    public override void UpdateItem(InfiniteScroll parent, int count)
    {
        // Kept so the button callbacks and UpdateUnit read the same shop entry as the one drawn
        // here.
        index = count;
        // The parent's DecWaitInitializeCount becomes this row's initialized callback, so the
        // parent is told once this row's own loads are done.
        this.OnInitializedDelegate = parent.DecWaitInitializeCount;

        titleText.text = EnergyShopItem.energyShopItem[count].itemName;
        descriptionText.text = EnergyShopItem.energyShopItem[count].description;
        saleIcon.SetActive(EnergyShopItem.energyShopItem[count].sale);

        // One pending count per LoadImage call, each released in OnLoaded.
        IncWaitInitializeCount();
        energyIcon.LoadImage(
            URLs.GetItemMiddleURL(ItemMaster.GetEnergyItem().itemId),
            OnLoaded
        );

        IsShowRecoverTime = false;
        // Any price type other than MOVIE is drawn as a paid purchase.
        if (EnergyShopItem.energyShopItem[count].priceType != (int)SugorokuConstants.PRICES.MOVIE)//通常課金の場合
        {
            button.gameObject.SetActive(true);
            buttonForMovie.gameObject.SetActive(false);
            buttonForMovieDisabled.gameObject.SetActive(false);

            // Plain number as a fallback for price types that are neither gem nor item; the two
            // branches below overwrite it.
            priceText.text = EnergyShopItem.energyShopItem[count].price + "";

            if (EnergyShopItem.energyShopItem[count].priceType == Types.ITEMTYPE_GEM)
            {
                /// アイコンを差し替え
                IncWaitInitializeCount();
                priceText.text = SGUtils.GetPriceString(Types.ITEMTYPE_GEM, EnergyShopItem.energyShopItem[count].price, 0);
                priceIcon.LoadImage(
                    URLs.GetItemSmallURL(ItemMaster.GetGemItem().itemId),
                    OnLoaded
                );
            }
            else if (EnergyShopItem.energyShopItem[count].priceType == Types.ITEMTYPE_ITEM)
            {
                /// アイコンを差し替え
                IncWaitInitializeCount();
                priceText.text = SGUtils.GetPriceString(Types.ITEMTYPE_ITEM, EnergyShopItem.energyShopItem[count].price, EnergyShopItem.energyShopItem[count].itemId, true, 999);
                priceIcon.LoadImage(
                    URLs.GetItemSmallURL(ItemMaster.GetEnergyPortionId()),
                    OnLoaded
                );
            }

        }
        else//宣伝視聴の場合
        {
            button.gameObject.SetActive(false);

            // The value is stored as epoch seconds in text form. If it is missing or empty,
            // movieTime stays 0 and the cooldown counts as long over. Text that is not a number
            // makes long.Parse throw.
            string movieTimeString = BigPrefs.GetString(PlayerPrefsKey.LAST_RECOVER_BY_MOVIE_TIME, string.Empty);
            long movieTime = 0;
            if (!string.IsNullOrEmpty(movieTimeString))
                movieTime = long.Parse(movieTimeString);

            int energyItemId = EnergyShopItem.energyShopItem[count].itemId;//宣伝視聴による回復は1=1分 2=2分3=3分のみ
            // The cooldown is energyItemId minutes, compared in milliseconds. Example: itemId 2
            // gives 120000 ms. If the ad was watched at 1000 s and the time is now 1100000 ms,
            // then 1100000 - 1000000 = 100000, which is not above 120000, so the disabled button
            // shows and RecoverDate becomes 1120.
            if (APIBase.GetEpochMills() - movieTime * 1000 > energyItemId * 60 * 1000)
            {
                buttonForMovie.gameObject.SetActive(true);
                buttonForMovieDisabled.gameObject.SetActive(false);
            }
            else
            {
                IsShowRecoverTime = true;
                // End of the cooldown in seconds, on the same scale as the stored timestamp.
                RecoverDate = movieTime + energyItemId * 60;
                buttonForMovie.gameObject.SetActive(false);
                buttonForMovieDisabled.gameObject.SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, but only does work while a cooldown is shown.
        RedrawLeftTime();
    }

    void RedrawLeftTime()
    {
        if (IsShowRecoverTime)
        {
            // Compares in seconds. Once RecoverDate is reached, the buttons swap back and the flag
            // is cleared, so later frames do nothing.
            if (APIBase.GetEpochMills() / 1000 < RecoverDate)
            {
                buttonForMovieDisabledText.text = SGUtils.GetLeftTimeString(RecoverDate, true);
            }
            else
            {
                buttonForMovie.gameObject.SetActive(true);
                buttonForMovieDisabled.gameObject.SetActive(false);
                IsShowRecoverTime = false;
            }
        }
    }

    private void OnLoaded(bool success, UnityEngine.Object obj)//読み込み完了後に呼び出されるメソッド
    {
        // Ignores success, so a failed load still releases its pending count and does not stall
        // the parent's wait.
        DecWaitInitializeCount();
    }

    public void OnPressButton()
    {
        QueryDialog.Show(SystemSettings.Words.Descriptions.ENERGY_SHOP_CONFIRM, delegate(bool iPositive)
        {
            if (iPositive)
            {
                // Energy is added locally only when the price check passes; Disabler blocks input
                // until OnEnergyHealComplete hides it.
                if (SGUtils.GetIsEnoughPrice(EnergyShopItem.energyShopItem[index].priceType, EnergyShopItem.energyShopItem[index].price, EnergyShopItem.energyShopItem[index].itemId))
                {
                    Disabler.Instance.Show();
                    MyStatus.status.AddEnergy(EnergyShopItem.energyShopItem[index].energy);
                }

                // Charges the entry's price type and amount and reports the result to
                // OnEnergyHealComplete.
                MyStatus.status.ConsumeItem(EnergyShopItem.energyShopItem[index].priceType, EnergyShopItem.energyShopItem[index].price, true, OnEnergyHealComplete, EnergyShopItem.energyShopItem[index].itemId);
            }
        }, true, true, false, false, true);
    }

    public void OnPressButtonForMovie()
    {
        // The result comes back in OnShownUnityAds.
        UnityAdsManager.ShowAds(OnShownUnityAds);
    }

    void OnShownUnityAds(bool iIsSuccess)
    {
        // A failed ad view changes nothing: no energy is given and the stored timestamp stays as
        // it was.
        if (iIsSuccess)
        {
            MyStatus.status.AddEnergy(EnergyShopItem.energyShopItem[index].energy);

            SoundManager.Instance.PlaySe("SE04");
            MainScene.Instance.UpdateEnergy();
            HeaderAndFooter.Instance.Header.Initialize();

            // Saves the current time in seconds, which UpdateItem reads when the row is redrawn.
            BigPrefs.SetString(PlayerPrefsKey.LAST_RECOVER_BY_MOVIE_TIME, (APIBase.GetEpochMills() / 1000).ToString());
            BigPrefs.Save();
            // Reads back the value just saved, so the cooldown here uses the same number
            // UpdateItem will later parse.
            string movieTimeString = BigPrefs.GetString(PlayerPrefsKey.LAST_RECOVER_BY_MOVIE_TIME, string.Empty);
            long movieTime = 0;
            if (!string.IsNullOrEmpty(movieTimeString))
                movieTime = long.Parse(movieTimeString);

            int energyItemId = EnergyShopItem.energyShopItem[index].itemId;
            IsShowRecoverTime = true;
            // Same cooldown formula as in UpdateItem, which starts the countdown in this row at
            // once.
            RecoverDate = movieTime + energyItemId * 60;
            buttonForMovie.gameObject.SetActive(false);
            buttonForMovieDisabled.gameObject.SetActive(true);

            MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.ENERGY_SHOP_COMPLETE, delegate
            {
                // Runs after the player closes the completion dialog.
                DialogManager.Instance.DialogBroadCast();
            },true);
        }
    }

    void OnEnergyHealComplete(bool iSuccess)
    {
        // Hidden whatever the result, ending the input block started in OnPressButton.
        Disabler.Instance.Hide();
        if (iSuccess)
        {
            // Asks the scene to refresh its units after a successful purchase.
            EnergyShopScene.Instance.UpdateUnit();

            // Analytics events are sent only for gem and item prices, named with the energy amount
            // bought.
            if (EnergyShopItem.energyShopItem[index].priceType == Types.ITEMTYPE_GEM)
            {
                IGAWorks.Retention("buyenergy_" + EnergyShopItem.energyShopItem[index].energy);
                FabricManager.Retention("buyenergy", new System.Collections.Generic.Dictionary<string, object>() 
                {
                    {"energy", EnergyShopItem.energyShopItem[index].energy.ToString()},
                });
            }
            else if (EnergyShopItem.energyShopItem[index].priceType == Types.ITEMTYPE_ITEM)
            {
                IGAWorks.Retention("useenergyportion_" + EnergyShopItem.energyShopItem[index].energy);
                FabricManager.Retention("useenergyportion", new System.Collections.Generic.Dictionary<string, object>() 
				{
				    {"energy", EnergyShopItem.energyShopItem[index].energy.ToString()},
				});
            }

            SoundManager.Instance.PlaySe("SE04");
            MainScene.Instance.UpdateEnergy();
            HeaderAndFooter.Instance.Header.Initialize();

            MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.ENERGY_SHOP_COMPLETE, delegate
            {
                DialogManager.Instance.DialogBroadCast();
            },true);
        }
    }

    /// <summary>
    /// Refreshes only the price label, for gem and item prices; other price types keep their
    /// current text.
    /// </summary>
    public void UpdateUnit()
    {
        if (EnergyShopItem.energyShopItem[index].priceType == Types.ITEMTYPE_GEM)
        {
            priceText.text = SGUtils.GetPriceString(Types.ITEMTYPE_GEM, EnergyShopItem.energyShopItem[index].price, 0);
        }
        else if (EnergyShopItem.energyShopItem[index].priceType == Types.ITEMTYPE_ITEM)
        {
            priceText.text = SGUtils.GetPriceString(Types.ITEMTYPE_ITEM, EnergyShopItem.energyShopItem[index].price, EnergyShopItem.energyShopItem[index].itemId, true, 99);
        }
    }
}

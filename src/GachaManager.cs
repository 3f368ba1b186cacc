/*
 * Performs one gacha draw against the server and applies its results. TurnGacha checks the price
 * of the chosen entry and either calls the draw API or opens a purchase dialog. On success,
 * APIEventHandler checks the items and adds bonus items, results and level-over fragments to the
 * user's status. It then updates fever points and saves mission and user data. The chain continues
 * through OnSavedUserData, OnSaveAccessoryData, an APIGemSpend call for limited gachas,
 * CompleteGacha and OnPlayedConsumeEffectForGacha, which fires the caller's callback. These
 * asynchronous steps share the singleton's fields, so calling TurnGacha again overwrites them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaManager : APIBase.IAPIBaseEventHandler
{
    /* プロパティ */
    public static readonly GachaManager Instance = new GachaManager();

    public delegate void OnTurnedGacha();
    private OnTurnedGacha OnTurnedGachaDelegate;

    /// <summary>
    /// The position in MyGachaData of the entry being drawn; the later callbacks read it.
    /// </summary>
    private int PlayedTurnIndex;
    private List<GachaList.Gacha> MyGachaData;
    private bool IsFeverMode;
    /// <summary>
    /// Reset on each TurnGacha; set when a result is a new accessory.
    /// </summary>
    private bool IsGotAccessory = false;

    public void TurnGacha(List<GachaList.Gacha> iGachaData, int turnIndex = 0, bool iIsFeverMode = false, OnTurnedGacha iOnTurnedGacha = null)
    {
        NetLog.Log.d("GachaManager.TurnGacha...", turnIndex);
        bool IsEnoughPrice = false;
        MyGachaData = iGachaData;
        IsFeverMode = iIsFeverMode;
        OnTurnedGachaDelegate = iOnTurnedGacha;
        IsGotAccessory = false;

        PlayedTurnIndex = turnIndex;
        int coinOrGemDepth = 0;
        // A limited-count entry passes depth 1 to the price check.
        if (MyGachaData[turnIndex].limitedNum > 0)
        {
            coinOrGemDepth = 1; // 1なら、MyStatus.status.data.game_data.freeCoinsやMyStatus.status.data.game_data.freeGemsが参照される。
        }
        IsEnoughPrice = SGUtils.GetIsEnoughPrice(MyGachaData[turnIndex].type, MyGachaData[turnIndex].price, MyGachaData[turnIndex].itemId, coinOrGemDepth);

        if (IsEnoughPrice)
        {
            // With groupId 5, itemId 2 and price 300, this gives "gacha_5_2_300", which is passed
            // to both retention calls.
            String gachaId = "gacha_" + MyGachaData[turnIndex].groupId + "_" + MyGachaData[turnIndex].itemId + "_" + MyGachaData[turnIndex].price;
            var appData = new Dictionary<string, object>();
            appData.Add("id", gachaId);

            IGAWorks.Retention(gachaId);
            FabricManager.Retention("gacha", appData);

            // Input stays blocked; in this class it is unblocked only when an API call fails.
            Disabler.Instance.Show(false, true);

            // CompleteGacha reads this to choose the consume effect.
            MyStatus.status.ConsumeItemTypeForGacha = MyGachaData[turnIndex].type;
            GachaList.turnGachaData = MyGachaData[turnIndex];

            APIGachaDraw.Exec(this, MyGachaData[turnIndex], IsFeverMode);
        }
        else
        {
            //払えるお金が無い場合の処理
            ItemPurchaseConfirmDialog.Show(MyGachaData[turnIndex].type, MyGachaData[turnIndex].itemId, 0, 0, null);
        }
    }
    #region APIBase.IAPIBaseEventHandler

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        if (iSuccess)
        {
            // Three senders are handled here: the draw, the gem balance and the gem spend.
            if (iSender is APIGachaDraw)
            {
                // マスター不在のアイテムが出現した場合はエラー
                for (int i = 0; i < GachaResultData.DrawResponse.resultItems.Length; i++)
                {
                    // If any result is missing from the master data, processing stops before
                    // anything is added, and closing the dialog returns to the title scene.
                    if (!SGUtils.GetIsExitItem(
                        GachaResultData.DrawResponse.resultItems[i].messageType,
                        GachaResultData.DrawResponse.resultItems[i].itemId))
                    {
                        NetLog.Log.e("マスター不在のアイテムが出現したので引き直します",
                           GachaResultData.DrawResponse.resultItems[i].messageType,
                           GachaResultData.DrawResponse.resultItems[i].itemId);
                        MessageReceiveDialog.Show("エラーが発生しました。", OnCloseGachaCryticalErrorDialog);
                        return;
                    }
                }

                UserFreeData.freeData.gachaDraw = true;

                APIGachaDraw.RetryCount = 0;
                // The result list is cleared so it holds only this draw's results.
                GachaResultData.gachaResultList.Clear();

                // ガチャオマケ処理。引いたガチャからオマケアイテム集合を取得する
                for (int i = 0; i < GachaList.GachaResponse.gachaList.Length; i++)
                {
                    // Finds the drawn gacha by id and adds its bonus items; the break stops at the
                    // first match.
                    if (GachaList.GachaResponse.gachaList[i].gachaId == APIGachaDraw.DrawedGacha.gachaId)
                    {
                        if (GachaList.GachaResponse.gachaList[i].bonusItems.Length > 0)
                        {
                            for (int j = 0; j < GachaList.GachaResponse.gachaList[i].bonusItems.Length; j++)
                            {
                                MyStatus.status.AddItem(
                                    new Reward(GachaList.GachaResponse.gachaList[i].bonusItems[j]));
                            }
                        }
                        break;
                    }
                }

                // ガチャで得たシモべをユーザーデータに登録していく
                int GotSumFeverPoint = 0;   //このガチャを引いて得たフィーバーポイント
                for (int i = 0; i < GachaResultData.DrawResponse.resultItems.Length; i++)
                {
                    // AddItem returns a result per item, which may be null; each is appended in
                    // response order, nulls included.
                    ShimobeData.AddShimobeResult addShimobeResult = MyStatus.status.AddItem(new Reward(GachaResultData.DrawResponse.resultItems[i]));
                    GachaResultData.gachaResultList.Add(addShimobeResult);

                    GotSumFeverPoint += GachaResultData.DrawResponse.resultItems[i].feverPoint;   //フィーバーポイントをカウントアップ

                    //上限オーバ済みならコンフクリクトマテリアル(かけら)をGetする
                    if (addShimobeResult != null && addShimobeResult.isPlusLevelOver)
                    {
                        int conficItemId = 0;
                        int conficItemNum = 0;

                        //ガチャの種類に応じて獲得するかけらを選定する
                        switch (APIGachaDraw.DrawedGacha.type)
                        {
                            case 2://GEMガチャ
                                conficItemId = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_ID;
                                // The fragment count comes from a per-type list indexed by rarity
                                // minus 1, so rarity 1 reads element 0. A type other than 1, 2, 3
                                // or 11 leaves the id and count at 0, but the reward is still
                                // created and added.
                                conficItemNum = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_NUM_LIST[ShimobeMaster.GetShimobeDataById(GachaResultData.DrawResponse.resultItems[i].itemId).rarity - 1];
                                break;
                            case 1://コインガチャ
                                conficItemId = SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_ID;
                                conficItemNum = SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_NUM_LIST[ShimobeMaster.GetShimobeDataById(GachaResultData.DrawResponse.resultItems[i].itemId).rarity - 1];
                                break;
                            case 3://チケットガチャ
                                conficItemId = SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_ID;
                                conficItemNum = SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_NUM_LIST[ShimobeMaster.GetShimobeDataById(GachaResultData.DrawResponse.resultItems[i].itemId).rarity - 1];
                                break;
                            case 11://フレンドポイントガチャ
                                conficItemId = SystemSettings.Parameters.FRIENDPOINT_GACHA_CONFICT_ITEM_ID;
                                conficItemNum = SystemSettings.Parameters.FRIENDPOINT_GACHA_CONFICT_ITEM_NUM_LIST[ShimobeMaster.GetShimobeDataById(GachaResultData.DrawResponse.resultItems[i].itemId).rarity - 1];
                                break;
                        }

                        //アイテムデータを作成してGetする
                        Reward rewardItem = new Reward(3, conficItemId, conficItemNum);    // 3:アイテム
                        // Stored on the result item so the fragment can be shown with it.
                        GachaResultData.DrawResponse.resultItems[i].GotConfrictMaxItem = rewardItem;
                        MyStatus.status.AddItem(rewardItem);
                    }

                    // アクセサリーを手に入れたらアクセサリーを再取得するためのフラグを立てる
                    if (GachaResultData.DrawResponse.resultItems[i].messageType == 10)    // 10:新規アクセサリー
                    {
                        IsGotAccessory = true;
                    }
                }

                // フィーバータイムなら得たポイントを0に、そうでないのなら得たポイントを加算する
                if (!IsFeverMode)
                {
                    MyStatus.status.AddFeverPoint(MyGachaData[PlayedTurnIndex].groupId,
                        MyGachaData[PlayedTurnIndex].currentFeverPoint + GotSumFeverPoint);
                }
                else
                {
                    MyStatus.status.AddFeverPoint(MyGachaData[PlayedTurnIndex].groupId, 0);
                }

                // ガチャリストのフィーバーポイント表示を加算する
                if (!IsFeverMode)
                {
                    GachaList.AddCurrentFeverPoint(MyGachaData[PlayedTurnIndex].groupId, MyGachaData[PlayedTurnIndex].currentFeverPoint + GotSumFeverPoint);
                }
                else
                {
                    GachaList.AddCurrentFeverPoint(MyGachaData[PlayedTurnIndex].groupId, 0);
                }

                // ミッションデータを保存する
                UserMissionData.Instance.SaveMissionData(iOnSaveComplete: null,
                                                            iFrom: "CompleteGacha");

                Disabler.Instance.Show(false, true);
                MyStatus.status.UpdateFreeData();
                // OnSavedUserData continues the chain without checking its success flag.
                APIUserSave.Exec("Loader.APIEventHandler(GachaTurn)", this, OnSavedUserData, false);
            }
            else if (iSender is APIGemBalance)
            {
                MyStatus.status.freeGem = APIGemBalance.freeGem;
                MyStatus.status.paidGem = APIGemBalance.paidGem;
            }
            else if (iSender is APIGemSpend)
            {
                // A successful gem spend finishes the limited-gacha path.
                CompleteGacha();
            }
        }
        else
        {
            // A failure from any sender only unblocks input; the caller's callback is not fired.
            Disabler.Instance.Hide();
        }
    }
    #endregion

    private void OnCloseGachaCryticalErrorDialog()
    {
        Loader.Instance.SceneLoad("Title", 0.5f, 0.5f);
    }

    private void OnSavedUserData(bool iSuccess)
    {
        if (IsGotAccessory)
        {
            Disabler.Instance.Show(false, true);
            UserAccessoryData.Instance.SaveAccessoryData(OnSaveAccessoryData);
        }
        else
        {
            OnSaveAccessoryData();
        }
    }

    private void OnSaveAccessoryData()
    {
        Disabler.Instance.Show(false, true);

        // For a limited entry, the remaining count is lowered locally and the gem spend is sent.
        // Its success returns through APIEventHandler to CompleteGacha.
        if (MyGachaData[PlayedTurnIndex].limitedNum > 0)
        {
            // 回数限定ガチャは残り回数を減らしてジェムを消費する
            MyGachaData[PlayedTurnIndex].remainingNum--;
            APIGemSpend.Exec(this, 1, MyGachaData[PlayedTurnIndex].price);
        }
        else
        {
            CompleteGacha();
        }
    }

    private void CompleteGacha()
    {
        Disabler.Instance.Show(false, true);
        NetLog.Log.d("GachaManager.CompleteGacha", MyStatus.status.ConsumeItemTypeForGacha);

        // Types 3 and 11 share the item effect. For any other type no effect plays, so
        // OnPlayedConsumeEffectForGacha does not run.
        switch (MyStatus.status.ConsumeItemTypeForGacha)
        {
            case 1:
                HeaderAndFooter.Instance.PlayUseCoinEffect(OnPlayedConsumeEffectForGacha);
                break;
            case 2:
                HeaderAndFooter.Instance.PlayUseGemEffect(OnPlayedConsumeEffectForGacha);
                break;
            case 3:		// チケット
                HeaderAndFooter.Instance.PlayUseItemEffect(OnPlayedConsumeEffectForGacha);
                break;
            case 11:    //フレンドポイント
                HeaderAndFooter.Instance.PlayUseItemEffect(OnPlayedConsumeEffectForGacha);
                break;
        }

        // 所持通貨表示更新
        HeaderAndFooter.Instance.Header.Initialize();
    }

    private void OnPlayedConsumeEffectForGacha()
    {
        NetLog.Log.d("GachaManager.OnPlayedConsumeEffectForGacha");

        // The tab id comes from the first entry, while the type and gachaId come from the drawn
        // entry.
        int tabId = MyGachaData[0].tabId;
        UserMissionData.Instance.DrawGacha(MyGachaData[PlayedTurnIndex].type, MyGachaData[PlayedTurnIndex].gachaId, tabId, true);

        if (OnTurnedGachaDelegate != null)
        {
            OnTurnedGachaDelegate();
        }
    }
}

/*
 * Shows one accessory's details in a scene built from a prefab: name, rarity, icon, match-bonus
 * frame, level, experience gauge and the state of the power-up and unequip buttons. Show creates
 * the instance and stores the accessory, show type and close delegate on it. PreInitialize fills
 * the fixed parts once, and RedrawParams refreshes the changing ones, again from Active. Icon
 * loads raise a wait count that OnLoaded lowers, and the InitializedForAwake flag picks which
 * counter. Selling and unequipping each run as a chain of dialog, save and completion callbacks
 * that end by closing the scene or redrawing it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// アクセサリーの詳細
public class AccessoryDetailScene : BaseScene
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened detail scene.
    /// </summary>
    public static AccessoryDetailScene Instance;

    public enum ShowType
    {
        MyAccessory = 0,
        PickupAccessory = 1,
    }

    /// <summary>
    /// Signature of the optional callback that OnHidden runs when this scene is hidden.
    /// </summary>
    public delegate void OnHiddenAccessoryDetailScene();

    [SerializeField] private Text AccessoryName;
    [SerializeField] private TextureLoader AttachAccessory;
    [SerializeField] private RareStarsUnit RareStarsUnit;
    [SerializeField] private Text CommonInfoMessage;

    /// @brief 属性のボーナスがつくフレーム
    [SerializeField] private GameObject TypeBonusUnit;

    /// @brief 属性のボーナスがつくフレーム
    [SerializeField] private Text TypeBonusParamMessage;

    /// @brief 属性のボーナスがつくフレーム
    [SerializeField] private Text TupeBonusFeatureMessage;

    [SerializeField] private Text LevelText;
    [SerializeField] private NumberGauge ExpGauge;
    [SerializeField] private SGButtonEx SellButton;
    [SerializeField] private SGButtonEx PowerupButton;
    [SerializeField] private SGButtonEx RemoveEquipButton;

    /// <summary>
    /// Shows the match target: loaded as a texture when matchType is 1, or given a sprite from one
    /// of the two arrays below when matchType is 2 or 3.
    /// </summary>
    [SerializeField] private TextureLoader AttachMatchTypeIcon;
    /// <summary>
    /// Indexed directly by masterData.matchId when matchType is 2, so matchId must be a valid index
    /// into this array.
    /// </summary>
    [SerializeField] private Sprite[] MatchShimobeTypeSprites;
    /// <summary>
    /// Indexed directly by masterData.matchId when matchType is 3, so matchId must be a valid index
    /// here.
    /// </summary>
    [SerializeField] private Sprite[] MatchCharacterSprites;

    /// 自身のデータ
    private UserAccessoryData.UserAccessory MyAccessoryData;
    /// 表示タイプ
    private ShowType MyShowType;

    /// 閉じたときのデリゲート
    private OnHiddenAccessoryDetailScene OnHiddenAccessoryDetailSceneDelegate;
    /// 初期化したか
    private bool InitializedForAwake;

    /// 装備していたデータ
    private AccessoryMaster.EQUIPED_DATA EquipedData;

    public void Awake()
    {
        Instance = this;
    }

    public override void Initialize() { }

    /// 表示する
    /// @param iAccessoryData 表示するアクセサリーデータ
    /// @param iOnHiddenAccessoryDetailScene 閉じたときのデリゲート
    /// @param iShowType 表示する状態
    /// @param iIsDeleteAllScene 全てのシーンを剥がすか
    public static void Show(UserAccessoryData.UserAccessory iAccessoryData, OnHiddenAccessoryDetailScene iOnHiddenAccessoryDetailScene, ShowType iShowType, bool iIsDeleteAllScene = false)
    {
        // The data, show type and close delegate are stored on the new instance before BaseShow,
        // so they are in place whenever PreInitialize, Active or RedrawParams read them.
        string path_prefab = "AccessoryDetailScene";
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + path_prefab)) as GameObject;
        AccessoryDetailScene scene = go.GetComponent<AccessoryDetailScene>();
        scene.MyAccessoryData = iAccessoryData;
        scene.MyShowType = iShowType;
        scene.OnHiddenAccessoryDetailSceneDelegate = iOnHiddenAccessoryDetailScene;
        go.GetComponent<BaseScene>().BaseShow(path_prefab, iIsDeleteAllScene);
    }

    /// @brief 画面を開く前に下準備をする
    public override void PreInitialize()
    {
        NetLog.Log.d(SceneName + ".PreInitialize");
        // InitializedForAwake stays true until Active clears it, so an icon load that completes
        // before then lowers the initialize counter rather than the active one.
        this.InitializedForAwake = true;

        // Without master data nothing is drawn, RedrawParams is not run and no wait count is
        // raised.
        if (this.MyAccessoryData.masterData == null)
        {
            return;
        }

        // アクセサリー名
        this.AccessoryName.text = SGUtils.GetName(10, this.MyAccessoryData.id);

        // レア度
        this.RareStarsUnit.Initialize(this.MyAccessoryData.masterData.rarity, -1);

        // アクセサリー画像
        {
            // Raised before the load starts; OnLoaded lowers it when the load reports back.
            this.IncWaitInitializeCount();
            SGUtils.LoadIcon(this.AttachAccessory, 10, this.MyAccessoryData.id, OnLoaded);
        }

        // ボーナスキャラ or 島部タイプ
        if (this.MyAccessoryData.masterData.matchType == 0)
        {
            // matchType 0 means no match bonus, so the frame is hidden; any other value shows it,
            // even one the switch below does not handle.
            this.TypeBonusUnit.SetActive(false);
        }
        else
        {
            this.TypeBonusUnit.SetActive(true);
        }

        // Case 1 loads the icon asynchronously and adds to the wait count; cases 2 and 3 set a
        // sprite at once and need no waiting. For example, matchType 2 with matchId 3 takes
        // MatchShimobeTypeSprites[3].
        switch (this.MyAccessoryData.masterData.matchType)
        {
            case 1:
                this.IncWaitInitializeCount();
                SGUtils.LoadIcon(this.AttachMatchTypeIcon, 8, this.MyAccessoryData.masterData.matchId, OnLoaded);
                break;

            case 2:
                this.AttachMatchTypeIcon.GetComponent<Image>().sprite = this.MatchShimobeTypeSprites[this.MyAccessoryData.masterData.matchId];
                break;

            case 3:
                this.AttachMatchTypeIcon.GetComponent<Image>().sprite = this.MatchCharacterSprites[this.MyAccessoryData.masterData.matchId];
                break;
        }

        // ボーナスの説明文
        this.TypeBonusParamMessage.text = AccessoryMaster.GetAccessoryTypebonusParameterMessage(this.MyAccessoryData.masterData);
        // Both bonus texts are set even when matchType is 0 and the frame is hidden.
        this.TupeBonusFeatureMessage.text = AccessoryMaster.GetAccessoryTypebonusFeatureMessage(this.MyAccessoryData.masterData);

        this.RedrawParams();
    }

    // イベント処理 ============================================================
    /// 隠されたときのイベント
    public override void OnHidden()
    {
        // The delegate is optional; when it is null nothing runs on hide.
        if (this.OnHiddenAccessoryDetailSceneDelegate != null)
        {
            this.OnHiddenAccessoryDetailSceneDelegate();
        }
    }

    /// 各データのロード完了を受けるデリゲート
    private void OnLoaded(bool success, Object obj)
    {
        // Active clears InitializedForAwake, so a load that finishes after that lowers the
        // active-phase counter instead.
        if (this.InitializedForAwake)
        {
            this.DecWaitInitializeCount();
        }
        else
        {
            this.DecWaitInitializeCountForActive();
        }
    }

    /// @brief 画面を開く
    public override void Active()
    {
        // Cleared before redrawing so any later load callback goes to the active-phase counter.
        this.InitializedForAwake = false;
        this.RedrawParams();
    }

    // 内容 ====================================================================
    /// @brief 各パラメータを再描画する
    private void RedrawParams()
    {
        // 共通情報
        string message = AccessoryMaster.GetAccessoryCommonMessage(this.MyAccessoryData.masterData, this.MyAccessoryData.level, true, this.MyAccessoryData.insId);
        this.CommonInfoMessage.text = message;

        // レベル
        this.LevelText.text = SystemSettings.Words.LEVEL + " " + this.MyAccessoryData.level + "/" + this.MyAccessoryData.maxLevel.ToString();

        // The level line reads as the LEVEL word followed by, for example, 5/10 for level 5 and
        // maxLevel 10. The suffix is added when plus is positive but shows plusLevel: with
        // plusLevel 2 it appends a yellow (+2).
        if (this.MyAccessoryData.plus > 0)
        {
            this.LevelText.text += " <color=#ffff00>(+" + this.MyAccessoryData.plusLevel + ")</color>";
        }

        // 経験値
        if (this.MyAccessoryData.IsMaxLevel() == false)
        {
            this.ExpGauge.SetIsMax(false);

            // The gauge fill is the share of the current step already earned: with nextExp 100 and
            // leftExp 30, per is (100 - 30) / 100 = 0.7, and 30 is passed as the remaining amount.
            long leftExp = AccessoryRankMasterData.GetLeftExp(this.MyAccessoryData.masterData.rarity, this.MyAccessoryData.exp);
            long nextExp = AccessoryRankMasterData.GetNextExp(this.MyAccessoryData.masterData.rarity, this.MyAccessoryData.exp);
            float per = (float)(nextExp - leftExp) / (float)nextExp;
            this.ExpGauge.InitializeByPerLong(per, leftExp, string.Empty);
        }
        else
        {
            // At max level the gauge switches to its max display and no experience is read.
            this.ExpGauge.SetIsMax(true);
        }

        // 強化ボタン
        if (this.MyAccessoryData.IsMaxLevel() == false || this.MyAccessoryData.IsMaxPlus() == false)
        {
            // Enabled only for the player's own accessory and when this scene is not stacked on
            // another instance of itself; with two detail scenes open the count is 2 and the
            // button stays off.
            int sceneCount = SceneManager.Instance.GetSceneCountBySceneName(SceneName);
            this.PowerupButton.SetEnabled((this.MyShowType == ShowType.MyAccessory && sceneCount <= 1));
        }
        else
        {
            // Both level and plus are at max, so there is nothing left to power up.
            this.PowerupButton.SetEnabled(false);
        }

        // 装備から外すボタン
        bool isEquiped = AccessoryMaster.GetIsEquiped(this.MyAccessoryData.insId);
        // Follows the live equip state for this instance id.
        this.RemoveEquipButton.SetEnabled(isEquiped);
    }

    /// 強化画面へ
    public void OnClickReinforceButton()
    {
        // The reinforce scene gets the same accessory object; its close callback below is empty.
        AccessoryReinforceScene.Show(this.MyAccessoryData, this.OnHiddedAccessoryReinforceScene);
    }

    /// 強化シーンが閉じた際の処理
    private void OnHiddedAccessoryReinforceScene() { }

    /// @brief 売却ボタン
    public void OnClickSellButton()
    {
        string message = "アクセサリー\n" + this.MyAccessoryData.masterData.name + "を\n" + this.MyAccessoryData.sellPrice + SystemSettings.Words.COIN + "\nで売却しますか？";
        QueryDialog.Show(message, this.OnCloseSellAccessoriesQueryDialog, true, false, false, false, false, "売却する", "閉じる");
    }

    /// 売却確認ダイアログが閉じる処理
    private void OnCloseSellAccessoriesQueryDialog(bool iPositive)
    {
        // The negative choice changes nothing.
        if (iPositive)
        {
            // 売却実行
            Disabler.Instance.Show();
            // The Disabler shown above stays up through the reward, header refresh and save, and
            // is hidden in OnSavedUserAccessories. The coins are added and UpdateFreeData run
            // before APIUserSave.Exec, and only its callback deletes the accessory.
            MyStatus.status.AddItem(new Reward(1, 0, this.MyAccessoryData.sellPrice));
            HeaderAndFooter.Instance.Header.Initialize();

            MyStatus.status.UpdateFreeData();
            APIUserSave.Exec("AccessoryScene.OnCloseSellAccessoriesQueryDialog", null, this.OnSavedFreeDataForSellAccessory);
        }
    }

    /// フリーデータのセーブ完了を受けるデリゲート
    private void OnSavedFreeDataForSellAccessory(bool iSuccess)
    {
        // The delete is given OnSavedUserAccessories, which continues the sale chain.
        UserAccessoryData.Instance.DeleteAccessory(this.MyAccessoryData.insId, true, this.OnSavedUserAccessories);
    }

    /// @brief セーブ完了
    private void OnSavedUserAccessories()
    {
        string message = "アクセサリー\n" + this.MyAccessoryData.masterData.name + "を\n" + this.MyAccessoryData.sellPrice + SystemSettings.Words.COIN + "\nで売却しました。";
        MessageReceiveDialog.Show(message, this.OnCloseSoledAccessoryDialog, true, false, false);
        // The mission record takes a list, so the sold accessory is wrapped in a one-item list.
        List<UserAccessoryData.UserAccessory> list = new List<UserAccessoryData.UserAccessory>();
        list.Add(this.MyAccessoryData);
        UserMissionData.Instance.SoledAccessory(list, true);
        Disabler.Instance.Hide();
    }

    /// @brief ダイアログが閉じ終わった後の再初期化処理
    private void OnCloseSoledAccessoryDialog()
    {
        // Raises the shared IsReinforced flag before leaving, as OnCloseRemoveEquipAccessoryDialog
        // also does.
        UserAccessoryData.IsReinforced = true;

        // 閉じる
        this.OnPressBack();
    }

    /// @brief 外すボタン
    public void OnClickRemoveEquipButton()
    {
        // Looked up when the button is pressed; RedrawParams enables the button only while
        // GetIsEquiped is true. Stored in a field so the confirm and completion callbacks use the
        // same owner record.
        this.EquipedData = AccessoryMaster.GetEquipedData(this.MyAccessoryData.insId);
        string message = this.EquipedData.CharacterName + "\nが装備しているアクセサリー\n" + this.MyAccessoryData.masterData.name + "を外しますか？";
        QueryDialog.Show(message, this.OnCloseRemoveEquipAccessoryQueryDialog, true, false, false, false, false, "外す", "閉じる");
    }

    // アクセサリーを外す確認ダイアログが閉じた
    private void OnCloseRemoveEquipAccessoryQueryDialog(bool iPositive)
    {
        if (iPositive)
        {
            // IsCharacter picks which kind of owner is changed; -1L as the instance id empties
            // slot PosIndex.
            if (this.EquipedData.IsCharacter)
            {
                MyStatus.status.EquipAccessoryToCharacter(EquipedData.Id, this.EquipedData.PosIndex, -1L);
            }
            else
            {
                MyStatus.status.EquipAccessoryToShimobe(EquipedData.Id, this.EquipedData.PosIndex, -1L);
            }

            Disabler.Instance.Show();
            MyStatus.status.UpdateFreeData();
            APIUserSave.Exec("AccessoryDetailScene.OnCloseRemoveEquipAccessoryQueryDialog", null, this.OnSavedFreeDataForRemoveAccessory);

            // Set after the save is started, flagging for the reinforce scene that equipment
            // changed.
            AccessoryReinforceScene.IsChangeEquiped = true;
        }
    }

    // フリーデータのセーブ完了を受ける
    private void OnSavedFreeDataForRemoveAccessory(bool iSuccess)
    {
        // The Disabler is hidden before the message is shown.
        Disabler.Instance.Hide();

        string message = this.EquipedData.CharacterName + "\nが装備していたアクセサリー\n" + this.MyAccessoryData.masterData.name + "を外しました。";
        MessageReceiveDialog.Show(message, OnCloseRemoveEquipAccessoryDialog, true, false, false);
    }

    // アクセサリーを外す完了通知ダイアログが閉じた
    private void OnCloseRemoveEquipAccessoryDialog()
    {
        UserAccessoryData.IsReinforced = true;

        // 再描画
        this.RedrawParams();
        // RedrawParams already sets this from GetIsEquiped; it is set false again explicitly.
        this.RemoveEquipButton.SetEnabled(false);
    }
}

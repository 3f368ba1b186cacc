/*
 * Lets the player equip accessories into the slots of one character or one shimobe, with a
 * scrolling, filtered and sorted list of owned accessories beside the slots. Show stores the
 * target kind and Id. PreInitialize draws the target header, initializes each slot from MyStatus
 * and builds the list, counting pending slot, icon and list work with a wait count; Active repeats
 * the slot and list work against the active-phase count. Presses from slots and list rows go
 * through SelectAccessory, which uses the single SelectedAccessoryUnit to pick, swap or unequip
 * and writes changes through EquipAccessory. Hiding the scene saves free data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// @brief アクセサリーの装備選択画面
public class AccessoryEquipScene : BaseScene
{
    /// <summary>
    /// Assigned in Awake, so it points to the most recently awakened equip scene.
    /// </summary>
    public static AccessoryEquipScene Instance;

    [SerializeField] private GameObject AccessoryNameUnitForCharacter;
    [SerializeField] private GameObject AccessoryNameUnitForShimobe;

    /// @brief キャラアイコン
    [SerializeField] private TextureLoader AttachCharacter;
    /// @brief キャラ名
    [SerializeField] private Text CharacterName;

    /// @brief 島部名
    [SerializeField] private Text ShimobeName;
    [SerializeField] private ImageSwitcher ShimobeNameBase;
    /// @brief 島部アイコン
    [SerializeField] private TextureLoader AttachShimobe;

    /// @brief レア度
    [SerializeField] private RareStarsUnit RareStarsUnit;

    /// @brief 共通情報
    [SerializeField] private Text CommonInfoMessage;

    /// <summary>
    /// Indexed by Id for a character target, so Id must be a valid index here and in
    /// CHARACTER_NAME.
    /// </summary>
    [SerializeField] private Sprite[] MatchCharacterSprites;

    /// @brief アクセサリー枠たち
    [SerializeField] private AccessoryUnit[] AccessoryUnits;

    [SerializeField] private InfiniteScroll infiniteScroll;

    [SerializeField] private ItemControllerLimited itemController;

    [SerializeField] private SGButtonEx sortButton;

    // 装備する対象キャラのデータ
    private AccessoryMaster.CharacterType MyCharacterType;
    /// <summary>
    /// Character index for a character target, shimobe id otherwise; used both to look up slot
    /// contents and to equip.
    /// </summary>
    private int Id;

    // 装備する対象島部のデータ
    private ShimobeData MyShimobeData;

    // Awakeで初期化したか
    private bool InitializedForAwake;

    //所持するアクセサリーデータ
    private List<UserAccessoryData.UserAccessory> AccessoryDatas;
    //個々のアクセサリーでここには元になるデータを入れない。データが変わるので。
    private AccessoryUnit SelectedAccessoryUnit;

    public void Awake()
    {
        Instance = this;
    }

    public override void Initialize() { }

    /// @param iCharacterType
    /// @param iId 装備するキャラのデータ
    /// @param iShimobeData 装備する島部のデータ
    /// @param iIsDeleteAllScene 全てのシーンを剥がすか
    public static void Show(
        AccessoryMaster.CharacterType iCharacterType, int iId,
        ShimobeData iShimobeData = null, bool iIsDeleteAllScene = false )
    {
        // iShimobeData defaults to null but is dereferenced in PreInitialize for any non-character
        // target, so it must be passed then.
        string path_prefab = "AccessoryEquipScene";
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + path_prefab)) as GameObject;
       AccessoryEquipScene scene = go.GetComponent<AccessoryEquipScene>();

        scene.MyCharacterType = iCharacterType;
        scene.Id = iId;
        scene.MyShimobeData = iShimobeData;

        go.GetComponent<BaseScene>().BaseShow(path_prefab, iIsDeleteAllScene);
    }

    /// @brief 画面を開く前に下準備をする
    public override void PreInitialize()
    {
        NetLog.Log.d(SceneName + ".PreInitialize");
        // True until Active clears it; slot and icon callbacks use it to pick between the
        // initialize count and the active-phase count.
        this.InitializedForAwake = true;

        UserAccessoryData.Instance.ResetSelectAll();

        // 対象のキャラか島部の情報を配置する
        if (this.MyCharacterType == AccessoryMaster.CharacterType.Character)
        {
            this.AccessoryNameUnitForCharacter.SetActive(true);
            this.AccessoryNameUnitForShimobe.SetActive(false);

            this.AttachCharacter.GetComponent<Image>().sprite = this.MatchCharacterSprites[Id];
            this.CharacterName.text = SystemSettings.Words.CHARACTER_NAME[Id];
        }
        else
        {
            this.AccessoryNameUnitForCharacter.SetActive(false);
            this.AccessoryNameUnitForShimobe.SetActive(true);

            this.ShimobeName.text = this.MyShimobeData.Name;
            this.ShimobeNameBase.ChangeImage(this.MyShimobeData.ShimobeType);

            // レア度
            this.RareStarsUnit.Initialize(this.MyShimobeData.Rarity, this.MyShimobeData.DappiCount);

            // アイコン
            this.IncWaitInitializeCount();
            // Paired with the raise just above; OnLoadedShimobeIcon lowers the count when the
            // small texture load reports back.
            this.AttachShimobe.LoadImage(URLs.GetShimobeTextureURL(this.MyShimobeData.ResourceName, URLs.TEXTURE_SIZE.small), this.OnLoadedShimobeIcon, null);
        }

        // RedrawAccessoryUnits only raises the count, one per slot, and the matching lowers come
        // from the OnInitializedAccessoryUnit callback each slot receives in
        // RedrawAccessoryCommonInfoMessage, so these two calls keep this order.
        this.RedrawAccessoryUnits();
        this.RedrawAccessoryCommonInfoMessage();
        this.RedrawSortButtonText();

        // Raised for the list; OnInitialized lowers it when the scroll finishes initializing, or
        // at once when the list is empty.
        IncWaitInitializeCount();
        RedrawAccessoryList(OnInitialized);
    }

    // 所持するアクセサリーデータのリストを作成する
    private void InitializeList()
    {
        // A new list on each call, so any reference obtained earlier through GetAccessoryDatas
        // stops tracking the current list.
        AccessoryDatas = new List<UserAccessoryData.UserAccessory>();
        for (int index = 0; index < UserAccessoryData.userAccessories.Count; index++)
        {
            UserAccessoryData.UserAccessory userAccessoryData = UserAccessoryData.userAccessories[index];

            // filter[0] works as show-all: when true every accessory is kept. Otherwise filter is
            // indexed by the accessory's limitType, so with filter[2] true only accessories of
            // limitType 2 are kept, and limitType must be a valid index into filter.
            if (UserFreeData.freeData.aSortData.filter[0])
            {
                AccessoryDatas.Add(userAccessoryData);
            }
            else
            {
                bool isTarget = (UserFreeData.freeData.aSortData.filter[0]) || (UserFreeData.freeData.aSortData.filter[userAccessoryData.masterData.limitType] == true);
                if (isTarget)
                {
                    AccessoryDatas.Add(userAccessoryData);
                }
            }
        }
    }

    // 島部データ読み込み完了を受ける
    private void OnLoadedShimobeIcon(bool success, Object obj)
    {
        this.DecWaitInitializeCount();
    }

    //アクセサリーの一覧を表示
    private void RedrawAccessoryList(InfiniteScroll.OnInitialized iOnInitialized)
    {
        //情報の初期化
        InitializeList();
        //ソートを実行
        SGUtils.SortAccessoryListByUserSettings(AccessoryDatas);

        //クリアしてから新規に表示する
        infiniteScroll.Clear();

        // With no accessories the scroll is left cleared and the callback is run directly, so a
        // caller waiting on it still gets its count lowered.
        if (AccessoryDatas.Count > 0)
        {
            // The row count is based on the filtered list, rounded up
            // per line. For example, 7 items with 3 per line gives (7 - 1) / 3 + 1 = 3.
            itemController.SetMax((AccessoryDatas.Count - 1) / AccessoryLineUnit.ITEM_COUNT + 1);

            infiniteScroll.Initialize(iOnInitialized);
            // Returns the scroll content to its start position after the rebuild.
            infiniteScroll.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        else
        {
            if (iOnInitialized != null)
            {
                iOnInitialized();
            }
        }
    }

    public override void OnHidden()
    {
        // Each close saves the free data through APIUserSave, including equip changes made here;
        // the Disabler stays up until onReviewDelegate hides it.
        MyStatus.status.UpdateFreeData();

        Disabler.Instance.Show();
        APIUserSave.Exec("AccessoryEquipScene.OnHidden", null, this.onReviewDelegate);
    }

    /// フリーデータなどのセーブ
    private void onReviewDelegate(bool iSuccess)
    {
        Disabler.Instance.Hide();
    }

    private void OnInitialized()
    {
        // Lowers the count raised for the list in PreInitialize.
        this.DecWaitInitializeCount();
    }

    // アクセサリーユニットの初期化完了を受ける
    private void OnInitializedAccessoryUnit()
    {
        // Each slot's initialize callback lands here; the flag sends it to the counter that was
        // raised for it in RedrawAccessoryUnits.
        if (this.InitializedForAwake)
        {
            this.DecWaitInitializeCount();
        }
        else
        {
            this.DecWaitInitializeCountForActive();
        }
    }

    //アクセサリーのリストを外部へ取得
    public List<UserAccessoryData.UserAccessory> GetAccessoryDatas()
    {
        // Returns the list instance itself, not a copy; the next list redraw replaces it with a
        // new list.
        return AccessoryDatas;
    }

    // アクセサリーアイコンの読み込み完了を受ける
    void OnLoaded(bool success, Object obj)
    {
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
        // Cleared first so the slot callbacks started below lower the active-phase count.
        this.InitializedForAwake = false;

        // Unlike PreInitialize, the header and sort label are not redrawn here.
        this.RedrawAccessoryUnits();
        this.RedrawAccessoryCommonInfoMessage();

        // Paired with OnInitializedAccessoryListForActive, which the list redraw calls when it is
        // done.
        IncWaitInitializeCountForActive();
        RedrawAccessoryList(OnInitializedAccessoryListForActive);
    }

    private void OnInitializedAccessoryListForActive()
    {
        DecWaitInitializeCountForActive();
    }

    // アクセサリーユニットを配置する
    private void RedrawAccessoryUnits()
    {
        // Raises one wait count per slot without touching the slots; each is lowered by that
        // slot's OnInitializedAccessoryUnit callback.
        for (int index = 0; index < AccessoryUnits.Length; index++)
        {
            if (this.InitializedForAwake)
            {
                this.IncWaitInitializeCount();
            }
            else
            {
                this.IncWaitInitializeCountForActive();
            }
        }
    }

    // アクセサリーの共通情報を配置する
    private void RedrawAccessoryCommonInfoMessage()
    {
        for (int index = 0; index < AccessoryUnits.Length; index++)
        {
            // For each slot index, the instance id in that position is read from MyStatus and
            // resolved to accessory data, which the slot unit is initialized with.
            if (this.MyCharacterType == AccessoryMaster.CharacterType.Character)
            {
                long instanceId = MyStatus.status.GetAccessoryInstanceIdByCharacterIdAndPosIndex(this.Id, index);
                UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(instanceId);

                this.AccessoryUnits[index].InitializeForEquipCharacter(index, userAccessory, OnPressAccessoryUnit, OnLongPressAccessoryUnit, this.OnInitializedAccessoryUnit);
                // The common message depends on the whole target, not the slot, so it is rewritten
                // on each pass and the last write stands. Character targets build it from
                // UserFreeData.freeData.accessories[Id]; shimobe targets build it from the
                // instance ids MyStatus holds for the shimobe.
                this.CommonInfoMessage.text = AccessoryMaster.GetAccessoryCommonMessageWithMatchBonus(UserFreeData.freeData.accessories[this.Id], this.MyCharacterType, this.Id);
            }
            else
            {
                long instanceId = MyStatus.status.GetAccessoryInstanceIdByShimobeIdAndPosIndex(this.Id, index);
                UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(instanceId);

                this.AccessoryUnits[index].InitializeForEquipShimobe(index, userAccessory, this.MyShimobeData, this.OnPressAccessoryUnit, OnLongPressAccessoryUnit, this.OnInitializedAccessoryUnit);

                // 共通情報
                this.CommonInfoMessage.text = AccessoryMaster.GetAccessoryCommonMessageWithMatchBonus(MyStatus.status.GetAccessoryInstanceIdsByShimobeId(this.Id), this.MyCharacterType, this.Id);
            }
        }
    }

    private int CalcGrowthParam(int min, float add, int level)
    {
        // Grows linearly from min at level 1 and truncates toward zero: min 10, add 2.5, level 4
        // gives 10 + 7.5 = 17.5, returned as 17.
        return (int)(min + add * (level - 1));
    }

    // アクセサリーユニットを押した
    private void OnPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        SelectAccessory(iAccessoryUnit);
    }

    /// アクセサリーユニットを押し続けた
    public void OnLongPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        // An empty slot has no data, so a long press on it opens nothing.
        if (iAccessoryUnit.GetAccessoryData() != null)
        {
            AccessoryDetailScene.Show(iAccessoryUnit.GetAccessoryData(), this.OnHiddenAccessoryDetailScene, AccessoryDetailScene.ShowType.MyAccessory);
        }
    }

    // リスト側のアクセサリーユニットを押した
    public void OnPressAccessoryList(AccessoryUnit iAccessoryUnit)
    {
        SelectAccessory(iAccessoryUnit);
    }

    // リスト側のアクセサリーユニットを押し続けた
    public void OnLongPressAccessoryList(AccessoryUnit iAccessoryUnit)
    {
        if (iAccessoryUnit.GetAccessoryData() != null)
        {
            AccessoryDetailScene.Show(iAccessoryUnit.GetAccessoryData(), this.OnHiddenAccessoryDetailScene, AccessoryDetailScene.ShowType.MyAccessory);
        }
    }

    /// 詳細画面閉じた
    private void OnHiddenAccessoryDetailScene()
    {
    }

    /// アクセサリー選択
    private void SelectAccessory(AccessoryUnit iAccessoryUnit)
    {
        //一つ選択している
        if (SelectedAccessoryUnit != null)
        {
            //同じリストからの受け渡し
            if (SelectedAccessoryUnit.GetShowType() == iAccessoryUnit.GetShowType())
            {
                //選択を解除
                SelectedAccessoryUnit.ResetSelect(false);

                //違うアクセサリーを押したなら選択状態に切り替え
                if (iAccessoryUnit != SelectedAccessoryUnit)
                {
                    // A show type of 0 marks a list row and any other value a slot. Same side,
                    // different unit: the previous unit was just deselected, and the pressed one
                    // becomes the selection.
                    iAccessoryUnit.ResetSelect (true);
                    SelectedAccessoryUnit = iAccessoryUnit;
                    ShowAccessoryInfo(iAccessoryUnit);
                }
                //アクセサリーを装備からはずす場合
                else if (SelectedAccessoryUnit.GetAccessoryData() != null && SelectedAccessoryUnit.GetShowType() != 0)
                {
                    //対象のキャラの装備を開放する
                    EquipAccessory(iAccessoryUnit.GetIndex(), -1L);

                    //装備状態を解除
                    //リストからはずす
                    this.ResetEquipToFalseByInstanceId(SelectedAccessoryUnit.GetAccessoryInsId());

                    //このアクセサリー枠から除く
                    SelectedAccessoryUnit.ResetEquip(false);
                    // Unequip path, a slot holding data pressed twice: after EquipAccessory with
                    // -1L empties that position, the list row for the instance loses its equipped
                    // mark. The instance id is read for that lookup before the slot data is
                    // cleared here.
                    SelectedAccessoryUnit.InitializeAccessoryData(null);

                    SelectedAccessoryUnit = null;
                    //キャラの共通情報を更新
                    RedrawAccessoryCommonInfoMessage();

                    ShowAccessoryInfo(iAccessoryUnit);
                }
                else
                {
                    // Pressing the same list row again, or the same empty slot, just drops the
                    // selection; the deselect above already cleared its mark.
                    SelectedAccessoryUnit = null;
                }

            }
            //違うリストからの受け渡し
            else
            {
                //リストのものをキャラに装備する
                if (SelectedAccessoryUnit.GetShowType() == 0)
                {
                    // A list row was selected, then a slot pressed: the accessory now in that slot
                    // loses its list mark first, then the selected one is equipped at the slot's
                    // index and copied into the slot.
                    this.ResetEquipToFalseByInstanceId(iAccessoryUnit.GetAccessoryInsId());
                    EquipAccessory(iAccessoryUnit.GetIndex(), SelectedAccessoryUnit.GetAccessoryInsId());

                    iAccessoryUnit.InitializeAccessoryData(SelectedAccessoryUnit.GetAccessoryData());

                    SelectedAccessoryUnit.ResetSelect(false);
                    // The list row stays, now marked as equipped.
                    SelectedAccessoryUnit.ResetEquip(true);
                    SelectedAccessoryUnit = null;
                }
                //キャラのものをリストの一覧と交換する
                else
                {
                    // 交換先のチェックはずす
                    this.ResetEquipToFalseByInstanceId(SelectedAccessoryUnit.GetAccessoryInsId());
                    // 交換先のチェックつける
                    EquipAccessory(SelectedAccessoryUnit.GetIndex(), iAccessoryUnit.GetAccessoryInsId());

                    // 装備枠のデータを一覧のにする
                    SelectedAccessoryUnit.InitializeAccessoryData(iAccessoryUnit.GetAccessoryData());
                    // A slot was selected, then a list row pressed: by here the slot's old
                    // accessory has lost its list mark, and the row's accessory has been equipped
                    // at the selected slot's index and copied into the slot.
                    SelectedAccessoryUnit.ResetSelect(false);

                    // 一覧のデータをアクセサリー枠のにする
                    iAccessoryUnit.ResetEquip(true);

                    //選択を解除
                    SelectedAccessoryUnit = null;
                }

                //キャラの共通情報を更新
                RedrawAccessoryCommonInfoMessage();
            }
        }
        else
        {
            // Nothing was selected: the pressed unit, slot or row, becomes the selection, and its
            // info is shown when it holds data.
            iAccessoryUnit.ResetSelect(true);
            SelectedAccessoryUnit = iAccessoryUnit;

            ShowAccessoryInfo(iAccessoryUnit);
        }
    }

    /// アクセサリー情報表示
    private void ShowAccessoryInfo(AccessoryUnit iAccessoryUnit)
    {
        // Empty slots have no data, so nothing is shown for them.
        if (iAccessoryUnit.GetAccessoryData() != null)
        {
            ItemInfoUnit.ShowItemInfo(10, iAccessoryUnit.GetAccessoryData().id, false, Vector3.zero, false, true);
        }
    }

    // 選択を解除して本当に良いか
    private void OnCloseEquipQueryDialog(bool iPositive)
    {
        // A positive answer chains into a second confirmation; a negative one drops the selection.
        if (iPositive)
        {
            // ラストレア破壊確認ダイアログ
            QueryDialog.Show(SystemSettings.Parameters.BREAKACCESSORY_MESSAGE, OnCloseBreakAccessoryQueryDialog, true, false, false, true, false, "破壊する", "閉じる");
        }
        else
        {
            SelectedAccessoryUnit.ResetSelect(false);
            SelectedAccessoryUnit = null;
        }
    }

    private void OnCloseBreakAccessoryQueryDialog(bool iPositive)
    {
        if (iPositive)
        {
            // The Disabler stays up until OnSavedUserAccessories runs after the delete is saved.
            Disabler.Instance.Show();
            // アクセサリー削除
            UserAccessoryData.Instance.DeleteAccessory(this.SelectedAccessoryUnit.GetAccessoryData().insId, true, this.OnSavedUserAccessories);
            // The instance id was read for the delete just above, before this clears the unit's
            // data.
            SelectedAccessoryUnit.InitializeAccessoryData(null);
        }

        // The selection is dropped whichever answer was given.
        this.SelectedAccessoryUnit.ResetSelect(false);
        this.SelectedAccessoryUnit = null;
    }

    private void OnSavedUserAccessories()
    {
        // The list is rebuilt without a callback, so no wait count is touched.
        Disabler.Instance.Hide();

        // 再初期化
        RedrawAccessoryList(null);
    }

    // リミットブレイクするボタンを押した
    private void OnClickEquipReleaseSafetyButton(int iPrice)
    {
        Disabler.Instance.Show();
        // Reads SelectedAccessoryUnit's data, so a selection that holds an accessory must exist
        // when this runs; the amount consumed is SystemSettings.Parameters.RETRY_PRICE.
        MyStatus.status.ConsumeItem(2, SystemSettings.Parameters.RETRY_PRICE, true, this.OnSuccessEquipReleaseSafety, 0, true, null, 0);
        // Reports the eject with the rarity in the IGAWorks event name, and with the id and rarity
        // as Fabric parameters.
        IGAWorks.Retention("accessoryeject_" + this.SelectedAccessoryUnit.GetAccessoryData().masterData.rarity);

        string eventName = "accessoryeject";

        var eventParam = new System.Collections.Generic.Dictionary<string, object>();
        eventParam.Add("id",this.SelectedAccessoryUnit.GetAccessoryData().masterData.Id);
        eventParam.Add("rare",this.SelectedAccessoryUnit.GetAccessoryData().masterData.rarity);
        FabricManager.Retention(eventName,eventParam);
    }

    private void OnSuccessEquipReleaseSafety(bool iSuccess)
    {
        // On success the list row loses its mark and the unit is emptied; in every case its
        // equipped mark is reset and the selection cleared.
        if (iSuccess)
        {
            //リストからはずす
            this.ResetEquipToFalseByInstanceId(SelectedAccessoryUnit.GetAccessoryInsId());

            SelectedAccessoryUnit.InitializeAccessoryData(null);
        }

        SelectedAccessoryUnit.ResetEquip(false);
        SelectedAccessoryUnit = null;
    }

    // アクセサリーを装備する
    void EquipAccessory(int iPosIndex, long iInstanceId)
    {
        // -1L as iInstanceId empties slot iPosIndex, as the unequip path uses it.
        if (MyCharacterType == AccessoryMaster.CharacterType.Character)
        {
            MyStatus.status.EquipAccessoryToCharacter(Id, iPosIndex, iInstanceId);
        }
        else
        {
            MyStatus.status.EquipAccessoryToShimobe(Id, iPosIndex, iInstanceId);
        }
    }

    // インスタンスIDに対応する装備しているかどうかの出力を分ける
    private void ResetEquipToFalseByInstanceId(long iInstanceId)
    {
        // Looks only in list rows, not slots; when no loaded row shows the instance, nothing
        // changes.
        AccessoryUnit accessoryUnit = this.GetAccessoryUnitAtListByInstanceId(iInstanceId);
        if (accessoryUnit != null)
        {
            accessoryUnit.ResetEquip(false);
            accessoryUnit.ResetSelect(false);
        }
    }

    // インスタンスIDに対応する装備しているかどうかの出力を分ける
    private AccessoryUnit GetAccessoryUnitAtEquipByInstanceId(long iInstanceId)
    {
        // Returns the first slot holding this instance, or null.
        for (int index = 0; index < this.AccessoryUnits.Length; index++)
        {
            if (this.AccessoryUnits[index].GetAccessoryData().insId == iInstanceId)
            {
                return this.AccessoryUnits[index];
            }
        }

        return null;
    }

    // インスタンスIDに対応する装備しているかどうかの出力を分ける
    private AccessoryUnit GetAccessoryUnitAtListByInstanceId(long iInstanceId)
    {
        // Asks each line in the scroll's item list and returns the first unit a line reports for
        // the instance, or null.
        for (int index = 0; index < this.infiniteScroll.m_itemList.Count; index++)
        {
            AccessoryLineUnitForEquip line = this.infiniteScroll.m_itemList[index].GetComponent<AccessoryLineUnitForEquip>();
            AccessoryUnit accessoryUnit = line.GetAccessoryUnitByInstanceId(iInstanceId);
            if (accessoryUnit != null)
            {
                return accessoryUnit;
            }
        }

        return null;
    }



    /// ソートボタンを押した ボタンから呼び出される
    public void OnClickSortButton()
    {
        AccessorySortDialog.Show(this.OnCloseSortDialog);
    }

    /// 選択済みアクセサリーのフレームを全て更新する
    private void RedrawAllAccessoriesEquipFrame()
    {
    }

    private void OnCloseSortDialog()
    {
        // Sort and filter settings are read from UserFreeData when the label and the list are
        // redrawn.
        this.RedrawSortButtonText();

        RedrawAccessoryList(null);
    }

    private void RedrawSortButtonText()
    {
        this.sortButton.SetButtonText(SGUtils.GetSortButtonLabel(null, UserFreeData.freeData.aSortData, false));
    }

    public void SetSelectedAccessoryData(AccessoryUnit iAccessoryUnit)
    {
        // Replaces the current selection without changing any unit's marks.
        SelectedAccessoryUnit = iAccessoryUnit;
    }

    public AccessoryMaster.CharacterType GetCharacterType()
    {
        return MyCharacterType;
    }

    /// <summary>
    /// Returns the character index or shimobe id given to Show.
    /// </summary>
    public int GetEquipedId()
    {
        return Id;
    }
}

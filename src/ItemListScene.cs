/*
 * Shows the player's owned items in a grid with five items per row, plus the shell and
 * friend-point totals. RedrawItemList gathers owned items in master order and sizes the infinite
 * scroll. PreInitialize raises the wait count for the scroll and for two icons, and each callback
 * lowers it. Pressing or clicking an item records it as shown. On hide, a save is sent if any new
 * item was marked, and the blocker is lifted in APIEventHandler when the save returns.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテムシーン
/// </summary>
public class ItemListScene : BaseScene, APIBase.IAPIBaseEventHandler
{
    public static ItemListScene Instance;
    // アイテムリストスクロール
    [SerializeField]
    private InfiniteScroll infiniteScroll;
    [SerializeField]
    private ItemControllerLimited itemController;
    // 無いというメッセージ表示
    [SerializeField]
    private Text noItemMessage;
    [SerializeField]
    private TextureLoader emptyShellIcon;
    [SerializeField]
    private Text emptyShellText;
    [SerializeField]
    private TextureLoader friendPointIcon;
    [SerializeField]
    private Text friendPointText;

    /// <summary>
    /// Starts false in Awake and stays true once any press or click adds a newly shown item; it
    /// controls whether OnHidden saves.
    /// </summary>
    private bool IsAddedShownId;

    // どのアイテムを表示しているかのデータ
    public List<MyStatus.ItemData> itemDataList = new List<MyStatus.ItemData>();



    public void Awake()
    {
		Instance = this;
		IsAddedShownId = false;
    }

    //----------------------------------------------------------------

    public static void Show(bool iIsDeleteAllScene = false, bool iIsSave = true)
    {
        string tPrefabName = "ItemListScene";
        GameObject tObject = Instantiate(Resources.Load("Prefabs/UI/Scene/" + tPrefabName)) as GameObject;
        ItemListScene tInfo = tObject.GetComponent<ItemListScene>();

        BaseScene tScene = tObject.GetComponent<BaseScene>();
        // 表示する
        tScene.BaseShow(tPrefabName, iIsDeleteAllScene);
    }

    // このシーンが開始準備に入ったときに呼ばれる
    public override void PreInitialize()
    {
        // デバッグログ
        NetLog.Log.d(SceneName + ".PreInitialize");
        // Matched by OnInitializedItemList, which RedrawItemList reaches either through the scroll
        // or directly when the list is empty.
        IncWaitInitializeCount();

        RedrawItemList(OnInitializedItemList);

        IncWaitInitializeCount();
        // Each of the two icon loads raises the count once, and each completes through
        // OnLoadedIcon.
        SGUtils.LoadPriceSmallIcon(emptyShellIcon, 9, OnLoadedIcon);
        emptyShellText.text = MyStatus.status.emptyShell.ToString();
        IncWaitInitializeCount();
        SGUtils.LoadPriceSmallIcon(friendPointIcon, 11, OnLoadedIcon);
        friendPointText.text = MyStatus.status.friendPoint.ToString();
    }

    private void RedrawItemList(InfiniteScroll.OnInitialized iOnInitialized)
    {
        // アイテム一覧順にデータを作成
        // マスターの並び順で、所持しているアイテムのデータを作成

        // アイテム数計算
        int tAllItemNum = ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM).Length;
        int tMyItemNum = MyStatus.status.itemDataList.Count;

        // The outer loop follows master order, so the list is sorted by the master, not by
        // ownership. The break keeps only the first owned entry with a matching id.
        for (int i = 0; i < tAllItemNum; i++)
        {
            for (int j = 0; j < tMyItemNum; j++)
            {
                if (ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM)[i].itemId == MyStatus.status.itemDataList[j].id)
                {
                    // Only id and num are copied into a new ItemData.
                    MyStatus.ItemData newItemData = new MyStatus.ItemData();
                    newItemData.id = MyStatus.status.itemDataList[j].id;
                    newItemData.num = MyStatus.status.itemDataList[j].num;

                    itemDataList.Add(newItemData);
                    break;
                }
            }
        }

        // インフィニットスクロールの行数、1行に5個
        int tItemCount = itemDataList.Count / 5;
        // 5で割った余りがあるなら＋１
        if (itemDataList.Count % 5 != 0)
        {
            tItemCount++;
        }
        itemController.SetMax(tItemCount);

        // インフィニットスクロールのバッファをクリア
        infiniteScroll.Clear();

        // インフィニッシュスクロールの初期化
        if (tItemCount > 0)
        {
            noItemMessage.text = string.Empty;
            infiniteScroll.Initialize(iOnInitialized);
        }
        else
        {
            // ないというメッセージを出す
            noItemMessage.text = SystemSettings.Words.Descriptions.ITEM_LIST_EMPTY;
            // Invoking the callback here keeps the wait count balanced when no rows exist.
            iOnInitialized.Invoke();
        }
    }

    private void OnLoadedIcon(bool success, UnityEngine.Object obj)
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

    /// <summary>
    /// 戻ってきたとき
    /// </summary>
    public override void Active()
    {
        RefreshItemCount();
    }

    /// <summary>
    /// ShowしたあとAddSceneした直後に１回呼ばれる
    /// </summary>
    public override void Initialize()
    {
        Scenario.Instance.PlayScenario("ItemList");
    }

    /// <summary>
    /// APIを使ってデータを送信している場合を考慮
    /// </summary>
    public override void OnHidden()
    {
        // Nothing is saved unless an item was newly marked as shown during this visit.
        if (IsAddedShownId)
        {
            MyStatus.status.UpdateFreeData();

            // The blocker stays up until APIEventHandler receives the APIUserSave result, success
            // or failure alike.
            Disabler.Instance.Show(false, true);
            APIUserSave.Exec("ItemListDialog.Hide", this);
        }

    }

    /// <summary>
    /// APIUserSaveを投げたあとのハンドラ 成功または失敗が返答され次第呼ばれる
    /// </summary>
    /// <param name="iSender">Sender.</param>
    /// <param name="iSuccess">If set to <c>true</c> success.</param>
    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        NetLog.Log.d("ItemListDialog.APIEventHandler...", iSender, iSuccess);

        if (iSender is APIUserSave)
        {
            Disabler.Instance.Hide();
        }
    }

    /// <summary>
    /// ボタンが押されたときのメソッド
    /// </summary>
    /// <param name="iSelectedTarget"></param>
    /// <param name="iItemData"></param>
    public void OnDownItem(ItemListScript iSelectedTarget, MyStatus.ItemData iItemData)
    {
        bool tIsAdded = MyStatus.status.AddShownItem(iItemData.id);
        // This is a sticky OR: a false result from AddShownItem never clears an earlier true.
        IsAddedShownId = (IsAddedShownId) ? true : tIsAdded;

        for (int i = 0; i < infiniteScroll.m_itemList.Count; i++)
        {
            // Every visible row is told about the pressed target with false; OnClickItem does the
            // same with true.
            infiniteScroll.m_itemList[i].gameObject.GetComponent<ItemLineUnit>().SetSelected(iSelectedTarget, false);
        }
    }

    /// <summary>
    /// 選択された時のメソッド
    /// </summary>
    /// <param name="iSelectedTarget"></param>
    /// <param name="iItemData"></param>
    public void OnClickItem(ItemListScript iSelectedTarget, MyStatus.ItemData iItemData)
    {
        bool tIsAdded = MyStatus.status.AddShownItem(iItemData.id);
        IsAddedShownId = (IsAddedShownId) ? true : tIsAdded;

        for (int i = 0; i < infiniteScroll.m_itemList.Count; i++)
        {
            infiniteScroll.m_itemList[i].gameObject.GetComponent<ItemLineUnit>().SetSelected(iSelectedTarget, true);
        }
    }

    /// <summary>
    /// アイテムを使ったときに、アイテムの個数表示を更新する処理
    /// </summary>
    public void RefreshItemCount()
    {
        // 表示中の各行の個数を更新
        for (int i = infiniteScroll.m_itemList.Count, j = 0; j < i; j++)
        {
            infiniteScroll.m_itemList[j].GetComponent<ItemLineUnit>().RefreshItemCount();
        }
    }
}

/*
 * Displays an experience-bonus event panel for one area: a banner texture loaded from the area id,
 * a fixed description, and a row of ShimobeUnitForEventInfo slots filled from the event's bonus
 * entries. A single counter tracks the banner load plus one initialization per slot, and the
 * registered callback fires when a decrement brings the count to zero or below.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// 経験値ボーナスイベントを表すボーナスユニット
/// </summary>
public class ExpBonusEventUnit : MonoBehaviour
{
    [SerializeField]
    private TextureLoader ExpBonusEventUnitAttachArea;	//イベントバナー表示オブジェ
    [SerializeField]
    private ShimobeUnitForEventInfo[] ShimobeUnits;	//しもべユニットオブジェ配列
    [SerializeField]
    private Text Info;

    public delegate void OnInitialized();
    private OnInitialized OnInitializedDelegate;	//初期化完了のコールバック登録用
    private int InitializeWaitCount = 0;


    // 初期化関連


    private void Awake()
    {

    }

    // Strageimageからバナー画像を取得する
    public void Initialize(int iAreaId, OnInitialized iOnInitialized)
    {
        NetLog.Log.d("ExpBonusEventUnit.Initialize...", iAreaId);
        OnInitializedDelegate = iOnInitialized;
        // For example, three slots give a count of 4, one for the banner and one for each slot.
        InitializeWaitCount = ShimobeUnits.Length + 1;    //内部オブジェ数、待ち値をセット、ロード開始時に+1

        string iURL = URLs.GetDungeonEventBannerTextureURL(iAreaId);
        ExpBonusEventUnitAttachArea.LoadImage(iURL, OnLoadedBanner);

        this.Info.text = SystemSettings.Words.Descriptions.EXPBONUSEVENT_INFO;


        // しもべユニットセット
        EventDataMaster.EXPBONUS_EVENT_DATA lExBonusDA = EventDataMaster.GetExpBonusEventDataByAreaId(iAreaId);
        if (lExBonusDA != null)
        {
            for (int i = 0; i < this.ShimobeUnits.Length; i++)
            {
                ShimobeUnitForEventInfo lShimobeUnit = this.ShimobeUnits[i];
                // Slots beyond the event's bonus list are still initialized with nulls, so each
                // slot reports back once and the count can reach zero.
                if (lExBonusDA.BonusShimobes.Length > i)
                {
                    ShimobeData lShimobeData = new ShimobeData();
                    // The ShimobeData is built only from the bonus entry's id; the other Init
                    // arguments are fixed.
                    lShimobeData.Init(lExBonusDA.BonusShimobes[i].id, 0, 0, 0, null);
                    this.ShimobeUnits[i].InitializeShimobeUnitForEventInfo(lShimobeData, lExBonusDA.BonusShimobes[i], OnInitializedShimobeUnit);
                }
                else
                {
                    this.ShimobeUnits[i].InitializeShimobeUnitForEventInfo(null, null, OnInitializedShimobeUnit);
                }
            }
        }
    }
    private void OnLoadedBanner(bool success, UnityEngine.Object obj)
    {
        DecWaitInitializeCount();
    }
    private void OnInitializedShimobeUnit()
    {
        DecWaitInitializeCount();
    }
    /// <summary>
    /// Banner and slot callbacks share this counter, so the order in which loads finish does not
    /// matter.
    /// </summary>
    private void DecWaitInitializeCount()
    {
        this.InitializeWaitCount--;
        if (this.InitializeWaitCount <= 0)
        {
            if (this.OnInitializedDelegate != null)
            {
                this.OnInitializedDelegate();
            }
        }
    }
}

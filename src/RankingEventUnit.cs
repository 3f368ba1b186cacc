/*
 * Panel for a ranking event area. It shows the banner, the player's rank and event points, the
 * booster status text and the row of RPBoostButtons, plus buttons to rewards, ranking and gacha.
 * Initialize stores the area data and starts the banner load, and calls the caller's delegate once
 * DecWaitInitializeCount brings the wait count to zero. Instance is set in Awake so that
 * RPBoostButton can reach this panel. While a booster runs, Update redraws the booster info every
 * frame so the remaining time counts down, and each redraw re-initializes every RPBoostButton.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RankingEventUnit : MonoBehaviour, APIBase.IAPIBaseEventHandler
{
    public delegate void OnInitialized();

    public static RankingEventUnit Instance;

    [SerializeField] TextureLoader RankingEventUnitAttachArea;
    [SerializeField] RPBoostButton[] RPBoostButtons;
    [SerializeField] GameObject GachaButton;
    [SerializeField] Text RankingText;
    [SerializeField] Text RankingInfo;
    [SerializeField] Text EventPointText;

    bool IsUsingRPBoost;
    private OnInitialized OnInitializedDelegate;
    private int InitializeWaitCount;
    private DungeonData.AREA_DATA MyAreaData;

    void Awake()
    {
        // The last panel to wake becomes the one reached through Instance.
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (IsUsingRPBoost)
        {
            RedrawRPBoostInfo(false);
        }
    }

    public void Initialize(int iAreaId, OnInitialized iOnInitialized)
    {
        IsUsingRPBoost = false;
        OnInitializedDelegate = iOnInitialized;
        MyAreaData = DungeonData.GetAreaDataByAreaId(iAreaId);

        // One pending load, the banner, released in OnLoadedBanner.
        InitializeWaitCount = 1;

        string area_banner_url = URLs.GetDungeonEventBannerTextureURL(iAreaId);
        RankingEventUnitAttachArea.LoadImage(area_banner_url, OnLoadedBanner);

        // A gachaGroupId of 0 means the area has no gacha, so the button is hidden.
        GachaButton.SetActive(MyAreaData.gachaGroupId != 0);

        // Text and booster buttons are drawn at once, without waiting for the banner.
        Redraw();
    }

    public void Redraw()
    {
        RedrawRPBoostInfo(false);
        RedrawRankingInfo(MyAreaData);
    }

    void OnLoadedBanner(bool success, UnityEngine.Object obj)
    {
        DecWaitInitializeCount();
    }


    public void RedrawRankingInfo(DungeonData.AREA_DATA iSelectedAreaData)
    {
        // A rank of 0 or below shows dashes in place of a number.
        if(EventRankingData.EventRankingResponse.selfInfo.rank > 0)
        {
            RankingText.text = (EventRankingData.EventRankingResponse.selfInfo.rank).ToString() + SystemSettings.Words.Descriptions.DUNGEONMAP_RANKING_1;
        }
        else
        {
            RankingText.text = "------" + SystemSettings.Words.Descriptions.DUNGEONMAP_RANKING_1;
        }

        // Points are looked up by the area's own id or its parent's, so sub-areas show their
        // parent event's points.
        long eventPoint = SGUtils.GetEventPointByAreaId(iSelectedAreaData.GetAreaOrParentAreaId());
        EventPointText.text = eventPoint + SystemSettings.Words.Descriptions.DUNGEONMAP_EP_1;
    }

    public void SetActive(bool iIsActive)
    {
        gameObject.SetActive(iIsActive);
    }

    public void RedrawRPBoostInfo(bool iIsForceRedraw)
    {
        DungeonManager.CURRENT_RPBOOSTER cur = MyStatus.status.DungeonManager.GetCurrentRPBoost();

        bool is_current_use;
        if (cur.LeftTime > 0)
        {
            is_current_use = true;
        }
        else
        {
            is_current_use = false;
        }

        if (is_current_use != IsUsingRPBoost || iIsForceRedraw)
        {
            IsUsingRPBoost = is_current_use;
        }

        if (cur.LeftTime > 0)
        {
            string message = SystemSettings.Words.Descriptions.DUNGEONMAP_BOOSTERMESSAGE;

            message = message.Replace("{EP}", ((int)cur.RPBooster.RATE).ToString());
            // LeftTime is in milliseconds. Adding 1000 before the integer division shows one
            // second more, so 1500 ms shows as 2 and 999 ms as 1, and the display never reads 0
            // while time is left.
            message = message.Replace("{EPLEFTTIME}", SGUtils.getTimeStringBySeconds((cur.LeftTime + 1000) / 1000));

            RankingInfo.text = message;

            // Keeps Update calling this each frame. When LeftTime reaches 0 the else branch clears
            // it and the per-frame redraws stop.
            IsUsingRPBoost = true;
        }
        else
        {
            RankingInfo.text = SystemSettings.Parameters.RPBOOSTERDATA.MESSAGE;
            IsUsingRPBoost = false;
        }

        // A button's position in the array is used as its booster Id.
        for (int i = 0; i < RPBoostButtons.Length; ++i)
        {
            RPBoostButtons[i].Initialize(i);
        }
    }

    void DecWaitInitializeCount()
    {
        --InitializeWaitCount;

        // Fires whenever the count is at or below zero; the delegate is not cleared afterwards.
        if (InitializeWaitCount <= 0 && OnInitializedDelegate != null)
        {
            OnInitializedDelegate.Invoke();
        }
    }

    public void OnClickRankingEventRewardButton()
    {
        NetLog.Log.d(new object[] { "RankingEventUnit.OnClickRankingEventRewardButton" });

        // The reward request is sent only while this area's event is current.
        if (DungeonData.GetIsCurrentEvent(MyAreaData.areaId, true))
        {
            Disabler.Instance.Show();
            if (MyAreaData != null)
            {
                APIEventReward.Exec(this, MyAreaData.GetAreaOrParentAreaId());
            }
        }
    }

    public void OnClickEventPointRewardButton()
    {
        if (DungeonData.GetIsCurrentEvent(MyAreaData.areaId, true))
        {
            if (MyAreaData != null)
            {
                PointRewardScene.Show(MyAreaData.GetAreaOrParentAreaId());
            }
        }
    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        // Unity's overloaded == makes a destroyed component equal null, so a reply that arrives
        // after the panel is gone only hides the blocker.
        if (this == null)
        {
            Disabler.Instance.Hide();
            return;
        }

        // Only the reward API reply is handled; after it, the blocker is hidden and the reward
        // scene opens.
        if (iSender is APIEventReward)
        {
            Disabler.Instance.Hide();

            RankingRewardScene.Show(0, false, MyAreaData.areaId);
        }
    }

    public void OnClickShowRankingButton()
    {
        if (DungeonData.GetIsCurrentEvent(MyAreaData.areaId, true))
        {
            EventRankingScene.Show(0, false);
        }
    }

    public void OnPressEventGachaButton()
    {
        if (MyAreaData.gachaGroupId != 0)
            GachaScene.Show(GachaScene.GachaType.shimobe, false);
    }
}

/*
 * Shows event point rewards for the current ranking area: a scrollable list of reward rows, the
 * area banner, the event points before and after simulation, and the time left. Show opens it only
 * when a ranking area exists; otherwise it calls the hidden callback at once and returns null.
 * PreInitialize holds two initialization waits, released when the scroll initializes and when the
 * banner loads, and scrolls toward the player's current points. Initialize then starts the get
 * animation on every row the scroll holds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PointRewardDialog : BaseDialog
{
    public static PointRewardDialog Instance;

    [SerializeField]
    private InfiniteScroll infiniteScroll;

    [SerializeField]
    private ItemControllerLimited itemController;

    [SerializeField]
    private TextureLoader AttachArea;

    [SerializeField]
    private Text EpText;

    [SerializeField]
    private Text MessageText;

    [SerializeField]
    private Text LeftTime;

    private bool IsExistLeftTime;
    private long EndDate;

    /// <summary>
    /// Created in Awake and emptied by Show each time the dialog opens.
    /// </summary>
    public List<int> ShownPointRewardUnitIndex { get; set; }

    public void Awake()
    {
        Instance = this;
        this.ShownPointRewardUnitIndex = new List<int>();
    }

    public static GameObject Show(int iAreaId, OnHiddenDelegate iOnHiddenDialog)
    {
        DungeonData.AREA_DATA area_data = DungeonData.GetCurrentRankingArea();
        if (area_data != null)
        {
            // The passed area id goes to DungeonManager, while PreInitialize reads the area from
            // GetCurrentRankingArea instead.
            DungeonManager.Instance.SetEventAreaId(iAreaId);
            GameObject new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/PointRewardDialog")) as GameObject;
            DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);
            new_dialog.GetComponent<PointRewardDialog>().onHiddenDelegate += iOnHiddenDialog;
            new_dialog.GetComponent<PointRewardDialog>().ShownPointRewardUnitIndex.Clear();
    
            return new_dialog;
        }
        // With no ranking area nothing is shown, so the caller still receives its hidden callback
        // directly.
        if (iOnHiddenDialog != null) iOnHiddenDialog();

        return null;
    }

    public override void PreInitialize()
    {
        DungeonData.AREA_DATA area_data = DungeonData.GetCurrentRankingArea();
        if (area_data != null)
        {
            IncWaitInitializeCount(2);

            PointRewardMaster.POINT_REWARD pointRewardData = PointRewardMaster.GetPointRewardByAreaId(area_data.areaId);
            // Rows hold five rewards each, rounded up. For 12 rewards, 12 / 5 = 2, plus 1 for the
            // remainder of 2, gives 3 rows; missing reward data gives 0 rows.
            int itemCount = pointRewardData != null ? pointRewardData.pointRewardData.Length / 5 : 0;
            if (pointRewardData != null && pointRewardData.pointRewardData.Length % 5 != 0) itemCount++;

            itemController.SetMax(itemCount);
            infiniteScroll.Initialize(OnInitializedInfiniteScroll);

            string url = URLs.GetDungeonEventBannerTextureURL(area_data.areaId);
            AttachArea.LoadImage(url, OnLoadedBanner);

            long beforeEP = SGUtils.GetEventPointByAreaId(area_data.areaId);
            long afterEP = EventSimulateData.EventSimulateResponse.afterPoint;
            // The description template's {BEP} and {AEP} placeholders are replaced with the stored
            // points and the simulated after-points.
            string epText = SystemSettings.Words.Descriptions.EPREWARD_DESC_G.Replace("{BEP}", beforeEP.ToString());
            epText = epText.Replace("{AEP}", afterEP.ToString());
            EpText.text = epText;

            DungeonData.DUNGEON_DATA dungeon_data = DungeonData.GetFirstDungeonDataByAreaId(area_data.areaId);

            if (dungeon_data != null)
            {
                // The timer is shown only for dungeons with a start date and only when
                // APIEventReward.GetDay() returns 0; otherwise the label is hidden and EndDate is
                // not set.
                IsExistLeftTime = ( dungeon_data.startDate != 0 && APIEventReward.GetDay() == 0 );
                if (IsExistLeftTime) EndDate = dungeon_data.endDate;
                LeftTime.gameObject.SetActive(IsExistLeftTime);
				RedrawLeftTime();
            }


            // This check skips scrolling when the area has no reward data.
            if (pointRewardData != null)
            {
                long point = EventSimulateData.EventSimulateResponse.beforePoint;
                // The scroll target comes from the reward position reached by the before-points;
                // position 13 gives 13 / 5 + 2 = 4.
                int slideIndex = PointRewardMaster.GetPosIndexByPoint(area_data.areaId, point) / 5 + 2;
                if (slideIndex > 0)
                    infiniteScroll.AdjustPositionY(slideIndex);
            }
        }
        else
        {
            // When no ranking area exists at this point, the dialog closes without taking any
            // waits.
            CloseWithAnimation();
        }
    }

    public override void Initialize()
    {
        // Runs StartGetAnimation on every row object the scroll holds; each row must carry a
        // PointRewardUnit.
        for (int index = 0; index < infiniteScroll.m_itemList.Count; index++)
        {
            var itemObj = infiniteScroll.m_itemList[index];
            var unitC = itemObj.GetComponent<PointRewardUnit>();
            unitC.StartGetAnimation();
        }
    }

    private void OnInitializedInfiniteScroll()
    {
        DecWaitInitializeCount();
    }

    private void OnLoadedBanner(bool success, Object obj)
    {
        DecWaitInitializeCount();
    }

    private void RedrawLeftTime()
    {
        // Formatted once from PreInitialize; nothing in this class refreshes it afterwards.
        if (IsExistLeftTime)
            LeftTime.text = SGUtils.GetLeftTimeString(EndDate, true);
    }
}

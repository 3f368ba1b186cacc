/*
 * Shows the previous ranking event's result: its date range, a reward unit built from the previous
 * rewards and rank, and the event banner. With no previous rewards, the item slots are hidden and
 * a none message replaces the warning. All data comes from EventInfoData.EventInfoResponse, which
 * must be filled before PreInitialize runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingResultDialog : BaseDialog
{
    [SerializeField]
    private GameObject[] itemList;

    [SerializeField]
    private Text WarningText;

    [SerializeField]
    private TextureLoader AttachArea;

    [SerializeField]
    private Sprite[] EventBaseSprites;

    [SerializeField]
    private Text NoReceivedText;

    [SerializeField]
    private Text PeriodText;

    [SerializeField]
    private RankingRewardUnit RankingRewardUnit;

    public static GameObject Show(OnCloseDelegate onClose)
    {
        NetLog.Log.d(new object[] { "RankingResultDialog.Show" });

        GameObject new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/RankingResultDialog")) as GameObject;
        new_dialog.GetComponent<RankingResultDialog>().OnClose = onClose;
        DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);

        return new_dialog;
    }

    public override void PreInitialize()
    {
        // The start and end times are in milliseconds and are formatted as month and day around a
        // full-width tilde.
        PeriodText.text = "開催期間 " + SGUtils.GetDateStrMonthDayByMilliSeconds(EventInfoData.EventInfoResponse.previousStartTime) + "～" + SGUtils.GetDateStrMonthDayByMilliSeconds(EventInfoData.EventInfoResponse.previousEndTime);

        RankingRewardUnit.InitializeByEventInfoData(EventInfoData.EventInfoResponse.previousRewards, EventInfoData.EventInfoResponse.previousRank);

        if (EventInfoData.EventInfoResponse.previousRewards.Length > 0)
        {
            WarningText.text = SystemSettings.Words.Descriptions.RANKING_REWARD_WARNING;
        }
        else
        {
            WarningText.text = string.Empty;
            // Every item slot is hidden, so none of the prefab's slots show when nothing was
            // received.
            for (var i = 0; i < itemList.Length; i++)
            {
                itemList[i].SetActive(false);
            }

            NoReceivedText.text = SystemSettings.Words.Descriptions.RANKING_REWARD_NONE;
        }

        // The previous event id is a string; int.Parse throws FormatException on non-numeric text
        // and OverflowException outside the int range.
        string url = URLs.GetDungeonEventBannerTextureURL(int.Parse(EventInfoData.EventInfoResponse.previousEventId));
        // The banner is loaded without callbacks, so no initialization wait depends on it.
        AttachArea.LoadImage(url, null, null);
    }

    /// <summary>
    /// This override is empty, so the base Initialize does not run for this dialog.
    /// </summary>
    public override void Initialize()
    {
    }
}

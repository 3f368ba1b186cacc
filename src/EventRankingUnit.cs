/*
 * Draws one row of the event ranking scroll list: rank, name, score, leader unit thumbnail and
 * pre-ranking points. UpdateItem fills the row from EventRankingData when that index is loaded. If
 * the next index is not loaded yet, it asks EventRankingScene to fetch from count + 1, so
 * scrolling pulls in more data. Initialize serves both UpdateItem and InitializeSelfData. For the
 * player's own row it takes thumbnail and growth values from selfInfo and not from the row data.
 * The thumbnail load is counted and released in OnLoadedThumbnail, and the deck button fetches a
 * deck by uid before showing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRankingUnit : InfiniteScrollBaseItem
{
    [SerializeField] Text UserRankText;
    [SerializeField] ShimobeUnit ShimobeUnit;
    [SerializeField] ImageSwitcher RankingIcon;
    [SerializeField] ImageSwitcher BaseImage;
    [SerializeField] ImageSwitcher PreRPBase;
    [SerializeField] Text NameText;
    [SerializeField] Text RankingText;
    [SerializeField] Text ScoreText;
    [SerializeField] SGButton DeckButton;
    [SerializeField] Text PreRPText;

    ShimobeData shimobeData;
    EventRankingData.RankingData rankingData;

    string loadURL = string.Empty;
    string thumbnail = string.Empty;
    int exp;
    int plus;
    int[] tasu;

    long uId;

    public override void UpdateItem(InfiniteScroll parent, int count)
    {
        index = count;
        this.OnInitializedDelegate = parent.DecWaitInitializeCount;

        // When the index is not loaded, the row keeps whatever it showed before.
        if (EventRankingData.GetIsExistIndex(count))
        {
            Initialize(EventRankingData.GetRankingData(count));
            // Paging trigger: drawing the last loaded row requests the rows that follow it.
            if (!EventRankingData.GetIsExistIndex(count + 1))
            {
                EventRankingScene.Instance.CallEventRankingAPI(count + 1);
            }
        }
    }

    void Initialize(EventRankingData.RankingData iData)
    {
        rankingData = iData;

        //ユーザーランク
        UserRankText.text = ("ランク " + rankingData.userRank);

        //ユーザー名
        if (rankingData.userName != string.Empty)
        {
            NameText.text = rankingData.userName;
        }
        else
        {
            NameText.text = SystemSettings.Words.NO_EXIST_RANKING_NAME;
        }

        // 自分だけ背景の色を変える
        if (rankingData.uid == EventRankingData.EventRankingResponse.selfInfo.uid)
        {
            BaseImage.ChangeImage(1);

            thumbnail = EventRankingData.EventRankingResponse.selfInfo.thumbnail;
            plus = EventRankingData.EventRankingResponse.selfInfo.plus;
            exp = EventRankingData.EventRankingResponse.selfInfo.exp;
            tasu = EventRankingData.EventRankingResponse.selfInfo.tasu;
        }
        else
        {
            BaseImage.ChangeImage(0);

            thumbnail = rankingData.thumbnail;
            plus = rankingData.plus;
            exp = rankingData.exp;
            tasu = rankingData.tasu;
        }

        //ランキング
        RankingText.text = rankingData.rank.ToString();
        SetRankingIcon(rankingData.rank);

        // The thumbnail is read as two integers split by "-". For example, "12-3" passes 12 and 2
        // to Init. With fewer than two parts or non-numeric text, the indexing or int.Parse
        // throws.
        string[] t_thumbnail = thumbnail.Split('-');

        shimobeData = new ShimobeData();
        shimobeData.Init(int.Parse(t_thumbnail[0]), exp, plus, int.Parse(t_thumbnail[1]) - 1, tasu);

        // Released by OnLoadedThumbnail when ShimobeUnit finishes loading.
        IncWaitInitializeCount();
        ShimobeUnit.Initialize(shimobeData, OnLoadedThumbnail);

        // Scores above int.MaxValue are clamped, so 3000000000 shows as 2147483647.
        int t_score = rankingData.score <= int.MaxValue ? (int)rankingData.score : int.MaxValue;
        ScoreText.text = t_score.ToString();

        //事前ランキング
        if (DungeonData.GetCurrentEventType(true) == 2 &&
            rankingData.rankingPoint > 0 &&
            EventRankingScene.Instance.GetDay() > 0)
        {
            PreRPBase.gameObject.SetActive(true);
            PreRPText.gameObject.SetActive(true);
            PreRPText.text = rankingData.rankingPoint.ToString();
            // Base image 1 when the scene's day is before the event's current day, otherwise image
            // 0.
            bool now = EventRankingScene.Instance.GetDay() < EventStatusData.EventStatusResponse.currentDay;
            int baseIndex = (now) ? 1 : 0;
            PreRPBase.ChangeImage(baseIndex);
        }
        else
        {
            PreRPBase.gameObject.SetActive(false);
            PreRPText.gameObject.SetActive(false);
        }

        uId = rankingData.uid;
        // The deck button needs both a positive score and a saved deck.
        DeckButton.gameObject.SetActive(t_score > 0 && rankingData.hasDeck);
    }

    void OnLoadedThumbnail()
    {
        DecWaitInitializeCount();
    }

    public void InitializeSelfData()
    {
        Initialize(EventRankingData.EventRankingResponse.selfInfo);
    }

    public void SetRankingIcon(int iRanking)
    {
        // Rank 0 or below hides both icon and number.
        RankingIcon.gameObject.SetActive(iRanking > 0);
        RankingText.gameObject.SetActive(iRanking > 0);

        // Ranks 1 to 3 have their own images, ranks up to 99 share image 3, and any higher rank
        // uses image 4.
        if (iRanking == 1)
            RankingIcon.ChangeImage(0);
        else if (iRanking == 2)
            RankingIcon.ChangeImage(1);
        else if (iRanking == 3)
            RankingIcon.ChangeImage(2);
        else if (iRanking <= 99)
            RankingIcon.ChangeImage(3);
        else
            RankingIcon.ChangeImage(4);
    }

    public void OnLongPress()
    {
    }

    public void OnTapLeaderShimobeIcon()
    {
        ShimobeDetailDialog.Show(shimobeData, null, ShimobeDetailDialog.ShowType.PickupShimobe);
    }

    public void OnPressDeckButton()
    {
        // The deck is fetched by uid, and OnGotDeck then reads it from EventDeckData.DeckResponse.
        EventRankingScene.Instance.GetDeck(uId, OnGotDeck);
    }

    private void OnGotDeck()
    {
        DeckInfoDialog.Show(rankingData.uid, EventDeckData.DeckResponse.deck, rankingData.userName, rankingData.userRank);
    }
}

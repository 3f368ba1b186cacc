/*
 * Fills one row of the scrolling rate list from GachaRateData.rateDataList[count]. Header rows
 * show the highlighted background, rarity label and icon, and the rate in yellow with no name.
 * Other rows show the character or accessory name and the plain rate. A campaign value above zero
 * also shows the bonus icon.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     ガチャレートユニットクラス
/// </summary>
public class GachaRateUnit : InfiniteScrollBaseItem
{
    /* SerializeFields */
    [SerializeField]
    private Image bg;
    [SerializeField]
    private ImageSwitcher rateBonusIcon;
    [SerializeField]
    private GameObject rateLabel;
    [SerializeField]
    private Image Rare;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text rate;

    /// <summary>
    /// アイテムの初期化と更新
    /// </summary>
    /// <param name="parent">対象を包括した親</param>
    /// <param name="count">どの番目の要素か</param>
    public override void UpdateItem(InfiniteScroll parent, int count)
    {
        index = count;

        // Connects completion reporting to the parent scroll's pending-initialization count.
        OnInitializedDelegate = parent.DecWaitInitializeCount;

        // Three decimals: a rate of 1.5 becomes "1.500".
        string rateData = string.Format("{0:0.000}", GachaRateData.rateDataList[count].rate);

        // 見出し行か
        if ((GachaRateData.rateDataList[count].header))
        {
            // 開始行の黄色表示
            bg.gameObject.SetActive(true);

            // 名前は表示しない
            nameText.text = string.Empty;

            // 確率
            rate.text = "<color=#fffa52>"
                + rateData + "％</color>";
            // レアリティストリングのアクティブ化
            rateLabel.SetActive(true);

            // レアリティ表示
            Rare.gameObject.SetActive(true);

            // Passes 0 for characters and -1 for rings, which are shown as colors.
            if (GachaRateData.isShimobe)
            {
                SGUtils.SetRaritySpriteeByRare(GachaRateData.rateDataList[count].rarity, Rare, 0);
            }
            else
            {
                // 個性リングは色
                SGUtils.SetRaritySpriteeByRare(GachaRateData.rateDataList[count].rarity, Rare, -1);
            }

        }
        else
        {
            // レアリティ表記の消去
            rateLabel.SetActive(false);

            // レアリティ画像の消去
            Rare.gameObject.SetActive(false);

            // 黄色表示の消去
            bg.gameObject.SetActive(false);

            // しもべか個性リングの名前
            nameText.text = (GachaRateData.isShimobe) ?
                GachaRateData.rateDataList[count].shimobeMasterData.rebirth[0].name :
                GachaRateData.rateDataList[count].accessoryMasterData.name;
            // Clearing the background, label and icon on plain rows matters because rows are
            // reused for different entries.
            rate.text = rateData + "％";
        }

        // 確率アップアイコンのアクティブ化とそのイメージの挿入
        rateBonusIcon.gameObject.SetActive(
            GachaRateData.rateDataList[count].campaign > 0
            );
        // The campaign value counts from 1: campaign 1 selects image 0 and campaign 2 selects
        // image 1.
        if (GachaRateData.rateDataList[count].campaign > 0)
        {
            rateBonusIcon.ChangeImage(GachaRateData.rateDataList[count].campaign - 1);
        }

    }
}

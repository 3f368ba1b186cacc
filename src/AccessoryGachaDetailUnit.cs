/*
 * Builds one page of the gacha detail view for a pickup accessory. The static Initialize
 * instantiates the prefab, places it in a horizontal row and stores the completion callback. The
 * instance Initialize then fills in the name, rarity, images, type bonus and level-50 parameters.
 * Images load asynchronously: each load raises WaitInitializeCount before it starts and OnLoaded
 * lowers it, and the callback runs once the count falls to zero or below.
 */
using UnityEngine;

using System.Collections.Generic;

public class AccessoryGachaDetailUnit : MonoBehaviour
{
    // ランナーの装備画像のアップのイメージレベル
    const int SHOW_LEVEL = 50;

    [SerializeField] private TextureLoader AttachAccessory;
    [SerializeField] private TextureLoader AttachAccessoryIcon;
    [SerializeField] private UnityEngine.UI.Text AccessoryName;
    [SerializeField] private RareStarsUnit RareStarsUnit;
    [SerializeField] private UnityEngine.UI.Text CommonInfoMessage;
    [SerializeField] private GameObject TypeBonusUnit;
    [SerializeField] private UnityEngine.UI.Text TypeBonusParamMessage;
    [SerializeField] private UnityEngine.UI.Text TupeBonusFeatureMessage;
    [SerializeField] private UnityEngine.UI.Text LevelText;
    [SerializeField] private TextureLoader AttachMatchTypeIcon;
    [SerializeField] private Sprite[] MatchShimobeTypeSprites;
    [SerializeField] private Sprite[] MatchCharacterSprites;

    private OnInitialized OnInitializedDelegate;

    // 処理中のユニットのintex
    int Index;

    // 表示中のページ
    int PlayedTurnIndex;

    AccessoryMaster.ACCESSORY_DATA MyAccessoryData;

    int WaitInitializeCount;

    //===============================================================
    public static Vector3 OFFSET = new Vector3(720, 0, 0);

    /// <summary>
    /// Returns whatever the instance Initialize returns, so the result is null when the pickup has
    /// no master data. The callback is stored before that call so that loads started there can
    /// report to it.
    /// </summary>
    public static AccessoryGachaDetailUnit Initialize(GameObject iTarget, int iIndex, OnInitialized iOnInitialized) {

        NetLog.Log.d("AccessoryGachaDetailUnit.Initialize...", iTarget, iIndex);

        GameObject unit = Object.Instantiate(Resources.Load("Prefabs/UI/Gacha/AccessoryGachaDetailUnit")) as GameObject;

        AccessoryGachaDetailUnit controller = unit.GetComponent<AccessoryGachaDetailUnit>();
        controller.Index = iIndex;

        unit.transform.SetParent(iTarget.transform);
        unit.transform.localScale = Vector3.one;

        controller.SetPosByPosIndex(iIndex);

        controller.OnInitializedDelegate = iOnInitialized;

        return controller.Initialize(iIndex);
    }

    public AccessoryGachaDetailUnit Initialize(int iIndex) {

        // Only the first entry of the gacha data is read.
        List<int> list = GachaDetailScene.Instance.GetGachaData()[0].GetPickupList();

        // Pages read the pickup list from its end: with three ids, index 0 shows list[2] and index
        // 2 shows list[0]; an index outside 0..Count-1 throws.
        int accessoryId = list[list.Count - iIndex - 1];

        this.MyAccessoryData = AccessoryMaster.GetAccessoryDataById(accessoryId);

        // Returning here skips all display setup and leaves the wait count at zero, so the stored
        // callback is never invoked.
        if (MyAccessoryData == null) {
            return null;
        }
        //「1.名前」はacMaster.namea

        AccessoryName.text = MyAccessoryData.name;

        //「②レアリティ（星半透明）」
        this.RareStarsUnit.Initialize(MyAccessoryData.rarity, -1);


        //「3.スプライト」
        this.IncWaitInitializeCount();
        // The large image URL is derived from a reward of one accessory with this id.
        Reward reward = new Reward(Types.ITEMTYPE_ACCESSORY, accessoryId, 1);
        string url = URLs.GetLargeResourceURLByReward(reward);
        this.AttachAccessory.LoadImage(url, OnLoaded);

        //「④アイコン」
        this.IncWaitInitializeCount();
        SGUtils.LoadIcon(AttachAccessoryIcon, Types.ITEMTYPE_ACCESSORY, accessoryId, OnLoaded);

        // タイプ別効果
        if (MyAccessoryData.matchType == 0) {
            TypeBonusUnit.SetActive(false);
        } else {
            TypeBonusUnit.SetActive(true);

            switch (MyAccessoryData.matchType) {
                case (int)AccessoryMaster.MATCHTYPE.shimobe:
                    // シモベアイコン
                    this.IncWaitInitializeCount();
                    SGUtils.LoadIcon(AttachMatchTypeIcon, Types.ITEMTYPE_SHIMOBE, MyAccessoryData.matchId, OnLoaded);
                    break;
                // This case and the charactor case set the sprite synchronously, using matchId as
                // an array index, so they add nothing to the wait count.
                case (int)AccessoryMaster.MATCHTYPE.shimobetype:
                    // 属性アイコン
                    AttachMatchTypeIcon.GetComponent<UnityEngine.UI.Image>().sprite = this.MatchShimobeTypeSprites[MyAccessoryData.matchId];
                    break;

                case (int)AccessoryMaster.MATCHTYPE.charactor:
                    // キャラアイコン
                    AttachMatchTypeIcon.GetComponent<UnityEngine.UI.Image>().sprite = this.MatchCharacterSprites[MyAccessoryData.matchId];
                    break;
            }

        }



        //「タイプ別効果」
        TypeBonusParamMessage.text = AccessoryMaster.GetAccessoryTypebonusParameterMessage(MyAccessoryData);
        TupeBonusFeatureMessage.text = AccessoryMaster.GetAccessoryTypebonusFeatureMessage(MyAccessoryData);


        // パラメータを更新。
        RedrawParams();

        return this;
    }

    private void IncWaitInitializeCount() {
        this.WaitInitializeCount++;
    }

    /// <summary>
    /// Success is ignored, so a failed load counts as finished and does not hold the callback back.
    /// </summary>
    private void OnLoaded(bool success, Object obj) {
        this.DecWaitInitializeCount();
    }

    private void DecWaitInitializeCount() {
        this.WaitInitializeCount--;
        // Clearing the delegate after the call makes it fire only once, even if later loads bring
        // the count down again.
        if (this.WaitInitializeCount <= 0 && this.OnInitializedDelegate != null) {
            this.OnInitializedDelegate();
            this.OnInitializedDelegate = null;
        }
    }

    public void OnPressGachaContents() {
        GachaDetailScene.Instance.OnPressContents();
    }

    // リストの時はObject の値をIndexに合わせて動かす
    public void SetPosByPosIndex(int iIndex) {
        // Index 2 puts the unit at x = 1440, two 720-unit OFFSET steps from the parent's origin.
        this.transform.localPosition = OFFSET * iIndex;
    }

    private void RedrawParams() {

        string parameter_text = AccessoryMaster.GetAccessoryCommonMessage(MyAccessoryData, SHOW_LEVEL);
        CommonInfoMessage.text = parameter_text;
        // Both numbers come from SHOW_LEVEL, so the text always reads as the LEVEL word followed
        // by "50/50".
        LevelText.text = SystemSettings.Words.LEVEL + " " + SHOW_LEVEL + "/" + SHOW_LEVEL.ToString();
    }

    public delegate void OnInitialized();
}

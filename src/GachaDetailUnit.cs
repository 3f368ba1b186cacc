/*
 * Builds one pickup-character panel for the gacha detail screen. The static Initialize creates the
 * prefab under a parent, places it by index, stores the callback, then calls the instance
 * Initialize. That method picks a character id from the first gacha's pickup list in reverse order
 * and fills the name, rarity, type, status, SP and feature texts. It then requests the large
 * character image, and the load handler lowers the open dialog's wait counter and fires the stored
 * callback. The button handlers read the ShimobeData stored during initialization, so they depend
 * on Initialize having run first.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     ガチャ詳細用ユニットクラス
/// </summary>
public class GachaDetailUnit : MonoBehaviour
{
    /* コールバック用デリゲート */
    public delegate void OnInitialized();

    /* 定数 */
    public static Vector3 OFFSET = new Vector3(720, 0, 0);

    /* 変数 */
    [SerializeField]
    TextureLoader AttachShimobe;        //しもべ画像
    [SerializeField]
    Text ShimobeName;                   //名前
    [SerializeField]
    ImageSwitcher ShimobeNameBase;      //名前用背景。タイプアイコンと対応。
    [SerializeField]
    ImageSwitcher TypeIcon;             //タイプアイコン
    [SerializeField]
    InvalidSickShields MyInvalidSickShields;    //状態異常
    [SerializeField]
    RareStarsUnit RareStarsUnit;        //レア度アイコン
    [SerializeField]
    Text StatusHpText;                  //HP
    [SerializeField]
    Text StatusAttackText;              //攻撃力
    [SerializeField]
    Text StatusHealingText;             //回復力
    [SerializeField]
    SGButton OooButton;                 //Oooボタン
    [SerializeField]
    Text Description;                   //形容詞
    [SerializeField]
    Text SpText;                        //SP説明
    [SerializeField]
    Text FeatureText;                   //特性説明

    /* ローカル変数 */
    private OnInitialized OnInitializedDelegate;    //イニシャライズコールバックデリゲート
    private int Index;                              //順番
    private int PlayedTurnIndex;
    /// <summary>
    /// Set by the instance Initialize and read by the Ooo and character press handlers.
    /// </summary>
    private ShimobeData MyShimobeData;              //しもべデータ


    /// <summary>
    ///     初期化
    /// </summary>
    /// <param name="iTarget">ターゲットのゲームオブジェクト</param>
    /// <param name="iIndex">順番</param>
    /// <param name="iOnInitialized">コールバック</param>
    /// <returns>初期化完了ユニットオブジェクト</returns>
    public static GachaDetailUnit Initialize(GameObject iTarget, int iIndex, OnInitialized iOnInitialized)
    {
        NetLog.Log.d("GachaDetailUnit.Initialize...", iTarget, iIndex);

        // オブジェクト
        var obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Gacha/GachaDetailUnit")) as GameObject;
        var unit = obj.GetComponent<GachaDetailUnit>();

        // サイズ
        unit.Index = iIndex;
        // SetParent keeps the world transform by default, which can change the local scale, so the
        // scale is reset to one afterwards.
        obj.transform.SetParent(iTarget.transform);
        obj.transform.localScale = Vector3.one;
        // Placement is derived from the index alone; with OFFSET at 720 on x, index 2 puts the
        // unit at x = 1440.
        unit.SetPosByPosIndex(iIndex);
        // The callback has to be stored before the instance Initialize runs, because that call
        // starts the image load whose completion handler invokes it.
        unit.OnInitializedDelegate = iOnInitialized;

        // 初期化
        return unit.Initialize(iIndex);
    }

    public GachaDetailUnit Initialize(int iIndex)
    {
        // Only the first gacha's pickup list is read, whatever index is passed.
        var ids = GachaDetailScene.Instance.GetGachaData()[0].GetPickupList();
        // 表示するしもべを探す
        int shimobeId = ids[ids.Count - iIndex - 1]; // 逆順。

        // しもべデータ設定
        MyShimobeData = new ShimobeData();
        // When shimobeId is 0 after InitMax, all the text setup below is skipped, but the image
        // load further down still runs.
        MyShimobeData.InitMax(shimobeId);

        if (MyShimobeData.shimobeId != 0)
        {
            ShimobeName.text = ShimobeMaster.GetShimobeName(shimobeId);
            RareStarsUnit.Initialize(MyShimobeData.Rarity);
            Description.text = MyShimobeData.MasterData.Catchphrase;
            ShimobeNameBase.ChangeImage(MyShimobeData.ShimobeType);
            TypeIcon.ChangeImage(MyShimobeData.ShimobeType);
            OooButton.gameObject.SetActive(ShimobeMaster.GetIsExistOoo(shimobeId));
            MyInvalidSickShields.InitializeShields(true, MyShimobeData.MasterData.invalidSicks);

            // しもべの詳細(最大レベルのステータス)
            ShimobeData shimobeDataMax = new ShimobeData();
            // A second ShimobeData is built through InitMax for the three status texts.
            shimobeDataMax.InitMax(shimobeId);
            StatusHpText.text = shimobeDataMax.Life.ToString();
            StatusAttackText.text = shimobeDataMax.Attack.ToString();
            StatusHealingText.text = shimobeDataMax.Healing.ToString();

            // 解放済みSpがあればその説明も表示する
            SpMaster.SP_DATA spData = SpMaster.GetSpDataBySpId(MyShimobeData.SpId);
            // SpText is written only when SpId is positive and the master returns data; otherwise
            // it keeps its existing text. Literal backslash-n sequences in the description become
            // real line breaks, and the SP turn count is appended in parentheses.
            if (MyShimobeData.SpId > 0 &&  spData != null)
            {
                SpText.text = spData.descript.Replace("\\n", "\n") + "\n(" + SystemSettings.Words.SPTURN + ":" + MyShimobeData.SpTurn + ")";
            }

            // 解放済みの特性があればその説明も表示する
            FeatureText.text = string.Empty;
            // Features are listed only when the first id is positive. Any id for which the master
            // returns null is skipped.
            if (MyShimobeData.FeatureIds.Length > 0 && MyShimobeData.FeatureIds[0] > 0)
            {

                for (int i = 0; i < MyShimobeData.FeatureIds.Length; i++)
                {
                    FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId(MyShimobeData.FeatureIds[i]);
                    if (featureData != null)
                    {
                        // A newline is added only between entries, so the text never starts with a
                        // blank line.
                        if (FeatureText.text != string.Empty)
                        {
                            FeatureText.text += ("\n" + featureData.descript);
                        }
                        else
                        {
                            FeatureText.text += featureData.descript;
                        }
                    }
                }
            }
        }

        // しもべ画像をロードする
        string shimobeResourceName = ShimobeMaster.GetShimobeLastResourceName(shimobeId);
        // onLoaded runs on completion, and it does the same work whether or not the load
        // succeeded.
        AttachShimobe.LoadImage(
            URLs.GetShimobeTextureURL(shimobeResourceName, URLs.TEXTURE_SIZE.large),
            onLoaded
            );

        // Returns before the image has necessarily loaded; completion is reported through the
        // stored callback.
        return this;
    }

    //
    //  ボタン
    //


    /// <summary>
    ///     Oooボタン押したときの動作
    /// </summary>
    public void OnPressOooButton()
    {
        OooInfoDialog.Show((int)MyShimobeData.shimobeId, null, true);
    }

    /// <summary>
    ///     ガチャ画像押したときの動作
    /// </summary>
    public void OnPressShimobe()
    {
        // The detail dialog receives a fresh ShimobeData built with Init, not the InitMax data
        // shown on this panel.
        ShowShimobeDetailDialog((int)MyShimobeData.shimobeId);
    }
    /// <summary>
    ///     ガチャ限定確率のボタン押したときの動作
    /// </summary>
    public void OnPressGachaContents()
    {
        GachaDetailScene.Instance.OnPressContents();
    }

    /// <summary>
    ///     自分の位置を順番に対応しているポジションに変更
    /// </summary>
    //           表示するしもべの位置を更新したくなったときに呼ぶ
    // <param name="iIndex">順番。</param>
    public void SetPosByPosIndex(int iIndex)
    {
        // Index 3 gives (2160, 0, 0). Call this again to move a unit to a new slot.
        transform.localPosition = OFFSET * iIndex;
    }


    //
    //  内部処理
    //

    /// <summary>
    ///     しもべ画像が読み込み終わったとき呼ばれる関数
    /// </summary>
    void onLoaded(bool success, UnityEngine.Object obj)
    {
        // Lowers the current dialog's pending-initialization count by one, if a dialog is open.
        if (DialogManager.Instance.Current != null)
        {
            DialogManager.Instance.Current.GetComponent<BaseDialog>().DecWaitInitializeCount(1);
        }

        // 外側へのコールバック
        if (OnInitializedDelegate != null)
        {
            OnInitializedDelegate();
        }
    }

    /// <summary>
    ///     しもべ詳細ダイアログを表示する。
    /// </summary>
    /// <param name="iShimobeId"></param>
    private void ShowShimobeDetailDialog(int iShimobeId)
    {
        ShimobeData shimobeData = new ShimobeData();
        shimobeData.Init(iShimobeId);
        ShimobeDetailScene.Show(shimobeData, null, ShimobeDetailScene.ShowType.PickupShimobe);
    }
}

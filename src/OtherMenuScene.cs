/*
 * Miscellaneous menu that sends each button to a dialog or back to the title scene. Awake
 * publishes the instance through a static field. PreInitialize shows the bulk-download button only
 * for download modes 1 and 2. Pressing that button first shows a notice, and only when the notice
 * closes are the loader's refresh time, the forced-download flag and the stored "resver" value
 * reset before the title scene loads. The gem breakdown request reports back through
 * APIEventHandler, which hides the input blocker shown before the call.
 */
using UnityEngine;

public class OtherMenuScene : BaseScene, APIBase.IAPIBaseEventHandler {

    #region inspector
    [SerializeField]
    private GameObject ResourceLoadButton;





    #endregion

    public static OtherMenuScene Instance;

    #region unity events

    public void Awake()
    {
        Instance = this;
    }

    #endregion

    #region static method

    /// <summary>
    /// シーン生成
    /// </summary>
    /// <param name="iIsDeleteAllScene"></param>
    public static void Show(bool iIsDeleteAllScene = false)
    {

        const string TARGET_SCENE = "OtherMenuScene";
        GameObject prefab;
        GameObject obj;
        OtherMenuScene target;

        prefab = Resources.Load("Prefabs/UI/Scene/" + TARGET_SCENE) as GameObject;
        obj = GameObject.Instantiate(prefab) as GameObject;
        target = obj.GetComponent<OtherMenuScene>();
        target.BaseShow(TARGET_SCENE, iIsDeleteAllScene);
    }


    #endregion

    /// <summary>
    /// 初期化準備
    /// </summary>
    public override void PreInitialize()
    {

        NetLog.Log.d(SceneName + ".PreInitialize");

        ResourceLoadButton.SetActive(APIVersion.DownloadMode == 1 || APIVersion.DownloadMode == 2);

    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize()
    {

        NetLog.Log.d(SceneName + ".Initialize");

    }

    public void OnPressCacheClearButton()
    {
        // The title scene is reloaded only after the cache clear reports completion through
        // OnCloseCache.
        SGUtils.ClearCache(OnCloseCache);
    }

    public void OnPressResourceLoadButton()
    {
        MessageReceiveDialog.Show("ゲームデータを一括でダウンロードするために\nタイトル画面に戻ります。", OnCloseResourceLoadInfoDialog);
    }

    private void OnCloseResourceLoadInfoDialog()
    {
        Loader.Instance.refreshTime = 0;
        APIVersion.ForceDownloadMode = true;
        // -1 is written under "resver" and saved before the scene change, so the stored value
        // survives the reload.
        PlayerPrefs.SetInt("resver", -1);
        PlayerPrefs.Save();
        Loader.Instance.SceneLoad("Title");
    }

    private void OnCloseCache()
    {
        Loader.Instance.SceneLoad("Title");
    }

    public void OnPressCredit()
    {
        PickupDialog.ShowImages(new string[] { URLs.GetCreditTextureURL() }, null, "クレジット");
    }

    public void OnPressCopyRight()
    {
        LongTextDialog.Show("権利表記", CopyRightData.CopyRight);
    }

    public void OnPressTerms()
    {
        LongTextDialog.Show("利用規約", TermsData.Terms);
    }

    public void OnPressPrivacy()
    {
        LongTextDialog.Show("プライバシーポリシー", PrivacyPolicyData.Privacy);
    }

    public void OnPressGemBreakdown()
    {
        Disabler.Instance.Show();
        APIGemBalance.Exec(this);
    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        // The blocker is hidden for any sender and any result, so a failed balance request closes
        // with no dialog.
        Disabler.Instance.Hide();
        if (iSender is APIGemBalance)
        {
            if (iSuccess)
            {
                // On success the fetched counts overwrite the cached status first, so the message
                // is built from the updated values.
                MyStatus.status.freeGem = APIGemBalance.freeGem;
                MyStatus.status.paidGem = APIGemBalance.paidGem;

                string messageText = "購入分:" + MyStatus.status.paidGem + "\n\n無料配布分:" + MyStatus.status.freeGem;
                MessageReceiveDialog.Show(messageText);
            }
        }
    }
}

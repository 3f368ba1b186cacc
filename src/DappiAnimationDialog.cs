/*
 * Plays the dappi animation for a shimobe. Show finds the owned shimobe with the same id and gets
 * image names for the previous and the new dappi counts; PreInitialize loads both large images and
 * holds the dialog until both arrive. Initialize starts the animator, the particle effect and the
 * sound, and when the animation observer reports a stop, the empty-shell text shows the old and
 * new counts. Skipping works only after the animation has finished, and closing runs the caller's
 * delegate and redraws DappiInfoScene when it exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DappiAnimationDialog : BaseDialog
{
    private static DappiAnimationDialog instance_;
    public static DappiAnimationDialog Instance
    {
        get
        {
            return instance_;
        }
    }

    [SerializeField]
    private GameObject attachShimobeBase;
    [SerializeField]
    private GameObject attachShimobeResult;
    [SerializeField]
    private GameObject dappiAnimeObj;
    [SerializeField]
    private TextureLoader emptyShellIcon;
    [SerializeField]
    private Text emptyShellText;
    [SerializeField]
    private ParticleSystem dappiEffect;

    private string baseUrl;
    private string resultUrl;
    private ShimobeData shimobeData;

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }

    public override void PreInitialize()
    {
        // Back presses are ignored; closing goes through OnPressSkip.
        isIgnorePressBack = true;
        IncWaitInitializeCount(2);

        SGTextureLoader.LoadImage(attachShimobeBase, URLs.GetShimobeTextureURL(baseUrl, URLs.TEXTURE_SIZE.large), OnLoadedShimobe, true);
        SGTextureLoader.LoadImage(attachShimobeResult, URLs.GetShimobeTextureURL(resultUrl, URLs.TEXTURE_SIZE.large), OnLoadedShimobeResult, true);

        onHiddenDelegate += OnHidden;
        // The animator stays disabled until Initialize, so the animation does not play while the
        // dialog is still waiting off-screen.
        dappiAnimeObj.GetComponent<Animator>().enabled = false;

        dappiAnimeObj.GetComponent<StopAnimationObserver>().OnStop = EndAnimation;
        
        // 抜け殻表示欄の初期化
        SGUtils.LoadPriceSmallIcon(emptyShellIcon, Types.ITEMTYPE_EMPTYSHELL);
        // Shows the count minus one, the value before this dappi, because DappiConfirmDialog adds
        // the shell before it opens this dialog; emptyShell 5 shows 4 here and "4➡5" after
        // EndAnimation.
        emptyShellText.text = "抜け殻所持数:" + (MyStatus.status.emptyShell - 1).ToString();
    }

    private void OnLoadedShimobeResult(bool success, UnityEngine.Object obj)
    {
        DecWaitInitializeCount();
    }

    public override void Initialize()
    {
        dappiAnimeObj.GetComponent<Animator>().enabled = true;
        dappiEffect.Play();
        SoundManager.Instance.PlaySe("SE_DAPPI");
    }

    private void OnLoadedShimobe(bool success, UnityEngine.Object obj)
    {
        DecWaitInitializeCount();
    }

    public void EndAnimation()
    {
        emptyShellText.text = "抜け殻所持数:" + (MyStatus.status.emptyShell - 1).ToString() + "<color=#ffff00>➡" + MyStatus.status.emptyShell.ToString() + "</color>";
    }

    public static GameObject Show(ShimobeData iShimobeData, OnCloseDelegate iOnClose)
    {
        NetLog.Log.d("DappiAnimationDialog.Show");
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "DappiAnimationDialog")) as GameObject;
        obj.GetComponent<BaseDialog>().OnClose = iOnClose;
        DappiAnimationDialog data = obj.GetComponent<DappiAnimationDialog>();

        // If no owned shimobe matches, baseUrl and resultUrl stay null when the loads start.
        for (int i = 0; i < MyStatus.status.userShimobeData.Count; ++i)
        {
            if ((int)MyStatus.status.userShimobeData[i].shimobeId == (int)iShimobeData.shimobeId)
            {
                data.baseUrl = MyStatus.status.userShimobeData[i].GetResourceNameByDappiCount(iShimobeData.DappiCount - 1);
                data.resultUrl = MyStatus.status.userShimobeData[i].GetResourceNameByDappiCount(iShimobeData.DappiCount);
                break;
            }
        }
        data.shimobeData = iShimobeData;

        DialogManager.Instance.Show(obj, true);
        return obj;
    }

    public void OnHidden()
    {
        if (OnClose != null)
        {
            OnClose();
        }

        if (DappiInfoScene.Instance != null)
        {
            DappiInfoScene.Instance.RedrawScene();
        }
    }

    /**
     * スキップする
     */
    public void OnPressSkip()
    {

        //skipの時はタイマーを止める
        if (dappiAnimeObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            LeanTween.cancel(gameObject);

            // If the Dappi scenario is not played, the dialog closes directly.
            var isPlay = Scenario.Instance.PlayScenario("Dappi", null);
            if (!isPlay)
            {
                this.OnPressClose();
            }
        }
    }
}

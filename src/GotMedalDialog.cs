/*
 * Shows a medal image chosen by index and hands closing to the caller's handler. Show stores the
 * index and the OnClose delegate before DialogManager shows the dialog, and PreInitialize then
 * switches the image to that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class GotMedalDialog : BaseDialog
{
    [SerializeField]
    ImageSwitcher MedalIcon;

    [SerializeField]
    Text Message;

    int MedalIndex;

    void Awake()
    {

    }

    public static void Show(int iMedalIndex, BaseDialog.OnCloseDelegate iOnClose)
    {
        NetLog.Log.d("GotMedalDialog.Show", iMedalIndex);
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/GotMedalDialog")) as GameObject;

        GotMedalDialog dialog = obj.GetComponent<GotMedalDialog>();

        dialog.MedalIndex = iMedalIndex;

        // When this dialog closes, the caller's delegate is invoked.
        dialog.OnClose = iOnClose;

        // 表示
        DialogManager.Instance.Show(obj, true, null, 0, true, false);
    }

    public override void PreInitialize()
    {
        //画像
        MedalIcon.ChangeImage(MedalIndex);
    }

    public override void Initialize()
    {
    }
}

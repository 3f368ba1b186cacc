/*
 * Shows one remote image for changing phones; the dialog waits for that single load, and on
 * success the loaded object's pivot is set to top-center.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;

public class ChangePhoneDialog : BaseDialog {

    public GameObject imageObj;

    public override void PreInitialize()
    {
        IncWaitInitializeCount();
        SGTextureLoader.LoadImage(imageObj, URLs.GetChangePhoneTextureURL("changephone"), OnLoaded, false);
    }

    /**
     * 画像ロード完了時
     */
    private void OnLoaded(bool success, UnityEngine.Object obj)        
    {
        // Decremented before the success check, so a failed load still releases the wait.
        DecWaitInitializeCount();

        if (success == true)
        {
            GameObject go = obj as GameObject;
            go.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1.0f);
        }

    }

    public static GameObject Show()
    {
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "ChangePhoneDialog")) as GameObject;
        DialogManager.Instance.Show(obj, true);
        return obj;
    }

}

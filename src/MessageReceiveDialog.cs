/*
 * Shows a one-message notice dialog from a prefab. Its close button plays the closing animation
 * and then runs the optional callback that was passed to Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageReceiveDialog : BaseDialog
{
    public Text messageText;

    private static MessageReceiveDialog instance_;
    public static MessageReceiveDialog Instance { get { return instance_; } }

    public void OnPressCloseDialog()
    {
        CloseWithAnimation();
        if (OnClose != null)
        {
            OnClose();
        }
    }

    public static GameObject Show(string message, BaseDialog.OnCloseDelegate iDelegate = null, bool isFront = true, bool isFatal = false, bool ignorePressBack = false)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/MessageReceiveDialog")) as GameObject;
        // Each call replaces the static instance, so Instance points at the most recently shown
        // dialog.
        instance_ = obj.GetComponent<MessageReceiveDialog>();
        MessageReceiveDialog dialog = instance_;

        dialog.messageText.text = message;
        dialog.isIgnorePressBack = ignorePressBack;

        DialogManager.Instance.Show(obj, isFront, null, 0, false, isFatal);
        if (iDelegate != null)
        {
            // The callback is attached after DialogManager.Show; a null argument leaves OnClose as
            // the prefab set it.
            dialog.OnClose = iDelegate;
        }

        return obj;
    }
}

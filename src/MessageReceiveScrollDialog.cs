/*
 * Shows a message in a scrollable area whose height fits the text, with a close button that plays
 * the closing animation and then calls OnClose. The text is sized so it never falls below the
 * prefab's own text height.
 */
using UnityEngine;
using UnityEngine.UI;


public class MessageReceiveScrollDialog : BaseDialog
{
    public Text messageText;
    public RectTransform content;

    private static MessageReceiveScrollDialog instance_;
    public static MessageReceiveScrollDialog Instance { get { return instance_; } }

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
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/MessageReceiveScrollDialog")) as GameObject;
        instance_ = obj.GetComponent<MessageReceiveScrollDialog>();
        MessageReceiveScrollDialog dialog = instance_;
        Text t = dialog.messageText;
        RectTransform r = dialog.content;
        // This is read before the text is set, so it is the prefab height and acts as the floor; a
        // 150-unit prefab with 60 units of text stays at 150.
        float enableBordering = t.rectTransform.sizeDelta.y;
        t.text = message;
        dialog.isIgnorePressBack = ignorePressBack;
        float adjustHeight = t.preferredHeight;
        if (adjustHeight < enableBordering)
            adjustHeight = enableBordering;
        dialog.messageText.GetComponent<RectTransform>().sizeDelta = new Vector2(t.GetComponent<RectTransform>().sizeDelta.x, adjustHeight);
        dialog.content.sizeDelta = new Vector2(r.sizeDelta.x,adjustHeight);

        DialogManager.Instance.Show(obj, isFront, null, 0, false, isFatal);
        if (iDelegate != null)
        {
            // The callback is set after the dialog is handed to DialogManager; a null argument
            // leaves OnClose unchanged.
            instance_.OnClose = iDelegate;
        }

        return obj;
    }
}

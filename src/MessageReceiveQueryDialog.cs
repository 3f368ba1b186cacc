/*
 * Shows a message with a close choice and a delete choice, and grows its height to fit the text.
 * Both buttons close with an animation and then call OnClose2, with false for close and true for
 * delete.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageReceiveQueryDialog : BaseDialog
{
    public Text messageText;
    public RectTransform content;

    public delegate void OnCloseDelegate2(bool iIsDelete);
    public OnCloseDelegate2 OnClose2;
    private static MessageReceiveQueryDialog instance_;
    public static MessageReceiveQueryDialog Instance { get { return instance_; } }

    public void OnPressCloseDialog()
    {
        CloseWithAnimation();
        if (OnClose2 != null)
        {
            OnClose2(false);
        }
    }

    public static GameObject Show(string message, MessageReceiveQueryDialog.OnCloseDelegate2 iDelegate = null, bool isFront = true, bool isFatal = false, bool ignorePressBack = false)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/MessageReceiveQueryDialog")) as GameObject;
        instance_ = obj.GetComponent<MessageReceiveQueryDialog>();
        MessageReceiveQueryDialog dialog = instance_;
        Text t = dialog.messageText;
        RectTransform r = dialog.content;
        // The prefab's text height is read before the text is set, and it serves as the minimum
        // height.
        float enableBordering = t.rectTransform.sizeDelta.y;
        t.text = message;
        dialog.isIgnorePressBack = ignorePressBack;
        float adjustHeight = t.preferredHeight;
        // Text shorter than the prefab keeps the prefab height. With a 120-unit prefab, 80 units
        // of text stay at 120, while 300 units become 300; the content rect gets the same height
        // so the scroll area matches.
        if (adjustHeight < enableBordering)
            adjustHeight = enableBordering;
        dialog.messageText.GetComponent<RectTransform>().sizeDelta = new Vector2(t.GetComponent<RectTransform>().sizeDelta.x, adjustHeight);
        dialog.content.sizeDelta = new Vector2(r.sizeDelta.x,adjustHeight);

        DialogManager.Instance.Show(obj, isFront, null, 0, false, isFatal);
        if (iDelegate != null)
        {
            // Assigning the callback replaces any earlier handler rather than adding to it.
            instance_.OnClose2 = iDelegate;
        }

        return obj;
    }

    public void OnPressDelete()
    {
        CloseWithAnimation();
        if (OnClose2 != null)
        {
            OnClose2(true);
        }
    }
}

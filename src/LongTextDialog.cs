/*
 * Shows a title and a long message, and sizes the message box and its scroll content to fit the
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongTextDialog : BaseDialog
{
	public Text Title;
	public Text Message;
	public RectTransform content;
	
	public static GameObject Show(string iTitle, string iMessage, OnCloseDelegate iOnClose = null, int iPriority = 0, bool iIsShowHeader = false, bool iIsFatal = false)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/LongTextDialog")) as GameObject;
		LongTextDialog myDialog = obj.GetComponent<LongTextDialog>();
		myDialog.Title.text	= iTitle;
		myDialog.Message.text = iMessage;
		myDialog.OnClose= iOnClose;
		DialogManager.Instance.Show(obj, true, null, iPriority, iIsShowHeader, iIsFatal);
		return obj;
	}

    public override void PreInitialize()
    {
        // Both heights are the text's preferred height plus a 30 margin. For example, a preferred
        // height of 400 gives 430.
        Message.GetComponent<RectTransform>().sizeDelta = new Vector2(Message.GetComponent<RectTransform>().sizeDelta.x, Message.preferredHeight + 30);
        content.sizeDelta = new Vector2(content.sizeDelta.x, Message.preferredHeight + 30);
    }
}

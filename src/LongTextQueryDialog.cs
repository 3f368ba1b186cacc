/*
 * Builds a yes/no dialog from a prefab whose message area grows to fit the text, and reports the
 * player's choice through an event. Show fills the fields and hands the object to DialogManager,
 * then PreInitialize sizes the layout to the text. Each button closes the dialog before raising
 * the event, with true for OK and false for Cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongTextQueryDialog : BaseDialog {
	public Text Title;
	public Text Message;
	public RectTransform content;
	public SGButtonEx OKButton;
	public SGButtonEx CancelButton;
	public event OnCloseQueryDialog OnCloseQueryDialogDelegate;
	public delegate void OnCloseQueryDialog(bool iPositive);
    public static LongTextQueryDialog Show(string iTitle, string iMessage, LongTextQueryDialog.OnCloseQueryDialog iOnClose = null, int iPriority = 0, bool iIsShowHeader = false, bool iIsFatal = false, bool positiveIsRed = false, bool negativeIsRed = false, string iOKButonString = "", string iCancelButtonString = "") {
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/LongTextQueryDialog")) as GameObject;
		LongTextQueryDialog dialog = obj.GetComponent<LongTextQueryDialog>();
		dialog.Title.text = iTitle;
		dialog.isIgnorePressBack = true;
		dialog.Message.text = iMessage;
		// Passing true for either red flag calls SetEnabled(false) on that button; false leaves it
		// enabled.
		dialog.OKButton.SetEnabled(!positiveIsRed);
		dialog.CancelButton.SetEnabled(!negativeIsRed);
		if (iOnClose != null)
		{
			dialog.OnCloseQueryDialogDelegate += iOnClose;
		}
		// An empty string keeps the prefab's own button label.
		if (iOKButonString != string.Empty)
		{
			dialog.OKButton.SetButtonText(iOKButonString);
		}
		if (iCancelButtonString != string.Empty)
		{
			dialog.CancelButton.SetButtonText(iCancelButtonString);
		}
		DialogManager.Instance.Show(obj, true, null, 0, false, iIsFatal);
		
		return dialog;
	}
	public override void PreInitialize()
	{
		// The text rect and the scroll content both get the text's preferred height plus 30, so a
		// 200-unit message gives 230-unit rects; widths stay unchanged.
		Message.GetComponent<RectTransform>().sizeDelta = new Vector2(Message.GetComponent<RectTransform>().sizeDelta.x,Message.preferredHeight + 30);
		content.sizeDelta = new Vector2(content.sizeDelta.x,Message.preferredHeight + 30);
	}
	public void OnPressOK ()
	{
		// Closing starts before the event fires, so handlers run while the dialog is already
		// closing.
		OnPressClose();
		if (OnCloseQueryDialogDelegate != null)
		{
			OnCloseQueryDialogDelegate(true);
		}
	}

	public void OnPressCancel ()
	{
		OnPressClose();
		if (OnCloseQueryDialogDelegate != null)
		{
			OnCloseQueryDialogDelegate(false);
		}
	}
}

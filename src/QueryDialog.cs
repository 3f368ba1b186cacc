/*
 * Generic yes/no dialog with a message, OK and Cancel buttons, and a one-shot callback that
 * reports which button was pressed. Show configures a new instance from its arguments and returns
 * the component rather than the GameObject. Subclasses register their callback through
 * SetOnCloseQueryDialog because the field is private.
 */
using UnityEngine;
using UnityEngine.UI;

public class QueryDialog : BaseDialog
{
    [SerializeField]
    protected Text messageText;

    [SerializeField]
    protected SGButtonEx OKButton;

    [SerializeField]
    protected SGButtonEx CancelButton;

    private OnCloseQueryDialog OnCloseQueryDialogDelegate;

    public delegate void OnCloseQueryDialog(bool iPositive);

    public QueryDialog() : base()
    {
    }

    public void OnPressOK()
    {
        // The dialog closes first and the result is reported after; the callback is cleared after
        // use, so a repeated press cannot report twice.
        OnPressClose();
        if (OnCloseQueryDialogDelegate != null)
        {
            OnCloseQueryDialogDelegate(true);
            OnCloseQueryDialogDelegate = null;
        }
    }

    public void OnPressCancel()
    {
        OnPressClose();

        if (OnCloseQueryDialogDelegate != null)
        {
            OnCloseQueryDialogDelegate(false);
            OnCloseQueryDialogDelegate = null;
        }
    }

    public void SetOnCloseQueryDialog(OnCloseQueryDialog iDelegate)
    {
        OnCloseQueryDialogDelegate = iDelegate;
    }

    public static QueryDialog Show(string message, OnCloseQueryDialog iDelegate = null, bool isForce = true, bool isShowClose = true, bool isFatal = false, bool positiveIsRed = false, bool negativeIsRed = false,
                                     string iOKButonString = "", string iCancelButtonString = "")
    {
        var new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/QueryDialog")) as GameObject;
        QueryDialog dialog_script = new_dialog.GetComponent<QueryDialog>();
        dialog_script.isIgnorePressBack = true;
        dialog_script.messageText.text = message;
        // A button is enabled unless its red flag is set, so both are enabled by default.
        dialog_script.OKButton.SetEnabled(!positiveIsRed, true);
        dialog_script.CancelButton.SetEnabled(!negativeIsRed, true);
        if (iDelegate != null) dialog_script.OnCloseQueryDialogDelegate = iDelegate;
        // Empty strings keep the prefab's button labels.
        if (iOKButonString != string.Empty) dialog_script.OKButton.SetButtonText(iOKButonString);
        if (iCancelButtonString != string.Empty) dialog_script.CancelButton.SetButtonText(iCancelButtonString);

        // 「ダンジョンを選んでください」ダイアログのSetAsLastSibling を防止するために、強制表示
        DialogManager.Instance.Show(new_dialog, isForce, null, 0, false, isFatal);
        return dialog_script;
    }

    /// <summary>
    /// Changes only the message; the buttons and callback stay as they were set.
    /// </summary>
    public void RefreshText(string message)
    {
        messageText.text = message;
    }
}

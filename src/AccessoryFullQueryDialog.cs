/*
 * Dialog shown when accessory storage is full, with OK and Cancel plus shortcuts to the accessory
 * scene or the slot-extension dialog. OK and Cancel close first, then call the stored close
 * callback once with true or false and clear it; the shortcut buttons close without calling it.
 */
using UnityEngine;

/// <summary>
/// アクセサリー所持上限クエリーダイアログ
/// </summary>
public class AccessoryFullQueryDialog : BaseDialog
{
	public delegate void OnCloseQueryDialog(bool iPositive);		// クエリーダイアログが閉じられた時に呼ばれる

	[SerializeField]
    protected UnityEngine.UI.Text		messageText;

	private OnCloseQueryDialog			OnCloseQueryDialogDelegate = null;					// クエリーダイアログを閉じた時に呼ばれる

	#region == プレハブからの呼び出し ==

	public void OnPressOK()
	{
		OnPressClose();

		if(OnCloseQueryDialogDelegate != null) 
		{
			OnCloseQueryDialogDelegate(true);
			OnCloseQueryDialogDelegate = null;
		}
	}
	
	public void OnPressCancel()
	{
		OnPressClose();

		if(OnCloseQueryDialogDelegate != null) 
		{
			OnCloseQueryDialogDelegate(false);
			OnCloseQueryDialogDelegate = null;
		}
	}
	
	#endregion

	/// <summary>
	/// クエリーダイアログが閉じられた時に呼ばれるメソッドを設定
	/// </summary>
	public void SetOnCloseQueryDialog(OnCloseQueryDialog iDelegate)
	{
		OnCloseQueryDialogDelegate = iDelegate;
	}

	/// <summary>
	/// アクセサリー所持上限クエリーダイアログを表示する
	/// </summary>
	/// <param name="isForce">強制的に表示するかどうか</param>
	static public AccessoryFullQueryDialog Show(string message, OnCloseQueryDialog iDelegate = null, bool isForce = true)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialog/AccessoryFullQueryDialog"));

		AccessoryFullQueryDialog dialog = go.GetComponent<AccessoryFullQueryDialog>();
		// This is set on every instance before it is shown; isForce only changes how DialogManager
		// shows it.
		dialog.isIgnorePressBack = true;

		dialog.messageText.text = message;

		if(iDelegate != null)
		{
			dialog.OnCloseQueryDialogDelegate                      = iDelegate;
		}

		DialogManager.Instance.Show(go, isForce);

		return dialog;
	}

	public void OnPressReinforce()
	{
		OnPressClose();
		AccessoryScene.Show(false);
	}

	public void OnPressExpand()
	{
		OnPressClose();

		AccessoryBoxExtensionDialog.Show(OnCloseAccessoryBoxExtensionDialog);
	}

	/// <summary>
	/// This empty handler gives AccessoryBoxExtensionDialog.Show a callback to register, so closing
	/// that dialog triggers nothing here.
	/// </summary>
	private void OnCloseAccessoryBoxExtensionDialog()
	{
		// do nothing.
	}
}

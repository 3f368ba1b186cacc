/// <summary>
/// アップデート確認ダイアログ
/// </summary>
public class AppUpdateConfirmDialog
{
	/// <summary>
	/// アップデート確認ダイアログの表示
	/// </summary>
	static public void ShowAppUpdateConfirmDialog(string message, QueryDialog.OnCloseQueryDialog iDelegate = null, bool isForce = true, bool isShowClose = true, bool isFatal = false, bool positiveIsRed = false, bool negativeIsRed = false)
	{
		// 強制的にダイアログを表示
		// アップデートダイアログを戻ると、アプリと通信できなくなるので、isIgnorePressBackをtrueにしておく
		QueryDialog dialog = QueryDialog.Show(message, iDelegate, isForce, isShowClose, isFatal, positiveIsRed, negativeIsRed);
		// This is set after QueryDialog.Show returns, so it applies to the dialog already
		// displayed; every other argument is passed straight through.
		dialog.isIgnorePressBack = true;
	}
}

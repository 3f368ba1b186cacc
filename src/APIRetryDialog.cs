/*
 * Shows a retry prompt after a failed server call and routes the answer. Yes resends through
 * ServerConnector.Retry. No loads the Title scene directly when a Title instance exists; otherwise
 * it first asks whether to return to the title, where yes leaves the game and no also retries.
 * Show records which of the two input blockers were visible and hides them so the prompt can be
 * used, and Retry shows again only those, so Show must run before Retry.
 */
using UnityEngine;
using NetLog;

/// <summary>
/// 通信リトライダイアログ
/// </summary>
public class APIRetryDialog : BaseDialog
{
	static private bool IsExistDisabler;
	static private bool IsExistAPIDisabler;

	/// <summary>
	/// 通信リトライダイアログを表示する
	/// </summary>
	static public void Show(int iCallerCode)
	{
		Log.d("Show APIRetryDialog");

		// The snapshot lives in static fields, so a second Show before Retry overwrites the first
		// one.
		IsExistDisabler = Disabler.Instance.IsShow;										// 存在を答えが出る前に段存
		IsExistAPIDisabler = APIDisabler.Instance.IsShow;								// 存在を答えが出る前に段存
		Disabler.Instance.Hide();
		APIDisabler.Instance.Hide();

		// The caller code is appended in brackets, so code 12 ends the message with " [12]".
		QueryDialog.Show("通信に失敗しました。\nリトライしますか？" + " [" + iCallerCode + "]", OnCloseQueryDialog, true, false, false, false, true);
	}

	/// <summary>
	/// クエリーダイアログの処理
	/// </summary>
	/// <param name="iPositive">If set to <c>true</c> positive.</param>
	static private void OnCloseQueryDialog(bool iPositive)
	{
		if(iPositive == true)
		{
			// 再通信
			Retry();
		}
		else
		{
			// タイトルシーンが存在しなければ
			if(Title.Instance == null)
			{
				QueryDialog.Show(SystemSettings.Words.Descriptions.RETURN_TITLE_MESSAGE, delegate(bool iPositiveCancel)
					{
						if(iPositiveCancel == true)
						{
							// タイトルに戻る
							if(Loader.Instance.IsGame == true)
							{
								// ゲーム中の場合
								GameManager.Instance.ForceReturnToTitle();
							}
							else
							{
								Loader.Instance.SceneLoad("Title", 0.5f, 0.5f);
							}
						}
						else
						{
							// リトライする
							Retry();
						}
						return;

					}, true, true, true, true, false);
			}
			else
			{
				Loader.Instance.SceneLoad("Title", 0.5f, 0.5f);
			}
		}
	}

	/// <summary>
	/// 再通信処理
	/// </summary>
	static private void Retry()
	{
		if(IsExistDisabler == true) 	{ Disabler.Instance.Show(false, true); }
		if(IsExistAPIDisabler == true) 	{ APIDisabler.Instance.Show(false, true); }

		ServerConnector.Instance.Retry();
	}
}

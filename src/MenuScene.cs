/*
 * Builds the main menu scene from a prefab and routes each menu button to another scene, a dialog,
 * an external URL or a server call. Show loads the prefab, sets the Facebook link button to match
 * the current link state, then hands the scene to BaseShow. The device transfer code and the user
 * name change both block input with Disabler and run an API call with this scene as handler.
 * APIEventHandler then hides the blocker and picks the result message by the sender's type.
 * Clearing the cache ends by reloading the Title scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScene : BaseScene ,APIBase.IAPIBaseEventHandler {

	[SerializeField] SGButtonEx FacebookButton;	//!< Facebook

	//-----------------------------------------------
	// 表示処理
	//-----------------------------------------------
	/**
	 * 表示
	 * @param	iIsDeleteAllScene	全シーンを破棄しますか				default:false
	 */
	 public static void Show(bool iIsDeleteAllScene = false) {
		// lName is both the prefab file name under Prefabs/UI/Scene and the scene name passed to
		// BaseShow, so the two must match.
		string lName = "MenuScene";

		GameObject lObj = Instantiate(Resources.Load("Prefabs/UI/Scene/" + lName)) as GameObject;
		MenuScene lMenuScene = lObj.GetComponent<MenuScene>(); 

		// The button is set up before BaseShow, so the scene is first displayed with the current
		// link state.
		lMenuScene.InitializeFacebookButton();
		lObj.GetComponent<BaseScene>().BaseShow(lName, iIsDeleteAllScene);
	}
	//-----------------------------------------------
	// ボタン入力処理
	//-----------------------------------------------
	//!< オプション画面が押された
	public void OnPressOption() {
		OptionScene.Show();
	}
	//!< お知らせ画面が押された
	public void OnPressNews() {
		NewsScene.Show(null);
	}
	//!< 機種変更画面が押された
	public void OnPressChangePhone() {
		OnPressChangePhoneOther();
	}
	//!< 機種変更が押された（FaceBook版
	private void OnPressChangePhoneFaceBook() {
		PickupDialog.ShowImages ( new string[] {URLs.GetChangePhoneTextureURL( "changephone")}, null, "機種変更");
	}

	//!< 機種変更が押された（iOS版
	private void OnPressChangePhoneOther() {
		// The confirmation has a positive "issue" button and a "close" button;
		// OnCloseChangePhoneConfirmDialog receives which one was chosen.
		LongTextQueryDialog.Show("機種変更", SystemSettings.Words.Descriptions.CHANGEPHONE_CONFIRM, OnCloseChangePhoneConfirmDialog,
		                         0, false, false, false, true, "発行する", "閉じる");
	}

	//!< 機種変更の確認画面が閉じられた
	private void OnCloseChangePhoneConfirmDialog(bool iPositive) {
		if (iPositive) {
			// Input stays blocked while APIDeviceCode runs; APIEventHandler hides the blocker
			// again.
			Disabler.Instance.Show(false,true);
			APIDeviceCode.Exec(this);
		}
	}

	//!< API実行結果が渡される
	public void 	APIEventHandler( APIBase iSender , bool iSuccess ) {
		// Hide runs before the sender and success checks, so the blocker is cleared on failure
		// too; a failed call shows no message here.
		Disabler.Instance.Hide();
		if (iSender is APIDeviceCode) {
			if (iSuccess) {
				// The issued text is followed by the privateUserId and transferCode read from
				// DeviceCodeData.TransferCodeResponse, each on its own line.
				MessageReceiveDialog.Show( SystemSettings.Words.Descriptions.CHANGEPHONE_ISSUED + "\n\nID:" + DeviceCodeData.TransferCodeResponse.privateUserId + "\nコード:" + DeviceCodeData.TransferCodeResponse.transferCode, null, true);
			}
		}else if (iSender is APIUserNameSave) {
			if (iSuccess) {
				MessageReceiveDialog.Show("ユーザー名を変更しました。", null, true);
			}
		}
	}

	//!<サポート画面が押された
	public void OnPressSupport() {
		Application.OpenURL(URLs.URL_SUPPORT);
	}
	//!<ユーザーID画面が押された
	public void OnPressUserId() {
		// Shows the friend code stored in PlayerPrefs, using rich-text color and size tags, with a
		// note that this ID is not the one used for friend search.
		MessageReceiveDialog.Show("ユーザーID:<color=#00ffff><size=32>" +  PlayerPrefs.GetString(PlayerPrefsKey.FRIEND_CODE) + "</size></color>\n\n"
		                          + "<color=#ffff00>※このIDはフレンドの検索用ではありません。</color>\n"
		                          + "フレンド検索用のIDは「フレンド」→「検索オススメ」に\n"
		                          + "表示される「自分のフレンドID」で確認出来ます。", null, true);
	}
	//!<ユーザー名の変更画面が押された
	public void OnPressChangeUserName() {
		InputCanvas.Instance.Show("ユーザー名を入力して下さい", UserStatusData.UserStatusResponse.userName, 10, OnInputedUserName); // Limitはサーバで 10になってたので合わせた
	}
	//!<ユーザー名が入力された
	private void OnInputedUserName(string inputStr) {
		// Empty or whitespace-only input is dropped with no call and no message; for example "   "
		// has Length 3 but trims to empty.
		if (inputStr.Length > 0 && inputStr.Trim() != string.Empty) {
			Disabler.Instance.Show(false,true);
			APIUserNameSave.Exec(this, inputStr);
		}
	}

	//!< クレジット画面が押された
	public void OnPressCredit() {
		PickupDialog.ShowImages ( new string[] {URLs.GetCreditTextureURL ()}, null, "クレジット");
	}

	//!<キャッシュクリア画面が押された
	public void OnPressCacheClearButton() {
		// When clearing finishes, OnCloseCache reloads the Title scene.
		SGUtils.ClearCache(OnCloseCache);
	}
	//!< キャッシュクリアが終了した
	private void OnCloseCache() {
		Loader.Instance.SceneLoad("Title" );
	}

	//!<その他画面が押された
	public void OnPressOther() {
		OtherMenuScene.Show();
	}
	//!<ヘルプ画面が押された
	public void OnPressHelp() {
		Application.OpenURL(URLs.URL_HELP);
	}

	//!<FacebookButtonの初期化
	private void InitializeFacebookButton () {
		// When APIInfo.Linked is true the button is disabled and shows the linked label; otherwise
		// it is enabled with the link label.
		FacebookButton.SetEnabled(!APIInfo.Linked,false);
		if (APIInfo.Linked) {
			FacebookButton.SetButtonText("Facebook連携済");
		}else {
			FacebookButton.SetButtonText("Facebook連携");
		}
	}
	//!<Facebook連携が押された
	public void OnPressFacebook() {
		LoginFacebookDialog.Show(OnCloseLoginFacebookDialog);
	}
	//!<Facebook連携が終了した
	private void OnCloseLoginFacebookDialog(bool iIsSuccess) {
		// Only a successful link refreshes the button; a cancelled or failed dialog leaves it as
		// it was.
		if (iIsSuccess) {
			InitializeFacebookButton();
		}
	}
}

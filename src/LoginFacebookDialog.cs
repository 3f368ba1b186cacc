/*
 * Runs a Facebook login from a dialog and reports through a callback whether a Facebook user id
 * was obtained. OnLogin blocks input and asks for read permissions. LoginCallback then requests
 * the user's profile, and callAssociate parses the JSON response and stores the id. Whatever the
 * outcome, callAssociate removes the block and closes the dialog, and the OnClose handler set in
 * Show reports IsSuccessLogin to the caller.
 */
using UnityEngine;
using System.Collections
;using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoginFacebookDialog : BaseDialog
{
	[SerializeField]
	private TextureLoader ImageObj;
	
	[SerializeField]
	private RectTransform Content;
	
	private LoginFacebookDialog.OnCloseLoginFacebookDialog OnCloseLoginFacebookDialogDelegate;
	
	private bool IsSuccessLogin;
	
	public static void Show(LoginFacebookDialog.OnCloseLoginFacebookDialog iOnCloseLoginFacebookDialog)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/LoginFacebookDialog")) as GameObject;
		LoginFacebookDialog myDialog = obj.GetComponent<LoginFacebookDialog>();
		myDialog.OnCloseLoginFacebookDialogDelegate = iOnCloseLoginFacebookDialog;
		// The dialog's own OnClose is redirected so that closing always reports the login result.
		myDialog.OnClose = myDialog.OnCloseDialog;
		myDialog.IsSuccessLogin = false;
		DialogManager.Instance.Show(obj, true, null, 0, true);
	}
	
	public override void PreInitialize()
	{
		IncWaitInitializeCount(1);
		ImageObj.LoadImage(URLs.GetFacebookTextureURL("info"), onLoaded);
	}

	public override void Initialize()
	{
		Scenario.Instance.PlayScenario("FriendRanking", null);
	}

	private void onLoaded(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount(1);
		
		if(success)
		{
			GameObject o = (GameObject)obj;
			// On success, the image is placed at minus half of the loaded height, and the scroll
			// content takes the loaded size.
			ImageObj.transform.localPosition = new Vector3(ImageObj.transform.localPosition.x
			                                              		, (-(o.GetComponent<RectTransform>().sizeDelta.y) / 2)
			                                              		, ImageObj.transform.localPosition.z);
			Content.sizeDelta = o.GetComponent<RectTransform>().sizeDelta;
		}
	}
	
	public void OnLogin()
	{
		Disabler.Instance.Show(false, true);
		var perms = new List<string>(){"public_profile", "email", "user_friends"};
		
		FB.LogInWithReadPermissions(perms, LoginCallback);
	}
	
	void LoginCallback(ILoginResult result)
	{
		// The profile request runs whatever the login result was. Success is decided only by the
		// profile response.
		FB.API("me?locale=ja_JP", HttpMethod.GET, callAssociate);
	}
	
	void callAssociate(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.RawResult))
		{
			var dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.RawResult);
			
			// The login counts as successful only when the response contains "id". That id becomes
			// fuid, the account is marked linked, and APIVerify is run.
			if (dict.ContainsKey("id"))
			{
				MyStatus.status.fuid	= (string)dict["id"];
				IsSuccessLogin = true;
				APIInfo.Linked = true;
				APIVerify.Exec(Loader.Instance, (string)MyStatus.status.fuid);
			}
		}
		
		// This step runs on every path, so the Disabler shown in OnLogin is always removed and the
		// dialog always closes.
		Disabler.Instance.Hide();
		OnPressClose();
	}
	
	
	private void OnCloseDialog()
	{
		if(OnCloseLoginFacebookDialogDelegate != null)
		{
			OnCloseLoginFacebookDialogDelegate(IsSuccessLogin);
		}
	}
	
	public delegate void OnCloseLoginFacebookDialog(bool iIsSuccess);
}

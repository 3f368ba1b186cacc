/*
 * Age confirmation dialog that shows two monthly spending limits and saves the age band chosen
 * with one of three buttons. Each button stores the age type and the current epoch milliseconds in
 * UserFreeData, shows the input blocker, pushes free data with UpdateFreeData and saves through
 * APIUserSave. OnSaveComplete then hides the blocker and closes whether or not the save succeeded.
 */
using UnityEngine;

/// <summary>
/// 年齢認証ダイアログ
/// </summary>
public class AgeVerificationDialog : BaseDialog
{
	#region == プレハブに配置するプロパティ群 ==

	public UnityEngine.UI.Text price1;
	public UnityEngine.UI.Text price2;

	#endregion

	#region == 表示 ==

	/// <summary>
	/// 年齢認証ダイアログを表示する
	/// </summary>
	static public GameObject Show()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialog/AgeVerificationDialog"));
		DialogManager.Instance.Show(go);

		return go;
	}

	#endregion

	#region == 基本処理 ==

	/// <summary>
	/// 初回サーバ接続の前に呼ばれます
	/// </summary>
	public override void PreInitialize()
	{
		// This is set during PreInitialize, and the three buttons are the only closing paths
		// defined in this class.
		isIgnorePressBack = true;
		price1.text = "月 " + SystemSettings.Parameters.AGE_LIMIT_PRICE1 + "円まで";
		price2.text = "月 " + SystemSettings.Parameters.AGE_LIMIT_PRICE2 + "円まで";
	}

	#endregion

	public void OnPressButton1()
	{
		UserFreeData.freeData.ageType = (int)UserFreeData.AgeType.AGE_1;
		UserFreeData.freeData.ageDialogCloseDate = APIBase.GetEpochMills();
		Disabler.Instance.Show(false, true);

		MyStatus.status.UpdateFreeData();
		APIUserSave.Exec("AgeVerificationDialog", null, OnSaveComplete);
	}

	public void OnPressButton2()
	{
		UserFreeData.freeData.ageType = (int)UserFreeData.AgeType.AGE_2;
		UserFreeData.freeData.ageDialogCloseDate = APIBase.GetEpochMills();
		Disabler.Instance.Show(false, true);

		MyStatus.status.UpdateFreeData();
		APIUserSave.Exec("AgeVerificationDialog", null, OnSaveComplete);
	}

	public void OnPressButton3()
	{
		UserFreeData.freeData.ageType = (int)UserFreeData.AgeType.AGE_3;
		UserFreeData.freeData.ageDialogCloseDate = APIBase.GetEpochMills();
		Disabler.Instance.Show(false, true);

		MyStatus.status.UpdateFreeData();
		APIUserSave.Exec("AgeVerificationDialog", null, OnSaveComplete);
	}

	/// <summary>
	/// 年齢認証ダイアログを閉じる
	/// </summary>
	private void OnSaveComplete(bool iSuccess)
	{
		Disabler.Instance.Hide();
		CloseWithAnimation();
	}
}

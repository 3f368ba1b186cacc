/*
 * Dialog for buying extra accessory slots with currency of price type 2. PreInitialize fills one
 * row per ACCESSORY_EXTENSIONS entry and holds initialization until every icon load reports back.
 * A button press checks the slot cap and calls ConsumeItem, whose completion saves through
 * UpdateFreeData and APIUserSave before the blocker is hidden and the dialog closes.
 */
using UnityEngine;

/// <summary>
/// アクセサリー所持数拡張ダイアログ
/// </summary>
public class AccessoryBoxExtensionDialog : BaseDialog
{
    [SerializeField]
    private TextureLoader[] ExtensionButtonIcons;
    [SerializeField]
    private UnityEngine.UI.Text[] ExtensionButtonTexts;
    [SerializeField]
    private UnityEngine.UI.Text[] ExtensionInfos;

	/// <summary>
	/// アクセサリー所持数拡張ダイアログを表示する
	/// </summary>
	static public GameObject Show(OnHiddenDelegate iOnHiddenAccessoryBoxExtensionDialog)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialog/AccessoryBoxExtensionDialog"));

		DialogManager.Instance.Show(go);

		go.GetComponent<AccessoryBoxExtensionDialog>().onHiddenDelegate += iOnHiddenAccessoryBoxExtensionDialog;
		return go;
	}

	/// <summary>
	/// 初回サーバ接続の前に呼ばれます
	/// </summary>
	public override void PreInitialize()
	{
		// One pending load is counted per icon, and OnLoadedGemIcon releases one per callback
		// whatever its success flag. The text arrays and ACCESSORY_EXTENSIONS must be at least as
		// long as ExtensionButtonIcons.
		IncWaitInitializeCount(ExtensionButtonIcons.Length);
		for (int index = 0; index < ExtensionButtonIcons.Length; index++)
		{
			SGUtils.LoadPriceSmallIcon(ExtensionButtonIcons[index], 2, OnLoadedGemIcon);
			ExtensionButtonTexts[index].text = SystemSettings.Parameters.ACCESSORY_EXTENSIONS[index].PRICE.ToString();
			ExtensionInfos[index].text = "<color=#AA0000>+" + SystemSettings.Parameters.ACCESSORY_EXTENSIONS[index].COUNT.ToString() + "</color><size=26>スロット</size>";
		}
	}

	private void OnLoadedGemIcon(bool success, Object obj)
	{
		DecWaitInitializeCount(1);
	}

	public void OnPressExtensionButton(int iButtonIndex)
	{
		// The cap check below lets the total reach MAX_ACCESSORY exactly: with maxAccessory 100
		// and COUNT 10, a cap of 110 passes, while a cap of 105 gives 110 > 105 and refuses.
		int price = SystemSettings.Parameters.ACCESSORY_EXTENSIONS[iButtonIndex].PRICE;

		// 最大所持数に達していたら、以下メッセージを出す
		if(MyStatus.status.maxAccessory + SystemSettings.Parameters.ACCESSORY_EXTENSIONS[iButtonIndex].COUNT > SystemSettings.Parameters.MAX_ACCESSORY)
		{
			// 最大に達しています
			MessageReceiveDialog.Show("これ以上アクセサリー所持数を\n増やすことは出来ません。\n\nアクセサリー所持数の限界数は現在\n" + SystemSettings.Parameters.MAX_ACCESSORY + "です。");
			return;
		}

		// 真珠の所持数が足りていたらこの場で
		if(SGUtils.GetIsEnoughPrice(2, price) == true)
		{
			// When the price is affordable, the slot count is raised locally before ConsumeItem
			// runs. The blocker shown here is hidden in OnSavedAccessoryBoxExtension.
			Disabler.Instance.Show(false, true);
			UserFreeData.freeData.accessoryExtensionCount += SystemSettings.Parameters.ACCESSORY_EXTENSIONS[iButtonIndex].COUNT;
		}

		MyStatus.status.ConsumeItem(2, price, true, OnSaveComplete, 0, true, null, 0);
	}

	private void OnSaveComplete(bool iSuccess)
	{
		MyStatus.status.UpdateFreeData();
		APIUserSave.Exec("AccessoryBoxExtensionDialog.OnSaveComplete", null, OnSavedAccessoryBoxExtension);
	}

	private void OnSavedAccessoryBoxExtension(bool iSuccess)
	{
		Disabler.Instance.Hide();
		OnPressClose();
	}
}

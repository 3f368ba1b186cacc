/*
 * Asks whether to spend a rarity-dependent number of one configured item to limit-break a shimobe.
 * It shows the item, how many are held, and the plus count and level cap before and after. On
 * confirm it consumes the items through MyStatus, adds one more copy of the shimobe, saves to the
 * server, and then opens the limit-break animation and closes. The caller's OnClose is also
 * invoked when the animation dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャで被ったシモベを指定レベル以上強化した場合のダイアログ
/// </summary>
public class UseLimitBreakDialog : BaseDialog
{
	[SerializeField]
	private Text DescriptionText;
	[SerializeField]
	private Text TextText;
	[SerializeField]
	private Text HaveCount;

	[SerializeField]
	private TextureLoader IconObj;

	ShimobeData MyShimobeData;
	ShimobeData.AddShimobeResult AddShimobeResult;

	public static GameObject Show(ShimobeData iShimobeData, BaseDialog.OnCloseDelegate iOnClose)
	{
		GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/Dialog/UseLimitBreakDialog")) as GameObject;

		UseLimitBreakDialog useLimitBreakDialog = prefab.GetComponent<UseLimitBreakDialog>();
		useLimitBreakDialog.OnClose = iOnClose;
		useLimitBreakDialog.MyShimobeData = iShimobeData;
		DialogManager.Instance.Show(prefab);
		return prefab;
	}

	public override void PreInitialize()
	{
		int itemId = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_ID;
		// Rarity 1 reads the first entry of the list, rarity 2 the second, and so on.
		int haveNum = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_NUM_LIST[ShimobeMaster.GetShimobeDataById((int)MyShimobeData.shimobeId).rarity - 1];
		ItemMaster.ItemData iData = ItemMaster.GetItemMasterDataById(itemId);
		// An itemId of 0 means the item is not in the master; the question text is then left as it
		// is in the prefab.
		if(iData.itemId != 0){
			TextText.text = iData.itemName + "を <color=#ffff00>" + haveNum + "個 </color>使用して限界突破しますか？";
		}

		SGUtils.LoadIcon(this.IconObj, iData.itemCategory, iData.itemId);
		this.HaveCount.text = SGUtils.GetHaveCountByPriceType(Types.ITEMTYPE_ITEM, itemId).ToString();

		int LastMaxLevel = MyShimobeData.MaxLevel;
		// Both caps start from MaxLevel and add the level bonus for the current and the next plus
		// count. With MaxLevel 50 and bonuses of 5 and 10, the text reads Lv55 ➡ Lv60.
		int beforePlus = LastMaxLevel + ShimobeRankMasterData.GetPlusToAddLevel(this.MyShimobeData.Plus);
		int afterPlus = LastMaxLevel + ShimobeRankMasterData.GetPlusToAddLevel(this.MyShimobeData.Plus + 1);
		DescriptionText.text = "限界突破回数: " + this.MyShimobeData.Plus + " <color=#00ffff>➡ " + (this.MyShimobeData.Plus + 1) + "</color>" + 
			"\nレベル上限: Lv" + beforePlus + " <color=#00ffff>➡ Lv" + afterPlus + "</color>";
	}
	
	public override void Initialize()
	{
	}
	
	public void OnClickLimitBreakButton()
	{
		NetLog.Log.d("UseLimitBreakDialog.OnClickLimitBreakButton");
		int itemId = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_ID;
		int haveNum = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_NUM_LIST[ShimobeMaster.GetShimobeDataById((int)MyShimobeData.shimobeId).rarity - 1];
		ItemMaster.ItemData iData = ItemMaster.GetItemMasterDataById(itemId);

		if(iData.itemId != 0){
			// Input stays blocked across the consume and save calls and is lifted in the save
			// callback.
			Disabler.Instance.Show(false, true);

			MyStatus.status.ConsumeItem(Types.ITEMTYPE_ITEM, haveNum, true, delegate(bool iSuccess){

				NetLog.Log.d("UseLimitBreakDialog.OnSaved", iSuccess);
				if(iSuccess){
					// The result is kept in a field so that the save callback can pass it to
					// LimitBreakAnimationDialog.
					AddShimobeResult = MyStatus.status.AddItem(new Reward(Types.ITEMTYPE_SHIMOBE, (int)MyShimobeData.shimobeId, 1), true, null);

					MyStatus.status.UpdateFreeData();
					// The animation opens whether or not the save succeeded, because iSuccess2 is
					// not checked.
					APIUserSave.Exec("UseLimitBreakDialog", null, delegate(bool iSuccess2){
						LimitBreakAnimationDialog.Show(MyShimobeData, AddShimobeResult, this.OnCloseLimitBreakAnimationDialog);
						Disabler.Instance.Hide();
						this.CloseWithAnimation();
					});
				}
			}, itemId);
		} else {
			// If the item is missing from the master, the dialog just closes and nothing is
			// consumed.
			this.CloseWithAnimation();
		}
	}

	void OnCloseLimitBreakAnimationDialog()
	{
		if(OnClose != null){
			OnClose();
		}
	}
}

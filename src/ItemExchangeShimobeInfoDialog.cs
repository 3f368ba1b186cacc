/*
 * Shows the details of one shimobe inside the item exchange scene, together with the exchange
 * entries offered for it and the player's empty-shell count. PreInitialize reads the shimobe id
 * from ItemExchangeScene and fills the name, rarity, type, shields, catchphrase and the Ooo button
 * from ShimobeMaster. It then prepares ItemExchangeMaster's per-shimobe list, which sizes the
 * infinite scroll and decides whether the empty-result message shows. One initialize wait is held
 * until the large icon has loaded in onLoaded. Hide hands the id back to the scene as -1, and
 * UpdateUnit lets callers refresh the count and every visible row after an exchange.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemExchangeShimobeInfoDialog : BaseDialog
{
	public Image rarity;
	public Image type;
	public Text nameText;

	public Sprite[] raritySp;
	public Sprite[] typeSp;

	public Text shimobeTypeText;
	public InvalidSickShields MyInvalidSickShields;
	public InfiniteScroll infiniteScroll;
	
	public ItemControllerLimited itemController;
	
	public GameObject icon;

	public TextureLoader emptyShellIcon;
	public Text emptyShellText;

	public Text emptyError;

	public GameObject catchPhraseBase;
	public Text catchPhrase;

	public GameObject OooButton;

	private ShimobeMaster.ShimobeMasterData shimobeData;


	/// <summary>
	/// Set in PreInitialize to the most recently opened dialog, so other code can reach the live
	/// instance.
	/// </summary>
	public static ItemExchangeShimobeInfoDialog Instance;

	public override void PreInitialize()
	{
		Instance = this;

		// Released only by onLoaded once the large shimobe texture has arrived.
		IncWaitInitializeCount(1);

		var shimobeId = ItemExchangeScene.Instance.GetShimobeInfoShimobeId();

		this.shimobeData = ShimobeMaster.GetShimobeDataById(shimobeId);
		
		// A shimobeId of 0 means the master lookup found nothing, so all master-driven visuals are
		// skipped.
		if(this.shimobeData.shimobeId != 0)
		{
			nameText.text = ShimobeMaster.GetShimobeName(this.shimobeData.shimobeId, 0);
			
			// Rarity is 1-based while the sprite array is 0-based: rarity 1 uses raritySp[0] and
			// rarity 3 uses raritySp[2]. The type sprite and type label below are indexed by
			// shimobeType directly.
			rarity.sprite = raritySp[this.shimobeData.rarity-1];
			rarity.SetNativeSize();
			type.sprite = typeSp[this.shimobeData.shimobeType];
			shimobeTypeText.text = SystemSettings.Parameters.SHIMOBE_TYPES[this.shimobeData.shimobeType];
			
			var shimobeMasterData = ShimobeMaster.GetShimobeDataById(this.shimobeData.shimobeId);
			
			if(shimobeMasterData.shimobeId != 0)
			{
				this.MyInvalidSickShields.InitializeShields(true, shimobeMasterData.invalidSicks);
			}
			
			SGTextureLoader.LoadImage(icon, URLs.GetShimobeTextureURL(ShimobeMaster.GetShimobeResourceName(this.shimobeData.shimobeId, 0), URLs.TEXTURE_SIZE.large), onLoaded, false);
		}
		
		// This must run before SetMax and infiniteScroll.Initialize, because both depend on
		// useableItemExchangeMasterForShimobeInfo, which it fills.
		ItemExchangeMaster.InitializeShowableForShimobeInfo(shimobeId);
		
		this.itemController.SetMax(ItemExchangeMaster.useableItemExchangeMasterForShimobeInfo.Count);
		
		infiniteScroll.Initialize();

		OooButton.SetActive(ShimobeMaster.GetIsExistOoo(this.shimobeData.shimobeId));

		// エンプティシェル・カウント
		SGUtils.LoadPriceSmallIcon(this.emptyShellIcon, 9);
		
		DrawEmptyShellCount();

		// A null or empty catchphrase hides both its base and its text, and the text is cleared.
		if(this.shimobeData.Catchphrase != null && this.shimobeData.Catchphrase != string.Empty)
		{
			this.catchPhraseBase.SetActive(true);
			this.catchPhrase.gameObject.SetActive(true);
			this.catchPhrase.text = this.shimobeData.Catchphrase;
		}
		else
		{
			this.catchPhraseBase.SetActive(false);
			this.catchPhrase.gameObject.SetActive(false);
			this.catchPhrase.text = string.Empty;
		}

		// The error text appears only when there are no exchange entries for this shimobe.
		emptyError.gameObject.SetActive(ItemExchangeMaster.useableItemExchangeMasterForShimobeInfo.Count == 0);
	}

	/// <summary> エンプティシェルカウント表示 </summary>
	private void DrawEmptyShellCount()
	{
		this.emptyShellText.text = MyStatus.status.emptyShell.ToString();
	}

	private void onLoaded(bool success, Object obj)
	{
		// Releases the wait that PreInitialize added, whether or not the load succeeded.
		DecWaitInitializeCount(1);

		// The loaded object is assumed to be a GameObject. Its rotation and scale are reset before
		// the motion trigger is sent to the icon's Animator.
		var o = obj as GameObject;
		o.transform.localRotation = Quaternion.identity;
		o.transform.localScale = Vector3.one;
		icon.GetComponent<Animator>().SetTrigger(this.shimobeData.GetMotionName() + "L");
	}

	/// <summary> おおーボタン・クリック </summary>
	public void OnClickOooButton()
	{
		OooInfoDialog.Show(this.shimobeData.shimobeId, null);
	}

	public static void Show()
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/ItemExchangeShimobeInfoDialog")) as GameObject;
		DialogManager.Instance.Show(obj, true, null, 0, true);
	}

	public override void Initialize()
	{

	}

	public override void Hide(Component iSender, Hashtable aData)
	{
		// Writes -1 back to the scene so that no shimobe stays selected for the info view after
		// the dialog closes.
		ItemExchangeScene.Instance.SetShimobeInfoShimobeId(-1);
	}

	public void OnClickShimobeDetailButton()
	{
	}

	/// <summary>
	/// Called from outside after the player's data changes. It redraws the empty-shell count and
	/// asks every ItemExchangeUnit in the scroll list to redraw itself.
	/// </summary>
	public void UpdateUnit()
	{
		DrawEmptyShellCount();

		for(var i=0; i<this.infiniteScroll.m_itemList.Count; i++)
		{
			this.infiniteScroll.m_itemList[i].gameObject.GetComponent<ItemExchangeUnit>().UpdateUnit();
		}
	}
}

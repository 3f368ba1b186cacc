/*
 * Tells the player that a currency or item is short and offers routes to the gem shop or the
 * energy shop. Show stores the close callback in a static field and calls Initialize to set the
 * price type, price, item id and gem type before DialogManager shows the dialog. PreInitialize
 * then uses those fields to choose which panel, icon and message appear. The one initialize wait
 * is released when the icon loads. BroadCast closes the dialog by itself once SGUtils reports that
 * the price can now be paid, and OnHidden passes the close on to the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPurchaseConfirmDialog : BaseDialog
{
	[SerializeField]
	Text description;
	[SerializeField]
	GameObject gemObj;
	[SerializeField]
	GameObject coinObj;
	[SerializeField]
	GameObject energyObj;
	[SerializeField]
	GameObject itemObj;
	[SerializeField]
	TextureLoader attachImage;

	int type;
	int price;
	int itemId;
	int gemType;

	/// <summary>
	/// Static, so each Show call replaces the callback left by the previous one.
	/// </summary>
	static OnDelegate onDelegate;

	public static GameObject Show(int type, int itemId = 0, int price = 0, int iGemType = 0, OnDelegate iDelegate = null)
	{
		onDelegate = iDelegate;

		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/ItemPurchaseConfirmDialog")) as GameObject;
		// Show's parameter order is type, itemId, price, and this call reorders them into
		// Initialize's type, price, itemId.
		obj.GetComponent<ItemPurchaseConfirmDialog>().Initialize(type, price, itemId, iGemType);
		DialogManager.Instance.Show(obj);
		return obj;
	}

	public override void PreInitialize()
	{
		// Released by OnLoadedIcon. Only the case branches below start an icon load.
		IncWaitInitializeCount(1);
		gemObj.SetActive(false);
		coinObj.SetActive(false);
		energyObj.SetActive(false);
		itemObj.SetActive(false);
		
		onHiddenDelegate += OnHidden;
		
		switch (type)
		{

		case 4:
			energyObj.SetActive(true);
			SGUtils.LoadPriceMiddleIcon(attachImage, type, OnLoadedIcon);
			description.text = SystemSettings.Words.Descriptions.ENERGY_EMPTY;
			break;
			
		case 1:
			coinObj.SetActive(true);
			SGUtils.LoadPriceMiddleIcon(attachImage, type, OnLoadedIcon);
			description.text = SystemSettings.Words.Descriptions.COIN_EMPTY;
			break;

		case 2:
			gemObj.SetActive(true);
			SGUtils.LoadPriceMiddleIcon(attachImage, type, OnLoadedIcon);
			// Gem types 0 and 2 share the general gem message, and type 1 uses the paid-gem
			// message.
			switch(gemType)
			{
			case 0:
			case 2:
				description.text = SystemSettings.Words.Descriptions.GEM_EMPTY;
				break;

			case 1:
				description.text = SystemSettings.Words.Descriptions.PAIDGEM_EMPTY;
				break;
			}
			break;

		// All of these types are treated as items: the icon comes from the item URL, and the
		// message starts with the item's name.
		case 3:
		case 9:
		case 11:
		case 12:
		case 13:
		case 16:
			itemObj.SetActive(true);
			attachImage.LoadImage(URLs.GetItemMiddleURL(itemId), OnLoadedIcon);

			description.text = SGUtils.GetName(type, itemId) + SystemSettings.Words.Descriptions.ITEM_EMPTY;
			break;
			
		}
	}
	
	private void OnLoadedIcon(bool success, Object obj)
	{
		DecWaitInitializeCount(1);
	}

	public void Initialize(int iPriceType, int iPrice, int iItemId = 0, int iGemType = 0)
	{

		this.type = iPriceType;
		this.price = iPrice;
		this.itemId = iItemId;
		this.gemType = iGemType;
	}

	public void OnPressGemShop()
	{
		CloseWithAnimation();
		// Inside the game the gem shop dialog opens directly. Elsewhere the request goes through
		// the header.
		if(Loader.Instance.IsGame)
			GemShopDialog.Show();
		else
			HeaderAndFooter.Instance.Header.OnPressGemShop();
	}

	public void OnPressHealEnergy()
	{
		CloseWithAnimation();
		HeaderAndFooter.Instance.Header.OnPressEnergyShop();
	}

	public void OnPressVideo()
	{
	}
	
	public void OnHidden()
	{
		if (onDelegate != null)
			onDelegate();
	}

	public override void BroadCast()
	{
		// Closes only while active, and only when the stored type, price and item id now pass
		// GetIsEnoughPrice.
		if(gameObject.activeSelf)
		{
			if(SGUtils.GetIsEnoughPrice(type, price, itemId))
			{
				CloseWithAnimation();
			}
		}
	}
	public delegate void OnDelegate();
}

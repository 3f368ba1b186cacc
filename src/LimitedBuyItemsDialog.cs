/*
 * Holds pickup image names, price display fields and a close handler for a limited-purchase
 * dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LimitedBuyItemsDialog : BaseDialog
{
	private static LimitedBuyItemsDialog instance_ = null;
	public static LimitedBuyItemsDialog Instance 
	{
		get
		{
			return instance_;
		}
	}
	
	public RectTransform content;

	public GameObject attachPickup;
	/// <summary>
	/// Row 0 is empty, and rows 1 and 2 each hold two image names.
	/// </summary>
	static string[][] PickupURLs = new string[][]
	{
		new string[0],
		new string[]{"LimitedBuyitems001", "LimitedBuyitems003"},
		new string[]{"LimitedBuyitems002", "LimitedBuyitems003"}
	};

	SystemSettings.LIMITEDBUY_ITEM limitedBuyItems;

	public Text gemText;
	public TextureLoader attachPriceIcon;
	public Text priceText;

	List<ShimobeData.AddShimobeResult> addShimobeResults;
	int id;

	int loadPickupImageIndex;
	float sumImageHeight;

	/// <summary>
	/// Starts the close animation and then calls OnClose immediately, without waiting for the
	/// dialog to finish hiding.
	/// </summary>
	public void OnPressCloseDialog()
	{
		CloseWithAnimation();
		if(OnClose != null)
			OnClose();
	}


}

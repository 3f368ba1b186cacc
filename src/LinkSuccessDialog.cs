/*
 * Confirms a successful account link by showing a description, the reward coins from LinkData in
 * yellow text, and a coin icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkSuccessDialog : BaseDialog
{	
	public Text descriptionText;
	public Text coinText;
	
	
	public override void PreInitialize()
	{
		this.descriptionText.text		= SystemSettings.Words.Descriptions.ASSOCIATE_SUCCESS;
		this.coinText.text = "<color=#ffff00>" + LinkData.AssociateResponse.rewardCoin + "</color>" + SystemSettings.Words.Descriptions.ASSOCIATE_REWARD;

		// The icon goes onto the direct child named "AttachCoinIcon", and its load callback is
		// null.
		var ob = base.transform.FindChild("AttachCoinIcon").gameObject;
		SGTextureLoader.LoadImage(ob, URLs.GetItemSmallURL(ItemMaster.GetCoinItem().itemId), null, false);
	}
}

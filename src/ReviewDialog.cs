/*
 * Shows a review request with the reward price and item icon, and logs a retention event to two
 * trackers both on open and on accept. Accepting sets a flag on Loader, stores the review-present
 * flag in PlayerPrefs, opens the version-up URL and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviewDialog : BaseDialog
{
	[SerializeField]
	private Text Description;

	[SerializeField]
	private TextureLoader Icon;

	[SerializeField]
	private Text PriceText;

	public static GameObject Show()
	{
		IGAWorks.Retention("reviewdialog");
		FabricManager.Retention("reviewdialog");
		GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/Dialog/ReviewDialog")) as GameObject;

		DialogManager.Instance.Show(prefab, true);
		return prefab;
	}

	public override void PreInitialize()
	{
		this.Description.text = SystemSettings.Words.Descriptions.REVIEW_MESSAGE;
		this.PriceText.text = "+" + SystemSettings.Parameters.REVIEW_ITEM.price.ToString();

		// The icon loads asynchronously, so the wait count goes up by one here and back down in
		// onLoaded when the load callback fires, whether or not the load succeeded.
		IncWaitInitializeCount(1);
		Icon.LoadImage(URLs.GetItemSmallURL(SystemSettings.Parameters.REVIEW_ITEM.id), onLoaded);
	}

	private void onLoaded(bool success, Object obj)
	{
		DecWaitInitializeCount(1);
	}


	public void OnPressReview()
	{
		IGAWorks.Retention("reviewdialog_ok");
		FabricManager.Retention("reviewdialog_ok");

		Loader.Instance.reviewBack = true;
		// Saved before the URL is opened.
		PlayerPrefs.SetInt(PlayerPrefsKey.REVIEW_PRESENT, 1);
		PlayerPrefs.Save();

		Application.OpenURL(URLs.GetVerUpURL());

		OnPressClose();
	}
}

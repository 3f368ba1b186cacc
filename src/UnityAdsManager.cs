/*
 * Shows a rewarded Unity Ads video and reports through one static callback whether it was watched
 * to the end. If no ad is ready, it shows an error dialog and reports false at once.
 */
using UnityEngine.Advertisements;

public class UnityAdsManager
{
	public delegate void OnShown(bool iIsSuccess);
	
	/// <summary>
	/// Static and overwritten by each ShowAds call, so only the latest caller receives the result.
	/// </summary>
	private static OnShown OnShownDelegate;
	
	public static void ShowAds(OnShown iOnShown)
	{
		OnShownDelegate = iOnShown;
		if(Advertisement.IsReady())
		{
			// Disabler is shown before the ad and hidden in rewardCallback when the ad ends.
			Disabler.Instance.Show(false, true);
			
			ShowOptions showOption = new ShowOptions();
			showOption.resultCallback = rewardCallback;
			Advertisement.Show("rewardedVideo", showOption);
		}
		else{
			MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.UNITYAD_ERROR, null, true, false, false);
			
			if(OnShownDelegate != null)
			{
				OnShownDelegate(false);
			}
		}
	}
    private static void rewardCallback(ShowResult result)
    {
		Disabler.Instance.Hide();
        // Only Finished counts as success; Skipped and Failed both report false.
        if (result == ShowResult.Finished)
        {
			if(OnShownDelegate != null)
			{
				OnShownDelegate(true);
			}
        }
        else
        {
			if(OnShownDelegate != null)
			{
				OnShownDelegate(false);
			}
        }
    }
}

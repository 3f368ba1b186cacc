// Stand-in for the IGAWorks AdPopcorn offerwall plugin for iOS (AdPopcornOfferwallPluginIOS): a
// plain service stand-in whose calls do nothing.
public static class AdPopcornOfferwallPluginIOS
{
	public static void DidGiveRewardItemWithRewardKey(string rewardKey)
	{
	}
}

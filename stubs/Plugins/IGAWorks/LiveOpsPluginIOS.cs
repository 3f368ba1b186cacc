// Stand-in for the IGAWorks LiveOps plugin for iOS (LiveOpsPluginIOS): a plain service stand-in
// whose popup calls do nothing.
public class LiveOpsPluginIOS
{
	public static void LiveOpsPopupShowPopups(string popupSpaceKey)
	{
	}

	public static void LiveOpsPopupDestroyPopup()
	{
	}
}

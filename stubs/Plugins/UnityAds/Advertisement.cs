// Stand-in for the Unity Ads API (UnityEngine.Advertisements): a plain ad-service stand-in. An ad
// is always ready; showing one plays nothing and answers ShowResult.Finished on the next frame.
using System;
using PluginStandIns;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady()
		{
			return true;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Console.WriteLine("[Advertisement] shown: " + placementId);
			if (showOptions != null && showOptions.resultCallback != null)
			{
				Action<ShowResult> callback = showOptions.resultCallback;
				NextFrame.Run(() => callback(ShowResult.Finished));
			}
		}
	}
}

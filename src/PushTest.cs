/*
 * Drives the IgaworksUnityPluginAOS plugin for a push test. Awake registers a deep-link logger,
 * starts the plugin, the app session and LiveOps under a fixed user id. On each pause the session
 * is ended. On each resume the session is restarted, LiveOps is resumed and a client push event is
 * cancelled and scheduled again.
 */
using UnityEngine;
using IgaworksUnityAOS;

public class PushTest : MonoBehaviour {
	void Awake () {
		
		// The callback is assigned before InitPlugin, so it is already in place when
		// initialization runs.
		IgaworksUnityPluginAOS.OnReceiveDeeplinkData = OnReceiveDeepLink;
		IgaworksUnityPluginAOS.InitPlugin();
		IgaworksUnityPluginAOS.Common.startApplication();
		IgaworksUnityPluginAOS.Common.startSession();
		IgaworksUnityPluginAOS.Common.setUserId("pushTestUser");
		Debug.Log("liveOps init start");
		IgaworksUnityPluginAOS.LiveOps.initialize();
		IgaworksUnityPluginAOS.LiveOps.setNotificationIconStyle("small", "app_icon", "808080");


	}

	void OnApplicationPause( bool pause )
	{
		if( pause )
		{
			IgaworksUnityPluginAOS.Common.endSession();
		}
		else
		{
			IgaworksUnityPluginAOS.Common.startSession();
			IgaworksUnityPluginAOS.LiveOps.resume();
			// Cancelling first keeps a resume from stacking another copy of the event on top of
			// the one set by the last resume.
			IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(1);
			IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(10, "test.", 1, false);

		}
	}

	void OnReceiveDeepLink(string deeplink)
	{
		Debug.Log("deepLink:"+deeplink);
	}
}

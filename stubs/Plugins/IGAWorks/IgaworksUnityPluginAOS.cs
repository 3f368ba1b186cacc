// Stand-in for the IGAWorks Unity plugin for Android (IgaworksUnityAOS.IgaworksUnityPluginAOS:
// Adbrix analytics, Common session calls, LiveOps push): a plain service stand-in. The calls do
// nothing, except the local notifications scheduled through LiveOps.setNormalClientPushEvent,
// which are kept in LiveOps.ScheduledPushEvents and printed to standard output;
// cancelClientPushEvent removes them.
using System;
using System.Collections.Generic;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public delegate void onReceiveDeeplinkData(string deeplink);

		public static onReceiveDeeplinkData OnReceiveDeeplinkData;

		private static bool initialized;

		public enum CohortVariable
		{
			COHORT_1,
			COHORT_2,
			COHORT_3
		}

		public static void InitPlugin()
		{
			initialized = true;
		}

		public static bool IsInitialized()
		{
			return initialized;
		}

		public class Common
		{
			public static void startApplication()
			{
			}

			public static void startApplication(string param)
			{
			}

			public static void startSession()
			{
			}

			public static void endSession()
			{
			}

			public static void setUserId(string userId)
			{
			}
		}

		public class Adbrix
		{
			public static void firstTimeExperience(string name)
			{
			}

			public static void retention(string name)
			{
			}

			public static void buy(string name)
			{
			}

			public static void setCustomCohort(CohortVariable cohortVariable, string cohort)
			{
			}
		}

		public class LiveOps
		{
			/// <summary>
			/// A local notification scheduled with setNormalClientPushEvent.
			/// </summary>
			public class PushEvent
			{
				public int eventID;
				public int deltaSeconds;
				public string bodyText;
				public bool alwaysIsShown;
				public DateTime scheduledAt;
			}

			/// <summary>
			/// The local notifications scheduled and not cancelled, in the order they were set.
			/// </summary>
			public static readonly List<PushEvent> ScheduledPushEvents = new List<PushEvent>();

			public static void initialize()
			{
			}

			public static void resume()
			{
			}

			public static void setNotificationIconStyle(string smallIconName, string largeIconName, string ARGBcolor)
			{
			}

			public static void setNormalClientPushEvent(int deltaSeconds, string bodyText, int eventID, bool alwaysIsShown)
			{
				PushEvent push = new PushEvent();
				push.eventID = eventID;
				push.deltaSeconds = deltaSeconds;
				push.bodyText = bodyText;
				push.alwaysIsShown = alwaysIsShown;
				push.scheduledAt = DateTime.UtcNow;
				ScheduledPushEvents.Add(push);
				Console.WriteLine("[LiveOps] local notification " + eventID + " in " + deltaSeconds + " s: " + bodyText);
			}

			public static void cancelClientPushEvent(int eventID)
			{
				int removed = ScheduledPushEvents.RemoveAll(p => p.eventID == eventID);
				if (removed > 0)
				{
					Console.WriteLine("[LiveOps] local notification " + eventID + " cancelled");
				}
			}
		}
	}
}

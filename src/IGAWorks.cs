/*
 * Static wrappers that log each analytics event and forward it to the Android IGAWorks plugin.
 * Every forwarding call except setUserId is skipped while Loader.Instance.igaworksInitialized is
 * false. Cohorts turn the player's rank, cleared-area count and payment into bucket labels. They
 * do this by finding the value's slot in threshold arrays from SystemSettings.Parameters, then
 * sending each label to one of three plugin cohort slots.
 */
using UnityEngine;
using IgaworksUnityAOS;
public class IGAWorks : MonoBehaviour
{
	public const int CUSTOMCOHORTTYPE_RANK = 1;
	public const int CUSTOMCOHORTTYPE_AREA = 2;
	public const int CUSTOMCOHORTTYPE_PAYMENT = 3;

	private const string CUSTOMCOHORT_RANK = "rank";
	private const string CUSTOMCOHORT_AREA = "area";
	private const string CUSTOMCOHORT_PAYMENT = "payment";

	public static void SetUserId(string id)
	{
		NetLog.Log.d(
			"IGAWorks.SetUserId:", id);
		NetLog.Log.d(
			"IGAWorks.SetUserId_Android:", id);
		IgaworksUnityPluginAOS.Common.setUserId(id);
	}
	
	public static void FirstTimeExperience(string name)
	{
		if(Loader.Instance.igaworksInitialized == false){
			return;
		}		
		NetLog.Log.d(
			"IGAWorks.FirstTimeExperience:", name);
		NetLog.Log.d(
			"IGAWorks.FirstTimeExperience_Android:", name);
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(name);
	}
	
	public static void Buy(string productName)
	{
		if(Loader.Instance.igaworksInitialized == false){
			return;
		}		
		NetLog.Log.d(
			"IGAWorks.Buy:", productName);
		NetLog.Log.d(
			"IGAWorks.Buy_Android:", productName);
		IgaworksUnityPluginAOS.Adbrix.buy(productName);
	}
	
	public static void Retention(string name)
	{
		if(Loader.Instance.igaworksInitialized == false){
			return;
		}		
		NetLog.Log.d(
			"IGAWorks.Retention:", name);
		NetLog.Log.d(
			"IGAWorks.Retention_Android:", name);
		IgaworksUnityPluginAOS.Adbrix.retention(name);
	}
	
	public static void SetCustomCohort(int cohortType, string cohort)
	{
		if(Loader.Instance.igaworksInitialized == false){
			return;
		}
		NetLog.Log.d(
			"IGAWorks.SetCustomCohort:", cohortType, cohort);
		// COHORT_1 is the fallback, so an unrecognised cohortType is reported in the same slot as
		// rank.
		IgaworksUnityPluginAOS.CohortVariable cohortVariable = IgaworksUnityPluginAOS.CohortVariable.COHORT_1;
		switch(cohortType){
		case CUSTOMCOHORTTYPE_RANK:
			cohortVariable = IgaworksUnityPluginAOS.CohortVariable.COHORT_1;
			break;
		case CUSTOMCOHORTTYPE_AREA:
			cohortVariable = IgaworksUnityPluginAOS.CohortVariable.COHORT_2;
			break;
		case CUSTOMCOHORTTYPE_PAYMENT:
			cohortVariable = IgaworksUnityPluginAOS.CohortVariable.COHORT_3;
			break;
		}
		IgaworksUnityPluginAOS.Adbrix.setCustomCohort(cohortVariable, cohort);
	}

	public static void InitializeCohort()
	{
		if(Loader.Instance.igaworksInitialized == false){
			return;
		}
		string rank = GetCohortByRank(MyStatus.status.userRank);
		IGAWorks.SetCustomCohort(IGAWorks.CUSTOMCOHORTTYPE_RANK, rank);
		// One is added to the cleared count at difficulty 0, so a player with nothing cleared is
		// bucketed by the value 1.
		string area = GetCohortByArea(MyStatus.status.GetClearedNormalAreaCountByDifficulty(0) + 1);
		IGAWorks.SetCustomCohort(IGAWorks.CUSTOMCOHORTTYPE_AREA, area);
		// Payment is always bucketed from 0 here.
		string payment = GetCohortByPayment(0);
		IGAWorks.SetCustomCohort(IGAWorks.CUSTOMCOHORTTYPE_PAYMENT, payment);
		NetLog.Log.d(
			"InitializeCohort...rank/area/payment:", rank, area, payment);
	}
	public static string GetCohortByRank(int iRank)
	{
		int idx = GetArrayIndex(SystemSettings.Parameters.COHORT_RANK, iRank);
		if (idx != -1)
		{
			// The label runs from this slot's lower bound to the next bound minus one. For
			// thresholds {1,11,21} and rank 15, idx is 1 and the result is "rank11-20".
			return CUSTOMCOHORT_RANK + SystemSettings.Parameters.COHORT_RANK[idx] + "-" + (SystemSettings.Parameters.COHORT_RANK[idx + 1] - 1);
		}
		else
		{
			// Values below the first threshold or at or above the last one get this fixed label.
			return "rank_unknown";
		}
	}

	public static string GetCohortByArea(int iArea)
	{
		int idx = GetArrayIndex(SystemSettings.Parameters.COHORT_AREA, iArea);
		if (idx != -1)
		{
			return CUSTOMCOHORT_AREA + SystemSettings.Parameters.COHORT_AREA[idx] + "-" + (SystemSettings.Parameters.COHORT_AREA[idx + 1] - 1);
		}
		else
		{
			return "area_unknown";
		}
	}

	public static string GetCohortByPayment(int iPayment)
	{
		int idx = GetArrayIndex(SystemSettings.Parameters.COHORT_PAYMENT, iPayment);
		if (idx != -1)
		{
			return CUSTOMCOHORT_PAYMENT + SystemSettings.Parameters.COHORT_PAYMENT[idx] + "-" + (SystemSettings.Parameters.COHORT_PAYMENT[idx + 1] - 1);
		}
		else
		{
			return "payment_unknown";
		}
	}
	/// <summary>
	/// Treats the ascending array as half-open ranges [a[i], a[i+1]) and returns the first i that
	/// contains the value, or -1. The last entry is only an upper bound, and an array shorter than
	/// two always yields -1. For {1,11,21}, 21 gives -1.
	/// </summary>
	private static int GetArrayIndex(int[] iArray, int iValue)
	{
		for (int i = 0; i < iArray.Length - 1; i++)
		{
			if (iValue >= iArray[i] && iValue < iArray[i + 1])
			{
				return i;
			}
		}
		return -1;
	}
}

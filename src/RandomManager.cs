/*
 * Wraps Unity's global random generator and counts each draw made through it, so a seed and
 * counter pair can restore a position in the sequence. SetTempSeed saves the current pair and
 * BackToTrueSeed restores it.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomManager {

	private static int BkSeed;
	private static int BkCounter;

	public static float InitializeSeedAndCounter(int iSeed, int iCounter)
	{
		Seed = iSeed;
		Counter = iCounter;
		
		// 指定した回数だけ乱数を列挙して現状の値を反映させる
		float value = 0f;
		// Replays the draws to reach the saved position; the Seed setter zeroed Counter, so it is
		// set above.
		for(int i=0; i<iCounter; ++i)
		{
			value = UnityEngine.Random.value;
		}
		return value;
	}
	
	public static void SetTempSeed(int iSeed, int iCounter)
	{
		BkSeed = Seed;
		BkCounter = Counter;
		InitializeSeedAndCounter (iSeed, iCounter);
	}
	
	public static void BackToTrueSeed()
	{
		InitializeSeedAndCounter (BkSeed, BkCounter);
	}

	public static int Counter
	{
		get;
		private set;
	}

	public static int Seed
	{
		get
		{
			return UnityEngine.Random.seed;
		}
		set
		{
			UnityEngine.Random.seed = value;
			Counter = 0;
		}
	}

	public static int Range(int iMin, int iMax)
	{
		Counter ++;
		return UnityEngine.Random.Range (iMin, iMax);
	}

	public static int Range(float[] iRate)
	{
		Counter ++;
		float all = 0f;
		// Weighted pick. For example, weights {1,3} give a total of 4; v up to 1 returns 0, else
		// 1.
		foreach(float _rate in iRate)
		{
			float rate = (float)_rate;
			all += rate;
		}
		
		float v = UnityEngine.Random.value * all;
		float total = 0f;
		int index = 0;
		foreach(float _rate in iRate)
		{
			float rate = (float)_rate;
			total += rate;
			// Skips leading zero weights; empty or all-zero input falls through to 0.
			if(v <= total && total != 0)
			{
				return index;
			}
			index ++;
		}
		return 0;
	}
	
	public static int RangeWithPer(float[] iRate)
	{		
		Counter ++;
		// Weights are used as raw probabilities. {0.2,0.3} with v = 0.7 matches nothing and
		// returns -1.
		float v = UnityEngine.Random.value;
		float total = 0f;
		int index = 0;
		foreach(float _rate in iRate)
		{
			float rate = (float)_rate;
			total += rate;
			if(v <= total && total != 0)
			{
				return index;
			}
			index ++;
		}
		return -1;
	}

	public static float Range(float iMin, float iMax)
	{
		Counter ++;
		return UnityEngine.Random.Range(iMin, iMax);
	}
	
	public static float Value
	{
		get {
			Counter ++;
			return UnityEngine.Random.value;
		}
	}

	public static List<T> ShuffleList<T>(List<T> list)
	{
		for(int i=0; i<list.Count; i++) {
			T temp = list[i];
			
			// Fisher-Yates shuffle done in place; the int Range max is exclusive, so the index is
			// between i and Count-1.
			int randomIndex = RandomManager.Range (i, list.Count);
			list[i] = list[randomIndex];
			list[randomIndex] = temp;
		}
		return list;
	}
}

/*
 * Runs countdown timers from a fixed pool of 255 reusable slots, ticked by UpdateGameManager. Each
 * timer calls its delegate once when it reaches zero.
 */
using System;

public class TimerController
{
	const int TIMERS_COUNT = 255;
	
    public static readonly TimerController Instance = new TimerController();

	TIMER[] Timers;
	int ActiveCount;

	public TimerController()
	{
		Timers = new TIMER[TIMERS_COUNT];
		ActiveCount = 0;

		for(int i = 0; i < TIMERS_COUNT; i++)
		{
			Timers[i] = new TIMER();
		}
    }

	public void InitializeGame()
	{
		DeleteAllTimers();
	}
	public void FinalizeManager()
	{
		DeleteAllTimers();
	}

	public void UpdateGameManager(float iDeltaTime)
	{
		if(ActiveCount > 0)
		{
			int FindCounts = 0;
			for(int i = 0; i < TIMERS_COUNT; i++)
			{
				if(Timers[i].IsActive)
				{
					Timers[i].Time -= iDeltaTime;
					// The slot is marked idle before the callback runs, so the callback can reuse
					// it through AddTimer.
					if(Timers[i].Time <= 0)
					{
						Timers[i].IsActive = false;
						if(Timers[i].OnTimberDelegate != null) Timers[i].OnTimberDelegate(Timers[i]);
					}
					FindCounts++;
					// Stops scanning once ActiveCount active slots have been seen.
					if(FindCounts >= ActiveCount) break;
				}
			}
		}
	}

	/// <summary>
	/// Takes the first idle slot. TIMER is a struct, so the caller gets a copy, and when all slots
	/// are busy the result is a default TIMER with IsActive false.
	/// </summary>
	public TIMER AddTimer(float iTime, TIMER.OnTimer iOnTimer, EffectActionData iEffectActionData = null, object iObject = null)
	{
		for(int i = 0; i < TIMERS_COUNT; i++)
		{
			if(!Timers[i].IsActive)
			{
				ActiveCount++;
				Timers[i].IsActive = true;
				Timers[i].Time = iTime;
				Timers[i].OnTimberDelegate = iOnTimer;
				Timers[i].EffectActionData = iEffectActionData;
				Timers[i].Object = iObject;

				return Timers[i];
			}
		}

		return default(TIMER);
	}

	public void DeleteAllTimers()
	{
		ActiveCount = 0;
		if(Timers != null)
		{
			for(int i = 0; i < TIMERS_COUNT; i++)
			{
				Timers[i].IsActive = false;
			}
		}
	}

	public struct TIMER
	{
		public bool IsActive;
		public float Time;
		public delegate void OnTimer(TIMER iTimer);
		public OnTimer OnTimberDelegate;
		public EffectActionData EffectActionData;
		public object Object;
	}
}

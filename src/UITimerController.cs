/*
 * Fixed pool of 64 countdown timers, advanced by an external call to UpdateGameManager with the
 * elapsed time. AddTimer claims the first free slot and returns its index, which DelateTimer
 * accepts to cancel the timer. On expiry the slot is freed, and the callback runs with the timer
 * only while its GameObject is active in the hierarchy.
 */
using UnityEngine;

public class UITimerController
{
	public struct TIMER
	{
		public delegate void OnTimer(TIMER iTimer);

		public bool		IsActive;		// このタイマーの状態(設定されたらtrueとなって、タイマー時間が経過したらfalseに戻る)
		public float	Time;
		public OnTimer	OnTimerDelegate;
		public GameObject gameObject;
	};

	private const int TIMERS_COUNT = 64;		// 使用するタイマーの個数を定義

	public static readonly UITimerController Instance = new UITimerController();

	private TIMER[]	Timers;
	/// <summary>
	/// This rises with each AddTimer and returns to zero only in DeleteAllTimers. UpdateGameManager
	/// uses it as a bound on how many active slots to visit.
	/// </summary>
	private int		ActiveCount;

	// コンストラクタ
	public UITimerController()
	{
		// インスタンスナイズされるタイミングでモジュールのコントローラーをインスタンスナイズ

		Timers = new TIMER[TIMERS_COUNT];
		ActiveCount = 0;

		for(int i = 0; i < TIMERS_COUNT; i++)
		{
			Timers[i] = new TIMER();
		}
	}

	public void				Initialize()
	{
		// ゲームで使用するタイマーの初期化処理

		DeleteAllTimers();
	}

	public void				FinalizeTimers()
	{
		// ゲームで使用するタイマーの終了処理

		DeleteAllTimers();
	}

	public void				UpdateGameManager(float iDeltaTime)
	{
		// ゲームで使用するタイマーの更新処理

		if(ActiveCount > 0 && Timers != null)
		{
			int count = 0;

			for(int i = 0; i < TIMERS_COUNT; i++)
			{
				if(Timers[i].IsActive == true)
				{
					// 使用しているタイマー
					Timers[i].Time -= iDeltaTime;

					if(Timers[i].Time <= 0.0f)
					{
						// タイムアップ、非アクティブ状態に戻す
						Timers[i].IsActive = false;

						if( Timers[i].gameObject != null &&
							Timers[i].gameObject.activeInHierarchy &&
							Timers[i].OnTimerDelegate != null)
						{
							// TIMER is a struct, so the callback receives a copy, and changes it
							// makes do not reach the pool.
							Timers[i].OnTimerDelegate(Timers[i]);
						}
					}

					count ++;

					// With ActiveCount 2, the scan stops after the second active slot it finds.
					if(count >= ActiveCount)
					{
						// もう使われているタイマーは存在しないので、処理を抜ける
						break;
					}
				}
			}
		}
	}

	public int AddTimer(float iTime, TIMER.OnTimer iOnTimer, GameObject go)
	{
		// ゲームで使用するタイマーを作成

		for(int i = 0; i < TIMERS_COUNT; i++)
		{
			if(Timers[i].IsActive == false)
			{
				// タイマーの空きが存在した
				ActiveCount ++;

				Timers[i].IsActive = true;
				Timers[i].Time = iTime;
				Timers[i].OnTimerDelegate = iOnTimer;
				Timers[i].gameObject = go;

				return i;
			}
		}

		// When all 64 slots are taken, nothing is scheduled and 0 is returned, the same value as a
		// real timer in slot 0.
		return 0;
	}

	public void DeleteAllTimers()
	{
		// ゲームで使用する全てのタイマーを削除

		ActiveCount = 0;

		for(int i = 0; i < TIMERS_COUNT; i++)
		{
			Timers[i].IsActive = false;
		}
	}

	/// <summary>
	/// タイマーを削除する
	/// </summary>
	/// <param name="index">削除したいタイマーのインデックス(UITimerControllerに登録時に返ってくる)</param>
	public void DelateTimer(int index)
	{
		// Out-of-range or already inactive indexes are ignored.
		if (index >= 0 &&
			index < Timers.Length &&
			Timers[index].IsActive)
		{
			Timers[index].IsActive = false;
		}
	}
}

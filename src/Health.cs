/*
 * Tracks four status ailments for one unit. Each ailment is a fixed slot holding a Sick record,
 * indexed by its type constant, and changes are reported through three delegates the caller
 * supplies. Initialize must run first because it builds the slots. FinalizeManager drops them,
 * after which the three ability checks return false. AddSick applies an ailment, RecoverSick
 * clears one or all of them, and StepTurn counts down turns and clears ailments that run out.
 * GetSicksForContinue and SetSicks export the active ailments and reapply them, filtered by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Health {
	public class Sick {
		public int ShimobeIndex;
		public int Type;
		public bool Has;
		public int Level;
		public int Turn;

		public Sick () {
		}

		/// <summary>
		/// Only an active ailment with turns left is counted down. When Turn reaches zero, Has is
		/// cleared and the parent's RecoverSick fires the recovered delegate. For example, Turn 1
		/// becomes 0 and the ailment recovers. The result is the OnTurned delegate's return value,
		/// or true when there is no delegate or nothing was counted.
		/// </summary>
		public bool StepTurn (Health iParent) {
			bool aResult = true;
			if (this.Has && this.Turn > 0) {
				this.Turn--;
				if (iParent.OnTurnedDelegate != null) {
					aResult = iParent.OnTurnedDelegate (this);
				}
				if (this.Turn <= 0) {
					this.Has = false;
					iParent.RecoverSick (this.Type);
				}
			}
			return aResult;
		}
	}

	public const int SICKTYPE_POISON = 0;
	public const int SICKTYPE_PARALYZE = 1;
	public const int SICKTYPE_SLEEP = 2;
	public const int SICKTYPE_FORGET = 3;

	public const int SICKTYPECOUNT = 4;

	private List<Sick> Sicks;
	private List<Sick> SicksForContinue;
	private int ShimobeIndex;

	private bool IsShimobe;

	public delegate void OnSick (Sick iSick);
	public delegate void OnRecovered (Sick iSick, bool iIsFullRecovered, bool iIsShowRecoverEffect);
	public delegate bool OnTurned (Sick iSick);
	public OnSick OnSickDelegate;
	public OnRecovered OnRecoveredDelegate;
	public OnTurned OnTurnedDelegate;

	public Health (bool iIsShimobe) {
		this.IsShimobe = iIsShimobe;
	}

	public void Initialize (int iShimobeIndex, OnSick iOnSickDelegate, OnRecovered iOnRecoveredDelegate, OnTurned iOnTurnedDelegate) {
		this.ShimobeIndex = iShimobeIndex;
		this.OnSickDelegate = iOnSickDelegate;
		this.OnRecoveredDelegate = iOnRecoveredDelegate;
		this.OnTurnedDelegate = iOnTurnedDelegate;

		this.Sicks = new List<Sick>();
		for (int i = 0;i < SICKTYPECOUNT;i++) {
			Sick aSick = new Sick();
			aSick.ShimobeIndex = this.ShimobeIndex;
			aSick.Type = i;
			aSick.Has = false;
			aSick.Level = 0;
			aSick.Turn = 0;
			this.Sicks.Add (aSick);
		}
		this.SicksForContinue = new List<Sick>();
	}

	public void FinalizeManager () {
		this.OnSickDelegate = null;
		this.OnRecoveredDelegate = null;
		this.OnTurnedDelegate = null;
		this.Sicks = null;
	}

	/// <summary>
	/// The same shared list is cleared and refilled on every call, so a reference returned earlier
	/// changes when this is called again.
	/// </summary>
	public List<Sick> GetSicksForContinue () {
		this.SicksForContinue.Clear();
		for (int i = 0;i < SICKTYPECOUNT;i++) {
			if (this.Sicks[i].Has) {
				this.SicksForContinue.Add(this.Sicks[i]);
			}
		}
		return this.SicksForContinue;
	}

	/// <summary>
	/// Entries with a different ShimobeIndex are skipped. Matching entries overwrite their slots
	/// through AddSick, so the shield buff can still block them.
	/// </summary>
	public void SetSicks (List<Sick> iSicks) {
		for (int i = 0;i < iSicks.Count;i++) {
			if (iSicks[i].ShimobeIndex == this.ShimobeIndex) {
				this.AddSick(iSicks[i].Type, iSicks[i].Level, iSicks[i].Turn, true);
			}
		}
	}


	public void AddSick (int iSickType, int iSickLevel, int iSickTurn, bool iIsOverwrite = false) {
		NetLog.Log.d(new object[]{"Health.AddSick Shimobe...", iSickType, iSickLevel, iSickTurn, iIsOverwrite, Sicks[iSickType].Has, IsShimobe, BuffIcons.Instance.IsExistBuff(BuffIcons.TYPE_SICKSHIELD)});
		// 自分 && 対応バフを持っていたら
		if (!Sicks[iSickType].Has || iIsOverwrite) {
			// On a shimobe unit with the sick-shield buff, the ailment is absorbed. Only the
			// effect plays, the slot is unchanged and no delegate fires.
			if (this.IsShimobe && BuffIcons.Instance.IsExistBuff(BuffIcons.TYPE_SICKSHIELD)) {
				BuffIcons.Instance.PlayUseEffect(BuffIcons.TYPE_SICKSHIELD);
				return;
			}

			this.Sicks[iSickType].ShimobeIndex = this.ShimobeIndex;
			this.Sicks[iSickType].Has = true;
			this.Sicks[iSickType].Level = iSickLevel;
			this.Sicks[iSickType].Turn = iSickTurn;

			// Paralysis and sleep cannot coexist. The new one removes the other quietly, with no
			// recover effect, before OnSick fires.
			if (iSickType == SICKTYPE_PARALYZE && this.GetState(SICKTYPE_SLEEP)) {	// 麻痺時に眠っていたら
				this.RecoverSick (SICKTYPE_SLEEP, false);
			} else if (iSickType == SICKTYPE_SLEEP && this.GetState(SICKTYPE_PARALYZE)) {	// 眠り時に麻痺していたら
				this.RecoverSick (SICKTYPE_PARALYZE, false);
			}

			if (OnSickDelegate != null) {
				OnSickDelegate(this.Sicks[iSickType]);
			}
		}
	}

	public void RecoverSick (int iSickType = -1, bool iIsShowRecoverEffect = false) {
		// With -1, every active ailment is recovered in order. Each callback's full-recovery flag
		// is true only for the last one cleared.
		if (iSickType == -1) {
			for (int i = 0;i < SICKTYPECOUNT;i++) {
				if (this.Sicks[i].Has) {
					this.RecoverSick(i, iIsShowRecoverEffect);
				}
			}
		} else {
			this.Sicks[iSickType].Has = false;
			if (OnRecoveredDelegate != null) {
				OnRecoveredDelegate(Sicks[iSickType], this.IsHealthy(), iIsShowRecoverEffect);
			}
		}
	}

	public bool GetState (int iSickType) {
		return this.Sicks[iSickType].Has;
	}

	/// <summary>
	/// Poison never blocks any of the three ability checks.
	/// </summary>
	public bool IsAbleSp () {
		return this.Sicks != null && !this.Sicks[SICKTYPE_PARALYZE].Has && !this.Sicks[SICKTYPE_SLEEP].Has && !this.Sicks[SICKTYPE_FORGET].Has;
	}
	public bool IsAbleSkill () {
		return this.Sicks != null && !this.Sicks[SICKTYPE_FORGET].Has;
	}
	public bool IsMoveable () {
		return this.Sicks != null && !this.Sicks[SICKTYPE_PARALYZE].Has && !this.Sicks[SICKTYPE_SLEEP].Has;
	}

	public bool StepTurn () {
		bool aResult = true;
		for (int i = 0;i < SICKTYPECOUNT;i++) {
			if (this.Sicks[i].Has) {
				// The && short-circuits, so once one ailment's callback returns false, the
				// remaining ailments are not stepped this turn.
				aResult = aResult && this.Sicks[i].StepTurn(this);
			}
		}
		return aResult;
	}

	public bool IsHealthy () {
		for (int i = 0;i < SICKTYPECOUNT;i++) {
			if (this.Sicks[i].Has) {
				return false;
			}
		}
		return true;
	}
}

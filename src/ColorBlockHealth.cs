/*
 * Tracks at most one status ailment on a colored block and reports each change through optional
 * callbacks. Initialize must run before any other instance method, because it creates the single
 * ColorBlockSick record that all of them read and change. AddSick starts, stacks or replaces an
 * ailment, RecoverSick lowers or clears it, and the query methods sort the current Type into
 * ranges. Type -1 means no ailment, and Has marks whether one is active.
 */
using UnityEngine;

public class ColorBlockHealth
{
    public const int COLORBLOCKSICKTYPE_DAMAGE = 0;//状態異常無い状態
    public const int COLORBLOCKSICKTYPE_POISON = 1;
    public const int COLORBLOCKSICKTYPE_PARALYZE = 2;
    public const int COLORBLOCKSICKTYPE_SLEEP = 3;
    public const int COLORBLOCKSICKTYPE_FORGET = 4;
    public const int COLORBLOCKSICKTYPE_FROZEN = 5;
    public const int COLORBLOCKSICKTYPE_SPLIT = 6;
    public const int COLORBLOCKSICKTYPE_TREE = 7;
    public const int COLORBLOCKSICKTYPE_CHAIN = 10;

    /// <summary>
    /// Types below this value count as normal ailments: the block stays selectable and a different
    /// ailment may replace them.
    /// </summary>
    public const int COLORBLOCKNORMALSICKTYPECOUNT = 5;
    public static readonly int[] COLORBLOCKSICKTYPES = new int[]{0, 1, 2, 3, 4, 5, 6, 7, 10};

    /// <summary>
    /// Indexed directly by type value, so it needs eleven entries to reach CHAIN at index 10;
    /// FROZEN and TREE stack to level 3.
    /// </summary>
    public static readonly int[] MAXCOLORBLOCKSICK_LEVEL = new int[]{1, 1, 1, 1, 1, 3, 1, 3, 0, 0, 1};//最大状態異常レベル

    private ColorBlockSick Sick = null;

    public OnSick OnSickDelegate = null;
	public OnSickLevelChanged OnSickLevelChangedDelegate = null;
	public OnRecovered OnRecoveredDelegate = null;
    public OnTurned OnTurnedDelegate = null;

    public void Initialize(OnSick iOnSickDelegate, OnSickLevelChanged iOnSickLevelChanged, OnRecovered iOnRecoveredDelegate, OnTurned iOnTurnedDelegate)
    {
        OnSickDelegate = iOnSickDelegate;
        OnSickLevelChangedDelegate = iOnSickLevelChanged;
        OnRecoveredDelegate = iOnRecoveredDelegate;
        OnTurnedDelegate = iOnTurnedDelegate;
        Sick = new ColorBlockSick();
		Sick.Type = -1;
    }

    public bool GetIsSelectableState()
    {
        // Type -1 also passes, so a healthy block is selectable; CHAIN is the only type of 5 or
        // more that still allows selection.
        return Sick.Type < COLORBLOCKNORMALSICKTYPECOUNT || Sick.Type == COLORBLOCKSICKTYPE_CHAIN;
    }

    public bool GetIsNormalBlockState()
    {
        return Sick.Type < COLORBLOCKNORMALSICKTYPECOUNT;
    }

    public bool GetIsRecoverSickFromAttack()
    {
        // True only for FROZEN, SPLIT and TREE (types 5 to 7).
        return Sick.Type >= COLORBLOCKNORMALSICKTYPECOUNT && Sick.Type <= COLORBLOCKSICKTYPE_TREE;
    }

    public bool GetIsSkinTypeSick()
    {
        return Sick.Type == COLORBLOCKSICKTYPE_FROZEN || Sick.Type == COLORBLOCKSICKTYPE_CHAIN;
    }

    public void AddSick(int iSickType, int iSickLevel, bool iIsSpawnBlock)
    {
        // A different ailment arriving while a type of 5 or more is active is ignored. A repeat of
        // the same ailment that is already at its cap is also ignored, and no callback fires.
        if (!Sick.Has)
        {
            //まだ何にも侵されていない場合
            NewSick(iSickType, iSickLevel, iIsSpawnBlock);
        }
        else if (Sick.Type == iSickType)
        {
            //同じ状態異常に侵されていた場合
			if (Sick.Level < MAXCOLORBLOCKSICK_LEVEL[iSickType])
			{
                // Example: FROZEN at level 2 plus 2 gives 4, which is clamped to 3.
                Sick.Level += iSickLevel;
				if (Sick.Level > MAXCOLORBLOCKSICK_LEVEL[iSickType])
				{
					Sick.Level = MAXCOLORBLOCKSICK_LEVEL[iSickType];
				}
                if (OnSickLevelChangedDelegate != null)
                {
                    OnSickLevelChangedDelegate(Sick, true);
                }
			}
        }
        else if (GetIsNormalBlockState())
        {
            //異なる状態異常に侵されて塗れる場合
            if (OnRecoveredDelegate != null)
            {
                // The old ailment is reported as fully recovered, with no effect, before NewSick
                // overwrites the same record.
                OnRecoveredDelegate(Sick, true, false, true);
            }

            NewSick(iSickType, iSickLevel, iIsSpawnBlock);
        }
    }

    public static int GetRandomColorBlockSickType()
    {
        int lIndex = RandomManager.Range(0, COLORBLOCKSICKTYPES.Length);
        return COLORBLOCKSICKTYPES[lIndex];
    }

    private void NewSick(int iSickType, int iSickLevel, bool iIsSpawnBlock)
    {
        Sick.Has = true;
        Sick.Type = iSickType;
        // Example: TREE requested at level 5 is stored as 3.
        if (iSickLevel > MAXCOLORBLOCKSICK_LEVEL[iSickType])
        {
            iSickLevel = MAXCOLORBLOCKSICK_LEVEL[iSickType];
        }
        Sick.Level = iSickLevel;
        
        if (OnSickDelegate != null)
        {
            OnSickDelegate(Sick, iIsSpawnBlock);
        }
    }

    public void RecoverSick(int iRecoverLevel = -1, bool iIsShowEffect = true, bool iIsNotBreakBlock = false)
    {
		if (Sick.Has)
        {
			// -1 clears the ailment outright. Otherwise the level drops, e.g. FROZEN 3 minus 1
			// leaves 2 and fires the level-changed callback with false.
			if (iRecoverLevel == -1) Sick.Level = 0; else Sick.Level -= iRecoverLevel;
			
			if (Sick.Level <= 0)
            {
                if (OnRecoveredDelegate != null)
                {
                    // Has is reset only after this call, so IsHealthy() still returns false here.
                    OnRecoveredDelegate(Sick, IsHealthy(), iIsShowEffect, iIsNotBreakBlock);
                }

                Sick.Has = false;
                Sick.Type = -1;
            }
            else
            {
                if (OnSickLevelChangedDelegate != null)
                {
                    OnSickLevelChangedDelegate(Sick, false);
                }
            }
        }
    }

    public ColorBlockSick GetSick()
    {
		// Returns the live record, not a copy, so later changes show through it.
		return Sick;
    }

    public bool GetState(int iSickType)
    {
        return Sick.Type == iSickType;
    }

	public bool IsHealthy()
	{
        return !Sick.Has;
	}

    /// <summary>
    /// The one mutable record reused for every ailment of a block; each callback gets this same
    /// instance.
    /// </summary>
    public class ColorBlockSick
    {
		public int Index;
        public int Type;
		public bool Has;
        public int Level;
    }

    public delegate void OnSick(ColorBlockSick iSick, bool iIsSpawnBlock);
	public delegate void OnSickLevelChanged(ColorBlockSick iSick, bool iIsAdded);
    public delegate void OnRecovered(ColorBlockSick iSick, bool iIsFullRecovered, bool iIsShowEffect, bool iIsNotBreakBlock);
    public delegate void OnTurned(ColorBlockSick iSick);
}

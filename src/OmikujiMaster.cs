/*
 * Keeps chest master data parsed from JSON and answers lookups on it. Initialize replaces
 * ChestMaster, which both lookups then read. ChestMaster is null until Initialize runs, so neither
 * lookup can be called before it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class OmikujiMaster
{
	public static OmikujiMaster.CHEST_MASTER ChestMaster;

	public CHEST_DATA	chestData;

	public static OmikujiScene	Instance{ get; private set; }

    public static void Initialize(string iJson)
    {
		ChestMaster = JsonMapper.ToObject<OmikujiMaster.CHEST_MASTER>( iJson );
    }

	/// <summary>
	/// Returns the first entry whose type matches, or null when none matches or chestData is
	/// absent.
	/// </summary>
	public static OmikujiMaster.CHEST_DATA GetChestData(int iType)
	{
		if ( ChestMaster.chestData != null )
		{
			for (int i = 0; i < ChestMaster.chestData.Length; i++) 
			{
				if ( ChestMaster.chestData[ i ].type == iType )
				{
					return ChestMaster.chestData[ i ];
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Counts the chests whose lockLevel is at most iUserRank. For example, lock levels 1, 5 and 10
	/// with rank 5 give 2. Unlike GetChestData, this method does not check chestData for null.
	/// </summary>
	public static int GetUseableCountByUserRank(int iUserRank)
	{
		int count = 0;
		for (int i = 0; i < ChestMaster.chestData.Length; i++) 
		{
			if (iUserRank >= ChestMaster.chestData[i].lockLevel)
			{
				count++;
			}
		}
		
		return count;
	}
	
	public class CHEST_MASTER
	{
		public CHEST_DATA[] chestData;
		public CHEST_LEVEL_DATA[] levelMaster;
	}

	public class CHEST_CONTENS
	{
		public Reward reward;
		public int valueRange;
	}

	public class CHEST_DATA
	{
		public string name;
		public int	id;
		public int	type;
		public int	next;
		public int 	time;
		public int  stock;
		public int  lockLevel;

		// Chestコンテンツリスト
		public List< List<CHEST_CONTENS> > chestContents;
	}

	public class CHEST_LEVEL_DATA
	{
		public int	maxLevel;
		public int	type;
		public int[] expArray;
	}


	public const int TREASURECOIN = 0;
	public const int TREASURESTONE = 1;
	public const int TREASUREGEM = 2;
	public const int TREASURETICKET = 3;				//チケットでの抽選
}

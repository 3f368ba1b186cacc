/*
 * Loads the static rank tables and answers per-rarity queries on maximum level, plus levels, dappi
 * steps and experience tables. Rarity is one-based throughout.
 */
using System.Collections.Generic;
using LitJson;

public class ShimobeRankMasterData
{
	public struct ShimobeRankMaster
	{
		public int 						maxLevel;
		public int 						maxPlusLevel; //追加分
		public int[] 	    			dappiArray;
		public List<long[]> 			expArray;
	};
	
	public static ShimobeRankMaster[] shimobeRankMaster;
	public static int[] plusToLevel; //追加分
	public static float[] dappiExpBonus;

	public static void Initialize( string json )
	{
		JsonMapper.ToObject<ShimobeRankMasterData>( json );

		//shimobeRankMasterの設定をしている場面でdappiを10段階で計算する必要がある為、ここで段階数分のデータを追加しておく
		foreach (ShimobeRankMaster rankMaster in shimobeRankMaster)
		{
			int dappiCount = rankMaster.dappiArray.Length;
			for (int i = 0; i < dappiCount; ++i)
			{
				int lastIndex = rankMaster.expArray.Count - 1;
				long[] expList = new long[rankMaster.expArray[lastIndex].Length];
				float dappiBonus = dappiExpBonus[i];
				for (int j = 0; j < expList.Length; ++j)
				{
					//dappiExpBonus[段階数-1] * ランクの一番高いもの
					expList[j] = (int)(rankMaster.expArray[lastIndex][j] * dappiBonus);
				}
				rankMaster.expArray.Insert(i, expList);
			}
		}
	}

	public static int GetMaxLevel( int rarity, int dappi = 0, int plus = 0 )
	{
		int addLevel = GetPlusToAddLevel(plus);

		if (rarity == 1)
		{
			return shimobeRankMaster[rarity - 1].maxLevel + addLevel;
		}

		// For example, rarity 4 with 3 dappi steps and dappi 1 reads index 4-1-2=1, which is
		// rarity 2's maxLevel.
		int dappiLength = shimobeRankMaster[rarity - 1].dappiArray.Length;
		int dappiSub = dappiLength - dappi;
		return shimobeRankMaster[rarity - 1 - dappiSub].maxLevel + addLevel;
	}
	
	public static int GetMaxPlus( int rarity ){
		return shimobeRankMaster[ rarity - 1 ].maxPlusLevel;
	} //追加分

	public static int[] GetDappiArray( int rarity )
	{
		return shimobeRankMaster[rarity - 1].dappiArray;
	}
	
	public static long [] GetExpArray( int rarity, int iDappiCount )
    {
		return shimobeRankMaster [ rarity - 1 ].expArray[iDappiCount];
	}

	public static int GetPlusToAddLevel( int iPlus )
	{
		if( iPlus < 1 )
		{
			return 0;
		}
		// Plus values above the table length are clamped, so with 5 entries a plus of 8 reads
		// index 4.
		if( iPlus > plusToLevel.Length )
		{
			iPlus = plusToLevel.Length;
		}
		return plusToLevel[ iPlus - 1 ];
	}
}

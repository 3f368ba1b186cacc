/*
 * Holds rank master data and derives values from it: a capped, stepped formula for per-level
 * parameters, and lookups of rank thresholds in an experience table. The rank and experience
 * lookups read userRankMaster, so it must be set before they run.
 */
using LitJson;
using UnityEngine;

public class UserRankMaster
{
	public static UserRankMaster.UserRankData userRankMaster { get; set; }

    public static void Initialize( string iJson )
    {
        JsonMapper.ToObject<UserRankMaster>(iJson);
    }

    /// <summary>
    /// MAXを超えない範囲内でパラメータ値計算
    /// </summary>
    /// <returns>The parameter value by level.</returns>
    /// <param name="iData">I data.</param>
    /// <param name="iLevel">I level.</param>
    public static int GetParamValueByLevel(ParamData iData, int iLevel)
    {
        // Grows in integer steps. With init 10, div 5, multi 2 and level 12 this is 10 + 2*2 = 14,
        // then capped to max. A div of 0 throws DivideByZeroException.
        int level = iData.init + ((iLevel / iData.div) * iData.multi);
        if(level > iData.max) {
            level = iData.max;
        }

        return level;
    }
    public static int GetUserRankByExp(long iExp)
    {
        int rank = 1;
        // exp[r] is the experience needed to pass rank r, and exp[0] is never compared. With exp
        // {0,100,300}, an exp of 50 gives rank 1, 150 gives 2, and 300 or more gives 3, the table
        // length.
        while (rank < UserRankMaster.userRankMaster.exp.Length)
        {
            if (iExp < UserRankMaster.userRankMaster.exp[rank])
            {
                return rank;
            }
            rank++;
        }
        return UserRankMaster.userRankMaster.exp.Length;
    }
    public static long GetNextExpByUserRank(int iUserRank)
    {
        // Threshold for leaving the given rank; 0 at or past the last rank.
        if (iUserRank < UserRankMaster.userRankMaster.exp.Length)
        {
            return UserRankMaster.userRankMaster.exp[iUserRank];
        }
        return 0;
    }
    public static long GetBaseExpByUserRank(int iUserRank)
    {
        // Lower bound of the given rank, exp[rank-1]; 0 once the rank exceeds the table length.
        if (iUserRank <= UserRankMaster.userRankMaster.exp.Length)
        {
            return UserRankMaster.userRankMaster.exp[iUserRank - 1];
        }
        return 0;
    }

	public struct ParamData
	{
		public int init;
		public int max;
		public int div;
		public int multi;
	}

    public struct UserRankData
    {
        public long[] exp;
        public ParamData energy;
        public ParamData friend;
        public ParamData accessory;
    }
}

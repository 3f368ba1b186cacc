/*
 * Loads mission rank thresholds from JSON and maps cumulative experience to a 1-based rank and
 * back to the experience bounds of a rank; convertedExps is a plain copy of the exp values.
 */
using LitJson;

public class MissionRankMaster
{
    public struct MissionRankData {
        public long exp;
        public Reward reward;
    }

    public static MissionRankData[] missionRankMaster { get; set; }
    public static long[] convertedExps { get; private set; }

    public static void Initialize(string iJson) {
        JsonMapper.ToObject<MissionRankMaster>(iJson);
        convertedExps = new long[missionRankMaster.Length];
        for (int i = 0; i < convertedExps.Length; i++) {
            convertedExps[i] = missionRankMaster[i].exp;
        }
    }

    /// <summary>
    /// The rank is the first index whose exp exceeds iExp. With exps 0, 100, 300: 150 gives 2 and
    /// 500 gives 3; GetBaseExpByMissionRank(2) is 100 and GetNextExpByMissionRank(2) is 300.
    /// </summary>
    public static int GetMissionRankByExp(long iExp) {
        for (int i = 1; i < missionRankMaster.Length; i++) {
            if (iExp < missionRankMaster[i].exp) {
                return i;
            }
        }

        return missionRankMaster.Length;
    }

    public static long GetNextExpByMissionRank(int iMissionRank) {
        if (iMissionRank < missionRankMaster.Length) {
            return missionRankMaster[iMissionRank].exp;
        }

        return 0L;     
    }

    public static long GetBaseExpByMissionRank(int iMissionRank) {
        if (iMissionRank <= missionRankMaster.Length) {
            return missionRankMaster[iMissionRank - 1].exp;
        }
        return 0L;
    }
}

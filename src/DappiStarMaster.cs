/*
 * Turns a running count into star progress using one array of cumulative thresholds. Each method
 * scans the array from the start, so the results only make sense when the thresholds are in
 * ascending order.
 */
using LitJson;

/// <summary>
/// 星のおまもりマスター.
/// </summary>
public class DappiStarMaster
{
    /// <summary>
    /// 星のおまもり取得必要数.
    /// </summary>
    public static int[] dappiStarMaster
    {
        get;
        set;
    }

    /// <summary>
    /// マスター情報を初期化.
    /// </summary>
    /// <param name="json">json文字列.</param>
    public static void Initialize(string json)
    {
        JsonMapper.ToObject<DappiStarMaster>(json);
    }

    /// <summary>
    /// 満たした星のおまもり数.
    /// </summary>
    /// <param name="dappiCount">星のおまもりカウント数.</param>
    /// <returns>次の星を満たすまでに必要な数.</returns>
    public static int GetNextDappiCount(int dappiCount = 0)
    {
        // Returns the first threshold above the count. With {10,30,60}, a count of 25 gives 30,
        // and a count of 60 or more gives 0.
        for (int i = 0; i < dappiStarMaster.Length; ++i)
        {
            if (dappiCount < dappiStarMaster[i])
            {
                return dappiStarMaster[i];
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the threshold just below the next one. With {10,30,60}, 25 gives 10 and 5 gives 0. A
    /// count at or past the last threshold also gives 0.
    /// </summary>
    public static int GetDappiBaseCount(int dappiCount = 0)
    {
        for (int i = 0; i < dappiStarMaster.Length; ++i)
        {
            if (dappiCount < dappiStarMaster[i])
            {
                if ((i - 1) >= 0)
                {
                    return dappiStarMaster[i - 1];
                }
                return 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// Counts the thresholds that are at or below dappiCount. With {10,30,60}, 30 gives 2 stars and
    /// 9 gives 0.
    /// </summary>
    public static int GetDappiStar(int dappiCount = 0)
    {
        int starCount = 0;
        for (int i = 0; i < dappiStarMaster.Length; ++i)
        {
            if (dappiStarMaster[i] <= dappiCount)
            {
                starCount = (i + 1);
            }
        }
        return starCount;
    }
}

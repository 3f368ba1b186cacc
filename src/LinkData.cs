/*
 * Holds the parsed account link result: linked flag, resulting user ids, coin reward and coin
 * total.
 */
using UnityEngine;
using LitJson;
public class LinkData {

    public static Link AssociateResponse;

    public static void Initialize(string json)
    {
        LitJson.JsonMapper.ToObject<LinkData>(json);
    }

    public struct Link
    {
        public bool linked;
        public long afterUid;
        public string afterUserId;
        public int rewardCoin;
        public int afterCoin;
    }
}

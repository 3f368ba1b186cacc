/*
 * Holds the result of receiving messages, parsed from JSON: coin, gem, friend point, empty shell
 * and item counts after receipt, accessory data as a string, and the number received.
 */
using UnityEngine;

public class MessageReceiveData
{
    public static MessageResponse ReceiveResponse;

    public static void Initialize(string json)
    {
        LitJson.JsonMapper.ToObject<MessageReceiveData>(json);
    }

    public struct ItemData
    {
        public int itemId;
        public int num;
    }

    public struct MessageResponse
    {
        public int afterCoin;
        public int afterTotalGem;
        public int afterFriendPoint;
        public int afterEmptyShell;
        public ItemData[] afterItemList;
        public int receivedNum;
        public string afterAccessoryData;
    }
}

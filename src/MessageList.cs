/*
 * Parses the message list response and keeps a filtered set in messageDataList that drives the
 * badge count and read state. Initialize must run before the other methods see any messages, and
 * each call replaces the list. Because Message is a class, the list holds the same objects as
 * MessageResponse.messageList, so ReadMessage marking one read shows in both.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageList
{
    public static MessageResponseData MessageResponse;

    /// <summary>
    /// Only messages that pass Initialize's per-type checks are stored here.
    /// </summary>
    public static List<Message> messageDataList = new List<Message>();

    public class Message
    {
        public int id;
        public int uid;
        public bool read;
        public string title;
        public string message;
        public int messageType;
        public int num;
        public int itemId;
        public long created;
    }

    public  struct MessageResponseData
    {
       public int limit;
       public Message[] messageList;
    }

    /// <summary>
    /// Text messages count only while unread; every other type counts whenever its id is not -1,
    /// whatever its read flag. E.g. one unread text, one read text and two reward messages give 3.
    /// </summary>
    public static int GetBadgeCount()
    {
        int tBadefCount = 0;
        for (int i = 0; i < messageDataList.Count; i++)
        {
            if (messageDataList[i].messageType == Types.ITEMTYPE_MESSAGETEXT)
            {
                if (!messageDataList[i].read)
                {
                    tBadefCount++;
                }
            }
            else
            {
                if (messageDataList[i].id != -1)
                {
                    tBadefCount++;
                }
            }
        }
        return tBadefCount;
    }

    /// <summary>
    /// Marks every message with this id, not only the first; an unknown id changes nothing.
    /// </summary>
    public static void ReadMessage(int iMessageId)
    {
        for (int i = 0; i < messageDataList.Count; i++)
        {
            if (messageDataList[i].id == iMessageId)
            {
                messageDataList[i].read = true;
            }
        }
    }

    public static void Initialize(string json)
    {
        LitJson.JsonMapper.ToObject<MessageList>(json);

        // Cleared after parsing, so the list holds only messages from the latest response.
        messageDataList.Clear();
        for (int i = 0; i < MessageResponse.messageList.Length; i++)
        {
            // Any message type not listed in this switch is dropped.
            switch (MessageResponse.messageList[i].messageType)
            {
                //フレンドメッセージ
                case Types.ITEMTYPE_MESSAGETEXT:
                    // Text messages take the message item's id; if the master has no such item,
                    // this becomes 0.
                    MessageResponse.messageList[i].itemId = ItemMaster.GetMessageItem().itemId;
                    messageDataList.Add(MessageResponse.messageList[i]);
                    break;
                //アイテム、ジェム、コイン、経験値、ルーレットポイントはそのまま追加
                case Types.ITEMTYPE_ITEM:
                case Types.ITEMTYPE_GEM:
                case Types.ITEMTYPE_COIN:
                case Types.ITEMTYPE_EXP:
                case Types.ITEMTYPE_FRIENDPOINT:
                    // Reward messages with num zero or negative are dropped.
                    if (MessageResponse.messageList[i].num > 0)
                    {
                        messageDataList.Add(MessageResponse.messageList[i]);
                    }
                    break;
                //肉塊
                case Types.ITEMTYPE_ENERGY:
                    if (MessageResponse.messageList[i].num > 0)
                    {
                        // Energy rewards are kept only if the item master knows the id, since a
                        // miss returns itemId 0.
                        ItemMaster.ItemData tItemData = ItemMaster.GetItemMasterDataById(MessageResponse.messageList[i].itemId);
                        if (tItemData.itemId != 0)
                        {
                            messageDataList.Add(MessageResponse.messageList[i]);
                        }
                    }
                    break;
                    
                //シモベ
                case Types.ITEMTYPE_SHIMOBE:
                    if (MessageResponse.messageList[i].num > 0)
                    {
                        bool tExist = ShimobeMaster.IsExist(MessageResponse.messageList[i].itemId);
                        if (tExist)
                        {
                            messageDataList.Add(MessageResponse.messageList[i]);
                        }
                    }
                    break;
                // アクセサリー
                case Types.ITEMTYPE_ACCESSORY:
                    if (MessageResponse.messageList[i].num > 0)
                    {
                        // Accessory rewards need a non-null master entry, as Shimobe rewards above
                        // need ShimobeMaster.IsExist.
                        AccessoryMaster.ACCESSORY_DATA tData = AccessoryMaster.GetAccessoryDataById(MessageResponse.messageList[i].itemId);
                        if (tData != null)
                        {
                            messageDataList.Add(MessageResponse.messageList[i]);
                        }
                    }
                    break;
            }
        }
    }
}

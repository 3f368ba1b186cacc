/*
 * Loads the player's status from a server JSON response into MyStatus.status. UpdateUserStatusData
 * later writes local changes back into the cached response object. Initialize must run first,
 * since both methods read UserStatusResponse. Items are copied only when their id belongs to the
 * master list of ITEMTYPE_ITEM items.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using LitJson;
using UnityEngine;

public class UserStatusData
{
	public class UserStatusResponseData
	{
		public UserStatusResponseData()
		{
		}
		
		public long uid;
		public int rank;
        public long exp;
        public int friendPoint;
		public long clearPoint;
		public int coin;
		public int emptyShell;
        public int energy;
		public long healingTime;
		public int totalGem;
		public string userName;
		public string selfIntro;
		public int currentAreaId;
		public string freeData;
        public List<Item> itemList;
	}
    public class Item
    {
        public int itemId;
		public int num;
    }
	
	public static UserStatusData.UserStatusResponseData UserStatusResponse { get; set; }

    public static void Initialize( string json )
    {
        // The response's "UserStatusResponse" key fills the static property of that name, which
        // the fields below read.
        JsonMapper.ToObject<UserStatusData>(json);
        MyStatus.status.uid = UserStatusResponse.uid;
        MyStatus.status.exp = UserStatusResponse.exp;
        MyStatus.status.clearPoint = UserStatusResponse.clearPoint;
        MyStatus.status.coin = UserStatusResponse.coin;
        MyStatus.status.emptyShell = UserStatusResponse.emptyShell;
        MyStatus.status.energy = UserStatusResponse.energy;
        MyStatus.status.healingTime = UserStatusResponse.healingTime;
        MyStatus.status.totalGem = UserStatusResponse.totalGem;
        MyStatus.status.selfIntro = UserStatusResponse.selfIntro;
        MyStatus.status.currentAreaId = UserStatusResponse.currentAreaId;
        // The raw freeData text is embedded unquoted, so it must itself be a JSON value for the
        // wrapped string to be valid JSON.
        MyStatus.status.freeData = "{\"freeData\": " + UserStatusResponse.freeData + "}";
        // Cleared before refilling, so repeated calls don't accumulate items.
        MyStatus.status.itemDataList.Clear();
        MyStatus.status.friendPoint = UserStatusResponse.friendPoint;
        // The outer loop follows master order, so the local list comes out in master order.
        // Response items whose id isn't in that master list are dropped, and only the first
        // response entry per id is kept.
        for(int i = 0; i < ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM).Length; i++) {
            for(int j = 0; j < UserStatusResponse.itemList.Count; j++) {
                if(ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM)[i].itemId == UserStatusResponse.itemList[j].itemId) {
                    MyStatus.ItemData item = new MyStatus.ItemData();
                    item.id = UserStatusResponse.itemList[j].itemId;
                    item.num = UserStatusResponse.itemList[j].num;
                    MyStatus.status.itemDataList.Add(item);
                    break;
                }
            }
        }
    }
    public static void UpdateUserStatusData()
    {
        if(UserStatusResponse.totalGem != MyStatus.status.totalGem) {
            UserStatusResponse.totalGem = MyStatus.status.totalGem;
        }
        if(UserStatusResponse.coin != MyStatus.status.coin) {
            UserStatusResponse.coin = MyStatus.status.coin;
        }
        if(UserStatusResponse.friendPoint != MyStatus.status.friendPoint) {
            UserStatusResponse.friendPoint = MyStatus.status.friendPoint;
        }
        if(UserStatusResponse.emptyShell != MyStatus.status.emptyShell) {
            UserStatusResponse.emptyShell = MyStatus.status.emptyShell;
        }
        // Energy and healing time are copied together whenever either one differs.
        if(UserStatusResponse.energy != MyStatus.status.energy ||
           UserStatusResponse.healingTime != MyStatus.status.healingTime) {
            UserStatusResponse.energy = MyStatus.status.energy;
            UserStatusResponse.healingTime = MyStatus.status.healingTime;
        }
        // The response list is padded with blank items up to the local count but never shortened.
        // When the local list is shorter, trailing response entries keep their old values.
        if(UserStatusResponse.itemList.Count != MyStatus.status.itemDataList.Count) {
            while(UserStatusResponse.itemList.Count < MyStatus.status.itemDataList.Count) {
                UserStatusResponse.itemList.Add(new UserStatusData.Item());
            }
        }
        // Overwrites the leading entries index by index, so the response order follows the local
        // list.
        for(int i = 0; i < MyStatus.status.itemDataList.Count; i++) {
            UserStatusResponse.itemList[i].itemId = MyStatus.status.itemDataList[i].id;
            UserStatusResponse.itemList[i].num = MyStatus.status.itemDataList[i].num;
        }
    }
}

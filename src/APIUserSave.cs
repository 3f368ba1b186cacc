/*
 * Builds a save request that carries only what changed. Each tracked field of MyStatus.status is
 * compared with the server snapshot in UserStatusData.UserStatusResponse, and a typed record is
 * added for each difference. After those come the free data if its MD5 changed, then every
 * saveQueue entry. The static Exec stores its options in static fields, the instance Exec fills
 * postData["queue"], and process clears saveQueue, adopts the new hash, calls
 * UserStatusData.UpdateUserStatusData and reports true to the stored delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;

public class APIUserSave : APIBase
{
	public delegate void OnDelegate( bool iSuccess );

	/// <summary>
	/// Set by the static Exec and cleared at the moment it is read, so a forced energy save covers
	/// a single request.
	/// </summary>
	static private bool forceSaveEnergy;
	public static OnDelegate onDelegate;
	/// <summary>
	/// Extra records appended after the computed ones. They are emptied only in process, so entries
	/// stay queued until a request reaches it.
	/// </summary>
	public static List<object> saveQueue = new List<object>();

	/// <summary>
	/// Hash of the free data JSON last accepted as saved. tempMd5FreeData holds the hash computed
	/// by the running request until process promotes it.
	/// </summary>
	public static string md5FreeData { get; set; }
	public static string tempMd5FreeData { get; set; }
	
	protected override string GetUrl() { return URLs.GetAPIURL( "user/save" ); }
	
	public override IEnumerator Exec()
	{
		List<object> iParam = new List<object>();

		if( UserStatusData.UserStatusResponse.totalGem != MyStatus.status.totalGem )
		{
			MyStatus.SaveGemData gem = new MyStatus.SaveGemData();
			gem.gem.gem = MyStatus.status.totalGem;
			iParam.Add( gem );
		}

		if( UserStatusData.UserStatusResponse.coin != MyStatus.status.coin )
		{
			MyStatus.SaveCoinData coin = new MyStatus.SaveCoinData();
			coin.coin.coin = MyStatus.status.coin;
			iParam.Add( coin );
		}

		if( UserStatusData.UserStatusResponse.friendPoint != MyStatus.status.friendPoint )
		{
			MyStatus.SaveFriendPointData friendPoint = new MyStatus.SaveFriendPointData();
			friendPoint.friendPoint.friendPoint = MyStatus.status.friendPoint;
			iParam.Add( friendPoint );
		}

		if( UserStatusData.UserStatusResponse.emptyShell != MyStatus.status.emptyShell )
		{
			MyStatus.SaveEmptyShell emptyShell = new MyStatus.SaveEmptyShell();
			emptyShell.emptyShell.emptyShell = MyStatus.status.emptyShell;
			iParam.Add( emptyShell );
		}

		if( UserStatusData.UserStatusResponse.energy != MyStatus.status.energy || UserStatusData.UserStatusResponse.healingTime != MyStatus.status.healingTime || forceSaveEnergy )
		{
			forceSaveEnergy = false;
			MyStatus.SaveEnergyData energy = new MyStatus.SaveEnergyData();
			energy.energy.energy = MyStatus.status.energy;
			energy.energy.healingTime = MyStatus.status.healingTime;
			iParam.Add( energy );
		}

		// Items are compared by position, so an index past the end of the snapshot list is always
		// sent: with 3 local items and 2 in the snapshot, index 2 is sent as new. Snapshot entries
		// beyond the local list produce no record.
		for( int i = 0; i < MyStatus.status.itemDataList.Count; i++ )
		{
			if( i >= UserStatusData.UserStatusResponse.itemList.Count )
			{
				MyStatus.SaveItemData item = new MyStatus.SaveItemData();
				item.item.itemId = MyStatus.status.itemDataList[i].id;
				item.item.num = MyStatus.status.itemDataList[i].num;
				iParam.Add( item );
			}
			else
			{
				if( UserStatusData.UserStatusResponse.itemList[i].itemId != MyStatus.status.itemDataList[i].id ||
				   UserStatusData.UserStatusResponse.itemList[i].num != MyStatus.status.itemDataList[i].num )
				{
					MyStatus.SaveItemData item = new MyStatus.SaveItemData();
					item.item.itemId = MyStatus.status.itemDataList[i].id;
					item.item.num = MyStatus.status.itemDataList[i].num;
					iParam.Add( item );
				}
			}
		}

		string freeData = LitJson.JsonMapper.ToJson( UserFreeData.freeData );
		tempMd5FreeData = SGUtils.calcMd5( freeData );
		// While md5FreeData is still unset, any computed hash differs from it, so the free data is
		// sent unless UpdateFreeDataMd5 ran first.
		if( tempMd5FreeData != md5FreeData )
		{
			MyStatus.SaveFreeDataStringData freeDataStringData = new MyStatus.SaveFreeDataStringData();
			freeDataStringData.freeData.freeData = freeData;
			iParam.Add( freeDataStringData );
		}

		for( int i = 0; i < saveQueue.Count; i++ )
		{
			iParam.Add( saveQueue[i] );
		}


		// LitJson serializes the typed records and MiniJSON parses them back, so postData holds
		// plain lists and dictionaries rather than the record classes.
		postData["queue"] = Json.Deserialize( LitJson.JsonMapper.ToJson( iParam ) );

		return base.Exec();
	}

	public static APIUserSave Exec( string iCaller, IAPIBaseEventHandler iHandler = null, OnDelegate iDelegate = null, bool iForceSaveEnergy = false )
	{
		NetLog.Log.d( new System.Object[]{"APIUserSave.Exec Caller:",iCaller} );
		forceSaveEnergy = iForceSaveEnergy;
		onDelegate = iDelegate;
		return Create<APIUserSave>( iHandler );
	}

	protected override void process()
	{
		saveQueue.Clear();
		if( md5FreeData != tempMd5FreeData )md5FreeData = tempMd5FreeData;
		UserStatusData.UpdateUserStatusData();
		if( onDelegate != null )onDelegate( true );
	}

	/// <summary>
	/// Records the current free data as already saved, so the next Exec leaves it out unless it
	/// changes again.
	/// </summary>
	public static void UpdateFreeDataMd5()
	{
		md5FreeData = SGUtils.calcMd5(LitJson.JsonMapper.ToJson(UserFreeData.freeData));
	}
}

using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class FriendList
{
	public struct FriendListData
	{
		public SelfInfo selfInfo;
		public UserData[] friendList;
		/// <summary>
		/// Cap checked by GetIsMaxGameFriend. A value of 0 makes the list always count as full.
		/// </summary>
		public int maxFriendNum;	//最大友達数
		public int requestedNum;	//申請してきた人
	}

	/// <summary>
	/// 関係ステータス
	/// </summary>
	public enum FrineStatus
	{
		none,			//自分にとっては赤の他人
		request,		//ALL申請前
		requested,		//リクエストで申請された前
		friend,			//フレンド
	}

	public class SelfInfo
	{
		/// <summary>
		/// Uid
		/// </summary>
		public long uid;
		public string userId;
		public string friendCode;
		public string facebookId;
		public int deviceCode;
		public int rank;
		public long exp;
		public ShimobeData leadShimobe;
		public string userName;
		public string selfIntro;
		public int currentAreaId;
		public bool disabled;
		public long sentDate;	//最後にフレ申請を送った時刻
	}

	public class UserData
	{
		public long uid;
		public string friendCode;
		public string facebookId;
		public int rank;
		public long exp;
		public ShimobeData leadShimobe;
		public string userName;
		public string selfIntro;
		public int currentAreaId;
		public long lastAccess;		//最終アクセス日時
		public long sendableDate;	//申請数送れる日時
		public long selectableDate;	//選択出来る日時
		public int friendStatus;
		public int friendPoint;		//フレンドポイントだそうだ
		public bool disabled;
		public long sentDate;	//最後にフレ申請を送った時刻
	}
	
	public struct ShimobeData
	{
		public int id;
		public long exp;
		public int plus;
		public int dappi;	//unity未使用
		public string thumbnail;
		public int[] tasu;	//unity未使用
	}
	
	/// <summary>
	/// サーバレスポンスデータ
	/// </summary>
	public static FriendListData FriendListResponse;
	/// <summary>
	/// One bucket per FriendScene.FriendListType, indexed by its int value.
	/// </summary>
	private static List<List<UserData>> allFriendList;
	private static FriendScene.FriendListType CurrentFriendListType;

	public static void Initialize(string json)
	{
		JsonMapper.ToObject<FriendList>(json);
		if(allFriendList == null)
		{
			allFriendList = new List<List<UserData>>();
			// Six buckets. Every FriendListType value must stay within 0..5, or indexing throws
			// ArgumentOutOfRangeException.
			for(int i = 0; i < 6; i ++)
			{
				allFriendList.Add (new List<UserData>());
			}
		}
		// The response goes into whichever bucket was selected beforehand, so
		// SetCurrentFriendListType must run before Initialize. A null friendList throws in
		// GetCopiedFriendList.
		allFriendList[(int)CurrentFriendListType] = GetCopiedFriendList(FriendListResponse.friendList);
	}

	/// <summary>
	/// カレントフレンドリストタイプの設定
	/// </summary>
	/// <param name="iFriendListType">I friend list type.</param>
	public static void SetCurrentFriendListType(FriendScene.FriendListType iFriendListType)
	{
		CurrentFriendListType = iFriendListType;
	}

	/// <summary>
	/// 現在見ているタイプのリストを取るべ
	/// </summary>
	/// <returns>The current friend list.</returns>
	public static List<UserData> GetCurrentFriendList()
	{
		// Throws NullReferenceException if Initialize has never run, because allFriendList is only
		// created there.
		return allFriendList[(int)CurrentFriendListType];
	}


	/// <summary>
	/// 現在見ているフレンドリストの数をゲットだぜ
	/// </summary>
	/// <returns>The current friend count.</returns>
	/// <param name="iThinkDisable">If set to <c>true</c> i think disable.</param>
	public static int GetCurrentFriendCount(bool iThinkDisable = false)
	{
		return GetFriendCountByFriendListType(CurrentFriendListType, iThinkDisable);
	}
	
	/// <summary>
	/// フレンドリストタイプから>フレンドリストのリストが取れるよ
	/// </summary>
	/// <returns>The friend list by friend list type.</returns>
	/// <param name="iType">I type.</param>
	public static List<UserData> GetFriendListByFriendListType(FriendScene.FriendListType iType)
	{
		return allFriendList[(int)iType];
	}

	/// <summary>
	/// フレンドリストタイプからフレンドの数を取る
	/// </summary>
	/// <returns>The friend count by friend list type.</returns>
	/// <param name="iType">I type.</param>
	public static int GetFriendCountByFriendListType(FriendScene.FriendListType iType, bool iThinkDisable = false)
	{
		// With iThinkDisable true, only entries whose disabled is false are counted.
		if(!iThinkDisable)
		{
			return GetFriendListByFriendListType(iType).Count;
		}
		else
		{
			List<UserData> userDataList = GetFriendListByFriendListType(iType);
			int cnt = 0;
			for(int i = 0; i < userDataList.Count; i++)
			{
				if(!userDataList[i].disabled)
				{
					cnt ++;
				}
			}
			return cnt;
		}
	}

	/// <summary>
	/// ゲームフレンドリスト最大か!?
	/// </summary>
	/// <returns><c>true</c>, if max game friend was ised, <c>false</c> otherwise.</returns>
	public static bool GetIsMaxGameFriend()
	{
		// Disabled game friends do not count toward the cap. For example, 50 active and 3 disabled
		// with max 50 gives true.
		int now = GetFriendCountByFriendListType(FriendScene.FriendListType.game, true);
		int max = FriendListResponse.maxFriendNum;

		return now >= max;
	}

	/// <summary>
	/// フレンド申請送れる日時を更新するよ２（多）
	/// </summary>
	/// <param name="iTargetUId">I target U identifier.</param>
	public static void ResetSendableDate(long iSendableDate, long[] iUIds = null)
	{
		// A null uid array does nothing. A uid present in several buckets is updated in each of
		// them.
		if(iUIds != null)
		{
			for(int i = 0 ; i < iUIds.Length; i++)
			{
				for(int j = 0 ; j < allFriendList.Count; j ++)
				{
					for(int k = 0 ; k < allFriendList[j].Count; k ++)
					{
						if(iUIds[i] == allFriendList[j][k].uid)
						{
							allFriendList[j][k].sendableDate = iSendableDate;
						}
						
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// 特定のユーザをdisableにするよ
	/// </summary>
	/// <param name="iTargetUId">I target U identifier.</param>
	public static void ResetTargetDisableState(long iTargetUId)
	{
		for(int j = 0 ; j < allFriendList.Count; j ++)
		{
			for(int k = 0 ; k < allFriendList[j].Count; k ++)
			{
				// Every copy of the user in every bucket is flagged, since buckets hold separate
				// copies.
				if(iTargetUId == allFriendList[j][k].uid)
				{
					allFriendList[j][k].disabled = true;
				}
				
			}
		}
	}

	public static string GetUserNameByUId(long iUId)
	{
		for(int j = 0 ; j < allFriendList.Count; j ++)
		{
			for(int k = 0 ; k < allFriendList[j].Count; k ++)
			{
				if(iUId == allFriendList[j][k].uid)
				{
					return allFriendList[j][k].userName;
				}
				
			}
		}
		// Empty string when no bucket holds the uid. If several hold it, the first bucket in index
		// order wins.
		return string.Empty;
	}

	/// <summary>
	/// usersの配列からListを取得するよ
	/// </summary>
	/// <returns>The copied friend list.</returns>
	/// <param name="iOrg">I org.</param>
	public static List<UserData> GetCopiedFriendList(UserData[] iOrg)
	{
		List<UserData> res = new List<UserData>();
		// A null iOrg throws. An empty array gives an empty list.
		for(int i = 0; i < iOrg.Length; i++)
		{
			res.Add(GetCopiedUserData(iOrg[i]));
		}
		return res;
	}

	/// <summary>
	/// userDataのコピーを取得する（空文字名を***名無しさん***に書き換える)
	/// </summary>
	/// <returns>The copied user data.</returns>
	/// <param name="iOrg">I org.</param>
	public static UserData GetCopiedUserData(UserData iOrg)
	{
		UserData res = new UserData();
		res.uid = iOrg.uid;
		res.friendCode = iOrg.friendCode;
		res.facebookId = iOrg.facebookId;
		res.rank = iOrg.rank;
		res.exp = iOrg.exp;
		res.leadShimobe = GetCopiedShimobeData(iOrg.leadShimobe);
		// Only an exactly empty name is replaced. A null userName stays null.
		res.userName = iOrg.userName != string.Empty ? iOrg.userName : "***名無しさん***";
		res.selfIntro = iOrg.selfIntro;
		res.currentAreaId = iOrg.currentAreaId;
		res.lastAccess = iOrg.lastAccess;
		res.sendableDate = iOrg.sendableDate;
		res.selectableDate = iOrg.selectableDate;
		res.friendStatus = iOrg.friendStatus;
		res.friendPoint = iOrg.friendPoint;
		res.disabled = iOrg.disabled;
		res.sentDate = iOrg.sentDate;
		return res;
	}

	/// <summary>
	/// ShimobeDataのコピーを取得する
	/// </summary>
	/// <returns>The copied shimobe data.</returns>
	/// <param name="iOrg">I org.</param>
	public static ShimobeData GetCopiedShimobeData(ShimobeData iOrg)
	{
		ShimobeData res = new ShimobeData();
		// The tasu array reference is shared with iOrg, so both copies see changes to its
		// elements.
		res = new ShimobeData()
		{
			id			= iOrg.id,
			exp			= iOrg.exp,
			plus		= iOrg.plus,
			dappi		= iOrg.dappi,
			thumbnail	= iOrg.thumbnail,
			tasu		= iOrg.tasu,
		};
		return res;
	}
}

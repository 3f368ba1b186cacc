/*
 * Drives the friend screen: a tab bar picks which friend list is shown, each list is fetched from
 * the server or reused from cache, and the rows go into an infinite scroll. User actions start API
 * calls such as sending energy, viewing a deck, requesting, accepting, removing or rejecting a
 * friend, and searching by ID. Every call shows the blocking Disabler first. All results return
 * through APIEventHandler, which hides the Disabler, updates shared FriendList data and redraws
 * rows, counts and the request badge. Per-list fetch times in sentTimes limit list refetches to
 * one per API_INTERVAL unless a change resets them.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendScene : BaseScene, APIBase.IAPIBaseEventHandler
{
	/// <summary>
	/// Must equal the number of FriendListType values, because sentTimes is indexed by those values
	/// cast to int.
	/// </summary>
	public const int MAX_FRIEND_TYPE = 6;
	/// <summary>
	/// Milliseconds compared against APIBase.GetEpochMills differences in OnChangedTab.
	/// </summary>
	public const long API_INTERVAL = 30000; //30秒
	
	/// <summary>
	/// Values are the tab indices that FriendTab passes to OnChangedTab.
	/// </summary>
	public enum FriendTabType
	{
		game = 0,
		fb,
		search,
		request,
	};

	/// <summary>
	/// Values index sentTimes; the search tab uses recommend when opened and search after an ID
	/// lookup.
	/// </summary>
	public enum FriendListType
	{
		game = 0,
		fb,
		recommend,
		search,
		request,
		supporter,
	};
	
	/// <summary>
	/// Set in Awake so row components can call back into the live scene.
	/// </summary>
	public static FriendScene Instance;
	
	[SerializeField] private InfiniteScroll InfiniteScroll;
	[SerializeField] private ItemControllerLimited ItemController;
	[SerializeField] private Tab FriendTab;
	[SerializeField] private GameObject TabAnimationTargetObject;
	[SerializeField] private GameObject TabTitleFriendUnit;
	[SerializeField] private GameObject TabTitleSearchUnit;
	[SerializeField] private GameObject TabTitleRequestUnit;
	[SerializeField] private SGButtonEx TabTitleSendEnergyAllButton;
	[SerializeField] private Text TabTitleFriendMessage;
	[SerializeField] private Text TabTitleSearchMyIdMessage;
	[SerializeField] private Text TabTitleSearchIdInput;
	[SerializeField] private SGButtonEx TabTitleSearchButton;
	[SerializeField] private Text TabTitleRequestMessage;
	[SerializeField] private Badge RequestCountBadge;

	private FriendListType CurrentFriendListType;
	private long[] sentTimes; //API最後発行時間
	/// <summary>
	/// Kept while APIUserDeck runs so the response handler can show the name and rank of the user
	/// whose deck was asked for.
	/// </summary>
	private FriendList.UserData DeckUserData; //デッキ情報ライトのデータ

	public void Awake()
	{
		FriendScene.Instance = this;
		// All entries start at zero, so the first visit to each list is always older than
		// API_INTERVAL and fetches from the server.
		this.sentTimes = new long[MAX_FRIEND_TYPE];
	}

	public static void Show(bool iIsDeleteAllScene = false)
	{
		string sceneName = "FriendScene";
		var go = Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
		var script = go.GetComponent<FriendScene>();
		// Loads the prefab named after the scene and hands it to BaseShow, passing the flag
		// through unchanged.
		go.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	public override void PreInitialize()
	{
		NetLog.Log.d(SceneName + ".PreInitialize");
		// Holds scene initialization open until the first list is drawn
		// (OnInitializedInfiniteScroll) or its fetch fails.
		this.IncWaitInitializeCount();
		// Selecting the game tab here runs OnChangedTab, which starts the first list load.
		this.FriendTab.Initialize(new Tab.OnSelectedTab(this.OnChangedTab), (int)FriendTabType.game, true, this.TabAnimationTargetObject);
	}

	// ------------------------------------------------------------------------
	public FriendListType GetFriendListType()
	{
		return this.CurrentFriendListType;
	}

	// ------------------------------------------------------------------------
	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		// Every request shows the Disabler before it is sent, so it is hidden here for both
		// success and failure.
		Disabler.Instance.Hide();
		if (iSuccess) {
			if (iSender is APIFriendList) {
				this.ShowFriendList();
			} else if (iSender is APIEnergySend) {
				if (EnergySendData.EnergySendResponse.sentUids.Length > 0) {
					// Kept blocking until the reward save finishes; OnSaveComplete hides it again.
					Disabler.Instance.Show(false, true);
					// The quantity is one energy item per recipient; e.g. three sentUids give a
					// reward of 3.
					var reward = new Reward(4, ItemMaster.GetEnergyItem().itemId, EnergySendData.EnergySendResponse.sentUids.Length);
					MyStatus.status.AddItem(reward, false, new MyStatus.OnSavedAddItem(this.OnSaveComplete));
					UserMissionData.Instance.AddSendEnegyCount(EnergySendData.EnergySendResponse.sentUids.Length, true);
					FriendList.ResetSendableDate(EnergySendData.EnergySendResponse.sendableDate, EnergySendData.EnergySendResponse.sentUids);
					for (int i = 0, iMax = this.InfiniteScroll.m_itemList.Count; i < iMax; ++i) {
						this.InfiniteScroll.m_itemList[i].GetComponent<FriendUnit>().RedrawSendButton();
					}
					this.RedrawTabTitleSendEnergyAllButton();
				}
			} else if (iSender is APIUserDeck) {
				DeckInfoDialog.Show(this.DeckUserData.uid, UserDeckData.DeckResponse.deck, this.DeckUserData.userName, this.DeckUserData.rank);
			} else if (iSender is APIFriendUnfriend) {
				string sName = FriendList.GetUserNameByUId(APIFriendUnfriend.GetTargetUId());
				// Rejecting a request also uses APIFriendUnfriend, so the current list tells
				// removal apart from rejection: game means removal, anything else is treated as a
				// rejected request.
				if (this.CurrentFriendListType == FriendListType.game) {
					MessageReceiveDialog.Show(sName + "\n\nさんをフレンドから解除しました。");
					// Zeroing the time makes the next visit to that tab refetch instead of showing
					// the stale cached list.
					this.ResetSentTime(FriendListType.game);
				} else {
					MessageReceiveDialog.Show(sName + "\n\nさんからの申請を拒否しました。");
					this.ResetSentTime(FriendListType.request);
					FriendList.FriendListResponse.requestedNum--;
					this.RequestCountBadge.ShowBadge(FriendList.FriendListResponse.requestedNum);
				}
				FriendList.ResetTargetDisableState(APIFriendUnfriend.GetTargetUId());
				for (int i = 0, iMax = this.InfiniteScroll.m_itemList.Count; i < iMax; ++i) {
					this.InfiniteScroll.m_itemList[i].GetComponent<FriendUnit>().RedrawDisabledCover();
				}
				this.RedrawFriendCount();
			} else if (iSender is APIFriendAccept) {
				string sName = FriendList.GetUserNameByUId(APIFriendAccept.GetTargetUId());
				MessageReceiveDialog.Show(sName + "\n\nさんとフレンドになりました。");
				FriendList.ResetTargetDisableState(APIFriendAccept.GetTargetUId());
				for (int i = 0, iMax = this.InfiniteScroll.m_itemList.Count; i < iMax; ++i) {
					this.InfiniteScroll.m_itemList[i].GetComponent<FriendUnit>().RedrawDisabledCover();
				}
				this.RedrawFriendCount();
				// Accepting changes both lists, so both are forced to refetch.
				this.ResetSentTime(FriendListType.game);
				this.ResetSentTime(FriendListType.request);
				FriendList.FriendListResponse.requestedNum--;
				this.RequestCountBadge.ShowBadge(FriendList.FriendListResponse.requestedNum);
			} else if (iSender is APIFriendRequest) {
				string sName = FriendList.GetUserNameByUId(APIFriendRequest.GetTargetUId());
				MessageReceiveDialog.Show(sName + "\n\nさんに申請を送りました。");
				FriendList.ResetTargetDisableState(APIFriendRequest.GetTargetUId());
				for (int i = 0, iMax = this.InfiniteScroll.m_itemList.Count; i < iMax; ++i) {
					this.InfiniteScroll.m_itemList[i].GetComponent<FriendUnit>().RedrawDisabledCover();
				}
			}
		} else if (iSender is APIFriendList) {
			// A failed list fetch never reaches OnInitializedInfiniteScroll, so the wait count is
			// released here instead.
			this.DecWaitInitializeCount();
		}
	}

	/// <summary>
	/// Runs after MyStatus saves the energy reward; it rebuilds the same reward from sentUids to
	/// show what was received.
	/// </summary>
	private void OnSaveComplete() {
		Disabler.Instance.Hide();
		var list = new System.Collections.Generic.List<Reward>();
		var reward = new Reward(4, ItemMaster.GetEnergyItem().itemId, EnergySendData.EnergySendResponse.sentUids.Length);
		list.Add(reward);
		GotItemDialog.Show(list);
	}

	// ------------------------------------------------------------------------
	private void SetCurrentFriendListType(FriendListType iType)
	{
		this.CurrentFriendListType = iType;
		// Mirrored into FriendList so shared list data and row components read the same type as
		// the scene.
		FriendList.SetCurrentFriendListType(iType);
	}

	// ------------------------------------------------------------------------
	private void OnChangedTab(int iIndex, bool iIsInitializedChange)
	{
		this.SetCurrentFriendListType(FriendListType.game);
		string sSearchStr = string.Empty;
		this.TabTitleFriendUnit.SetActive(iIndex == (int)FriendTabType.game || iIndex == (int)FriendTabType.fb);
		this.TabTitleSearchUnit.SetActive(iIndex == (int)FriendTabType.search);
		this.TabTitleRequestUnit.SetActive(iIndex == (int)FriendTabType.request);
		switch (iIndex) {
		case (int)FriendTabType.game:
			this.SetCurrentFriendListType(FriendListType.game);
			break;
		case (int)FriendTabType.fb:
			this.SetCurrentFriendListType(FriendListType.fb);
			break;
		case (int)FriendTabType.search:
			this.SetCurrentFriendListType(FriendListType.recommend);
			sSearchStr = string.Empty;
			break;
		case (int)FriendTabType.request:
			this.SetCurrentFriendListType(FriendListType.request);
			break;
		}
		// Example: fetched at T and reopened at T+20000 gives 20000 <= 30000, so the cached list
		// is shown; at T+31000 it refetches. After ResetSentTime the difference is the full
		// current epoch time, which always forces a fetch.
		if ((APIBase.GetEpochMills() - this.sentTimes[(int)CurrentFriendListType]) <= API_INTERVAL) {
			ShowFriendList();
		} else {
			Disabler.Instance.Show(false, true);
			APIFriendList.Exec(this, CurrentFriendListType, sSearchStr);
			// The time is stored when the request is sent, not when it succeeds.
			this.sentTimes[(int)CurrentFriendListType] = APIBase.GetEpochMills();
		}
	}

	// ------------------------------------------------------------------------
	//リフレッシュ間隔を無視したAPI要求を送ったフラグを立てる
	private void ResetSentTime(FriendListType iType)
	{
		this.sentTimes[(int)iType] = 0;
	}

	// ------------------------------------------------------------------------
	private void ShowFriendList()
	{
		this.RedrawFriendCount();
		// Count of entries in the current list; it sets how many rows the scroll may create.
		int iCount = FriendList.GetFriendCountByFriendListType(this.CurrentFriendListType); //必要回数
		NetLog.Log.d("FriendScene.ShowFriendList...", this.CurrentFriendListType, iCount);
		switch (this.CurrentFriendListType) {
		case FriendListType.game:
			break;
		case FriendListType.fb:
			break;
		case FriendListType.search:
			// Reached after an ID search; an empty result explains the possible reasons in a
			// dialog instead of showing an empty list.
			if (iCount == 0) {
				//検索結果が0件
				MessageReceiveDialog.Show("ユーザーが見つかりませんでした。\n\nまたは、以下のいずれかの状態です。\n・対象のユーザーが既にフレンドになっている。\n・対象のユーザーに対して申請を送っている。\n・対象のユーザーから申請を受けている。");
			}
			break;
		case FriendListType.recommend:
			//おすすめから見た場合は、自分のフレンドIDを出しておく
			this.TabTitleSearchMyIdMessage.text = "自分のフレンドID:<color=#00ffff>" + FriendList.FriendListResponse.selfInfo.friendCode + "</color>";
			break;
		case FriendListType.request:
			break;
		}

		// The old rows are cleared and the row limit set before Initialize, so the scroll rebuilds
		// for the new list type.
		this.InfiniteScroll.Clear();
		this.ItemController.SetMax(iCount);
		this.RequestCountBadge.ShowBadge(FriendList.FriendListResponse.requestedNum);
		this.InfiniteScroll.Initialize(new InfiniteScroll.OnInitialized(this.OnInitializedInfiniteScroll));
	}

	// ------------------------------------------------------------------------
	//フレンド人数を再描画する
	private void RedrawFriendCount()
	{
		// Only game, fb and request update a header; search and recommend leave the texts
		// unchanged.
		int iCount = FriendList.GetFriendCountByFriendListType(this.CurrentFriendListType); //必要回数
		switch (this.CurrentFriendListType) {
		case FriendListType.game:
			// The game list shows count against the server's friend limit, e.g. 12 of 50.
			this.TabTitleFriendMessage.text = "フレンド:" + iCount + "/" + FriendList.FriendListResponse.maxFriendNum;
			break;
		case FriendListType.fb:
			this.TabTitleFriendMessage.text = "フレンド:" + iCount;
			break;
		case FriendListType.request:
			this.TabTitleRequestMessage.text = "リクエスト数:" + iCount;
			break;
		}
	}

	// ------------------------------------------------------------------------
	private void OnInitializedInfiniteScroll()
	{
		// Runs after each scroll rebuild and balances the wait count taken in PreInitialize or
		// before a fetch.
		this.DecWaitInitializeCount();
		this.RedrawTabTitleSendEnergyAllButton();
		this.FriendTab.ShowTargetMoveObject(null);
	}

	// ------------------------------------------------------------------------
	//「スタミナを送る」ボタンの表示状態を再描画する
	public void RedrawTabTitleSendEnergyAllButton()
	{
		//対象のフレンドリストを元に、一人でも送信可能かどうかを判定する
		var list = FriendList.GetFriendListByFriendListType(this.CurrentFriendListType);
		switch (this.CurrentFriendListType) {
		case FriendListType.game:
		case FriendListType.fb: //ゲーム内友達とFB友達の処理は同じ
			bool bIsEnable = false;
			for (int i = 0, iMax = list.Count; i < iMax; ++i) {
				// sendableDate is an epoch time in milliseconds; a friend whose date is now or
				// earlier can receive energy, and one such friend is enough to enable the button.
				if (APIBase.GetEpochMills() >= list[i].sendableDate) { //達していれば送信可能
					bIsEnable = true;
					break;
				}
			}
			this.TabTitleSendEnergyAllButton.SetEnabled(bIsEnable, false);
			break;
		default:
			// Other lists never allow a bulk energy send.
			this.TabTitleSendEnergyAllButton.SetEnabled(false, false);
			break;
		}
	}

	// ------------------------------------------------------------------------
	public void OnPressDeckButton(FriendList.UserData iUserData)
	{
		this.DeckUserData = iUserData;
		Disabler.Instance.Show(false, true);
		APIUserDeck.Exec(this, iUserData.uid);
	}

	public void OnPressEnergyButton(FriendList.UserData iUserData)
	{
		Disabler.Instance.Show(false, true);
		//クリアしておく
		EnergySendData.ClearData();
		
		// A single-recipient send still passes the uid as an array.
		long[] uids = {iUserData.uid};
		APIEnergySend.Exec(this, APIEnergySend.SendType.one, uids );
	}

	public void OnPressSendEnergyToAllButton()
	{
		Disabler.Instance.Show(false, true);
		//クリアしておく
		EnergySendData.ClearData();
		
		// No uids are passed; the send type gameAll chooses the recipients.
		APIEnergySend.Exec(this, APIEnergySend.SendType.gameAll, null );
	}
	
	public void OnPressAddFriendButton(FriendList.UserData iUserData)
	{
		// The request is sent only if the user confirms in the dialog.
		QueryDialog.Show(iUserData.userName + "\n\nさんにフレンド申請しますか？", (bool iPositive) => {
			if (iPositive) {
				Disabler.Instance.Show(false, true);
				APIFriendRequest.Exec(this, iUserData.uid);
			}
		}, true, false, false, false, false, "申請する", "いいえ");
	}

	public void OnPressRemoveFriendButton(FriendList.UserData iUserData)
	{
		QueryDialog.Show(iUserData.userName + "\n\nさんをフレンドから解除しますか？", (bool iPositive) => {
			if (iPositive) {
				Disabler.Instance.Show(false, true);
				APIFriendUnfriend.Exec(this, iUserData.uid);
			}
		}, true, false, false, true, false, "解除する", "いいえ");
	}

	public void OnPressRequestOKButton(FriendList.UserData iUserData)
	{
		QueryDialog.Show(iUserData.userName + "\n\nさんからの申請を承認しますか？", (bool iPositive) => {
			if (iPositive) {
				Disabler.Instance.Show(false, true);
				APIFriendAccept.Exec(this, iUserData.uid);
			}
		}, true, false, false, false, false, "承認する", "閉じる");
	}

	public void OnPressRequestCancelButton(FriendList.UserData iUserData)
	{
		QueryDialog.Show(iUserData.userName + "\n\nさんからの申請を拒否しますか？", (bool iPositive) => {
			if (iPositive) {
				Disabler.Instance.Show(false, true);
				// Uses the same API as friend removal; APIEventHandler picks the reject message
				// because the request list is current.
				APIFriendUnfriend.Exec(this, iUserData.uid);
			}
		}, true, false, false, true, false, "拒否する", "閉じる");
	}

	// ------------------------------------------------------------------------
	//フレンドIDを入力するダイアログを出す
	public void OnPressSeachFriendText()
	{
		InputCanvas.Instance.Show("検索したいフレンドIDを入力して下さい。", string.Empty, 9, OnInputedSearchFriendId, "決定", "キャンセル");
	}

	// ------------------------------------------------------------------------
	private void OnInputedSearchFriendId(string iStr)
	{
		this.TabTitleSearchIdInput.text = iStr;
		// Confirming the input runs the search at once.
		this.OnPressSearchButton();
	}

	// ------------------------------------------------------------------------
	public void OnPressSearchButton()
	{
		// An empty ID does nothing.
		if (this.TabTitleSearchIdInput.text != string.Empty) {
			//自分のID？
			if (FriendList.FriendListResponse.selfInfo.friendCode == this.TabTitleSearchIdInput.text) {
				MessageReceiveDialog.Show("自分自身を検索することは出来ません。");
				return;
			} else {
				// The search path never writes sentTimes, so every search goes to the server.
				this.SetCurrentFriendListType(FriendListType.search);
				Disabler.Instance.Show(false, true);
				APIFriendList.Exec(this, FriendListType.search, this.TabTitleSearchIdInput.text);
			}
		}
	}
}

/*
 * Shows the message inbox in an infinite scroll and handles receiving the rewards the messages
 * hold. Received messages stay in MessageList.messageDataList; their id is set to -1, which marks
 * them as done for later bulk receives and deletes. OnPressReceiveAll collects up to the server's
 * limit of eligible ids and calls APIMessageReceive. APIEventHandler then turns the matching
 * messages into Rewards, adds energy to local status, and saves the user status when energy was
 * part of the batch. When messages exist, PreInitialize keeps the scene's initialization pending
 * until the scroll reports it is ready.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MessageScene : BaseScene , APIBase.IAPIBaseEventHandler {
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened MessageScene.
	/// </summary>
	public static MessageScene	Instance;
	public	Text				messageCount;
	public	Text				allReceiveText;
	public	Text				warningText;
	public	GameObject			noMessageObj;
	public	InfiniteScroll		infiniteScroll;
	public	ItemControllerLimited	itemController;

	/// <summary>
	/// Ids sent in the current receive request; APIEventHandler and ResetButtonAndMessageCount read
	/// it back to know which messages were received.
	/// </summary>
	List<int> messageIdList = new List<int>();

	/// <summary>
	/// Reset on each PreInitialize and raised by the batch size in ResetButtonAndMessageCount.
	/// </summary>
	private int ReceivedCount = 0;
	public ShimobeData.AddShimobeResult addShimobeResultData;
	/// <summary>
	/// Set when a received batch contained energy, which triggers a separate user status save.
	/// </summary>
	private bool IsGotEnergyAtReceiveAll;

	//-----------------------------------------------
	// 表示処理
	//-----------------------------------------------

	public void Awake() {
		Instance = this;
	}
	/**
	 * 表示
	 * @param	iIsDeleteAllScene	全シーンを破棄しますか				default:false
	 */
	public static void Show( bool iIsDeleteAllScene = false ) {
		string lName = "MessageScene";
		
		GameObject lObj = Instantiate(Resources.Load("Prefabs/UI/Scene/" + lName)) as GameObject;
		lObj.GetComponent<BaseScene>().BaseShow( lName , iIsDeleteAllScene );
	}
	//--
	public override void	PreInitialize() {
		NetLog.Log.d (new object[] { SceneName+".PreInitialize" });

		this.ReceivedCount = 0;
		this.warningText.text = SystemSettings.Words.MESSAGE_WARNING;
		this.allReceiveText.text = SystemSettings.Words.Descriptions.MESSAGE_RECEIVE_DESCRIPTION;
		IsGotEnergyAtReceiveAll = false;

		if( MessageList.messageDataList.Count > 0 ) {	// メッセージが存在しないなら初期化しない
			this.IncWaitInitializeCount();	// 初期化の完了を待つ
			// InitializeScrollPanel also redraws the count text, so only the empty branch calls
			// RedrawMessageCont directly.
			this.InitializeScrollPanel();
		}else {
			RedrawMessageCont();
		}
		this.InitNoMessageObj();
	}

	private void RedrawMessageCont() {
		// The shown count comes from MessageList.GetBadgeCount, not from the list length.
		this.messageCount.text = MessageList.GetBadgeCount()+"件";
	}

	//--
	private void OnInitialized() {	// 初期化処理が完了した
		this.DecWaitInitializeCount();
	}
	//--
	public override void	Initialize() {
		NetLog.Log.d (new object[] { SceneName+".Initialize" });
	}

	public void APIEventHandler( APIBase iSender , bool iSuccess ) {
		// Only the receive call is handled; other senders are ignored and the blocker stays as it
		// is.
		if (iSender is APIMessageReceive) {
			Disabler.Instance.Hide();
			if (!iSuccess) {
				return;
			}
			List<Reward> lRewards = new List<Reward>();
			// For each requested id, the first message with that id is marked -1 and converted to
			// a Reward; break stops at that first match.
			for (int i = 0; i < this.messageIdList.Count; ++i) {
				int lId = messageIdList[i];
				for (int j = 0;j<MessageList.messageDataList.Count;j++) {
					if( lId == MessageList.messageDataList[j].id) {
						MessageList.messageDataList[j].id = -1;
						lRewards.Add(new Reward( MessageList.messageDataList[j]));
						// Energy messages also add their num to local status; for example, two
						// energy messages of 5 each add 10 and set the flag.
						if (MessageList.messageDataList[j].messageType == Types.ITEMTYPE_ENERGY) {
							MyStatus.status.AddEnergy(MessageList.messageDataList[j].num);
							IsGotEnergyAtReceiveAll = true;
						}
						break;
					}
				}
			}
			// Rebuilds the scroll so units redraw with the new -1 ids; InitializeScrollPanel keeps
			// the scroll position.
			this.InitializeScrollPanel();
			GotItemDialog.Show(lRewards);

			this.ResetButtonAndMessageCount();
			this.InitNoMessageObj();

			// Energy was added locally in the loop above, so the user status is saved
			// separately here.
			if (IsGotEnergyAtReceiveAll) {
				Disabler.Instance.Show(false,true);
				// OnSaveCompleteReceivedEnergy hides the blocker whether the save succeeded or
				// not.
				APIUserSave.Exec("MessageUnit.MessageReceive(Energy)", null, this.OnSaveCompleteReceivedEnergy , true);
			}
		}
	}
	private void OnSaveCompleteReceivedEnergy(bool iSuccess) {
		Disabler.Instance.Hide();
	}

	//--
	private void	onLoaded( bool success , Object obj ) {
		this.DecWaitInitializeCount();
	}
	//--
	private	void	InitializeScrollPanel() {
		// The position is saved before Clear and Initialize and restored after them, so the list
		// does not jump back to the top.
		var lPos = this.infiniteScroll.GetComponent<RectTransform>().anchoredPosition;
		this.messageCount.text =MessageList.GetBadgeCount()+"件";
		// Uses the full list count, received entries included, since received messages are only
		// marked and never removed.
		this.itemController.SetMax( MessageList.messageDataList.Count );
		this.infiniteScroll.Clear();
		this.infiniteScroll.Initialize( OnInitialized );
		this.infiniteScroll.GetComponent<RectTransform>().anchoredPosition = lPos;
	}

	//!<一括受け取りボタンが押された
	public void	OnPressReceiveAll() {

		IsGotEnergyAtReceiveAll = false;
		if( MessageList.messageDataList.Count > 0 ) {
			Disabler.Instance.Show(false,true);
			this.messageIdList.Clear();
			var lCount = 0;

			// Walks from the last entry to the first, so when the limit is reached the entries
			// nearest the end are the ones taken.
			for (int i =MessageList.messageDataList.Count-1;i>=0;i--) {

				if ((MessageList.messageDataList[i].messageType != (int)Reward.Type.BOX_KEY_PHY &&
				    	MessageList.messageDataList[i].messageType != (int)Reward.Type.BOX_KEY_MAG &&
				     	MessageList.messageDataList[i].messageType != (int)Reward.Type.GACHA_PHY &&
				    	MessageList.messageDataList[i].messageType != (int)Reward.Type.GACHA_MAG)) {	// ガチャチケットは除外
				// Already received entries (-1) are neither sent nor counted.
				if (MessageList.messageDataList[i].id != -1) {
						this.messageIdList.Add(MessageList.messageDataList[i].id);
						++lCount;
					}
				}
				// The check runs after each entry; a limit of 3 with 5 eligible entries takes the
				// last 3, and a limit of 0 or less still lets at most one id through.
				if( lCount >= MessageList.MessageResponse.limit) {
					break;
				}
			}

			// If every entry was excluded or already received, the no-message dialog is shown
			// without an API call.
			if( this.messageIdList.Count > 0 ) {
				APIMessageReceive.Exec( this ,this.messageIdList ,null);
			}else {
				var lDesc = SystemSettings.Words.Descriptions;
				MessageReceiveDialog.Show( lDesc.NO_MESSAGE , null, true);
			}
		}else {
			// 0件
			MessageReceiveDialog.Show( SystemSettings.Words.Descriptions.NO_MESSAGE, null, true);
		}
	}

	//!<個別受け取りが押された
	public void	OnPressReceive( int iId ) {
		// Replaces the pending ids with one message id; no API call is made here.
		this.messageIdList.Clear();
		this.messageIdList.Add( iId );
	}

	//-----------------------------------------------
	// ボタン入力処理
	//-----------------------------------------------

	private void	InitNoMessageObj() {
		// The empty-state object shows only when the list has no entries at all; received entries
		// still count as entries.
		this.noMessageObj.SetActive( MessageList.messageDataList.Count <= 0 );
	}

	//!< メッセージカウントとボタンの状態を更新
	public void	ResetButtonAndMessageCount() {
		this.ReceivedCount += this.messageIdList.Count;

		this.RedrawMessageCont();

		// Marks every list entry whose id is in the received batch as -1, stopping at the first
		// matching id for each entry.
		for (int j = 0;j<MessageList.messageDataList.Count;j++) {
			int lId = MessageList.messageDataList[j].id;
			for (int i = 0; i < this.messageIdList.Count; ++i) {
				if( this.messageIdList[i] == lId) {
					MessageList.messageDataList[j].id = -1;
                    break;
				}
            }
        }
	}

	//!< 削除のレスポンス
	public void ResvDelete(int[] iIds) {
		// Each deleted id marks only its first matching entry as -1; the inner break stops the
		// scan there.
		for (int i = 0; i < iIds.Length; ++i) {
			int lNum = iIds[i];
			for (int j = 0;j<MessageList.messageDataList.Count;j++) {
				if( lNum == MessageList.messageDataList[j].id) {
					MessageList.messageDataList[j].id = -1;
					break;
				}
			}
        }

		// Every item currently in the scroll redraws its receive button, and each item must carry
		// a MessageUnit.
		for (int i=0;i<this.infiniteScroll.m_itemList.Count;i++) {
			this.infiniteScroll.m_itemList[i].GetComponent<MessageUnit>().RedrawReceiveButtonEnabled();
		}
		
		this.RedrawMessageCont();
	}
}

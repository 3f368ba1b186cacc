/*
 * Renders one message row of an infinite scroll list and runs its actions. UpdateItem binds the
 * row to MessageList.messageDataList[count] and switches the layout between plain-text messages,
 * which get a delete button and a new mark, and item messages, which get a receive button and a
 * count. Receiving sends the id to APIMessageReceive, applies energy or shimobe rewards locally,
 * then queues the message for deletion and shows a result dialog. Opening an unread text message
 * first marks it read through APIMessageRead. Disabler is shown before each API call and hidden in
 * its completion handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

//=============================================================================
// :: MessageUnit クラス
//=============================================================================
public class MessageUnit : InfiniteScrollBaseItem
{
	[SerializeField]
	private Text titleText  = null;
	[SerializeField]
	private Text messageText  = null;
	[SerializeField]
	private Text timeText  = null;
	[SerializeField]
	private Text countText  = null;
	[SerializeField]
	private TextureLoader itemIcon = null;
	[SerializeField]
	private SGButtonEx receiveButton = null;
	[SerializeField]
	private SGButtonEx deleteButton = null;
	[SerializeField]
	private GameObject itemCountUnit = null;
	[SerializeField]
	private GameObject newIcon = null;
	[SerializeField]
	private Image Rare = null;
	
	/// <summary>
	/// Filled by AddItem when a shimobe reward is received, and read later to open that shimobe's
	/// detail screen.
	/// </summary>
	private ShimobeData.AddShimobeResult addShimoberesult;
	private MessageList.Message MyMessage;

	public override void UpdateItem( InfiniteScroll parent , int count )
	{
		index = count;

		// count must be a valid index into messageDataList; the row keeps this entry for every
		// later button action.
		MyMessage = MessageList.messageDataList[count];
		int type = MyMessage.messageType;

		OnInitializedDelegate = parent.DecWaitInitializeCount;

		titleText.text = MyMessage.title;
        timeText.text = SGUtils.GetDateStrMonthDayHourMinuteByMilliSeconds(MyMessage.created);
		countText.text = "x" + MyMessage.num.ToString();

		if (type == Types.ITEMTYPE_MESSAGETEXT)
		{
			this.messageText.text = string.Empty;
			this.receiveButton.gameObject.SetActive(false);
			this.deleteButton.gameObject.SetActive(true);
			this.itemCountUnit.SetActive(false);
			this.newIcon.SetActive(!MyMessage.read);
		}
		else
		{
			this.messageText.text = MyMessage.message;
			this.receiveButton.gameObject.SetActive(true);
			this.deleteButton.gameObject.SetActive(false);
			this.itemCountUnit.SetActive(true);
			this.newIcon.SetActive(false);
		}

		// Uses the same message-type split as above, so it acts on the button that was just made
		// visible.
		RedrawReceiveButtonEnabled();

        SGUtils.SetRaritySprite(MyMessage.messageType, MyMessage.itemId, Rare);

		// The pending count goes up before LoadIcon starts, so the decrement in OnLoaded always
		// has a matching increment, even if the callback arrives at once.
		IncWaitInitializeCount();

        SGUtils.LoadIcon(itemIcon, MyMessage.messageType, MyMessage.itemId, OnLoaded);
	}

	public void RedrawReceiveButtonEnabled()
	{
		if (MyMessage != null)
		{
			if (MyMessage.messageType == Types.ITEMTYPE_MESSAGETEXT)
			{
				// An id of -1 leaves the message shown but its action button disabled.
				this.deleteButton.SetEnabled(MyMessage.id != -1, false);
			}
			else
			{
				this.receiveButton.SetEnabled(MyMessage.id != -1, false);
			}
		}
		else
		{
			// With no message bound, whichever of the two buttons is currently active is disabled.
			if (this.deleteButton.gameObject.activeSelf)
			{
				this.deleteButton.SetEnabled(false, false);
			}
			else if (this.receiveButton.gameObject.activeSelf)
			{
				this.receiveButton.SetEnabled(false, false);
			}
		}
	}

	private void OnLoaded( bool success , UnityEngine.Object obj )
	{
		DecWaitInitializeCount();
	}

	public void OnPressReceive()
	{
		Disabler.Instance.Show();
        // The scene is told first; the API request then carries this single id and completes in
        // OnReceivedMessage.
        MessageScene.Instance.OnPressReceive(MyMessage.id);
		List<int> messageIds = new List<int>();
		messageIds.Add(MyMessage.id);
		APIMessageReceive.Exec( null , messageIds , OnReceivedMessage );
	}

	public void OnPressMessage()
	{
		if( MyMessage.read == false )
		{
			Disabler.Instance.Show();
			List<int> messageIds = new List<int>();
			messageIds.Add( MyMessage.id );
			APIMessageRead.Exec( null , messageIds , OnReadMessage );
		}
		else
		{
			ShowMessage();
		}
	}
	private void OnReadMessage()
	{
		Disabler.Instance.Hide();
		// The local list is updated after the server call, so the new mark and the scene's counts
		// match it.
		MessageList.ReadMessage( MyMessage.id );
		this.newIcon.gameObject.SetActive(false);
		MessageScene.Instance.ResetButtonAndMessageCount();
		ShowMessage();
	}

	private void ShowMessage()
	{
        LongTextQueryDialog.Show("メッセージ", MyMessage.message, OnCloseMessageReceiveQueryDialog, 0, false, false, true, false, "削除する" , "閉じる");
	}

	/// <summary>
	/// Choosing the delete option reuses the receive path, which for a text message ends in the
	/// delete dialog.
	/// </summary>
	private void OnCloseMessageReceiveQueryDialog( bool iIsDelete )
	{
		if( iIsDelete )
		{
            OnPressReceive();
		}
	}

	private void OnReceivedMessage()
	{
        int type = MyMessage.messageType;

        // Energy is added locally and then saved. A shimobe is added through AddItem, whose result
        // fills addShimoberesult before its callback reaches onSaveComplete. Any other type needs
        // no local change.
        if ( type == Types.ITEMTYPE_ENERGY)
        {
            MyStatus.status.AddEnergy(MyMessage.num, false);
            APIUserSave.Exec("MessageUnit.MessageReceive(Energy)", null, onSaveComplete, false);
        }
        else if (type == Types.ITEMTYPE_SHIMOBE)
        { 
            addShimoberesult = MyStatus.status.AddItem(new Reward(MyMessage), true, onSaveShimobeComplete);
        }
        else
        { 
            onSaveComplete(true);
        }
	}

    private void onSaveShimobeComplete()
    {
        onSaveComplete(true);
    }

    private void onSaveComplete(bool iSuccess)
    {
        if (iSuccess)
        {
            bool isDelete = false;
            bool isShimobe = false;

            Disabler.Instance.Hide();
            // The flags come from the list entry whose id matches MyMessage.id; if no entry
            // matches, nothing is queued for deletion and the reward dialog is shown.
            for (int i = 0; i < MessageList.messageDataList.Count; i++)
            {
                if (MessageList.messageDataList[i].id == MyMessage.id)
                {
                    switch (MessageList.messageDataList[i].messageType)
                    {
                        case Types.ITEMTYPE_SHIMOBE:
                            isShimobe = true;
                            break;
                        case Types.ITEMTYPE_MESSAGETEXT:
                            isDelete = true;
                            break;
                    }

                    MessageScene.Instance.ResvDelete(new int[]{ MyMessage.id });
                    break;
                }
            }

            MessageScene.Instance.ResetButtonAndMessageCount();
            HeaderAndFooter.Instance.Header.Initialize();
            HeaderAndFooter.Instance.Footer.UpdateGachaBadge();

            if (isDelete)
            {
                MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.MESSAGE_DELETE);
            }
            else
            {
                List<Reward> rewards = new List<Reward>();
                rewards.Add(new Reward(MyMessage));
                // The shimobe detail screen opens only after the reward dialog closes, using the
                // id recorded when the shimobe was added.
                GotItemDialog.Show(rewards, delegate() {
                    if (isShimobe)
                    {
                        ShimobeData data = new ShimobeData();
                        data = MyStatus.status.GetUserShimobeData(addShimoberesult.shimobeId);

                        ShimobeDetailScene.Show(data);
                    }
                });
            }
        }
    }

	public void OnPressItemIcon()
	{
		ItemInfoUnit.ShowItemInfo(this.MyMessage.messageType, this.MyMessage.itemId);
	}
}

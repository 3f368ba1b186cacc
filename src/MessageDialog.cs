/*
 * Shows the player's message list in an infinite scroll and lets them claim many messages at once.
 * PreInitialize fills the texts and either builds the scroll or shows the empty-list object.
 * OnPressAllReceive picks eligible ids and sends them through APIMessageReceive. On success,
 * APIEventHandler removes those ids from the shared MessageList.messageDataList, rebuilds the
 * scroll and reports the count. The id list is kept between the request and the reply, so the
 * handler removes exactly the ids that were sent.
 */
using UnityEngine;
using UnityEngine.UI;
using static SystemSettings;
using System;
using System.Collections.Generic;

public class MessageDialog : BaseDialog, APIBase.IAPIBaseEventHandler
{

    public static MessageDialog Instance;

    public Text messageCount;
    public Text description;

    public Text allReceiveText;
    public Text warningText;
    public InfiniteScroll infiniteScroll;
    public ItemControllerLimited itemController;
    public GameObject noMessageObj;

    private List<int> messageIdList = new List<int>();
    public ShimobeData.AddShimobeResult addShimobeResultData;

    private void Start()
    {
        // Each new dialog replaces any earlier one in the static field.
        Instance = this;
    }


    // スクロールパネルを初期化する
    public void ScrollPanelInitialize()
    {
        // The anchored position is saved before Clear and Initialize and put back afterwards, so a
        // rebuild keeps the view where the player left it.
        Vector2 sp = infiniteScroll.GetComponent<RectTransform>().anchoredPosition;
        messageCount.text = Words.MESSAGE + MessageList.messageDataList.Count + "件";
        // The max is set before Initialize so the scroll is built for the current message count.
        itemController.SetMax(MessageList.messageDataList.Count);
        infiniteScroll.Clear();
        infiniteScroll.Initialize();

        infiniteScroll.GetComponent<RectTransform>().anchoredPosition = sp;
    }

    // 初期化
    public override void PreInitialize()
    {
        description.text = Words.Descriptions.MESSAGE_TOP;
        allReceiveText.text = Words.Descriptions.MESSAGE_RECEIVE_DESCRIPTION;
        warningText.text = Words.MESSAGE_WARNING;

        if (MessageList.messageDataList.Count > 0)
        {
            // スクロールパネル初期化 
            ScrollPanelInitialize();

            noMessageObj.SetActive(false);
        }
        else
        {
            messageCount.text = Words.MESSAGE + MessageList.messageDataList.Count + "件";
            // お知らせがないので残りのPreInit処理なし
            noMessageObj.SetActive(true);
        }
    }

    private void onLoaded(bool success, UnityEngine.Object obj)
    {
        // ロード完了
        DecWaitInitializeCount(1);
    }

    // 初期化終了
    public override void Initialize()
    {

    }

    /// <summary>
    /// 全件受け取る
    /// </summary>
    public void OnPressAllReceive()
    {
        if (MessageList.messageDataList.Count > 0)
        {
            Disabler.Instance.Show(false, true);
            // 先頭から受け取るためにメッセージを送る
            messageIdList.Clear();
            int count = 0;
            for(int i = 0; i < MessageList.messageDataList.Count; i++)
            {
                // Message types 4, 5, 6, 7 and 8 are left out of the bulk claim; every other type
                // is collected in list order.
                if (MessageList.messageDataList[i].messageType != 7 /*預かり上限*/&& MessageList.messageDataList[i].messageType != 8 /*ownedItem受け取り*/ && MessageList.messageDataList[i].messageType != 4 /*召喚*/ && MessageList.messageDataList[i].messageType != 5 && MessageList.messageDataList[i].messageType != 6 /*やり直し*/)
                {
                    messageIdList.Add(MessageList.messageDataList[i].id);
                    count++;
                }
                // Collection stops once the response limit is reached. With a limit of 10 and 25
                // eligible messages, only the first 10 are sent and the rest stay for a later
                // press.
                if(count >= MessageList.MessageResponse.limit)
                {
                    break;
                }
            }
            if (messageIdList.Count > 0)
            {
                APIMessageReceive.Exec(this, messageIdList, null);
            }
            else
            {
                // Messages exist, but none of them is of a type the bulk claim takes.
                WORDS.DESCRIPTIONS d = Words.Descriptions;
                MessageReceiveDialog.Show(d.NO_MESSAGE);
            }
        }
        else
        {
            MessageReceiveDialog.Show(Words.Descriptions.NO_MESSAGE);
        }
    }

    // API発行完了通知
    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        if (iSender is APIMessageReceive)
        {
            Disabler.Instance.Hide();
            // A failed claim leaves the list as it is: the server granted nothing.
            if (!iSuccess)
            {
                return;
            }

            // Each sent id removes the first list entry with that id. The break stops the inner
            // loop right after RemoveAt, so no shifted index is read.
            for(int i = 0; i < messageIdList.Count; i++)
            {
                for(int j = 0; j < MessageList.messageDataList.Count; j++)
                {
                    if(messageIdList[i] == MessageList.messageDataList[j].id)
                    {
                        MessageList.messageDataList.RemoveAt(j);
                        break;
                    }
                }
            }

            // The scroll is rebuilt from the shortened list, and the empty-list object is shown if
            // nothing remains.
            ScrollPanelInitialize();
			ShowNoMessageImage();

			if (MessageList.messageDataList.Count <= 0)
            {
                WORDS.DESCRIPTIONS d = Words.Descriptions;
                MessageReceiveDialog.Show(d.MESSAGE_ALL_RECEIVE);
            }
            else
            {
                // ●件受け取りました。
                WORDS.DESCRIPTIONS d = Words.Descriptions;
                // The count is the number of ids sent, so 3 sent ids put 3 between the two parts
                // of the combined text.
                MessageReceiveDialog.Show(d.MESSAGE_COMBINED_RECEIVE1 + messageIdList.Count + Words.Descriptions.MESSAGE_COMBINED_RECEIVE2);
            }
        }
    }

	public void ShowNoMessageImage()
	{
		// This only turns the empty-list object on; only PreInitialize hides it again.
		if (MessageList.messageDataList.Count <= 0)
        {
            noMessageObj.SetActive(true);
		}
	}
}

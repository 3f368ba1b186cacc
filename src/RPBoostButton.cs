/*
 * A button for one RP booster, bound to the booster index Id given to Initialize. Initialize maps
 * the booster's LeftTime to three states: -1 locked, 0 unlocked but idle, positive running. It
 * redraws the unlock price, boost mark and labels only when that state differs from LastState. A
 * click first checks the booster that is running now, then by dialog shows an error, offers to
 * overwrite it, offers to unlock this booster for gems, or offers to start it. Unlocking chains
 * ConsumeItem, OnSaveComplete, SetRPBoostTime and OnSaved, with Disabler shown across the calls
 * and hidden at the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class RPBoostButton : MonoBehaviour, APIBase.IAPIBaseEventHandler
{
    public Sprite[] BaseImages;
    public Sprite BaseImageDisabled;
    public Image BaseImage;
    public GameObject UnlockButtonUnit;
    public TextureLoader AttachUnlockIcon;
    public GameObject BoostMark;
    public Text UnlockPriceText;
    public Text TopMessage;
    public Text BottomMessage;

    private int Id;
    /// <summary>
    /// Starts at -1, outside the 0 to 2 state range, so the first Initialize always draws.
    /// </summary>
    private int LastState = -1;

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void Initialize(int iId)
    {
        Id = iId;
        int check_state;

        DungeonManager.CURRENT_RPBOOSTER cur_boost = MyStatus.status.DungeonManager.GetRPBoostState(Id);

        // The LeftTime value sets the state: -1 gives 2 (locked), 0 gives 0 (idle), anything else
        // gives 1 (running).
        if (cur_boost.LeftTime == -1)
        {
            check_state = 2;
        }
        else if (cur_boost.LeftTime == 0)
        {
            check_state = 0;
        }
        else
        {
            check_state = 1;
        }

        // RankingEventUnit calls Initialize on every button each frame while a booster runs, so
        // this early return keeps those calls from redrawing.
        if (check_state == LastState)
        {
            return;
        }
        NetLog.Log.d(new object[] { "RPBoostButton.Initialize...", iId, LastState, check_state });

        LastState = check_state;

        if (cur_boost.LeftTime == -1)
        {
            UnlockButtonUnit.SetActive(true);
            BoostMark.SetActive(false);
            UnlockPriceText.text = cur_boost.RPBooster.UNLOCKPRICE.ToString();
            SGUtils.LoadPriceSmallIcon(AttachUnlockIcon, Types.ITEMTYPE_GEM, null);
        }
        else if (cur_boost.LeftTime == 0)
        {
            UnlockButtonUnit.SetActive(false);
            BoostMark.SetActive(false);
        }
        else
        {
            UnlockButtonUnit.SetActive(false);
            BoostMark.SetActive(true);
        }

        // The sprite changes only when Id has a matching entry; otherwise the current sprite
        // stays.
        if (Id < BaseImages.Length)
        {
            BaseImage.sprite = BaseImages[Id];
        }

        // The labels join fixed text pieces with this booster's RATE and TIME from the settings.
        TopMessage.text = SystemSettings.Parameters.RPBOOSTERDATA.BOOSTBUTTON_TEXT0 + SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS[Id].RATE + SystemSettings.Parameters.RPBOOSTERDATA.BOOSTBUTTON_TEXT1;
        BottomMessage.text = SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS[Id].TIME + SystemSettings.Parameters.RPBOOSTERDATA.BOOSTBUTTON_TEXT2;
    }

    public void OnClickRPBoostButton()
    {
        // The booster that is running now, which may be a different booster from this button's.
        DungeonManager.CURRENT_RPBOOSTER cur = MyStatus.status.DungeonManager.GetCurrentRPBoost();

        // CHECK -- 既に指定のRPBoostが使用中の場合
        if (cur.LeftTime > 0)
        {
            // This button's own booster is already running, so only an error with its rate and
            // time is shown.
            if (cur.RPBooster.ID == Id)
            {
                string error_message = SystemSettings.Words.Descriptions.BOOSTER_DOUBLE_ERROR;
                // The cast to int drops any fraction of the rate before it goes into the message.
                error_message = error_message.Replace("{EP}", ((int)cur.RPBooster.RATE).ToString());
                error_message = error_message.Replace("{EPTIME}", cur.RPBooster.TIME.ToString());
                MessageReceiveDialog.Show(error_message, null, true);
            }
            else
            {
                DungeonManager.CURRENT_RPBOOSTER clicked_rp_boost = MyStatus.status.DungeonManager.GetRPBoostState(Id);

                // Another booster is running. If this one is unlocked, the player is offered an
                // overwrite; if it is still locked, the unlock offer is shown.
                if (clicked_rp_boost.LeftTime != -1)
                {
                    string error_message = SystemSettings.Words.Descriptions.BOOSTER_DOUBLE_ERROR_OTHER;
                    error_message = error_message.Replace("{EP}", ((int)cur.RPBooster.RATE).ToString());
                    error_message = error_message.Replace("{EPTIME}", cur.RPBooster.TIME.ToString());

                    error_message = error_message.Replace("{NEWEP}", ((int)clicked_rp_boost.RPBooster.RATE).ToString());
                    error_message = error_message.Replace("{NEWEPTIME}", clicked_rp_boost.RPBooster.TIME.ToString());

                    QueryDialog.Show(error_message, OnClickOverwriteButton);
                }
                else
                {
                    string unlock_message = SystemSettings.Words.Descriptions.BOOSTER_UNLOCK;
                    unlock_message = unlock_message.Replace("{EPUNLOCKPRICE}", clicked_rp_boost.RPBooster.UNLOCKPRICE.ToString());
                    QueryDialog.Show(unlock_message, OnCloseRPBoostUnlockQueryDialog);
                }
            }
            return;
        }

        // Reached only when no booster is running.
        DungeonManager.CURRENT_RPBOOSTER cur_boost = MyStatus.status.DungeonManager.GetRPBoostState(Id);

        if (cur_boost.LeftTime == -1)
        {
            string unlock_message = SystemSettings.Words.Descriptions.BOOSTER_UNLOCK;
            unlock_message = unlock_message.Replace("{EPUNLOCKPRICE}", cur_boost.RPBooster.UNLOCKPRICE.ToString());
            QueryDialog.Show(unlock_message, OnCloseRPBoostUnlockQueryDialog);
        }
        else if (cur_boost.LeftTime == 0)
        {
            string query_message = SystemSettings.Words.Descriptions.BOOSTER_QUERY;
            query_message = query_message.Replace("{EP}", ((int)cur_boost.RPBooster.RATE).ToString());
            query_message = query_message.Replace("{EPTIME}", cur_boost.RPBooster.TIME.ToString());
            QueryDialog.Show(query_message, OnCloseRPBoostQueryDialog);
        }
    }

    void OnCloseRPBoostQueryDialog(bool iPositive)
    {
        if (iPositive)
        {
            Disabler.Instance.Show();
            MyStatus.status.DungeonManager.SetRPBoostTime(Id, this, OnSaved);
            // Redraws at once, and again from OnSaved after the save returns.
            RankingEventUnit.Instance.RedrawRPBoostInfo(true);
        }
    }

    void OnCloseRPBoostUnlockQueryDialog(bool iPositive)
    {
        if (iPositive)
        {
            Disabler.Instance.Show();
            DungeonManager.CURRENT_RPBOOSTER cur = MyStatus.status.DungeonManager.GetRPBoostState(Id);
            // The unlock price is charged in gems, and the result goes to OnSaveComplete.
            MyStatus.status.ConsumeItem(Types.ITEMTYPE_GEM, cur.RPBooster.UNLOCKPRICE, true, OnSaveComplete);
        }
    }

    // 現在のRPBoostを上書きするボタン
    void OnClickOverwriteButton(bool iPositive)
    {
        NetLog.Log.d(new object[] { "RPBoostButton.OnClickOverwriteButton...", iPositive });

        if (iPositive)
        {
            Disabler.Instance.Show();
            MyStatus.status.DungeonManager.SetRPBoostTime(Id, this, OnSaved);
            RankingEventUnit.Instance.RedrawRPBoostInfo(true);
        }
    }

    void OnSaveComplete(bool iSuccess)
    {
        // After a successful unlock the booster is started right away; Disabler stays up until
        // OnSaved hides it.
        if (iSuccess)
        {
            Disabler.Instance.Show();
            MyStatus.status.DungeonManager.SetRPBoostTime(Id, this, OnSaved);
        }
        else
        {
            Disabler.Instance.Hide();
        }
    }

    void OnSaved(bool iSuccess)
    {
        // Hidden on both success and failure, ending the input block of the whole chain.
        Disabler.Instance.Hide();
        if (iSuccess)
        {
            RankingEventUnit.Instance.RedrawRPBoostInfo(true);
        }

    }
    /// <summary>
    /// Required by IAPIBase.IAPIBaseEventHandler, since this object is passed to SetRPBoostTime; it
    /// does nothing.
    /// </summary>
    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
    }
}

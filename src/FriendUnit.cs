/*
 * Shows one user row in the friend scene's infinite scroll and passes button presses, with that
 * row's user data, on to FriendScene. UpdateItem picks the user by row index from the list for the
 * current list type, fills in the texts and leader icon, and shows only the buttons that list type
 * allows. While the energy cooldown runs, Update refreshes a countdown on the energy button every
 * frame. RedrawSendButton starts that cycle again from the user's sendableDate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FriendUnit : InfiniteScrollBaseItem
{
    [SerializeField] private Text TitleText;
    [SerializeField] private Text UserRankText;
    [SerializeField] private Text LoginTimeText;
    [SerializeField] private SGButton DeckButton;
    [SerializeField] private SGButtonEx EnergyButton;
    [SerializeField] private SGButtonEx AddFriendButton;
    [SerializeField] private SGButtonEx RemoveFriendButton;
    [SerializeField] private SGButton RequestOKButton;
    [SerializeField] private SGButton RequestCancelButton;
    [SerializeField] private ShimobeUnit UserIcon;
    [SerializeField] private GameObject DisabledCover;

    private FriendScene.FriendListType FriendListType;
    private FriendList.UserData UserData;

    private bool IsExistRecoverTime;
    private long RecoverDate;
    private ShimobeData LeaderShimobeData;

    public override void UpdateItem(InfiniteScroll parent, int count) {
        // count serves both as the stored index and as the position in the friend list; a count at
        // or past the list length throws.
        this.index = count;
        this.OnInitializedDelegate = parent.DecWaitInitializeCount;

        this.FriendListType = FriendScene.Instance.GetFriendListType();
        List<FriendList.UserData> list = FriendList.GetFriendListByFriendListType(this.FriendListType);
        this.UserData = list[count];

        // One pending load is counted for the leader icon, and OnInitializedUserIcon releases it.
        this.IncWaitInitializeCount();

        TitleText.text = this.UserData.userName;
        UserRankText.text = SystemSettings.Words.RANK + " " + this.UserData.rank;

        LeaderShimobeData = new ShimobeData();
        LeaderShimobeData.Init(UserData.leadShimobe.id, UserData.leadShimobe.exp, UserData.leadShimobe.plus,
                UserData.leadShimobe.dappi, UserData.leadShimobe.tasu);

        UserIcon.Initialize(LeaderShimobeData, OnInitializedUserIcon);

        // lastAccess and GetEpochMills are in milliseconds, so dividing the gap by 1000 passes
        // seconds: a 7,200,000 ms gap gives 7200.
        LoginTimeText.text = "最終ログイン:" + SGUtils.getDayStringBySeconds((APIBase.GetEpochMills() - this.UserData.lastAccess)/1000);

        // Energy can only be sent from the game and fb lists, and the cooldown is only drawn
        // while the button is shown.
        EnergyButton.gameObject.SetActive(FriendListType == FriendScene.FriendListType.game
            || FriendListType == FriendScene.FriendListType.fb);
        if (EnergyButton.gameObject.activeSelf) {
            this.RedrawSendButton();
        }

        // Search and recommend rows offer adding a friend, game rows offer removing one, and
        // request rows offer both accepting and declining.
        AddFriendButton.gameObject.SetActive((this.FriendListType == FriendScene.FriendListType.search
            || this.FriendListType == FriendScene.FriendListType.recommend));
        RemoveFriendButton.gameObject.SetActive(this.FriendListType == FriendScene.FriendListType.game);
        RequestOKButton.gameObject.SetActive(this.FriendListType == FriendScene.FriendListType.request);
        RequestCancelButton.gameObject.SetActive(this.FriendListType == FriendScene.FriendListType.request);
        this.RedrawDisabledCover();
    }

    /// <summary>
    /// Polling stops once the cooldown ends, so the button then keeps its last label until
    /// RedrawSendButton runs again.
    /// </summary>
    void Update() {
        if (IsExistRecoverTime) {
            this.RedrawLeftTime();
        }
    }

    private void RedrawLeftTime() {
        // The old state is kept so that the scene's send-all button is redrawn only when this row
        // crosses the end of its cooldown.
        bool wasExistTime = this.IsExistRecoverTime;

        this.IsExistRecoverTime = APIBase.GetEpochMills() < UserData.sendableDate;
        if (wasExistTime != this.IsExistRecoverTime) {
            FriendScene.Instance.RedrawTabTitleSendEnergyAllButton();
        }
        // Ending the cooldown re-enables the button; while it runs, the label shows the time left
        // until RecoverDate, which is in seconds.
        if (!this.IsExistRecoverTime) {
            this.EnergyButton.SetEnabled(true);
            this.EnergyButton.SetButtonText("エナジー➡");
        } else {
            this.EnergyButton.SetButtonText(SGUtils.GetLeftTimeStringSimple(RecoverDate));
        }
    }

    public void OnTapLeaderShimobeIcon() {
        ShimobeDetailDialog.Show(LeaderShimobeData, null, ShimobeDetailDialog.ShowType.PickupShimobe);
    }

    public void RedrawSendButton() {
        if (this.UserData != null) {
            // The flag is set here before RedrawLeftTime runs, so that call usually sees no change
            // and does not notify the scene; the notice comes from Update when the cooldown ends.
            this.IsExistRecoverTime = APIBase.GetEpochMills() < UserData.sendableDate;
            this.EnergyButton.SetEnabled(!this.IsExistRecoverTime);
            // sendableDate is in milliseconds and RecoverDate in seconds, so 90,000 becomes 90.
            this.RecoverDate = UserData.sendableDate/1000;
            this.RedrawLeftTime();
        }
    }

    public bool GetIsEnableSendEnergy() {
        if (UserData != null) {
            // Sending is allowed from the exact millisecond sendableDate is reached; with no user
            // data it is refused.
            return (APIBase.GetEpochMills() >= UserData.sendableDate);
        }
        return false;    
    }

    public void RedrawDisabledCover() {
        // Both the cover reference and the user data must be present; otherwise the cover keeps
        // its current state.
        if (this.DisabledCover != null) {
            if (this.UserData != null) {
                this.DisabledCover.SetActive(this.UserData.disabled);
            }
        }
    }

    /// <summary>
    /// Each press handler hands this row's UserData to the matching FriendScene method and does
    /// nothing else.
    /// </summary>
    public void OnPressDeckButton() {
        FriendScene.Instance.OnPressDeckButton(this.UserData);
    }
    public void OnPressEnergyButton() {
        FriendScene.Instance.OnPressEnergyButton(this.UserData);
    }
    public void OnPressAddFriendButton() {
        FriendScene.Instance.OnPressAddFriendButton(this.UserData);
    }
    public void OnPressRemoveFriendButton() {
        FriendScene.Instance.OnPressRemoveFriendButton(this.UserData);
    }
    public void OnPressRequestOKButton() {
        FriendScene.Instance.OnPressRequestOKButton(this.UserData);
    }
    public void OnPressRequestCancelButton() {
        FriendScene.Instance.OnPressRequestCancelButton(this.UserData);
    }

    private void OnInitializedUserIcon() {
        this.DecWaitInitializeCount();
    }

    private void OnLoaded(bool success, Object obj) {
        this.DecWaitInitializeCount();
    }
}

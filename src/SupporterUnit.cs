/*
 * Fills one row of the supporter list. Row 0 is the choice of no supporter. Row n shows friend n -
 * 1 from the current friend list with name, rank, last login, leader skill and friend points.
 * While the friend's selectable time lies in the future, a cover and a countdown show, and Update
 * refreshes them each frame. Pressing the row stores the choice in the dungeon manager and shows
 * the confirm scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SupporterUnit : InfiniteScrollBaseItem {
	
	[SerializeField] Text TitleText;
	[SerializeField] Text UserRankText;
	[SerializeField] Text LoginTimeText;
	[SerializeField] ShimobeUnit UserIcon;
	[SerializeField] GameObject CenterUnit;
	[SerializeField] GameObject NoUseCover;
	[SerializeField] GameObject DisabledCover;
	[SerializeField] Text SpText;
	[SerializeField] Text FpText;
	[SerializeField] ImageSwitcher FpIcon;
	[SerializeField] Text UseableTime;
	
	private FriendList.UserData UserData;
	private bool IsExistRecoverTime;
	private long RecoverDate;

	public override void UpdateItem(InfiniteScroll parent, int count) {
		index = count;		
		OnInitializedDelegate = parent.DecWaitInitializeCount;
		IsExistRecoverTime = false;
		
		// This extra wait count is released at once for row 0, and otherwise when the leader icon
		// finishes in OnInitializedUserIcon.
		IncWaitInitializeCount(1);
		
		List<FriendList.UserData> friend_list = FriendList.GetCurrentFriendList();
		if (count > 0) {
			UserData = friend_list[count - 1];
			CenterUnit.SetActive(true);
			NoUseCover.SetActive(false);
		}
		else {
			CenterUnit.SetActive(false);
			NoUseCover.SetActive(true);
			DecWaitInitializeCount(1);
			return;
		}
	
		TitleText.text = UserData.userName;
		UserRankText.text = SystemSettings.Words.RANK + " " + UserData.rank;

		ShimobeData shimobe = new ShimobeData();
		shimobe.Init(UserData.leadShimobe.id, UserData.leadShimobe.exp, UserData.leadShimobe.plus, UserData.leadShimobe.dappi, null);
		UserIcon.Initialize(shimobe,  OnInitializedUserIcon, true);

		// Elapsed milliseconds since the last access are turned into seconds for the label.
		LoginTimeText.text = "最終ログイン:" + SGUtils.getDayStringBySeconds((APIBase.GetEpochMills() - UserData.lastAccess) / 1000, 30);

		ShimobeData shimobeDataSp = new ShimobeData();
		shimobeDataSp.Init(UserData.leadShimobe.id, UserData.leadShimobe.exp, UserData.leadShimobe.plus, UserData.leadShimobe.dappi, null);
		SpMaster.SP_DATA spData = SpMaster.GetSpDataBySpId(shimobeDataSp.SpId);
		// The skill text is only filled when the leader has a skill id above zero that exists in
		// the master; otherwise it is cleared.
		if ((shimobeDataSp.SpId > 0) && (spData != null)) {
			SpText.text = spData.descript.Replace("\\n", "\n") + "\n(" + SystemSettings.Words.SPTURN + ":" + shimobeDataSp.SpTurn + ")";
		}
		else {
			SpText.text = string.Empty;
		}
		
		FpText.text = UserData.friendPoint.ToString() + "FP";
		// A friend status of 3 selects image 1, and every other status selects image 0.
		FpIcon.ChangeImage(UserData.friendStatus == 3 ? 1 : 0);
		RedrawDisabledCover();
	}

	void Update() {
		if (IsExistRecoverTime) {
			RedrawLeftTime();
		}
	}

	void RedrawLeftTime() {
		// Times are epoch milliseconds, and the countdown label receives seconds. Once the time
		// passes, the cover hides and Update stops redrawing.
		IsExistRecoverTime = APIBase.GetEpochMills() < UserData.selectableDate;
		
		if (!IsExistRecoverTime) {
			DisabledCover.SetActive(false);
		}
		else {
			UseableTime.text = SGUtils.GetLeftTimeStringSimple(UserData.selectableDate / 1000);
		}
	}

	public void RedrawDisabledCover() {
		if ((DisabledCover != null) && (UserData != null)) {
			IsExistRecoverTime = APIBase.GetEpochMills() < UserData.selectableDate;
			DisabledCover.SetActive(IsExistRecoverTime);
		}
	}
	
	public void OnPressSupporterUnit() {
		if (index == 0) {
			MyStatus.status.DungeonManager.SetSelectedSupporter(null);
		}
		else {
			MyStatus.status.DungeonManager.SetSelectedSupporter(UserData);
		}
		
		DungeonConfirmScene.Show(false);
	}

	void OnInitializedUserIcon() {
		DecWaitInitializeCount(1);
	}
	
	void OnLoaded(bool success, Object obj) {
		DecWaitInitializeCount(1);
	}
}

/*
 * Dialog whose description text is chosen in PreInitialize from the isCloud flag, with Awake
 * publishing the instance through the static Instance field. friendList, selectAreaId and the
 * scroll references are not read or written here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DungeonFriendListDialog : BaseDialog {
	public static DungeonFriendListDialog Instance;
	public static int selectAreaId;

	public bool isCloud;

	public Text description;

	public InfiniteScroll infiniteScroll;
	public ItemControllerLimited itemController;

	public List<FriendList.UserData> friendList = new List<FriendList.UserData>();

    void Awake() {
		Instance = this;
	}

	public override void PreInitialize()
	{
		if (isCloud) {
			description.text = SystemSettings.Words.Descriptions.CLOUD_FRIEND;
		} else {
			description.text = SystemSettings.Words.Descriptions.DUNGEON_FRIEND;
		}
	}

	public override void Initialize()
	{

	}
}

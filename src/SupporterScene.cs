/*
 * Shows the player's supporter list. PreInitialize takes a wait, sets supporter as the current
 * friend list type, shows the Disabler overlay and requests the list. APIEventHandler then sizes
 * the scroll when the response arrives. The wait is released by the scroll's callback on success,
 * or directly otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サポーター画面クラス
/// </summary>
public class SupporterScene : BaseScene, APIBase.IAPIBaseEventHandler
{
	public static SupporterScene Instance;											// SupporterSceneクラスのインスタンス
	public const int MAX_SUPPORTER_TYPE = 5;								// フォロワーの最大数
	[SerializeField]
	InfiniteScroll InfiniteScroll;
	[SerializeField]
	ItemControllerLimited ItemController;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Awake ()
	{
		SupporterScene.Instance = this;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public static void Show(bool iIsDeleteAllScene = false)
	{
        string sceneName = "SupporterScene";
        var duplicatedScene = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
		SupporterScene script = duplicatedScene.GetComponent<SupporterScene>();
		duplicatedScene.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	/// <summary>
	/// 起動準備
	/// </summary>
	public override void PreInitialize()
	{
		NetLog.Log.d(new object[]{SceneName + ".PreInitialize"});

		IncWaitInitializeCount(1);
		FriendList.SetCurrentFriendListType(FriendScene.FriendListType.supporter);
		Disabler.Instance.Show();

		APIFriendList.Exec(this, FriendScene.FriendListType.supporter);
	}

	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		Disabler.Instance.Hide();
		
		// On failure, or for any other API, the overlay is hidden and the wait count added in
		// PreInitialize is released.
		if(iSuccess == true && iSender is APIFriendList)
		{
			// The row count is the supporter count plus one, so an empty list still gets one row.
			ItemController.SetMax(FriendList.GetFriendListByFriendListType(FriendScene.FriendListType.supporter).Count + 1);
			InfiniteScroll.Initialize(OnInitializedInfiniteScroll);
		}
		else
		{
			DecWaitInitializeCount(1);
		}
	}

	private void OnSaveComplete(bool iSuccess)
	{
		Disabler.Instance.Hide();
		if (iSuccess)
		{
			List<Reward> gotItemList = new List<Reward>();
			// One reward of the energy item, its quantity being the number of uids in the send
			// response. The dialog opens only after a successful save, though the overlay is
			// hidden either way.
			Reward reward = new Reward(Types.ITEMTYPE_ITEM, ItemMaster.GetEnergyItem().itemId, EnergySendData.EnergySendResponse.sentUids.Length);
			gotItemList.Add(reward);
			GotItemDialog.Show(gotItemList);
		}
	}

	private void OnInitializedInfiniteScroll()
	{
		DecWaitInitializeCount(1);
	}
}

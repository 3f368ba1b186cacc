/*
 * One row of a recycled infinite-scroll list of challenge floors. UpdateItem maps the scroll
 * position to an index into DungeonManager's dungeon list, picks base and band images, and fills
 * the row from that dungeon or blanks it when the index falls outside the list. Redraw reads the
 * clear count from the selector scene to mark the floor cleared, playable or locked, and
 * InitializeFriendCount shows how many users sit on it. OnSelectDungeon passes the stored dungeon
 * to the status manager and the info panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChallengeUnit : InfiniteScrollBaseItem
{
	#region メンバ

	// ベース画像
	[SerializeField]
	private ImageSwitcher	BaseImage;
	// 帯画像
	[SerializeField]
	private ImageSwitcher	BandImage;

	[SerializeField]
	private GameObject		Light;
	[SerializeField]
	private	GameObject[]	Lights;
	[SerializeField]
	private	Text			FloorName;
	[SerializeField]
	private TextureLoader	RewardTarget;
	[SerializeField]
	private	Text			RewardCount;
	[SerializeField]
	private GameObject		Get;
	[SerializeField]
	private	GameObject		FriendCount;
	[SerializeField]
	private	Text			FriendCountText;
	// メダル画像
	[SerializeField]
	private ImageSwitcher	Medal;

	private DungeonData.DUNGEON_DATA			MyDungeonData;

	private List<DungeonData.ENEMY_DATA>		Enemies;

	private	int							DungeonIndex;
	private	int							ClearCount;
	private	bool						IsExistLeftTime;
	private	long						EndDate;
	private	bool						IsPlayable;
	private	int							Floor;

	#endregion


	#region ビュー

	// 更新
	public override void UpdateItem(InfiniteScroll parent, int count)
	{
		// スクロールの番号を保存
		index = count;
		// リスト初期化時に呼ぶコールバックを登録
		OnInitializedDelegate = parent.DecWaitInitializeCount;

		int	ImageBase = 0;
		int	BandBase = 0;
		int	Dificulty = 0;
		List<DungeonData.DUNGEON_DATA>		MyDungeonDatas = DungeonManager.Instance.GetDungeonDatas();
		// 無限ダンジョンの場合とクエストの場合とで挙動が異なる
		if(DungeonManager.Instance.IsTower == true)
		{
			if(DungeonManager.Instance.ChallengeIndex != DungeonMenuChallengeDungeonSelectorScene.DUNGEON_INDEX)
			{
				// Reversed order offset by five: with 10 dungeons, count 5 gives 9 and count 14
				// gives 0, while counts below 5 give 10 or more and become blank rows.
				DungeonIndex = MyDungeonDatas.Count - count - 1 + 5;
			}
			else
			{
				// Forward order with four leading slots: count 4 gives index 0, and counts 0 to 3
				// give negative indices that become blank rows.
				DungeonIndex = count - 4;
			}
		}
		else
		{
			// Forward order with five leading slots, so count 5 is the first dungeon; both image
			// indices stay 0 in this mode.
			DungeonIndex = count - 5;
		}
		// 無限ダンジョンの場合とクエストの場合の挙動が微妙に違う
		if(DungeonManager.Instance.IsTower == true)
		{
			if(DungeonManager.Instance.ChallengeIndex != DungeonMenuChallengeDungeonSelectorScene.DUNGEON_INDEX)
			{
				ImageBase = DungeonManager.Instance.ChallengeIndex + 1;
				BandBase = ImageBase;
			}
			else
			{
				BandBase = DungeonManager.Instance.ChallengeIndex + 1;
				// Only real floors get a medal, chosen by their zero-based index; padding rows use
				// base image 1 and hide it.
				if(DungeonIndex >= 0 && DungeonIndex < MyDungeonDatas.Count)
				{
					ImageBase = 0;
					// メダル表示
					int	MedalIndex = SystemSettings.GetMedalByDungeonIndex(DungeonIndex);
					Medal.gameObject.SetActive(true);
					Medal.ChangeImage(MedalIndex);
				}
				else
				{
					ImageBase = 1;
					// メダル非表示
					Medal.gameObject.SetActive(false);
				}
			}
		}

		BaseImage.ChangeImage(ImageBase);
		BandImage.ChangeImage(BandBase);

		// Each call leaves one pending wait: the valid branch releases it when OnLoadedIcon runs,
		// and the blank branch releases it at once.
		IncWaitInitializeCount();

		if(DungeonIndex >= 0 && DungeonIndex < MyDungeonDatas.Count)
		{
			// One-based floor; InitializeFriendCount turns it back into a zero-based index with
			// Floor - 1.
			Floor = DungeonIndex + 1;
			MyDungeonData = MyDungeonDatas[DungeonIndex];
			Enemies = MyDungeonData.GetBossEnemies(7);

			BandImage.gameObject.SetActive(true);

			DungeonData.FIRSTREWARD	FirstReward = MyDungeonData.firstReward;
			if(Dificulty > 0)
			{
				FirstReward = SystemSettings.GetFirstRewardByDificulty(Dificulty);
			}
			RewardTarget.gameObject.SetActive(true);
			SGUtils.LoadIcon(RewardTarget, FirstReward.type, FirstReward.id, OnLoadedIcon);

			// Only the light whose index equals BandBase is shown.
			for(int i = 0;i < Lights.Length;i++)
			{
				Lights[i].SetActive(i == BandBase);
			}

			Redraw();
		}
		else
		{
			Floor = 0;
			FriendCount.SetActive(false);
			Light.SetActive(false);
			RewardTarget.gameObject.SetActive(false);
			BandImage.gameObject.SetActive(false);
			Get.SetActive(false);
			RewardCount.gameObject.SetActive(false);
			FloorName.text = "";
			// グレーにしたいときはぬる。ただし、無限ダンジョンは上から二番目以降だけぬる
			if(DungeonManager.Instance.IsTower == true)
			{
				if(DungeonManager.Instance.ChallengeIndex != DungeonMenuChallengeDungeonSelectorScene.DUNGEON_INDEX )
				{
					BaseImage.GetComponent<Image>().color = Color.gray;
				}
				else
				{
					BaseImage.GetComponent<Image>().color = Color.white;
				}
			}
			else
			{
				BaseImage.GetComponent<Image>().color = Color.gray;
			}
			DecWaitInitializeCount();
		}
	}

	// 再描画
	public void Redraw()
	{
		List<DungeonData.DUNGEON_DATA>		MyDungeonDatas = DungeonManager.Instance.GetDungeonDatas();
		if(DungeonIndex >= 0 && DungeonIndex < MyDungeonDatas.Count)
		{
			ClearCount = DungeonMenuChallengeDungeonSelectorScene.Instance.ClearCount;
			// With ClearCount 3, indices 0 to 3 are playable, 0 to 2 show the obtained mark, and 3
			// onward still show the reward count.
			IsPlayable = ClearCount >= DungeonIndex;

			RewardCount.gameObject.SetActive((ClearCount <= DungeonIndex));
			Get.SetActive((ClearCount > DungeonIndex));
			Light.SetActive(IsPlayable);
			InitializeFriendCount();

			if(IsPlayable == true)
			{
				BaseImage.GetComponent<Image>().color = Color.white;
				FloorName.text = "<color=#ffffff>"+MyDungeonData.dungeonName+"</color>";
				RewardCount.text = "<color=#ffffff>"+MyDungeonData.firstReward.value.ToString()+"</color>";
				RewardTarget.GetComponent<Image>().color = Color.white;
				if(Medal != null)
				{
					Medal.GetComponent<Image>().color = Color.white;
				}
			}
			else
			{
				BaseImage.GetComponent<Image>().color = Color.gray;
				FloorName.text = "<color=#aaaaaa>"+MyDungeonData.dungeonName+"</color>";
				RewardCount.text = "<color=#aaaaaa>"+MyDungeonData.firstReward.value.ToString()+"</color>";
				RewardTarget.GetComponent<Image>().color = Color.gray;
				if(Medal != null)
				{
					Medal.GetComponent<Image>().color = Color.gray;
				}
			}
		}
	}

	// 友達が選んだボスの人数dに使う
	public void InitializeFriendCount()
	{
		List<ChallengeUsersData.UserData>	Users;

		if(DungeonManager.Instance.GetIsChallengeDungeon() == true)
		{
			// Challenge dungeons count only users in the current two-week period, keyed by a date
			// string built from the current epoch time.
			string	CurrentDuration = SGUtils.GetFirst2WeekYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
			Users = ChallengeUsersData.GetUsersByAreaAndFloor(MyDungeonData.areaId,Floor - 1, CurrentDuration);
		}
		else
		{
			Users = ChallengeUsersData.GetUsersByAreaAndFloor(MyDungeonData.areaId,Floor - 1);
		}
		FriendCount.SetActive(Users.Count > 0);
		FriendCountText.text = Users.Count.ToString();
	}

	public List<DungeonData.ENEMY_DATA> GetEnemies()
	{
		return Enemies;
	}

	#endregion


	#region ロード

	private void OnLoadedIcon(bool success, UnityEngine.Object obj)
	{
		// Runs whether or not the load succeeded, so a failed icon still releases the row's wait.
		DecWaitInitializeCount();
	}

	#endregion

	#region イベント

	public void OnSelectDungeon()
	{
		// Stores the dungeon as both the current selection and the one to return to, then opens
		// the info panel with the row's playable flag and one-based floor.
		MyStatus.status.DungeonManager.SetSelectedDungeonData(MyDungeonData);
		MyStatus.status.DungeonManager.SetSelectedDungeonDataForBack(MyDungeonData);
		ChallengeInfoUnit.Instance.Show(IsPlayable, Floor);
	}

	public	int	GetDuongeonId()
	{
		// Returns -1 while no dungeon has been assigned to the row.
		if(MyDungeonData != null)
		{
			return MyDungeonData.dungeonId;
		}
		return -1;
	}

	#endregion
}

/*
 * Lists the playable dungeon areas of one area type in an infinite scroll, adding one extra row
 * after the last normal area once its boss is cleared. Show stores the area type and the
 * background name before the base scene shows. PreInitialize builds the list under one pending
 * initialization wait, and Active rebuilds it while keeping the scroll position. Other code reads
 * the list and the extra-row flag through the two getters.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonMenuAreaSelectorScene : BaseScene
{
	/// <summary>
	/// Assigned in Awake to the latest instance.
	/// </summary>
	public static DungeonMenuAreaSelectorScene Instance;

	[SerializeField] private InfiniteScroll infiniteScroll;
	[SerializeField] private ItemControllerLimited itemController;

	private string AreaType;
	private List<DungeonData.AREA_DATA> AreaDatas;
	private bool IsArriveNormalLastDungeon;

	public void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize()
	{
	}

	public static void Show(bool iIsDeleteAllScene = false, string iAreaType = "")
	{
		string SceneName = "DungeonMenuAreaSelectorScene";

		GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + SceneName)) as GameObject;
		DungeonMenuAreaSelectorScene scene = obj.GetComponent<DungeonMenuAreaSelectorScene>();
		scene.AreaType = iAreaType;
		// The background name is this scene's type followed by the area type.
		string sceneTypeHeader = SystemSettings.GetSceneBySceneName(SceneName) + iAreaType;
		scene.SetExchangeBgName(sceneTypeHeader); 
		obj.GetComponent<BaseScene>().BaseShow(SceneName, iIsDeleteAllScene);
	}

	//
	// ローカル関数
	//

	/// <summary>
	/// 初期化の準備の準備
	/// </summary>
	public override void PreInitialize()
	{
		NetLog.Log.d(SceneName + ".PreInitialize [" + this.AreaType + "]");

		// 初期化待ち
		this.IncWaitInitializeCount(1);

		// エリアをひく
		this.RedrawList();
	}

	/// <summary>
	/// リスト再生成
	/// </summary>
	private void RedrawList()
	{
		this.AreaDatas = DungeonData.GetPlayableAreasByType(this.AreaType, 0);

		int totalAreaCount = DungeonData.GetPlayableAreaCountByType(this.AreaType);
		// The extra row needs all of these: type "normal", every playable area of that type in the
		// list, and the last listed area's boss cleared on difficulty 0 while it is not the ALGOL
		// area. For example, 12 listed areas out of 12 with the last boss cleared give 13 rows.
		if (this.AreaType == "normal" && this.AreaDatas.Count == totalAreaCount ) // ノーマルで最後まで行ってる場合
		{
			if (MyStatus.status.GetIsClearedBossByDifficulty(this.AreaDatas[this.AreaDatas.Count - 1].areaId, 0) &&
			    this.AreaDatas[this.AreaDatas.Count - 1].areaId != GameSettings.ALGOL_AREA_ID) // クリアずみならば、UnlimitedChallengeを表示
			{
				this.IsArriveNormalLastDungeon = true;
				this.itemController.SetMax(this.AreaDatas.Count + 1);
			}
			else
			{
				this.IsArriveNormalLastDungeon = false;
				this.itemController.SetMax(this.AreaDatas.Count);
			}
		}
		else
		{
			this.IsArriveNormalLastDungeon = false;
			this.itemController.SetMax(this.AreaDatas.Count);
		}

		// エリア配列をわたす。もしあるなら、選択エリアへスクロールさせておく
		this.infiniteScroll.Initialize(this.OnInitialized);
	}

	public bool GetIsArriveNormalLastDungeon()
	{
		return this.IsArriveNormalLastDungeon;
	}

	/// <summary>
	/// アクティブ化
	/// </summary>
	public override void Active()
	{
		// Holds one active-wait that OnInitializedActive releases once the rebuilt scroll is
		// ready.
		this.IncWaitInitializeCountForActive(1);

		// 現在の座標を取っておく
		float posY = this.infiniteScroll.GetMItemBasePosY();

		// リスト更新
		this.AreaDatas = DungeonData.GetPlayableAreasByType(this.AreaType, 0);

		int totalAreaCount = DungeonData.GetPlayableAreaCountByType(this.AreaType);
		// Same extra-row rule as RedrawList.
		if (this.AreaType == "normal" && this.AreaDatas.Count == totalAreaCount ) // ノーマルで最後まで行ってる場合
		{
			if (MyStatus.status.GetIsClearedBossByDifficulty(this.AreaDatas[this.AreaDatas.Count - 1].areaId, 0) &&
			    this.AreaDatas[this.AreaDatas.Count - 1].areaId != GameSettings.ALGOL_AREA_ID) // クリアずみならば、UnlimitedChallengeを表示
			{
				this.IsArriveNormalLastDungeon = true;
				this.itemController.SetMax(this.AreaDatas.Count + 1);
			}
			else
			{
				this.IsArriveNormalLastDungeon = false;
				this.itemController.SetMax(this.AreaDatas.Count);
			}
		}
		else
		{
			this.IsArriveNormalLastDungeon = false;
			this.itemController.SetMax(this.AreaDatas.Count);
		}

		// 引き継いで再生成。POSYも設定取得
		this.infiniteScroll.Clear();
		this.infiniteScroll.Initialize(this.OnInitializedActive);
		// The offset read before Clear is applied after Initialize, so the list reopens where the
		// user left it.
		this.infiniteScroll.SetMItemBasePosY(posY);

		// A one-shot flag that is cleared first. The area of the dungeon stored for going back is
		// then reopened with its dungeon list, and a null dungeon or area skips that.
		if (DungeonManager.Instance.IsUrgencyArea)
		{
			DungeonManager.Instance.IsUrgencyArea = false;

			DungeonData.DUNGEON_DATA dungeon = DungeonManager.Instance.GetSelectedDungeonDataForBack();
			if (dungeon != null)
			{
				DungeonData.AREA_DATA area = DungeonData.GetAreaDataByAreaId(dungeon.areaId);
				if (area != null)
				{
					DungeonManager.Instance.SelectAndShowArea(area);
					List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(dungeon.areaId, 0, true, 0, false, 0L);
					DungeonManager.Instance.SetDungeonDatas(dungeonDatas);
				}
			}
		}
	}

	private void OnInitializedActive()
	{
		this.DecWaitInitializeCountForActive(1);
	}

	private void OnInitialized()
	{
		this.DecWaitInitializeCount(1);
	}

	public List<DungeonData.AREA_DATA> GetAreaDatas()
	{
		return this.AreaDatas;
	}
}

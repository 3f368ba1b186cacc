/*
 * Shows an event area's dungeon list together with an experience-bonus panel. PreInitialize
 * registers two waits, one released when the infinite scroll finishes building and one when the
 * bonus unit finishes, so the scene waits on both.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DungeonMenuDungeonSelectorEvent1Scene : BaseScene {

	public static DungeonMenuDungeonSelectorEvent1Scene Instance;

	[SerializeField]
	private InfiniteScroll infiniteScroll;
	[SerializeField]
	private ItemControllerLimited itemController;
	[SerializeField]
	private ExpBonusEventUnit expbonusEventInfo;
	[SerializeField]
	private ShimobeUnitForEventInfo[] shimobeUnitForEventInfos;
	

	private int AreaId = 0;
	private List<DungeonData.DUNGEON_DATA> DungeonDatas = null;

	public void Awake(){
		Instance = this;
	}

	public override void Initialize(){
		Scenario.Instance.PlayScenario("AreaSelected");
	}

	public static void Show(bool iIsDeleteAllScene = false, int iAreaId = 0)
	{
		string scene_name = "DungeonMenuDungeonSelectorEvent1Scene";
		GameObject scene = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name));
		DungeonMenuDungeonSelectorEvent1Scene menu_scene = scene.GetComponent<DungeonMenuDungeonSelectorEvent1Scene>();
		
		menu_scene.AreaId = iAreaId;
		scene.GetComponent<BaseScene>().BaseShow(scene_name, iIsDeleteAllScene);
	}

	public override void Active(){
		BGMManager.Instance.Play("BGM22");
	}

	
	public List<DungeonData.DUNGEON_DATA> GetDungeonDatas(){
		return DungeonDatas;
	}

	/// <summary>
	/// The list size comes from DungeonManager's current dungeon data, so that data must be set
	/// before this scene initializes. AreaId, which Show sets, goes only to the log and the bonus
	/// unit.
	/// </summary>
	public override void PreInitialize(){
		NetLog.Log.d(new object[]{this.SceneName + ".PreInitialize [" + this.AreaId + "]"});

		IncWaitInitializeCount(2);
		this.itemController.SetMax(DungeonManager.Instance.GetDungeonDatas().Count);
		this.infiniteScroll.Initialize(OnInitialized);

		expbonusEventInfo.Initialize(this.AreaId, OnInitializedExpBonusEventInfo);

	}

	private void OnInitializedExpBonusEventInfo(){
		DecWaitInitializeCount();
	}

	private void OnInitialized(){
		DecWaitInitializeCount();
	}
}

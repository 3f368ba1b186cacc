/*
 * Shows the mission rank reward list in an infinite scroll, with rows built from MissionRankMaster
 * entries. PreInitialize sizes the scroll in rows of five entries and keeps the scene's
 * initialization pending until the scroll reports it is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionRankRewardScene : BaseScene {

	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static MissionRankRewardScene Instance;

	[SerializeField] private InfiniteScroll infiniteScroll;
	[SerializeField] private ItemControllerLimited itemController;

	public void Awake() {
		Instance = this;
	}

	//-----------------------------------------------
	// 表示処理
	//-----------------------------------------------
	/**
	 * 表示
	 * @param	iIsDeleteAllScene	全シーンを破棄しますか				default:false
	 */
	public static void Show( bool iIsDeleteAllScene = false) {
		string lName = "MissionRankRewardScene";
		
		GameObject lObj = Instantiate(Resources.Load("Prefabs/UI/Scene/" + lName)) as GameObject;
		MissionRankRewardScene lMissionScene = lObj.GetComponent<MissionRankRewardScene>(); 
		lObj.GetComponent<BaseScene>().BaseShow( lName , iIsDeleteAllScene );
	}

	public override void	PreInitialize() {
		this.IncWaitInitializeCount();
		// Ceiling division into rows of five: 12 entries give 2 full rows plus 1 for the remaining
		// 2, so 3 rows; 10 entries give exactly 2.
		var lMaxCount = MissionRankMaster.missionRankMaster.Length / 5;
		if (MissionRankMaster.missionRankMaster.Length % 5 != 0) {
			lMaxCount ++;
		}
		itemController.SetMax(lMaxCount);

		this.infiniteScroll.Initialize(OnInitializedInfiniteScroll);
	}
	private void OnInitializedInfiniteScroll() {
		this.DecWaitInitializeCount();
	}
}

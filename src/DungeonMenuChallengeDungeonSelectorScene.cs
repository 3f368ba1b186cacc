/*
 * Drives a dungeon-list scene for a challenge area (temple or tower), using a vertical or a
 * horizontal prefab chosen by challenge type and index. Show configures the new instance and
 * starts three background texture loads, and OnLoadedBg calls BaseShow only after all three have
 * answered. PreInitialize registers waits that are released by the challenge-users API reply, by
 * the list build and its end-of-frame coroutine, and by the optional chest unit. The horizontal
 * layout also runs a periodic medal award, which saves data and then chains the mission save, the
 * medal dialog and the item dialog. Update scrolls the background at a fraction of the list's
 * position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DungeonMenuChallengeDungeonSelectorScene : BaseScene, APIBase.IAPIBaseEventHandler {

	public enum ChallengeType{
		temple = 0,
		tower = 1,
	}

	public static DungeonMenuChallengeDungeonSelectorScene Instance;
	/// <summary>
	/// This is the tower index that uses the horizontal layout, and DungeonMenuChallengeScene opens
	/// that tower by week rather than by clear count.
	/// </summary>
	public static int DUNGEON_INDEX = 3;

	[SerializeField]
	private InfiniteScroll infiniteScroll;
	[SerializeField]
	private RectTransform infiniteScrollRectTransform;
	[SerializeField]
	private ItemControllerLimited itemController;
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private GameObject BG;
	[SerializeField]
    private TextureLoader AttachBG1;
    [SerializeField]
    private TextureLoader AttachBG2;
    [SerializeField]
    private TextureLoader AttachBG3;
	[SerializeField]
	private Text DungeonPeriodText;
	[SerializeField]
	private Text DungeonMatchRateS;
	[SerializeField]
	private Text DungeonMatchRateN;
	[SerializeField]
	private ImageSwitcher DungeonMatchIconS;
	[SerializeField]
	private ImageSwitcher DungeonMatchIconN;
	[SerializeField]
	private Text[] MedalCounts;

	private int AreaId = 0;
	private bool IsInitialize = false;
    private bool IsVertical = false;
	private ChallengeType MyChallengeType = ChallengeType.temple;
	private int MyChallengeIndex = 0;
	private int WaitBGLoadCount = 0;
    private float ScrollSpeed;
	private List<GachaList.Gacha> MyGachaList = null;
	private static int LastAreaId = -1;
	private static float CHALLENGE_UNIT_HEIGHT = 144;
	private static float CHALLENGE_UNIT_WIDTH = 144;

	private int GotMedalIndex;
	private float OrgPos;
	private bool IsShowGotMedal;

	public int ClearCount{
		get;
		set;
	}

	public void Awake(){
		Instance = this;
	}

    /// <summary>
    /// This gives a parallax effect: the background moves by ScrollSpeed times the list position,
    /// wrapped at 1280. For example, a vertical list at y = 2000 with speed 0.8 gives 1600 % 1280 =
    /// 320. Because C# % keeps the sign of the left operand, negative positions give offsets
    /// between -1280 and 0.
    /// </summary>
    public void Update(){
        if (IsVertical) {
            Vector3 pos = infiniteScrollRectTransform.localPosition;
            float bgpos = pos.y * ScrollSpeed;
            BG.transform.localPosition = new Vector3(0, bgpos % 1280);
        } else {
            float bgpos = infiniteScrollRectTransform.localPosition.x * ScrollSpeed;
            BG.transform.localPosition = new Vector3(bgpos % 1280, 0);
        }
    }

    public bool GetIsVertical() {
        return IsVertical;
    }

    private bool GetIsVerticalByData() {
        return GetIsVerticalByData(MyChallengeType, MyChallengeIndex);
    }
    /// <summary>
    /// Every layout is vertical except the tower whose index equals DUNGEON_INDEX, and Show applies
    /// the same rule inline.
    /// </summary>
    private bool GetIsVerticalByData(ChallengeType iChallengeType, int iChallengeIndex) {
        return !(iChallengeType == ChallengeType.tower && iChallengeIndex == DUNGEON_INDEX);
    }

    /// <summary>
    /// BaseShow is not called here; OnLoadedBg calls it once all three background loaders have
    /// answered. The prefab name ends in H or V according to the layout.
    /// </summary>
    public static void Show(bool iIsDeleteAllScene = false, ChallengeType iChallengeType = ChallengeType.temple, int iChallengeIndex = 0, int iAreaId = 0)
	{
        bool isvertical = !(iChallengeType == ChallengeType.tower && iChallengeIndex == DUNGEON_INDEX);

        string scene_name = "DungeonMenuChallengeDungeonSelectorScene";
        if (!isvertical) {
            scene_name += "" + "H";
        } else {
            scene_name += "" + "V";
        }
		GameObject scene = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name));
		DungeonMenuChallengeDungeonSelectorScene menu_scene = scene.GetComponent<DungeonMenuChallengeDungeonSelectorScene>();

		menu_scene.AreaId = iAreaId;
		if(LastAreaId != iAreaId){
			LastAreaId = iAreaId;
		}
		menu_scene.MyChallengeType = iChallengeType;
		menu_scene.MyChallengeIndex = iChallengeIndex;
		DungeonData.AREA_DATA ad = DungeonData.GetAreaDataByAreaId(iAreaId);
		if (ad != null) {
			menu_scene.ChangeTitle(ad.areaName);
		} else {
			menu_scene.ChangeTitle(string.Empty);
		}

        menu_scene.IsVertical = isvertical;
        menu_scene.WaitBGLoadCount = 3;

		string attachedbg;
		// The background entry is picked with DungeonManager.Instance.ChallengeIndex, so that
		// index must lie within the TEMPLE or TOWER array.
		if(menu_scene.MyChallengeType == ChallengeType.temple){
			SystemSettings.CHALLENGE_AREA_BG_DATA title_data = SystemSettings.Parameters.CHALLENGE_AREA_BGS;
			attachedbg = title_data.TEMPLE[DungeonManager.Instance.ChallengeIndex];
		}else{
			attachedbg = SystemSettings.Parameters.CHALLENGE_AREA_BGS.TOWER[DungeonManager.Instance.ChallengeIndex];
		}
		string attachedbgurl = URLs.GetSceneBgTextureURL(attachedbg);
        menu_scene.AttachBG1.LoadImage(attachedbgurl, menu_scene.OnLoadedBg);
        menu_scene.AttachBG2.LoadImage(attachedbgurl, menu_scene.OnLoadedBg);
        menu_scene.AttachBG3.LoadImage(attachedbgurl, menu_scene.OnLoadedBg);

        menu_scene.ClearCount = MyStatus.status.GetClearCountByAreaId(iAreaId);
        menu_scene.ScrollSpeed = menu_scene.MyChallengeType == ChallengeType.temple ? 0.8f : 0.3f;
    }

	public override void PreInitialize(){
		NetLog.Log.d(new object[]{this.SceneName + ".PreInitialize [" + this.AreaId + "]"});
		// Three waits: one cleared in APIEventHandler, two in the list callbacks (OnInitializedList
		// and its coroutine each decrement); InitializeGachaList adds its own wait, cleared by the
		// chest callback, only when that returns true.
		IncWaitInitializeCount();
		IncWaitInitializeCount();
		IncWaitInitializeCount();
		MyGachaList = null;
		// Only tower areas can show the chest. For temples, or when no gacha group is found, the
		// chest unit is hidden and no extra wait is added.
		if(MyChallengeType == ChallengeType.tower){
			bool isset = false;
			isset = InitializeGachaList();
			if(!isset){
				ChallengeChestUnit.Instance.Hide();
			}
		}else{
			ChallengeChestUnit.Instance.Hide();
		}

		if(!IsVertical){
			InitializeChallengeDungeon();
		}

		APIChallengeUsers.Exec(this, AreaId);
		// While this is true, the first list build shrinks the scroll area and scrolls to the
		// clear position; Active resets it.
		IsInitialize = true;
	}

	/// <summary>
	/// This awards at most one medal per two-week period. It compares the current period's date
	/// string with playedMedalDate, and only on a mismatch does it count clears since the last
	/// played time, grant a medal and its reward, advance the stored date and delete clear counts.
	/// Because the date is stored first, the second call from Active finds the two equal and only
	/// refreshes the labels.
	/// </summary>
	private void InitializeChallengeDungeon(){
		string nowmd = SGUtils.GetFirst2WeekYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
		NetLog.Log.d(new object[]{"===挑戦者の洞窟初期化==="});
		NetLog.Log.d(new object[]{"Now:", nowmd, "PlayedMedalDate:", UserFreeData.freeData.playedMedalDate});
		if(nowmd != UserFreeData.freeData.playedMedalDate){
			long playedmills = SGUtils.GetMilliSecondsByFirst2WeekYearAndMonthAndDayStr(UserFreeData.freeData.playedMedalDate);
			this.ClearCount = MyStatus.status.GetClearCountByAreaId(this.AreaId, playedmills);
			UserFreeData.freeData.playedMedalDate = nowmd;
			this.IsShowGotMedal = this.ClearCount > 0;
			if(this.IsShowGotMedal){
				// With ClearCount 1 the medal comes from GetMedalByDungeonIndex(0), and the same
				// medal index selects the reward item.
				GotMedalIndex = SystemSettings.GetMedalByDungeonIndex(ClearCount - 1);
				MyStatus.status.AddMedal(GotMedalIndex);
				MyStatus.status.AddItem(SystemSettings.Parameters.CHALLENGE_MEDAL_REWARDS[GotMedalIndex], false, null);
			}
			MyStatus.status.DeleteClearCountByAreaId(DungeonManager.Instance.GetChallengeDungeonAreaId());
			// RedrawAll reloads ClearCount after the delete, but IsShowGotMedal was already fixed
			// above.
			RedrawAll();
			MyStatus.status.UpdateFreeData();
			// The save callback starts the chain: mission save, then the medal dialog, then the
			// reward dialog when that closes.
			APIUserSave.Exec("DungeonMenuChallengeDungeonSelectorScene.PreInitialize", null, OnSavedFreeDataForChallengeDungeon, false);
		}
		this.DungeonPeriodText.text = SGUtils.GetPeriod2WeekYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());

		int match_strength = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), true);
		int match_normal = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), false);
		this.DungeonMatchIconS.ChangeImage(match_strength);
		this.DungeonMatchIconN.ChangeImage(match_normal);
		// The format {0:0.0} keeps one decimal, so a buff of 1.5 prints 1.5 and a buff of 2 prints
		// 2.0.
		this.DungeonMatchRateS.text = "全パラメータx" + string.Format("{0:0.0}", SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_S);
		this.DungeonMatchRateN.text = "全パラメータx" + string.Format("{0:0.0}", SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_N);
		
		for(int i = 0 ; i < SystemSettings.Parameters.CHALLENGE_MEDAL_TERMS.Length ; i ++){
			int mcount = MyStatus.status.GetMedal(i);
			this.MedalCounts[i].text = mcount.ToString();
		}

	}

	private void OnSavedFreeDataForChallengeDungeon(bool iSuccess){
		UserMissionData.Instance.SaveMissionData(OnSaveMissonData, "DungeonMenuChallengeDungeonSelectorScene");
	}

	private void OnSaveMissonData(){
		if(this.IsShowGotMedal){
			GotMedalDialog.Show(this.GotMedalIndex, OnCloseGotMedal);
		}
	}

	private void OnCloseGotMedal(){
		if(this.IsShowGotMedal){
			GotItemDialog.Show(SystemSettings.Parameters.CHALLENGE_MEDAL_REWARDS[GotMedalIndex], null);
		}
	}

	private void OnInitializedChallengeChestUnit(){
		DecWaitInitializeCount();
	}

	/// <summary>
	/// This succeeds only when the area has a nonzero gacha group with a non-empty list. In that
	/// case it stores the list for GetGachaList, adds a wait and initializes the chest with the
	/// first gacha, and the chest's callback releases that wait. Otherwise MyGachaList stays null.
	/// </summary>
	public bool InitializeGachaList(){
		DungeonData.AREA_DATA area_data = DungeonData.GetAreaDataByAreaId(this.AreaId);
		if(area_data != null && area_data.gachaGroupId != 0){
			GachaList.GachaResultData g = GachaList.GetGachaDataByGroupId(area_data.gachaGroupId);
			if(g != null && g.gachaList.Count > 0){
				this.MyGachaList = g.gachaList;
				IncWaitInitializeCount();
				ChallengeChestUnit.Instance.Initialize(g.gachaList[0], OnInitializedChallengeChestUnit);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only a successful challenge-users reply releases its wait and rebuilds the list.
	/// </summary>
	public void APIEventHandler(APIBase iSender, bool iSuccess){
		if(iSender is APIChallengeUsers){
			if(iSuccess){
				DecWaitInitializeCount();
				RedrawList();
			}
		}
	}

	/// <summary>
	/// The success flag is ignored, so a failed load still counts toward the three. The last answer
	/// turns off automatic background loading, shows the scene and places it at x = 1280 until
	/// OnStartAnimation moves it back to the origin.
	/// </summary>
	private void OnLoadedBg(bool success, UnityEngine.Object obj){
		this.WaitBGLoadCount --;
		if(this.WaitBGLoadCount <= 0){
			string bgname = "DungeonMenuChallengeDungeonSelectorScene";

			GetComponent<BaseScene>().SetIsNotAutoLoadBG (true);
			GetComponent<BaseScene>().BaseShow(bgname, false);
			gameObject.transform.position = new Vector3(1280, 0, 0);
		}
	}

	public override void OnStartAnimation(){
		this.gameObject.transform.position = Vector3.zero;
	}

	public override void Initialize(){
		this.scrollRect.inertia = true;
		Scenario.Instance.PlayScenario("AreaSelected");
	}

	/// <summary>
	/// This records the list's base position for OnActivate to restore. It also clears IsInitialize
	/// so that later rebuilds neither shrink the area again nor auto-scroll, and horizontal layouts
	/// rerun the medal check.
	/// </summary>
	public override void Active(){
		RedrawAll();
        if (IsVertical) {
            OrgPos = infiniteScroll.GetMItemBasePosY();
            IsInitialize = false;
        } else {
            OrgPos = infiniteScroll.GetMItemBasePosX();
            IsInitialize = false;
        }
		BGMManager.Instance.Play("BGM22");
		ChallengeInfoUnit.Instance.Hide();
        if (!IsVertical) {
            InitializeChallengeDungeon();
        }
	}

	private void RedrawAll(){
		this.ClearCount = MyStatus.status.GetClearCountByAreaId(this.AreaId);
		ChallengeInfoUnit.Instance.Redraw();
		ChallengeChestUnit.Instance.Redraw();
		for(int i = 0 ; i < this.infiniteScroll.m_itemList.Count ; i ++){
			this.infiniteScroll.m_itemList[i].GetComponent<ChallengeUnit>().Redraw();
		}
	}

	public override void OnActivate(){
		scrollRect.inertia = false;
        if (IsVertical) {
            infiniteScroll.SetMItemBasePosY(OrgPos);
        } else {
            infiniteScroll.SetMItemBasePosX(OrgPos);
        }
		scrollRect.inertia = true;
	}

	public List<GachaList.Gacha> GetGachaList(){
		return MyGachaList;
	}

	public void OnClickDifficultyButton(int iDifficulty){
		if(MyStatus.status.DungeonManager.GetSelectedDifficulty() != iDifficulty){
			Disabler.Instance.Show(false, false);
			MyStatus.status.DungeonManager.SetSelectedDifficulty(iDifficulty);
		}
	}

	/// <summary>
	/// This rebuilds the list for the selected difficulty and passes the same data to
	/// DungeonManager. The item max is the dungeon count plus 10 when vertical or plus 8 when
	/// horizontal, and the method leaves inertia off.
	/// </summary>
	private void RedrawList(){
		int difficulty = MyStatus.status.DungeonManager.GetSelectedDifficulty();
            List<DungeonData.DUNGEON_DATA> dungeon_datas = DungeonData.GetDungeonDatasByAreaId(this.AreaId, 0, true, difficulty);
		DungeonManager.Instance.SetDungeonDatas(dungeon_datas);
		this.infiniteScroll.Clear();
		this.scrollRect.inertia = false;
        if (IsVertical) {
            this.itemController.SetMax(dungeon_datas.Count + 10);
        } else {
            this.itemController.SetMax(dungeon_datas.Count + 8);
        }
		this.infiniteScroll.Initialize(OnInitializedList);
	}

	/// <summary>
	/// The 584 shrink applies only to the first build after PreInitialize. Each build releases one
	/// wait on both counters here and another in the coroutine.
	/// </summary>
	private void OnInitializedList(){
		if(IsInitialize){
            if (IsVertical) {
                infiniteScrollRectTransform.sizeDelta = new Vector2(infiniteScrollRectTransform.sizeDelta.x, infiniteScrollRectTransform.sizeDelta.y - 584);
            } else {
                infiniteScrollRectTransform.sizeDelta = new Vector2(infiniteScrollRectTransform.sizeDelta.x - 584, infiniteScrollRectTransform.sizeDelta.y);
            }
        }
		DecWaitInitializeCount();
		DecWaitInitializeCountForActive();
		StartCoroutine(OnInitializedListCo());
	}

	/// <summary>
	/// This waits until the end of the frame before positioning the list. A temple scrolls forward
	/// by ClearCount entries, while a tower counts back from the end: count - 7 - ClearCount when
	/// vertical and count - 5 - ClearCount when horizontal. For example, a vertical tower with 30
	/// dungeons and 4 clears gives 19, so y = 144 * 19 = 2736.
	/// </summary>
	private IEnumerator OnInitializedListCo(){
		yield return new WaitForEndOfFrame();
		if(IsInitialize){
			int difficulty = MyStatus.status.DungeonManager.GetSelectedDifficulty();
			List<DungeonData.DUNGEON_DATA> dungeon_datas = DungeonData.GetDungeonDatasByAreaId(this.AreaId, 0, true, difficulty);
			int toffset = 0;
			if(this.MyChallengeType == ChallengeType.tower){
                if (IsVertical) {
                    toffset = dungeon_datas.Count - 7 - this.ClearCount;
                } else {
                    toffset = dungeon_datas.Count - 5 - this.ClearCount;
                }
			}else{
				toffset = this.ClearCount;
			}
            if (IsVertical) {
                this.infiniteScrollRectTransform.anchoredPosition = new Vector2(0, CHALLENGE_UNIT_HEIGHT * toffset);
            } else {
                this.infiniteScrollRectTransform.anchoredPosition = new Vector2(CHALLENGE_UNIT_WIDTH * toffset, 0);
            }
		}
		DecWaitInitializeCount();
		DecWaitInitializeCountForActive();
	}

	private void OnShownItemPanel(){
		Disabler.Instance.Hide();
	}

	private void InitializeFriendCounts(){
		for(int i = 0 ; i < this.infiniteScroll.m_itemList.Count ; i ++){
			this.infiniteScroll.m_itemList[i].GetComponent<ChallengeUnit>().InitializeFriendCount();
		}

	}
}

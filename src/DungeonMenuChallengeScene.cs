/*
 * Shows the challenge menu, with one temple and a row of towers that carry clear-progress gauges
 * and info images. PreInitialize adds one wait per info loader, and each load callback releases
 * one whatever its result. GetTowerState decides whether a tower is hidden (shadow), locked behind
 * a floor count on the previous tower, or open. RedrawGauges and RedrawInfos draw from that state,
 * and OnPressTower uses it to either enter the area or explain the lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonMenuChallengeScene : BaseScene, APIBase.IAPIBaseEventHandler {

	private enum TowerState{
		shadow = 0,
		floorlock = 1,
		open = 2,
	}

	public static DungeonMenuChallengeScene Instance;

	[SerializeField]
	private NumberGauge[] Gauges;
	[SerializeField]
	private TextureLoader[] Infos;
	[SerializeField]
	private ImageSwitcher[] TowerImages;
	[SerializeField]
	private GameObject[] TowerLock;
	[SerializeField]
	private Text[] TowerLockText;

	public void Awake(){
		Instance = this;
	}

	public static void Show(bool iIsDeleteAllScene = false)
	{
		string scene_name = "DungeonMenuChallengeScene";
		GameObject scene = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name));
		scene.GetComponent<BaseScene>().BaseShow(scene_name, iIsDeleteAllScene);
	}

	public override void PreInitialize(){
		NetLog.Log.d(new object[]{this.SceneName + ".PreInitialize"});
		this.IncWaitInitializeCount(Infos.Length);
		LoadInfos();
		RedrawGauges();
	}

	/// <summary>
	/// Infos[0] holds the temple's image, and each Infos[i] with i of 1 or more holds tower i - 1's
	/// image from CHALLENGE_INFO.TOWER.
	/// </summary>
	private void LoadInfos(){
		if(this.Infos.Length > 0){
			SystemSettings.CHALLENGE_AREA_INFO_DATA info_data = SystemSettings.Parameters.CHALLENGE_INFO;
			string info = info_data.TEMPLE[0];
			string infourl = URLs.GetChallengeInfoTextureURL(info);
			Infos[0].LoadImage(infourl, OnLoadedInfo);
		}

		for(int i = 1 ; i < Infos.Length ; i ++){
			string info = SystemSettings.Parameters.CHALLENGE_INFO.TOWER[i - 1];
			string infourl = URLs.GetChallengeInfoTextureURL(info);
			Infos[i].LoadImage(infourl, OnLoadedInfo);
		}
	}

	/// <summary>
	/// Infos[0] and Infos[1] are left as they are. From Infos[2] on, an image shows only while
	/// tower i - 1 is open.
	/// </summary>
	private void RedrawInfos(){
		for(int i = 1 ; i < Infos.Length ; i ++){
			if(i > 1){
				TowerState state = GetTowerState(i - 1);
				Infos[i].gameObject.SetActive(state == TowerState.open);
			}
		}
	}

	private void OnLoadedInfo(bool success, UnityEngine.Object obj){
		DecWaitInitializeCount();
	}

	private void OnInitializeEventInfoBalloons(){
		DecWaitInitializeCount();
	}

	public override void Active(){
		RedrawGauges();
		RedrawInfos();
	}

	public override void Initialize(){
		NetLog.Log.d(new object[]{this.SceneName + ".Initialize"});
		RedrawInfos();
	}

	/// <summary>
	/// Missing area data, or index 0, gives shadow. The tower at DUNGEON_INDEX is open whenever the
	/// week offset is not negative. Any other tower opens once the previous tower's clear count
	/// reaches its CHALLENGE_AREA_CLEARCOUNT entry; for example, with a requirement of 10 and 7
	/// clears it stays floorlock.
	/// </summary>
	private TowerState GetTowerState(int iTowerIndex){
		SystemSettings.CHALLENGE_AREA_DATA area_data = SystemSettings.Parameters.CHALLENGE_AREA_IDS;
		int aid = area_data.TOWER[iTowerIndex];
		if(DungeonData.GetAreaDataByAreaId(aid) == null){
			return TowerState.shadow;
		}
		if(iTowerIndex > 0){
			if(iTowerIndex == DungeonMenuChallengeDungeonSelectorScene.DUNGEON_INDEX){
				long ds = SGUtils.GetWeekOffsetNum(APIBase.GetEpochMills());
				if(ds < 0){
					return TowerState.shadow;
				}else{
					return TowerState.open;
				}
			}
			
			int preaid = SystemSettings.Parameters.CHALLENGE_AREA_IDS.TOWER[iTowerIndex - 1];
			int prefc = MyStatus.status.GetClearCountByAreaId(preaid);
			int acc = SystemSettings.Parameters.CHALLENGE_AREA_CLEARCOUNT.TOWER[iTowerIndex - 1];
			
			if(prefc >= acc){
				return TowerState.open;
			}else{
				return TowerState.floorlock;
			}
		}else{
			return TowerState.shadow;
		}
	}

	/// <summary>
	/// TowerImages, TowerLock and TowerLockText use tower index i, but Gauges are shifted by one
	/// because Gauges[0] belongs to the temple. Gauges therefore needs at least TowerImages.Length
	/// + 1 entries. The lock label names the previous tower and its required floor count.
	/// </summary>
	private void RedrawGauges(){
		for(int i = 1 ; i < TowerImages.Length ; i ++){
			TowerState ts = GetTowerState(i);
			int acc = SystemSettings.Parameters.CHALLENGE_AREA_CLEARCOUNT.TOWER[i - 1];
			int aid = 0;
			aid = SystemSettings.Parameters.CHALLENGE_AREA_IDS.TOWER[i - 1];
			DungeonData.AREA_DATA adata = DungeonData.GetAreaDataByAreaId(aid);
			string areaname = string.Empty;
			if(adata != null){
				areaname = adata.areaName;
			}
			switch(ts){
			case TowerState.shadow:
				this.TowerImages[i].ChangeImage(0);
				this.TowerLock[i].SetActive(false);
				this.TowerLockText[i].gameObject.SetActive(false);
				this.Gauges[i + 1].gameObject.SetActive(false);
				break;
			case TowerState.floorlock:
				this.TowerImages[i].ChangeImage(1);
				this.TowerLock[i].SetActive(true);
				this.TowerLockText[i].gameObject.SetActive(true);
				this.TowerLockText[i].text = areaname + "\n" + acc + "Fクリア";
				this.Gauges[i + 1].gameObject.SetActive(false);
				break;
			case TowerState.open:
				this.TowerImages[i].ChangeImage(1);
				this.TowerLock[i].SetActive(false);
				this.TowerLockText[i].gameObject.SetActive(false);
				this.Gauges[i + 1].gameObject.SetActive(true);
				break;
			}
		}

		// Each gauge shows the area's clears against its full dungeon count.
		if(this.Gauges.Length > 0){
			int aid = SystemSettings.Parameters.CHALLENGE_AREA_IDS.TEMPLE[0];
			int fc = MyStatus.status.GetClearCountByAreaId(aid);
			int fullcount = DungeonData.GetDungeonDatasByAreaId(aid, 0, true).Count;
			this.Gauges[0].Initialize(fc, fullcount);
		}
		for(int i = 1 ; i < Gauges.Length ; i ++){
			int aid = SystemSettings.Parameters.CHALLENGE_AREA_IDS.TOWER[i - 1];
			int fc = MyStatus.status.GetClearCountByAreaId(aid);
			int fullcount = DungeonData.GetDungeonDatasByAreaId(aid, 0, true).Count;
			this.Gauges[i].Initialize(fc, fullcount);
		}
	}

	public void APIEventHandler(APIBase iSender, bool iSuccess){
	}

	/// <summary>
	/// Temple entry only checks that the area data exists before showing the Disabler and opening
	/// the area.
	/// </summary>
	public void OnPressTemple(int iTempleIndex){
		NetLog.Log.d(new object[]{"Temple", iTempleIndex});
		int areaid = SystemSettings.Parameters.CHALLENGE_AREA_IDS.TEMPLE[iTempleIndex];
		DungeonData.AREA_DATA ad = DungeonData.GetAreaDataByAreaId(areaid);
		if(ad != null){
			Disabler.Instance.Show(false, true);
			NetLog.Log.d(new object[]{"Temple AreaOK:", ad});
			DungeonManager.Instance.SelectAndShowArea(ad);
		}
	}

	/// <summary>
	/// Tower 0 is entered whenever its area exists, since GetTowerState would report it as shadow.
	/// Other towers are entered only when open. A floor lock shows a message naming the previous
	/// tower and the required floor, and shadow does nothing.
	/// </summary>
	public void OnPressTower(int iTowerIndex){
		NetLog.Log.d(new object[]{"Tower", iTowerIndex});
		SystemSettings.CHALLENGE_AREA_DATA area_data = SystemSettings.Parameters.CHALLENGE_AREA_IDS;
		int aid = area_data.TOWER[iTowerIndex];
		DungeonData.AREA_DATA ad = DungeonData.GetAreaDataByAreaId(aid);
		if(ad != null){
			if(iTowerIndex == 0){
				Disabler.Instance.Show(false, true);
				NetLog.Log.d(new object[]{"Tower AreaOK:", ad});
				DungeonManager.Instance.SelectAndShowArea(ad);
			}else{
				TowerState ts = GetTowerState(iTowerIndex);
				int acc = SystemSettings.Parameters.CHALLENGE_AREA_CLEARCOUNT.TOWER[iTowerIndex - 1];
				int tpreaid = SystemSettings.Parameters.CHALLENGE_AREA_IDS.TOWER[iTowerIndex - 1];
				DungeonData.AREA_DATA tpreaddata = DungeonData.GetAreaDataByAreaId(tpreaid);
				string areaname = string.Empty;
				if(tpreaddata != null){
					areaname = tpreaddata.areaName;
				}
				switch(ts){
				case TowerState.open:
					Disabler.Instance.Show(false, true);
					DungeonManager.Instance.SelectAndShowArea(ad);
					break;
				case TowerState.floorlock:
					MessageReceiveDialog.Show(areaname + "の\n" + acc + "Fをクリアする必要があります。");
					break;
				}
			}
		}
	}
}

/*
 * Shows what a gacha can yield. The static Show loads the prefab, stores the gacha, sets the title
 * and rate-button visibility from the content type, then calls BaseShow. PreInitialize fills
 * either the shimobe list or the accessory list from the gacha's content item ids, sorts it, and
 * sizes the matching infinite scroll in rows of five. The rate button sends APIGachaRate with this
 * scene as handler, and a successful reply opens GachaRateScene.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaContentScene : BaseScene,  APIBase.IAPIBaseEventHandler
{
	public static GachaContentScene Instance
	{ get; private set; }

	public enum GachaContentType {
		normal,
		towerchest,
	}

	/// <summary>
	/// Set only by Show before BaseShow; PreInitialize and OnPressGachaRate read it, so the scene
	/// has to be opened through Show.
	/// </summary>
	private GachaList.Gacha GachaData;

	public List<ShimobeData> ContentList = new List<ShimobeData>();

	[SerializeField] private GameObject PanelForShimobe;
	[SerializeField] private GameObject PanelForAccessory;

	public List<AccessoryMaster.ACCESSORY_DATA> AccessoryContentList = new List<AccessoryMaster.ACCESSORY_DATA>();
	[SerializeField] InfiniteScroll infiniteScrollForShimobe;
	[SerializeField] ItemControllerLimited itemControllerForShimobe;
	[SerializeField] InfiniteScroll infiniteScrollForAccessory;
	[SerializeField] ItemControllerLimited itemControllerForAccessory;
	[SerializeField] private GameObject GachaRateButton;

	private void Awake(){
		Instance = this;
	}

	public static void Show(GachaList.Gacha iGachaData, GachaContentType iGachaContentType, bool iIsDeleteAllScene=false, string iAreaType="")
	{
		string sceneName = "GachaContentScene";
		var go = Instantiate( Resources.Load("Prefabs/UI/Scene/" + sceneName) ) as GameObject;
		var script = go.GetComponent<GachaContentScene>();
		script.GachaData = iGachaData;
		switch (iGachaContentType) {
		case GachaContentType.normal:
			script.ChangeTitle("召喚の中身");
			script.GachaRateButton.SetActive (true);
			break;
		case GachaContentType.towerchest:
			script.ChangeTitle("　　　宝箱の中身");
			script.GachaRateButton.SetActive (false);
			break;
		}
		go.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}
	
	public override void PreInitialize()
	{
		NetLog.Log.d(this.SceneName + ".PreInitialize");
		// Both lists are cleared so that running PreInitialize again rebuilds them instead of
		// appending duplicates.
		this.ContentList.Clear();
		this.AccessoryContentList.Clear();
		int count = 0;
		if (GachaData.IsShimobeGacha()) {
			PanelForShimobe.SetActive(true);
			PanelForAccessory.SetActive(false);
			for (int k = 0; k < GachaData.contentItems.Length; k++) {
				// The fresh ShimobeData is replaced by the lookup result. orderId is set to the
				// content index on every result before the isNull filter drops unknown entries.
				ShimobeData data = new ShimobeData();
				data = MyStatus.status.GetUserShimobeData (GachaData.contentItems [k].itemId);
				data.orderId = k;
				if (!data.isNull) {
					this.ContentList.Add (data);
				}
			}
			// Sorts in descending order of rarity*100000 + (10000 - orderId), so higher rarity
			// comes first and earlier content order breaks ties. For example, rarity 3 at orderId
			// 2 gives 309998, rarity 3 at orderId 5 gives 309995, and rarity 2 at orderId 0 gives
			// 210000.
			ContentList.Sort(
				delegate (ShimobeData aItem, ShimobeData bItem) {
					int a = 0, b = 0;
					ShimobeMaster.ShimobeMasterData Master = aItem.MasterData;
					a = Master.rarity * 100000;
					b = bItem.MasterData.rarity * 100000;
					int aOrder = 10000 - aItem.orderId;
					int bOrder = 10000 - bItem.orderId;
					a += aOrder;
					b += bOrder;
					return b - a;
				}
			);
			// Rounds up to whole rows of five: 12 items give 3 rows, 10 give 2, and 0 give 0.
			if (ContentList.Count % 5 == 0) {
				count = ContentList.Count / 5;
			}
			else {
				count = ContentList.Count / 5 + 1;
			}
			this.itemControllerForShimobe.SetMax(count);
			this.infiniteScrollForShimobe.Initialize (null);
		} else {
			PanelForShimobe.SetActive(false);
			PanelForAccessory.SetActive(true);
			for (int k = 0; k < GachaData.contentItems.Length; k++) {
				// Ids missing from the accessory master are skipped. The sort below uses the
				// orderId carried by the master record, not the content index.
				AccessoryMaster.ACCESSORY_DATA accessory = AccessoryMaster.GetAccessoryDataById( GachaData.contentItems[k].itemId );
				if (accessory != null) {
					this.AccessoryContentList.Add(accessory);
				}
			}
			AccessoryContentList.Sort(
				delegate (AccessoryMaster.ACCESSORY_DATA aItem, AccessoryMaster.ACCESSORY_DATA bItem) {
					int a = 0, b = 0;
					a = aItem.rarity * 100000;
					b = bItem.rarity * 100000;
					int aOrder = 10000 - aItem.orderId;
					int bOrder = 10000 - bItem.orderId;
					a += aOrder;
					b += bOrder;
					return b - a;
				}
			);
			if (AccessoryContentList.Count % 5 == 0) {
				count = AccessoryContentList.Count / 5;
			}
			else {
				count = AccessoryContentList.Count / 5 + 1;
			}
			this.itemControllerForAccessory.SetMax(count);
			this.infiniteScrollForAccessory.Initialize (null);
		}
	}
	
	public override void Initialize()
	{
	}
	private void onLoaded(bool success, UnityEngine.Object obj){
		this.DecWaitInitializeCount();
	}

	public void OnPressGachaRate()
	{
		// The blocker is hidden again in APIEventHandler, whether the request succeeds or fails.
		Disabler.Instance.Show(false, true);
		APIGachaRate.Exec(this, GachaData.gachaId);
	}

	public void APIEventHandler (APIBase iSender, bool iSuccess)
	{
		Disabler.Instance.Hide();
		// The rate list opens only after a successful APIGachaRate reply. It is given the static
		// GachaRateData.rateDataList.
		if (iSuccess && iSender is APIGachaRate) {
			GachaRateScene.Show(GachaRateData.rateDataList, false);
		}
	}

}

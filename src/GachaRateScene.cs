/*
 * Lists gacha rate entries. Show loads the prefab, stores the given list, then calls BaseShow, and
 * PreInitialize sizes the item controller to one row per entry before initializing the scroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaRateScene : BaseScene 
{
	public static GachaRateScene Instance;

	public List<GachaRateData.RateData> GachaRateData { get; private set; }
	
	[SerializeField] InfiniteScroll infinteScroll;
	[SerializeField] ItemControllerLimited itemController;

	private void Awake(){
		Instance = this;
	}
	
	public static void Show(List<GachaRateData.RateData>  iRateData, bool iIsDeleteAllScene=false, string iAreaType="")
	{
		string sceneName = "GachaRateScene";
		var go = Instantiate( Resources.Load("Prefabs/UI/Scene/" + sceneName) ) as GameObject;
		var script = go.GetComponent<GachaRateScene>();
		script.GachaRateData = iRateData;
		go.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}
	
	public override void PreInitialize()
	{
		NetLog.Log.d(this.SceneName + ".PreInitialize");
		// Reads Count, so Show must have been given a non-null list.
		this.itemController.SetMax(this.GachaRateData.Count);
		this.infinteScroll.Initialize(null);


	}
	
	public override void Initialize()
	{
	}
}

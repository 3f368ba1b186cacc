/*
 * Loads the GachaMenuScene prefab and shows it through BaseShow, and Awake keeps the newest
 * instance in Instance. Its init steps only log, and its API handler ignores every result.
 */
using UnityEngine;

public class GachaMenuScene : BaseScene,  APIBase.IAPIBaseEventHandler
{
	public static GachaMenuScene Instance;
	
	public void Awake()
	{
		GachaMenuScene.Instance = this;
	}
	
	public static void Show(bool iIsDeleteAllScene=false)
	{
		string sceneName = "GachaMenuScene";
		var go = Instantiate( Resources.Load("Prefabs/UI/Scene/" + sceneName) ) as GameObject;
		go.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}
	
	public override void PreInitialize()
	{
		NetLog.Log.d(this.SceneName + ".PreInitialize");
	}
	
	public override void Initialize()
	{
		NetLog.Log.d(this.SceneName + ".Initialize");
	}
	
	public void APIEventHandler (APIBase iSender, bool iSuccess)
	{
	}
}

/*
 * Show loads this scene's prefab from Resources and hands it to BaseShow. Its lifecycle hooks only
 * log or do nothing, and PreInitialize registers no initialization waits.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonMenuCharangeScene : BaseScene, APIBase.IAPIBaseEventHandler {

	public static DungeonMenuCharangeScene Instance;
	
	public void Awake(){
		Instance = this;
	}

	public static void Show(bool iIsDeleteAllScene = false)
	{
		string scene_name = "DungeonMenuCharangeScene";
		GameObject scene = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name));
		scene.GetComponent<BaseScene>().BaseShow(scene_name, iIsDeleteAllScene);
	}

	public override void PreInitialize(){
		NetLog.Log.d(new object[]{this.SceneName + ".PreInitialize"});
	}

	private void OnInitializeEventInfoBalloons(){
		DecWaitInitializeCount();
	}

	public override void Active(){
	}

	public override void Initialize(){
		NetLog.Log.d(new object[]{this.SceneName + ".Initialize"});
	}

	public void APIEventHandler(APIBase iSender, bool iSuccess){
	}
}

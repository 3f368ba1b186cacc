/*
 * Shows the news list in an infinite scroll. PreInitialize keeps the scene's initialization
 * pending while MyStatus.UpdateNewsId runs, and its callback sizes and draws the list and then
 * releases the wait. The optional close callback given to Show runs when the scene is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class NewsScene : BaseScene {
	public	delegate	void	OnCloseDelegate();
	/// <summary>
	/// May be null; OnHidden checks it before calling it.
	/// </summary>
	NewsScene.OnCloseDelegate	OnClose;

	[SerializeField]	InfiniteScroll		infinteScroll;
	[SerializeField]	ItemControllerLimited itemController;

	//-----------------------------------------------
	// 表示処理
	//-----------------------------------------------

	/**
	 * 表示
	 * @param	iIsDeleteAllScene	全シーンを破棄しますか				default:false
	 */
	public static void	Show( NewsScene.OnCloseDelegate iOnClose , bool iIsDeleteAllScene = false) {
		string lName = "NewsScene";

		GameObject lObj = GameObject.Instantiate( Resources.Load("Prefabs/UI/Scene/" + lName )) as GameObject;
		NewsScene lScene = lObj.GetComponent<NewsScene>(); 
		// Assigned before BaseShow, so the callback is already in place when the scene starts
		// showing.
		lScene.OnClose = iOnClose;
		lObj.GetComponent<BaseScene>().BaseShow( lName , iIsDeleteAllScene );
	}
	//--
	public override void	PreInitialize() {
		NetLog.Log.d( new object[] { SceneName+".PreInitialize" , NewsList.newsDataList.Count });

		this.IncWaitInitializeCount();
		MyStatus.status.UpdateNewsId(OnUpdatedNewsId);
	}

	public override void	OnHidden() {
		if (this.OnClose != null) {
			this.OnClose();
		}
	}

	//--
	private void	OnUpdatedNewsId() {
		this.itemController.SetMax(NewsList.newsDataList.Count);
		// No ready callback is passed, so the wait is released right after Initialize is called
		// rather than when the scroll reports it is ready.
		this.infinteScroll.Initialize(null);	// 描画
		this.DecWaitInitializeCount();
	}
}

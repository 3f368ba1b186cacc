/*
 * Menu screen whose buttons open the shimobe list in normal mode, the deck, the accessory screen
 * and the item list. Its setup methods only log and take no waits.
 */
using UnityEngine;

/// <summary>
/// シモベメニュー画面クラス
/// </summary>
public class ShimobeMenuScene : BaseScene, APIBase.IAPIBaseEventHandler
{
	public static ShimobeMenuScene Instance;			// ShimobeMenuSceneクラスのインスタンス

	/// <summary>
	/// 初期化
	/// </summary>
	public void Awake ()
	{
		ShimobeMenuScene.Instance = this;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public static void Show(bool iIsDeleteAllScene = false)
	{
        string sceneName = "ShimobeMenuScene";
        var duplicatedScene = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;

		// The prefab's BaseScene component drives display, and iIsDeleteAllScene is passed through
		// unchanged.
		duplicatedScene.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	/// <summary>
	/// 起動準備
	/// </summary>
	public override void PreInitialize()
	{
		NetLog.Log.d(new object[]{"ShimobeMenuScene.PreInitialize"});
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Initialize()
	{
		NetLog.Log.d(new object[]{"ShimobeMenuScene.Initialize"});
	}

	/// <summary>
	/// APIイベントハンドラ
	/// </summary>
	/// <param name="iSender">APIBaseクラス</param>
	/// <param name="iSuccess">成功したか</param>
	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
	}

	/// <summary>
	/// シモベ一覧ボタン押されたときの処理
	/// </summary>
	public void OnClickShimobeListButton()
	{
		// Normal mode applies the saved sort and filter settings rather than listing owned shimobe
		// only.
		ShimobeListScene.Show(ShimobeListScene.ShowType.normal);
	}

    /// <summary>
    /// シモベデッキボタン押されたときの処理
    /// </summary>
    public void OnClickShimobeDeckButton()
    {
        DeckScene.Show (false);
    }

	public void OnClickAccessoryButton()
	{
		AccessoryScene.Show();
	}

	public void OnClickItemListButton()
	{
		ItemListScene.Show(false, true);
	}
}

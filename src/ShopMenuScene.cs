using UnityEngine;

/// <summary>
/// ショップメニュー画面クラス
/// </summary>
public class ShopMenuScene : BaseScene, APIBase.IAPIBaseEventHandler
{
	/// <summary>
	/// Shop menu screen. Each button opens the matching shop scene without clearing the scene
	/// stack.
	/// </summary>
	public static ShopMenuScene Instance;			// ShopMenuSceneクラスのインスタンス

	/// <summary>
	/// 初期化
	/// </summary>
	public void Awake ()
	{
		ShopMenuScene.Instance = this;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public static void Show(bool iIsDeleteAllScene = false)
	{
        string sceneName = "ShopMenuScene";
        var duplicatedScene = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;

		duplicatedScene.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	/// <summary>
	/// 起動準備
	/// </summary>
	public override void PreInitialize()
	{
		NetLog.Log.d(new object[]{SceneName + ".PreInitialize"});
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Initialize()
	{
		NetLog.Log.d(new object[]{SceneName + ".Initialize"});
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
	/// AP回復アイテムボタン押されたときの処理
	/// </summary>
	public void OnPressGemShopButton()
	{
		// False keeps the current scenes, so going back returns to this menu.
		GemShopScene.Show(false);
	}

	/// <summary>
	/// スタミナアイテムボタン押されたときの処理
	/// </summary>
	public void OnPressEnergyShopButton()
	{
		EnergyShopScene.Show(false);
	}

	/// <summary>
	/// ミッションアイテム押されたときの処理
	/// </summary>
	public void OnPressMissionShopButton()
	{
	}

	/// <summary>
	/// アイテム交換ボタン押されたときの処理
	/// </summary>
	public void OnPressItemExchangeButton()
	{
		// False keeps the current scenes, so going back returns to this menu.
		ItemExchangeScene.Show(false);
	}

	public void OnPressPackageButton()
	{
		PackageScene.Show();
    }

}

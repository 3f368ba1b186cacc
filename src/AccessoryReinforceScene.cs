/*
 * Runs the accessory reinforce screen: the player puts owned accessories into material slots to
 * feed one base accessory, and the screen previews and then applies the resulting experience and
 * plus levels. The static Show builds the scene from a prefab, and PreInitialize fills the base
 * icon, the material slots, the filtered and sorted list, the price button and the stat text. Each
 * change to a slot reruns the price, a simulated AddExp and the stat message. Pressing reinforce
 * runs a callback chain driven by ReinforceSaveSequence: coin use, material deletion, the real
 * AddExp and save, an effect, a gauge animation, then a list rebuild.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// アクセサリー強化画面.
/// </summary>
public class AccessoryReinforceScene : BaseScene
{
	/// <summary>
	/// Set in Awake to the most recently awakened instance, so other components can reach the open
	/// screen without a reference.
	/// </summary>
	public static AccessoryReinforceScene Instance;	// ゲッター

	[SerializeField] private Text BaseAccessoryName;
	[SerializeField] private AccessoryUnit BaseAccessory;
	/// <summary>
	/// The slot count comes from this array's length everywhere, so a slot added in the prefab
	/// needs no code change. When every slot is filled, a further list tap does nothing.
	/// </summary>
	[SerializeField] private AccessoryUnit[] MaterialAccessories;		// 素材アクセサリー表示用4つ
	[SerializeField] private Text CommonInfoMessage;					// プロフィール
	[SerializeField] private Text LevelText;							// レベルテキスト
	[SerializeField] private NumberGauge ExpGauge;						// 経験値ゲージ
	[SerializeField] private InfiniteScroll infiniteScroll;				// 無限スクロール
	[SerializeField] private ItemControllerLimited itemController;		// 無限スクロール制御
	[SerializeField] private SGButtonEx sortButton;						// ソート・フィルターボタン
	[SerializeField] private SGButtonEx ReinforceButton;				// 強化ボタン
	[SerializeField] private TextureLoader ReinforceButtonPriceIcon;	// 強化ボタン料金アイコン
	[SerializeField] private ReinforceEffect ReinforceEffect;			// 強化エフェクト
	[SerializeField] private SGButton ReinforceEffectSkipButton;		// 強化エフェクトスキップボタン
	[SerializeField] private Animator LevelUpAnimator;					// レベルアップアニメーション

	public delegate void OnHiddenAccessoryReinforceScene();				// シーン非表示時に呼ばれるデリゲートの型
	/// <summary>
	/// Injected by Show before BaseShow. Its masterData, level, maxLevel and plusLevel drive every
	/// limit check and the stat text.
	/// </summary>
	private UserAccessoryData.UserAccessory MyAccessoryData = null;		// 初期化用アクササリーデータ
	/// <summary>
	/// Invoked from OnHidden only when it is non-null, so callers may pass null.
	/// </summary>
	private OnHiddenAccessoryReinforceScene OnHiddenAccessoryReinforceSceneDelegate = null;	// Hidden時に呼ばれるデリゲート
	/// <summary>
	/// Set true in PreInitialize and cleared again in Active when the screen comes back from
	/// another scene.
	/// </summary>
	bool InitializedForAwake = false;									// 初期化済みのフラグ

	#region アクセサリーデータ
	List<UserAccessoryData.UserAccessory> AccessoryDatas = null;			// 並べ替え結果のデータリスト
	#endregion

	#region 経験値演出用
	bool IsShowLevelUp = false;
	bool IsComplete = false;
	/// <summary>
	/// Holds two flags that say whether a finished animation step was a level-up and whether it was
	/// the last step.
	/// </summary>
	public struct COMPLETE_PARAMS {							// 演出終了コール用のパラメータ
		public bool IsLevelUp;
		public bool IsLast;

		public COMPLETE_PARAMS( bool iIsLevelUp, bool iIsLast ) {
			IsLevelUp = iIsLevelUp;
			IsLast = iIsLast;
		}
	}

	/// <summary>
	/// Holds the preview result from AddExp with the simulate flag set. It feeds the "next level"
	/// stat comparison and is shown as the before state when reinforcing starts.
	/// </summary>
	Result AddExpResultForSimulate = new Result();			// 経験値シミュレーション用リザルト
	Result AddExpResult = new Result();						// 経験値リザルト
	/// <summary>
	/// Level shown while the gauge animates. It is raised by one on each non-final level-up
	/// callback.
	/// </summary>
	int ViewLevel = -1;										// ビュー上のレベル
	int MaxLevel = 0;										// マックスレベル
	bool IsMaxLevel = false;								// マックスレベルフラグ
	#endregion

	#region 強化
	/// <summary>
	/// Static flag, so any screen can set it. Active reads and clears it and rebuilds the list only
	/// when it is set.
	/// </summary>
	public static bool IsChangeEquiped = false;				// 装備品状態変更フラグ
	/// <summary>
	/// Step index for DoReinforce: 0 uses coins, 1 deletes materials and applies experience. Each
	/// asynchronous callback adds one and calls DoReinforce again.
	/// </summary>
	int ReinforceSaveSequence = 0;							// 強化保存シークエンス
	/// <summary>
	/// Index into the great-success table, or -1 when no entry hit. It is passed to the effect plus
	/// one, so 0 means a normal reinforce.
	/// </summary>
	int GreatSuccessRate = 0;								// 大成功レート
	/// <summary>
	/// Totals captured when the button is pressed. The experience total may already include the
	/// great-success bonus, and both are applied later in OnCompleteReinforce.
	/// </summary>
	int SumExp = 0;											// 合計追加経験値
	int SumPlus = 0;										// 合計プラスレベル
	#endregion

	bool IsFirstUpdate = false;

	public void Awake() {
		Instance = this;
	}

	public override void Initialize(){
	}

	// 表示前呼び出し
	public static void Show( UserAccessoryData.UserAccessory iAccessoryData, OnHiddenAccessoryReinforceScene iOnHiddenAccessoryReinforceScene, bool iIsDeleteAllScene=false ) {
		// The prefab path is built from this name, and the same name is passed to BaseShow.
		const string resName = "AccessoryReinforceScene";
		GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + resName)) as GameObject;
		AccessoryReinforceScene scene = obj.GetComponent<AccessoryReinforceScene>();
		// The data and hide callback are assigned before BaseShow, so they are in place for any
		// initialization that BaseShow triggers.
		scene.MyAccessoryData = iAccessoryData;
		scene.OnHiddenAccessoryReinforceSceneDelegate = iOnHiddenAccessoryReinforceScene;
		obj.GetComponent<BaseScene>().BaseShow(resName, iIsDeleteAllScene);
	}

	// 初期化
	public override void PreInitialize(){
		NetLog.Log.d( SceneName + ".PreInitialize" );

		InitializedForAwake = true;

		// 強化エフェクトスキップボタン無効化しておく
		ReinforceEffectSkipButton.gameObject.SetActive(false);

		// Userデータ初期化
		UserAccessoryData.Instance.ResetSelectAll();

		// When there is no master data, the method returns before any wait count is raised, so the
		// screen is left empty.
		if( MyAccessoryData.masterData == null ){
			return;
		}

		// Each IncWaitInitializeCount is matched by one DecWaitInitializeCount in a completion
		// callback: one for the base icon, one per material slot, one for the price icon and one
		// for the list.
		IncWaitInitializeCount();
		BaseAccessoryName.text = SGUtils.GetName( Types.ITEMTYPE_ACCESSORY, MyAccessoryData.id );
		BaseAccessory.InitializeForListIcon( -1, MyAccessoryData, null, null, OnInitializedAccessoryUnit );
		IncWaitInitializeCount( MaterialAccessories.Length );
		for( int i = 0; i < MaterialAccessories.Length; i++ ) {
			MaterialAccessories[i].InitializeForMaterial( i, null, OnPressMaterial, OnLongPressMaterial, OnInitializedAccessoryUnit );
		}

		// The list is built before the price and the simulation, but the scroll itself is filled
		// only at the end by RedrawAccessoryList.
		InitializeList();
		IncWaitInitializeCount();
		SGUtils.LoadPriceSmallIcon( ReinforceButtonPriceIcon, 1, OnLoadedPriceIcon );		// 料金アイコンを取得
		RedrawReinforceButtonPrice();

		RedrawSortButtonText();

		// シミュレート
		SimulateAddExp();

		// Runs after SimulateAddExp, which stores the preview in AddExpResult. With no materials
		// selected, the before values are the accessory's current state.
		RedrawParams(true);
		
		IncWaitInitializeCount();
		RedrawAccessoryList( OnInitialized );
	}

	/// <summary>
	/// Shared completion callback for the base unit and every material slot, so it runs once for
	/// each of them.
	/// </summary>
	private void OnInitializedAccessoryUnit() {
		DecWaitInitializeCount();
	}

	private void OnLoadedPriceIcon( bool success, UnityEngine.Object obj ) {
		DecWaitInitializeCount();
	}

	private void OnInitialized() {
		DecWaitInitializeCount();
	}

	// 後始末
	public override void OnHide(){
		// マテリアルを全てリセット
		ResetAllMaterials();

		// 選択状態を全て解除
		for( int i=0; i<UserAccessoryData.userAccessories.Count; i++ ) {
			// Clears selection on the whole user inventory, not only the filtered list, so no
			// accessory stays marked after the screen closes.
			UserAccessoryData.userAccessories[ i ].isSelected = false;
		}
	}

	// リスアイテムリデータ
	private void InitializeList() {
		// リストデータ作成
		AccessoryDatas = new List<UserAccessoryData.UserAccessory>();
		// Rebuilds the list from the full inventory on each call. Sorting happens separately in
		// RedrawAccessoryList.
		for( int i=0; i<UserAccessoryData.userAccessories.Count; i++ ) {
			
			UserAccessoryData.UserAccessory userItem = UserAccessoryData.userAccessories[ i ];
			if( UserFreeData.freeData.aSortData.filter[ 0 ] ) {		// すべて
				AccessoryDatas.Add( userItem );
			} else {
				// An item passes when the "all" filter is set or when the filter entry indexed by
				// its master limitType is set. For example, with filter[0] false and filter[2]
				// true, only accessories with limitType 2 are added.
				bool isAdd = UserFreeData.freeData.aSortData.filter[ 0 ];					// 全て
				isAdd |= UserFreeData.freeData.aSortData.filter[ userItem.masterData.limitType ];		// レアリティ
				if( isAdd ) {
					AccessoryDatas.Add( userItem );
				}
			}
		}
	}

	#region 強化ボタン
	// 強化ボタン料金表示
	private void RedrawReinforceButtonPrice() {
		int price = GetReinforcePrice();
		string priceStr = SGUtils.GetPriceString( 1, price, 0 );
		int maxLevel = AccessoryRankMasterData.GetMaxLevel( BaseAccessory.GetAccessoryData().masterData.rarity );
		// The button is enabled only if the level is below the rarity's maximum or the plus is not
		// yet maxed, and the price is above zero. With no materials selected the price is 0, so
		// the button stays off.
		ReinforceButton.SetEnabled( ( MyAccessoryData.level < maxLevel || MyAccessoryData.IsMaxPlus() == false ) && price > 0, false );
		ReinforceButton.SetButtonText( priceStr );
	}

	private int GetReinforcePrice() {
		int rarity = BaseAccessory.GetAccessoryData().masterData.rarity;
		int level = BaseAccessory.GetAccessoryData().level;
		// Rarity is one-based, so rarity 1 reads element 0 of the rate table.
		int rate = SystemSettings.Parameters.REINFORCE_PRICE_RATE[ rarity - 1 ];
		int materialCount = GetSelectedMaterialCount();
		// For example, level 5, rate 100 and 3 filled slots give 5 * 100 * 3 = 1500. Empty slots
		// are not counted, so the price is zero with no materials.
		int price = level * rate * materialCount;
		return price;
	}
	#endregion

	private void SimulateAddExp() {
		int exp = GetSumReinforceExp();
		int plus = GetSumReinforcePlus();
		// The third argument marks this as a simulation. The result is kept for the preview and is
		// not the one saved by OnCompleteReinforce.
		AddExpResultForSimulate = BaseAccessory.GetAccessoryData().AddExp( exp, plus, true );
		RefreshResult(AddExpResultForSimulate, false, false);
	}

	/// <summary>
	/// Result情報更新.
	/// </summary>
	/// <param name="iResult">I result.</param>
	/// <param name="iIsBefore">I is before.</param>
	/// <param name="iIsAnimation">I is animation.</param>
	public void RefreshResult( Result iResult, bool iIsBefore, bool iIsAnimation ) {

		AddExpResult = iResult;
		// Level-up display is treated as already shown unless an animation will follow. When it
		// will, the first level-up callback from the gauge can trigger the effect.
		IsShowLevelUp = ( iIsAnimation ) ? false : true;
		IsComplete = false;

		if( iIsBefore ) {	// アニメーション前なら
			// ゲージ量設定
			if( iResult.beforeLevel < ( MyAccessoryData.maxLevel + MyAccessoryData.plusLevel ) ) {
				// The gauge shows as full once the level reaches maxLevel plus plusLevel. Below
				// that it is filled from the result's before values.
				ExpGauge.SetIsMax( false );
				ExpGauge.InitializeByResultBefore( AddExpResult );
			} else {
				ExpGauge.SetIsMax( true );
			}
			RefreshLevelText( iResult.beforeLevel,
							  MyAccessoryData.maxLevel,
							  MyAccessoryData.plusLevel
							  );
			// ViewLevel starts from the before level, so OnCompleteGaugeAnimation can count up one
			// level at a time from there.
			ViewLevel = iResult.beforeLevel;

		} else {	// アニメーション後なら
			if( iResult.afterLevel < ( MyAccessoryData.maxLevel + MyAccessoryData.plusLevel ) ) {
				ExpGauge.SetIsMax( false );
				ExpGauge.InitializeByResultAfter( AddExpResult );
			} else {
				ExpGauge.SetIsMax( true );
			}
			RefreshLevelText( iResult.afterLevel,
							  MyAccessoryData.maxLevel,
							  MyAccessoryData.plusLevel
							  );
			ViewLevel = iResult.beforeLevel;
		}
	}

	/// <summary>
	/// 表示パラメータ更新.
	/// </summary>
	/// <param name="iIsBefore">If set to <c>true</c> i is before.</param>
	private void RedrawParams( bool iIsBefore ) {

		// The level text here gets the plus-derived bonus from the result's plus, while the
		// max-gauge check still uses the accessory's stored plusLevel.
		if( iIsBefore ) {	// アニメーション前なら
			RedrawCommonMessage( AddExpResult.beforeLevel );
			int addLevel = AccessoryRankMasterData.GetPlusToAddLevel( AddExpResult.beforePlus );	// プラスによるレベルアップ値
			RefreshLevelText( AddExpResult.beforeLevel,
							  MyAccessoryData.maxLevel,
							  addLevel
							  );

			if( AddExpResult.beforeLevel < ( MyAccessoryData.maxLevel + MyAccessoryData.plusLevel ) ) {
				ExpGauge.SetIsMax( false );

				long leftExp = AccessoryRankMasterData.GetLeftExp( MyAccessoryData.masterData.rarity, AddExpResult.beforeExp );	// リザルトから 次のレベルまでの残り経験値を算出
				long nextExp = AccessoryRankMasterData.GetNextExp( MyAccessoryData.masterData.rarity, AddExpResult.beforeExp );	// 次のレベルまでに必要な経験値を算出
				// Fill ratio is the share of the current level already earned. For example,
				// nextExp 100 and leftExp 30 give (100 - 30) / 100 = 0.7.
				float per = (float)( nextExp - leftExp ) / (float)nextExp;
				ExpGauge.InitializeByPerLong( per, leftExp, string.Empty );
			}else {
				ExpGauge.SetIsMax( true );
			}
			// Same enabling rule as RedrawReinforceButtonPrice, but it tests the result's level
			// against the accessory's maxLevel rather than the rarity table.
			ReinforceButton.SetEnabled( ( AddExpResult.beforeLevel < MyAccessoryData.maxLevel || MyAccessoryData.IsMaxPlus() == false ) && ( GetReinforcePrice() > 0 ), false );

		}else {				// アニメーション後なら
			RedrawCommonMessage( AddExpResult.afterLevel );
			int addLevel = AccessoryRankMasterData.GetPlusToAddLevel( AddExpResult.afterPlus );	// プラスによるレベルアップ値
			RefreshLevelText( AddExpResult.afterLevel,
							  MyAccessoryData.maxLevel,
							  addLevel
							  );

			if( AddExpResult.afterLevel < ( MyAccessoryData.maxLevel + MyAccessoryData.plusLevel ) ) {
				ExpGauge.SetIsMax( false );

				long leftExp = AccessoryRankMasterData.GetLeftExp( MyAccessoryData.masterData.rarity, AddExpResult.afterExp );	// リザルトから 次のレベルまでの残り経験値を算出
				long nextExp = AccessoryRankMasterData.GetNextExp( MyAccessoryData.masterData.rarity, AddExpResult.afterExp );	// 次のレベルまでに必要な経験値を算出
				float per = (float)( nextExp - leftExp ) / (float)nextExp;
				ExpGauge.InitializeByPerLong( per, leftExp, string.Empty );
			}else {
				ExpGauge.SetIsMax( true );
			}
			ReinforceButton.SetEnabled( ( AddExpResult.afterLevel < MyAccessoryData.maxLevel || MyAccessoryData.IsMaxPlus() == false ) && ( GetReinforcePrice() > 0 ), false );
		}
	}

	/// <summary>
	/// 経験値ゲージアニメーションを開始する
	/// </summary>
	private void StartAddExpAnimation() {
		// Puts the level-up animator back to idle before the gauge starts, so a new "levelup"
		// trigger can play.
		LevelUpAnimator.SetTrigger( "idle" );

		// The experience table for this rarity lets the gauge step through each level boundary
		// that the result crosses.
		long[] expArray = AccessoryRankMasterData.GetExpArray( MyAccessoryData.masterData.rarity );
		ExpGauge.StartGaugeAnimation( AddExpResult, expArray, OnCompleteGaugeAnimation, false );
	}

	// ゲージのアニメーションが完了した時に呼ばれる
	private void OnCompleteGaugeAnimation( bool iIsLast, bool iIsLevelUp, int iLevel ) {

		// レベルアップ演出
		if( ( iIsLevelUp && ( iIsLast == false ) ) || ( IsShowLevelUp == false && iIsLevelUp == true ) ) {

			// The effect plays on every intermediate level-up. On the last callback it plays only
			// if no level-up was shown yet in this run, which IsShowLevelUp tracks.
			IsShowLevelUp = true;
			LevelUpAnimator.SetTrigger( "levelup" );
			SoundManager.Instance.PlayLevelUpVoice();
		}

		// レベルUP時はレベルテキスト更新
		if( iIsLevelUp && ( iIsLast == false ) ) {
			// Level text moves up only on non-final level-ups. The final level is drawn from the
			// result by RedrawParams(false) below.
			ViewLevel++;

			int maxLevel = AccessoryRankMasterData.GetMaxLevel( BaseAccessory.GetAccessoryData().masterData.rarity );
			int addLevel = AccessoryRankMasterData.GetPlusToAddLevel( AddExpResult.afterPlus );
			RefreshLevelText( ViewLevel, maxLevel, addLevel);
			// Empties the gauge at each level boundary before it fills toward the next level.
			ExpGauge.Initialize( 0, 0 );

			// アイコンのレベルも更新
			BaseAccessory.RedrawLevelText( ViewLevel );
		}

		// 最後なら
		if( iIsLast ) {

			// 強化エフェクトスキップボタン無効化しておく
			ReinforceEffectSkipButton.gameObject.SetActive(false);

			// The materials were consumed in DoReinforce step 1, so the slots are emptied here and
			// the preview is recalculated with no materials.
			ResetAllMaterials();
			BaseAccessory.InitializeAccessoryData( BaseAccessory.GetAccessoryData() );		// アクササリーアイコン再描画
			RedrawParams( false );
			InitializeList();
			// Rebuilding the list moves ReinforceSaveSequence past 1 through
			// OnRedrawAccessoryListForReinforced. DoReinforce has no case for that value, so the
			// chain ends there.
			RedrawAccessoryList( OnRedrawAccessoryListForReinforced );

			// At or above maxLevel plus plusLevel the gauge stays full. Otherwise it is reset from
			// the after values.
			if( AddExpResult.afterLevel >= ( MyAccessoryData.maxLevel + MyAccessoryData.plusLevel ) ) {
				ExpGauge.SetIsMax( true );
				return;
			}

			ExpGauge.SetIsMax( false );
			ExpGauge.InitializeByResultAfter( AddExpResult );
		}
	}

	// レベルテキスト更新
	private void RefreshLevelText( int iLevel, int iMaxLevel, int iPlusLevel ) {
		// The tags in the string are rich-text markup read by the UI Text component. The plus
		// bonus is appended only when it is positive.
		LevelText.text = SystemSettings.Words.LEVEL + " <size=36>" + iLevel + "</size>" + "/" + iMaxLevel;
		if( iPlusLevel > 0 ) {
			LevelText.text += "<color=#ffff00>(+" + iPlusLevel + ")</color>";
		}
	}

	// 素材アクアクセサリの合計経験値取得
	private int GetSumReinforceExp() {
		int sumExp = 0;
		for( int i=0; i<MaterialAccessories.Length; i++ ) {

			// 未設定の場合はなにもしない
			if( MaterialAccessories[i].GetAccessoryData() == null ) {
				continue;
			}
			// Slots that hold no data are skipped, so the total covers only filled slots.
			sumExp += MaterialAccessories[i].GetAccessoryData().reinforceExp;
		}
		return sumExp;
	}

	// 素材アクアクセサリの合計プラスレベル取得
	private int GetSumReinforcePlus() {
		int sumPlus = 0;
		for( int i=0; i<MaterialAccessories.Length; i++ ) {

			// 未設定の場合はなにもしない
			if( MaterialAccessories[i].GetAccessoryData() == null ) continue;

			// 同じアクセサリIDなら
			if( BaseAccessory.GetAccessoryData().masterData.Id == MaterialAccessories[i].GetAccessoryData().masterData.Id ) {
				// Counts materials with the same master Id as the base. For example, four filled
				// slots with two matching ids give a plus of 2.
				sumPlus++;
			}
		}
		return sumPlus;
	}

	// アクセサリーリスト表示
	private void RedrawAccessoryList( InfiniteScroll.OnInitialized iOnInitialized ) {
		// Sorts AccessoryDatas in place by the user's sort settings before the scroll is rebuilt
		// from it.
		SGUtils.SortAccessoryListByUserSettings(AccessoryDatas);

		// 無限スクロール初期化
		infiniteScroll.Clear();
		if( AccessoryDatas.Count > 0 ) {
			// The row count is found by ceiling division over the filtered list. If ITEM_COUNT
			// were 4, then 9 items would give (8 / 4) + 1 = 3 rows.
			itemController.SetMax( (AccessoryDatas.Count - 1 ) / AccessoryLineUnit.ITEM_COUNT + 1 );
			infiniteScroll.Initialize( iOnInitialized );
			infiniteScroll.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		} else {
			// When the list is empty, the callback is invoked directly, so the initialize count and
			// the reinforce sequence still advance.
			if( iOnInitialized != null ) {
				iOnInitialized();
			}
		}
	}
	

	/// <summary>
	/// Opens the detail screen for a filled material slot. Its hide callback does nothing.
	/// </summary>
	private void OnLongPressMaterial( AccessoryUnit iAccessoryUnit ) {
		AccessoryDetailScene.Show( iAccessoryUnit.GetAccessoryData(), OnHiddenAccessoryDetailScene, AccessoryDetailScene.ShowType.MyAccessory );		
	}

	private void OnPressMaterial( AccessoryUnit iAccessoryUnit ) {
		// 選択されたアクササリーがマテリアル側に設定されている場合はマテリアル側の選択を解除する。
		SelectMaterial( iAccessoryUnit );
	}

	public void OnPressAccessoryList( AccessoryUnit iAccessoryUnit ) {
		// 選択されたアクササリーをマテリアル側に設定する。
		SelectAccessoryList( iAccessoryUnit );
	}

	// 素材をすべてリセットする
	private void ResetAllMaterials() {

		for( int i=0; i<MaterialAccessories.Length; i++ ) {
			if( MaterialAccessories[i].GetAccessoryData() != null ) {
				MaterialAccessories[i].InitializeAccessoryData( null );
			}
		}
		RedrawReinforceButtonPrice();
		SimulateAddExp();
		RedrawCommonMessage( MyAccessoryData.level, AddExpResultForSimulate.afterLevel );		// 初期化
	}

	private void SelectMaterial( AccessoryUnit iAccessoryUnit ) {

		// 設定されたアクササリーの場合
		if( iAccessoryUnit.GetAccessoryData() != null ) {

			// Finds the list icon that shows the same instance, so its selected mark can be
			// cleared together with the slot.
			AccessoryUnit resetAccessoryUnit = GetAccessoryUnitByInstanceId( iAccessoryUnit.GetAccessoryData().insId );
			// When no matching icon is found among the scroll items, the slot keeps its material.
			if( resetAccessoryUnit != null ) {
				resetAccessoryUnit.ResetSelect( false );
				iAccessoryUnit.InitializeAccessoryData( null );
				RedrawReinforceButtonPrice();
				SimulateAddExp();
				RedrawCommonMessage( MyAccessoryData.level, AddExpResultForSimulate.afterLevel );		// 初期化
			}
		}
	}

	private void SelectAccessoryList( AccessoryUnit iAccessoryUnit ) {

		// 選択されていなければ選択
		if( iAccessoryUnit.GetIsSelected() == false ) {
			// Fills the first empty slot in array order. With every slot filled, the tap is
			// ignored and the item stays unselected.
			AccessoryUnit AccessoryUnit = GetFirstBlankMaterialAccessory();
			// 空きがあった場合
			if( AccessoryUnit != null ) {
				AccessoryUnit.InitializeAccessoryData( iAccessoryUnit.GetAccessoryData() );
				iAccessoryUnit.ResetSelect( true );
				RedrawReinforceButtonPrice();
				SimulateAddExp();
				RedrawCommonMessage( MyAccessoryData.level, AddExpResultForSimulate.afterLevel );		// 初期化
				ShowAccessoryInfo( iAccessoryUnit );
			}

		}else {	// すでに選択されているなら解除
			
			// Deselecting finds the slot by instance id, so the order of the remaining slots is
			// unchanged and gaps can form.
			AccessoryUnit AccessoryUnit = GetMaterialAccessoryByInstanceId( iAccessoryUnit.GetAccessoryData().insId );
			if( AccessoryUnit != null ) {
				AccessoryUnit.InitializeAccessoryData( null );
				iAccessoryUnit.ResetSelect( false );
				RedrawReinforceButtonPrice();
				SimulateAddExp();
				RedrawCommonMessage( MyAccessoryData.level, AddExpResultForSimulate.afterLevel );		// 初期化
			}
		}
	}

	// アクセサリー情報表示
	private void ShowAccessoryInfo( AccessoryUnit iAccessoryUnit ) {
		if( iAccessoryUnit.GetAccessoryData() != null ) {
			ItemInfoUnit.ShowItemInfo( Types.ITEMTYPE_ACCESSORY, iAccessoryUnit.GetAccessoryData().id );
		}
	}

	// 空きのあるマテリアル用アクセサリーの所持者取得
	private AccessoryUnit GetFirstBlankMaterialAccessory() {
		// Returns the lowest-index empty slot, or null when all are filled.
		for( int i=0; i<MaterialAccessories.Length; i++ ) {
			if( MaterialAccessories[i].GetAccessoryData() == null ) {
				return MaterialAccessories[i];
			}
		}
		return null;
	}

	// マテリアル用アクセサリーの所持者取得
	private AccessoryUnit GetMaterialAccessoryByInstanceId( long iInstanceId ) {
		// すでに選択されているか？
		for( int i=0; i<MaterialAccessories.Length; i++ ) {
			if( MaterialAccessories[i].GetAccessoryData() != null ) {
				if( MaterialAccessories[i].GetAccessoryData().insId == iInstanceId ) {
					return MaterialAccessories[i];
				}
			}
		}
		return null;
	}
	
	// 所持者取得
	private AccessoryUnit GetAccessoryUnitByInstanceId( long iInstanceId ) {
		// すでに選択されているか？
		for( int i=0; i<infiniteScroll.m_itemList.Count; i++ ) {
			// Asks each line of the scroll for the unit with this instance id and returns the
			// first match, or null.
			AccessoryUnit AccessoryUnit = infiniteScroll.m_itemList[i].GetComponent<AccessoryLineUnitForReinforce>().GetAccessoryUnitByInstanceId( iInstanceId );
			if( AccessoryUnit != null ) {
				return AccessoryUnit;
			}
		}
		return null;
	}

	// 選択された素材アクセサリーの数を取得する
	private int GetSelectedMaterialCount() {
		// This count sets both the price multiplier and the size of the deletion id array in
		// DoReinforce.
		int count=0;
		for( int i=0; i<MaterialAccessories.Length; i++ ){
			if( MaterialAccessories[i].GetAccessoryData() != null ) {
				count++;
			}
		}
		return count;
	}

	private void OnHiddenAccessoryDetailScene(){
	}

	// アクセサリーリスト拡張（強化では長押し処理を画面遷移なしに）
	public void OnLongPressAccessoryList( AccessoryUnit iAccessoryUnit ) {
		AccessoryDetailScene.Show( iAccessoryUnit.GetAccessoryData(), OnHiddenAccessoryDetailScene, AccessoryDetailScene.ShowType.MyAccessory );
	}

	// 非表示呼び出し
	public override void OnHidden(){
		// Runs after the scene is hidden and hands control back to the caller that opened it.
		if( OnHiddenAccessoryReinforceSceneDelegate != null ) {
			OnHiddenAccessoryReinforceSceneDelegate();
		}
	}

	// ソートボタン押下
	public void OnClickSortButton() {
		AccessorySortDialog.Show( OnCloseSortDialog );
	}

	// ソートウィンドウを閉じるときにソートを掛けておく
	private void OnCloseSortDialog() {
		RedrawSortButtonText();
		// The list data is re-sorted but not re-filtered here, because InitializeList is not
		// called.
		RedrawAccessoryList( null );			// NOTE: これ呼ぶとスクロールリストが上にあがってしまう
	}

	// ソートボタンのテキスト変更
	private void RedrawSortButtonText()
	{
		sortButton.SetButtonText( SGUtils.GetSortButtonLabel( null, UserFreeData.freeData.aSortData ) );
	}

	// アクティブ呼び出し
	public override void Active(){
		// Runs when the screen becomes active again, for example after the detail screen closes.
		// The parameters are redrawn from the current AddExpResult.
		InitializedForAwake = false;
		//パラメタの再描画
		RedrawParams(true);

		// 装備品状態変更の場合は、一覧を再描画する
		if( IsChangeEquiped ) {
			// The flag is cleared before the redraw, so one change triggers only one rebuild.
			IsChangeEquiped = false;
			RedrawAccessoryList( null );
		}
	}

	#region プロフィール表示
	// 共通プロフィールの表示
	private void RedrawCommonMessage( int iLevel, int iNextLevel=-1 ) {
		// 個別メッセージ作成
		string commonMessage = GetCommonMessage( iLevel, iNextLevel );
		// 個別メッセージ表示
		CommonInfoMessage.text = commonMessage;
	}
		
	// アイテム個別メッセージ作成
	private string GetCommonMessage( int iLevel, int iNextLevel=-1 ){
		string commonMsg = string.Empty;
		AccessoryMaster.ACCESSORY_DATA masterData = MyAccessoryData.masterData;

		// 体力
		if( masterData.initialLife != 0 ){
			// Stat at a level is the initial value plus the growth rate for each level above 1.
			int _life = CalcGrowthParam( masterData.initialLife, masterData.addLife, iLevel );
			// -1 means no comparison, and GetParamStr then leaves out the difference text.
			int _nextLife = ( iNextLevel == -1 ) ? -1 : CalcGrowthParam( masterData.initialLife, masterData.addLife, iNextLevel );
			string _lifeStr = GetParamStr( masterData.parameterType, _life, _nextLife );
			commonMsg += "体力:" + _lifeStr + "\n";
		}
		
		// 攻撃力
		if( masterData.initialAttack != 0 ){
			int _attack = CalcGrowthParam( masterData.initialAttack, masterData.addAttack, iLevel );
			int _nextAttack = ( iNextLevel == -1 ) ? -1 : CalcGrowthParam( masterData.initialAttack, masterData.addAttack, iNextLevel );
			string _attackStr = GetParamStr( masterData.parameterType, _attack, _nextAttack );
			commonMsg += "攻撃力:" + _attackStr + "\n";
		}
		
		// 回復力
		if( masterData.initialHealing != 0 ){
			int _healing = CalcGrowthParam( masterData.initialHealing, masterData.addHealing, iLevel );
			int _nextHealing = ( iNextLevel == -1 ) ? -1 : CalcGrowthParam( masterData.initialHealing, masterData.addHealing, iNextLevel );
			string _healingStr = GetParamStr( masterData.parameterType, _healing, _nextHealing );
			commonMsg += "回復力:" + _healingStr + "\n";
		}
		
		// 特徴
		if( masterData.feature.Length > 0 ){
			commonMsg += "\n[特徴]\n";
			for( int i=0; i<masterData.feature.Length; i++ ){
				// A feature id with no master entry is skipped, together with its separating
				// newline.
				FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId( masterData.feature[i] );
				if( featureData != null ){
					commonMsg += featureData.descript;
					if( i < masterData.feature.Length - 1 ){
						commonMsg += "\n";
					}
				}
			}
		}

		// データが無い場合は空白を返す
		return commonMsg;
	}

	// タイプボーナス表示
	private string GetTypebonusParameterMessage() {
		string commonMsg = string.Empty;
		AccessoryMaster.ACCESSORY_DATA masterData = MyAccessoryData.masterData;

		// Builds the type-bonus stat lines only when the accessory has a match type other than
		// none.
		if( masterData.matchType != (int)AccessoryMaster.MatchType.none ) {
			if( masterData.matchLife != 0 ) {
				commonMsg += "体力:" + GetParamStr( masterData.matchParameterType, masterData.matchLife ) + "\n";
			}
			if( masterData.matchAttack != 0 ) {
				commonMsg += "攻撃力:" + GetParamStr( masterData.matchParameterType, masterData.matchAttack ) + "\n";
			}
			if( masterData.matchHealing != 0 ) {
				commonMsg += "回復力:" + GetParamStr( masterData.matchParameterType, masterData.matchHealing ) + "\n";
			}
		}
		return commonMsg;
	}

	// タイプボーナス表示
	private string GetTypebonusFeatureMessage() {
		string ret = string.Empty;
		AccessoryMaster.ACCESSORY_DATA masterData = MyAccessoryData.masterData;
		// A negative matchFeature means no bonus feature, so an empty string is returned.
		if( masterData.matchFeature >= 0 ) {
			ret += "[特徴]\n";
			FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId( masterData.matchFeature );
			if( featureData != null ) {
				ret += featureData.descript;
			}
		}
		return ret;
	}

	// パラメータ表示文字列作成
	private string GetParamStr( int iParamType, int iParam, int iNextParam=-1 ) {
		string paramStr = string.Empty;
		// Value types show as "+17" and percent types as "17%". Any other type gives an empty
		// string.
		switch ( iParamType ){
		case (int)AccessoryMaster.PARAMETERTYPE.value:
			paramStr = "+" + iParam;
			if( iNextParam != -1 ) {
				paramStr += GetOffsetString( iParam, iNextParam );
			}
			break;
			
		case (int)AccessoryMaster.PARAMETERTYPE.per:
			paramStr = iParam + "%";
			if( iNextParam != -1 ) {
				paramStr += GetOffsetString( iParam, iNextParam, "%" );
			}
			break;
		}
		return paramStr;
	}

	private string GetOffsetString( int iBase, int iNext, string iOptStr = null ) {
		// For example, base 17 and next 22 give "(▲5)" in one colour, 22 to 17 gives "(▼5)" in
		// another, and equal values give nothing.
		if( iNext > iBase ) {
			return "<color=#00ffff>(▲" + (iNext - iBase) + iOptStr + ")</color>";
		}else if( iBase > iNext ) {
			return "<color=#ff0000>(▼" + (iBase - iNext) + iOptStr + ")</color>";
		}
		return string.Empty;
	}

	// public function が欲しい案件だ。注意大大注意!!
	public List<UserAccessoryData.UserAccessory> GetAccessoryDatas() {
		// Returns the live list, not a copy, so a caller that changes it changes the screen's
		// data.
		return AccessoryDatas;
	}

	public int GetBaseAccessoryId() {
		return BaseAccessory.GetAccessoryId();
	}

	public long GetBaseAccessoryInsId() {
		return BaseAccessory.GetAccessoryInsId();
	}

	// 成長アイテムでの、パラメータの計算
	private int CalcGrowthParam( int min, float add, int level ) {
		// The result is truncated by the int cast. For example, min 10, add 2.5 and level 4 give
		// 10 + 7.5 = 17.5, then 17.
		return (int)( min + add * ( level - 1 ) );
	}
	#endregion

	#region 強化
	// アイテム使用決定時に呼ばれる
	public void OnPressReinforceButton() {
		int price = GetReinforcePrice();
		// Nothing happens when coins are short. Otherwise input is blocked by the Disabler until
		// the save completes.
		if( SGUtils.GetIsEnoughPrice( 1, price, 0 ) ) {
			// 操作無効化
			Disabler.Instance.Show( false, true );

			// 大成功判定
			GreatSuccessRate = -1;
			// Each table entry gets its own random roll in order, and the first hit wins. For
			// example, with rates 0.1 then 0.3, a first roll of 0.05 picks entry 0. Otherwise a
			// new roll under 0.3 picks entry 1, and if both miss the result stays -1.
			for( int i=0; i<SystemSettings.Parameters.ACCESSORY_REINFORCE_GREATSUCCESS.Length; i++ ) {
				float rnd = UnityEngine.Random.value;
				if( rnd < SystemSettings.Parameters.ACCESSORY_REINFORCE_GREATSUCCESS[i].rate ) {
					GreatSuccessRate = i;
					break;
				}
			}

			ReinforceSaveSequence = 0;
			SumExp = GetSumReinforceExp();
			SumPlus = GetSumReinforcePlus();

			if( GreatSuccessRate > -1 ) {
				// Bonus multiplier on experience only. For example, 200 at 1.5 gives 300, and
				// fractions are truncated.
				SumExp = (int)(SumExp * SystemSettings.Parameters.ACCESSORY_REINFORCE_GREATSUCCESS[GreatSuccessRate].bonus );
			}

			// Shows the preview's before state without animation while the save steps run.
			RefreshResult( AddExpResultForSimulate, true, false );
			DoReinforce();
		}
	}

	// 保存処理
	// 
	// 0.コインを消費
	// 1.素材アクセサリーを削除
	// 2.  本体アクササリーに経験値加算
	
	// 保存処理実行
	private void DoReinforce() {
		// Each step is finished by an asynchronous callback that increments the sequence and
		// re-enters this method.
		switch( ReinforceSaveSequence ) {
		case 0:	// コイン消費
			// The materials are still in their slots at this point, so the price matches the one
			// checked in OnPressReinforceButton.
			int price = GetReinforcePrice();
			MyStatus.status.ConsumeItem( Types.ITEMTYPE_COIN, price, true, OnConsumeCoin );
			break;
		case 1:	// 素材削除
			{
				// Collects the instance ids of the filled slots only. The slots keep their data so
				// the effect can still show them.
				long[] insIds = new long[GetSelectedMaterialCount()];
				int insIdIndex = 0;
				for( int i=0; i<MaterialAccessories.Length; i++ ){
					if( MaterialAccessories[i].GetAccessoryData() != null ) {
						MaterialAccessories[i].ResetSelect( false );
						insIds[ insIdIndex++ ] = MaterialAccessories[i].GetAccessoryData().insId;
					}
				}

				// 削除
				UserAccessoryData.Instance.DeleteAccessories( insIds, false, null );
				// The flag is set on the shared user data class, so other screens can see that a
				// reinforce happened.
				UserAccessoryData.IsReinforced = true;
				// Called directly rather than from a callback of DeleteAccessories, which is given
				// null.
				OnCompleteReinforce( true );

			}			
			break;
		}
	}


	// 一覧が再描画された時に
	private void OnRedrawAccessoryListForReinforced() {
		// Runs only when the list rebuild after the gauge animation completes.
		ReinforceSaveSequence++;
		DoReinforce();
	}

	// コイン消費時のコールバック
	private void OnConsumeCoin( bool iSuccess ) {
		// Moves to the deletion step without reading iSuccess.
		ReinforceSaveSequence++;
		DoReinforce();		
	}

	// 強化完了
	private void OnCompleteReinforce( bool iSuccess ) {
		// NOTE:ここで初めて演出前の本体アクササリーに,素体アクセを吸収させている。
		UserMissionData.Instance.ReinforcedAccessory( BaseAccessory.GetAccessoryData(), true );
		// Applies the captured totals for real; the simulation flag is not passed. The mission
		// data is updated with the accessory before experience is added.
		Result result = BaseAccessory.GetAccessoryData().AddExp( SumExp, SumPlus );
		// With animation set, IsShowLevelUp is cleared so the first level-up in the gauge shows
		// the effect.
		RefreshResult( result, true, true );

		// The effect and gauge start only after the save callback, and input stays blocked until
		// then.
		UserAccessoryData.Instance.SaveAccessoryData( OnCompleteSaveAccessoryData );
	}

	// 強化アクセサリーの保存完了
	private void OnCompleteSaveAccessoryData() {
		// アイテム使用ボタン無効解除
		Disabler.Instance.Hide();

		// 戻るキー無効化しておく
		SceneManager.Instance.SetIsEnableBack( false );
		// 強化エフェクトへ
		ReinforceEffect.ShowEffect( BaseAccessory, MaterialAccessories, GreatSuccessRate + 1, OnShownEffect );

		// 強化エフェクトスキップボタン有効化
		ReinforceEffectSkipButton.gameObject.SetActive(true);

	}
	
	// エフェクトの表示が終わったらゲージアニメーション開始
	private void OnShownEffect() {
		// 戻るキー有効化しておく
		SceneManager.Instance.SetIsEnableBack( true );
		// The gauge starts only after the effect ends, unless skip is pressed, which jumps the
		// gauge to completion.
		StartAddExpAnimation();
	}
	#endregion

	/// <summary>
	/// スキップ押下時の挙動
	/// </summary>
	public void OnPressSkip()
	{
		// ゲージ演出の終了
		ExpGauge.CompleteGaugeAnimation();
		// スキップボタン無効にしておく
		ReinforceEffectSkipButton.gameObject.SetActive(false);
	}
}

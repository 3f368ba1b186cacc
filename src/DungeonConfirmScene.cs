/*
 * Confirms a selected dungeon before play: it fills the screen with the dungeon's info, booster
 * items, a deck carousel, per-difficulty backgrounds and the entry price, then runs the start
 * sequence. PreInitialize registers four pending initialization jobs with the base scene, and each
 * async callback releases one. Starting goes StartGame, an optional pending user save,
 * StartSaveBeforeGame, an optional friend-select request, then ConsumeDungeonItem, whose callbacks
 * and the booster consumption count StartGameWaitCount down to zero before switching to game mode.
 * IsStarted blocks a second start and IsConsumedItem a second cost deduction; InitializeGame and a
 * failed cost save clear both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DungeonConfirmScene : BaseScene, APIBase.IAPIBaseEventHandler
{
	[SerializeField] private Text boostItemDescription;
	[SerializeField] private GameObject leftArrow;
	[SerializeField] private GameObject rightArrow;
	[SerializeField] private InfiniteScroll infiniteScroll;
	[SerializeField] private ItemControllerLimited itemController;
	[SerializeField] private ScrollSnap scrollSnap;
	[SerializeField] private Text buttonText;
	[SerializeField] private DungeonInfoUnit dungeonInfoUnit;
	[SerializeField] private GameObject ObtainButton;
	[SerializeField] private TextureLoader DecideButtonIcon;
	[SerializeField] private ImageSwitcher HardIcon;
	[SerializeField] private ImageSwitcher[] PageMarks;
	[SerializeField] private ImageSwitcher BGImageSwicher;
	[SerializeField] private SGButton RecoverKeyButton;

	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awoken instance of this scene.
	/// </summary>
	private static DungeonConfirmScene instance_;
	/// <summary>
	/// Set once StartGame passes its checks. Active, InitializeGame, a failed cost save and a
	/// failed friend select clear it, and StartGame returns at once while it is true.
	/// </summary>
	private bool IsStarted;
	/// <summary>
	/// Number of completions still needed before entering the game; StartSaveBeforeGame sets it to
	/// 3 or 4.
	/// </summary>
	private int StartGameWaitCount;
	private bool IsConsumedItem; // ダンジョン用アイテムは二重消費防止のため
	private bool IsHardMode;

	public static DungeonConfirmScene Instance { get { return instance_; } }

	void Awake()
	{
		instance_ = this;
	}

	/// <summary>
	/// Instantiates the scene prefab from Resources by name. Automatic background loading is
	/// switched off, and PreInitialize loads the backgrounds for every difficulty itself.
	/// </summary>
	public static void Show(bool iIsDeleteAllScene = false)
	{
		string SceneName = "DungeonConfirmScene";

		GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + SceneName)) as GameObject;
		DungeonConfirmScene scene = obj.GetComponent<DungeonConfirmScene>();
		obj.GetComponent<BaseScene>().SetIsNotAutoLoadBG(true);
		obj.GetComponent<BaseScene>().BaseShow(SceneName, iIsDeleteAllScene);
	}

	//
	// ローカル関数
	//

	/// <summary>
	/// 初期化の準備の準備
	/// </summary>
	public override void PreInitialize()
	{
		NetLog.Log.d( SceneName + ".PreInitialize [" + MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId + "]");

		// Both start guards are reset each time the screen is prepared.
		this.IsStarted = false;
		this.IsConsumedItem = false;

		// 取得ポイントボーナスについての情報
		this.boostItemDescription.text = SystemSettings.Words.DEFAULT_BOOST_ITEM_DESCRIPTION;

		// 初期化待ち
		IncWaitInitializeCount(1);
		// Each IncWaitInitializeCount(1) in this method is paired with one callback that calls
		// DecWaitInitializeCount(1): booster items, the infinite scroll after WaitOneFrame, the
		// dungeon info unit, and the background sprites.
		BoosterItems.Instance.Initialize(this.OnInitializedBoosterItems);

		// スクロールの初期化に時間がかかるので遅らせる

		this.itemController.SetMax(MyStatus.status.deckDataList.Count);
		// The snap starts at the deck index stored in the user's free data, so the last chosen
		// deck is shown first.
		this.scrollSnap.Initialize(MyStatus.status.deckDataList.Count, UserFreeData.freeData.deckId);

		IncWaitInitializeCount(1);
		this.StartCoroutine(this.WaitOneFrame());

		// ダンジョン初期化
		IncWaitInitializeCount(1);
		this.dungeonInfoUnit.Initialze("Sprites/UI/UI/dungeon_confirm", MyStatus.status.DungeonManager.GetSelectedDungeonData(), this.OnInitializedDungeonInfoUnit);

		// ゲームスタートボタンの更新
		this.DrawGameButtons();

		// The item, key and shell-coin price types show the obtain button.
		if (MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_ITEM ||
			MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_DAILYDUNGEONENERGYKEY || // エナジーキー
			MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_TOWERDUNGEONENERGYKEY || // エナジーキー（塔）
			MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_EMPTYSHELL)
		{
			this.ObtainButton.SetActive(true);
		}
		else
		{
			this.ObtainButton.SetActive(false);
		}

		// 回復ボタン（エナジーキー用）
		this.RecoverKeyButton.gameObject.SetActive(MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_DAILYDUNGEONENERGYKEY || // エナジーキー
			MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_TOWERDUNGEONENERGYKEY); // エナジーキー（塔）

		// 背景更新
		IncWaitInitializeCount(1);
		DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
		string sceneType = SystemSettings.GetSceneBySceneName(this.SceneName);
		// Builds one URL per entry of the difficulty word table from the scene type, the area type
		// and the index. With three difficulties the indices are 0, 1 and 2, and OnLoadedBGs picks
		// one of them by the selected difficulty.
		string[] urls = new string[SystemSettings.Words.DIFFICULTY.Length];
		for (int i = 0; i < urls.Length; i++)
		{
			string url = URLs.GetSceneBgTextureURL(sceneType + MyStatus.status.DungeonManager.GetSelectedDungeonData().GetAreaType() + i);
			urls[i] = url;
		}
		this.BGImageSwicher.InitializeSpritesByURLs(urls, this.OnLoadedBGs);

		// 強さアイコン
		this.HardIcon.ChangeImage(MyStatus.status.DungeonManager.GetSelectedDifficulty());
	}

	/// <summary>
	/// スクロールの初期化に時間がかかるので遅らせる
	/// </summary>
	private IEnumerator WaitOneFrame()
	{
		// 毎フレームが終了するまで待つ
		yield return new WaitForEndOfFrame();

		// Runs at the end of the first frame. The item count is set before Initialize, and
		// Initialize's callback releases the scroll's wait.
		this.infiniteScroll.SetItemCount(MyStatus.status.deckDataList.Count);
		this.infiniteScroll.Initialize(this.OnInitialized);
	}

	/// <summary>
	/// 初期化の準備完了
	/// </summary>
	public override void OnPreInitialized()
	{
		// シナリオ
		Scenario.Instance.PlayScenario("DungeonConfirm");
		// The challenge scenario plays only for challenge dungeons whose area type is "normal",
		// after the general DungeonConfirm scenario.
		if (MyStatus.status.DungeonManager.GetSelectedDungeonData().challenge && // チャレンジダンジョン
			MyStatus.status.DungeonManager.GetSelectedDungeonData().GetAreaType() == "normal") // NORMALダンジョン
		{
			// チャレンジダンジョンのシナリオ
			Scenario.Instance.PlayScenario("ChallengeDungeon");
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize()
	{
		// Highlights the page mark for the deck the snap currently shows.
		this.RedrawPageMarks();
	}

	private void OnLoadedBGs()
	{
		DecWaitInitializeCount(1);

		int index = MyStatus.status.DungeonManager.GetSelectedDifficulty();
		// The sprite index is the selected difficulty, so each difficulty shows its own
		// background.
		this.BGImageSwicher.ChangeImage(index);
	}

	private void OnInitialized()
	{
		DecWaitInitializeCount(1);
	}

	private void OnInitializedDungeonInfoUnit()
	{
		DecWaitInitializeCount(1);
	}

	private void OnInitializedBoosterItems()
	{
		DecWaitInitializeCount(1);
	}

	/// <summary>
	/// ダンジョンボタンの文字の色を更新
	/// </summary>
	public void UpdatePriceColor()
	{
		DungeonData.DUNGEON_DATA data = MyStatus.status.DungeonManager.GetSelectedDungeonData();

		int type = data.priceType;
		int id = data.priceItemId; // エナジーキーを引張る用のＩＤ
		int price = data.price;

		// Only the tower energy key has a fallback. When the player lacks keys and the area's
		// challenge reward has a positive ENERGY, the button shows that energy cost instead. For
		// example, a key price of 1 with no keys held and ENERGY 10 shows an energy price of 10
		// with the energy icon.
		bool isEnough = SGUtils.GetIsEnoughPrice(type, price, id, 0);
		if (!isEnough && type == Types.ITEMTYPE_TOWERDUNGEONENERGYKEY) // エナジーキー（塔）ならば、回復の薬許可
		{
			SystemSettings.CHALLENGE_AREA_REWARD challengeArea = SystemSettings.GetChallengeAreaRewardData(data.areaId);
			if (challengeArea != null && challengeArea.ENERGY > 0)
			{
				type = Types.ITEMTYPE_ENERGY;
				id = 0;
				price = challengeArea.ENERGY;
			}
		}

		SGUtils.LoadPriceSmallIcon(this.DecideButtonIcon, type, null, id);
		// Icon and label are both built from the same, possibly substituted, type, price and id.
		this.buttonText.text = SGUtils.GetPriceString(type, price, id, true, 999, 0);
	}

	private void DrawGameButtons()
	{
		this.UpdatePriceColor();
	}

	/// <summary>
	/// ダンジョンボタンを押したとき
	/// </summary>
	public void OnClickGameStartButton()
	{
		NetLog.Log.d("DungeonConfirmScene.OnClickGameStartButton", this.IsStarted, PlayerPrefs.GetInt(PlayerPrefsKey.HIDE_OVERRANKWARNING, 0), MyStatus.status.DungeonManager.GetSelectedDungeonData().GuideOfUserRank, MyStatus.status.userRank);

		//アクセサリボックスがいっぱいになったらダンジョン参加を不可にする。
		if (UserAccessoryData.Instance.GetIsMaxAccessoryBox())
		{
			string message = "アクセサリーボックスがいっぱいで\n" +
				             "クエストに出発出来ません。\n" +
							 "アクセサリーを強化または売却して数を減らすか\n" +
							 "アクセサリーボックスを拡張する必要があります。\n" +
			                 "\n" +
			                 "所持数[<color=#ff0000>" + UserAccessoryData.Instance.GetHaveCountString() + "</color>]";
			AccessoryFullQueryDialog.Show(message, null, true);
			return;
		}

		// 消費アイテム処理（ゲーム開始用なので設定画面からでは無視する。）
		DungeonData.DUNGEON_DATA data = MyStatus.status.DungeonManager.GetSelectedDungeonData();

		int type = data.priceType;
		int id = data.priceItemId;
		int price = data.price;

		// Uses the same fallback as UpdatePriceColor, but here isEnough is recomputed against
		// energy. This lets a tower dungeon start on energy when the keys run out.
		bool isEnough = SGUtils.GetIsEnoughPrice(type, price, id, 0);
		if (!isEnough && MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_TOWERDUNGEONENERGYKEY) // エナジーキー（塔）
		{
			SystemSettings.CHALLENGE_AREA_REWARD challengeArea = SystemSettings.GetChallengeAreaRewardData(data.areaId);
			if (challengeArea != null && challengeArea.ENERGY > 0)
			{
				type = Types.ITEMTYPE_ENERGY;
				id = 0;
				price = challengeArea.ENERGY;
				isEnough = SGUtils.GetIsEnoughPrice(type, price, 0, 0);
			}
		}

		if (isEnough)
		{
			IsHardMode = false;

			// オーバーレベルワーニングのチェック
			if (PlayerPrefs.GetInt(PlayerPrefsKey.HIDE_OVERRANKWARNING, 0) <= 0 &&
				MyStatus.status.DungeonManager.GetSelectedDungeonData().GuideOfUserRank > MyStatus.status.userRank)
			{
				OverRankWarningDialog.ShowOverRankWariningDialog(false, this.OnCloseOverRankWarningDialog, true, true, false, true, false);
			}
			else
			{
				StartGame();
			}
		}
		else
		{
			// When neither cost can be paid, the purchase dialog opens for the cost finally
			// chosen, keys or energy.
			ItemPurchaseConfirmDialog.Show(type, id, price, 0, null);
		}
	}

	/// <summary>
	/// アクセサリボックスの制限数拡張を表示
	/// </summary>
	private void OnCloseAccessoryCountExtensionDialog(bool iPositive)
	{
		if (!iPositive)
		{
			return;
		}

		// Only a positive answer opens the box extension dialog, and that dialog's close callback
		// does nothing.
		AccessoryBoxExtensionDialog.Show(this.OnCloseAccessoryBoxExtensionDialog);
	}

	private void OnCloseAccessoryBoxExtensionDialog()
	{
	}

	/// <summary>
	/// ブーストアイテムの説明を変更
	/// </summary>
	public void SetBoosterItemDescription(string iDescription)
	{
		this.boostItemDescription.text = iDescription;
	}

	/// <summary>
	/// オーバーランクダイアログを閉じるとき
	/// </summary>
	private void OnCloseOverRankWarningDialog(bool iPositive)
	{
		if (iPositive)
		{
			this.StartGame();
		}
	}

	/// <summary>
	/// エリア毎のRP加算増加率
	/// </summary>
	private float GetRPBoostRate()
	{
		// Starts at 1. It is multiplied by the active RP booster rate only for EP-ranking event
		// areas with time left, and the shimobe bonus applies only when that already raised the
		// rate. For example, a booster of 1.5 and a shimobe sum of 1.2 give 1.8. With no active
		// booster the result stays 1 and the shimobe sum is ignored.
		float rate = 1f;
		if (DungeonData.GetEventType(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, true) == DungeonData.EVENTTYPE_EPRANKING)
		{
			DungeonManager.CURRENT_RPBOOSTER currentBoost = MyStatus.status.DungeonManager.GetCurrentRPBoost();
			if (currentBoost.LeftTime > 0)
			{
				rate *= currentBoost.RPBooster.RATE;
			}
		}

		if (rate > 1f)
		{
			float shimobeRate = ShimobeManager.Instance.GetSumEPBoostUpUpValue(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
			rate *= shimobeRate;
		}

		return rate;
	}

	/// <summary>
	/// ダンジョンを開始
	/// </summary>
	private void StartGame()
	{
		NetLog.Log.d("DungeonConfirmScene.StartGame Difficulty:", MyStatus.status.DungeonManager.GetSelectedDifficulty());

		// 二重起動防止
		if (this.IsStarted)
		{
			return;
		}

		// The rate is stored before the checks below, so it is set even when one of them aborts
		// the start.
		MyStatus.status.DungeonManager.SetRPBoost(this.GetRPBoostRate());

		//shimobe残数チェック
		if (SGUtils.GetUseableShimobeCount() == 0)
		{
			MessageReceiveDialog.Show(SystemSettings.Words.NOEXIST_USEABLESHIMOBE);
			return;
		}

		// 期間限定
		if(MyStatus.status.DungeonManager.GetSelectedDungeonData().startDate != 0)
		{
			long lastTime = MyStatus.status.DungeonManager.GetSelectedDungeonData().endDate - APIBase.GetEpochMills()/1000;
			if( lastTime <= 0){
				MessageReceiveDialog.Show(SystemSettings.Words.END_DUNGEON1);
				return ;
			}
		}

		// ダンジョンが再生可能か
		int isPlayableDungeon = DungeonData.GetIsPlayableDungeonWithTimeLimit(MyStatus.status.DungeonManager.GetSelectedDungeonData());
		// Any result other than NONE aborts the start; only DUNGEON_LEVEL and COMING_SOON show a
		// message.
		if (isPlayableDungeon != (int)DungeonData.MESSAGE.NONE)
		{
			if (isPlayableDungeon == (int)DungeonData.MESSAGE.DUNGEON_LEVEL)
			{
				MessageReceiveDialog.Show(SystemSettings.Words.END_DUNGEON2);
				return;
			}
			
			if (isPlayableDungeon == (int)DungeonData.MESSAGE.COMING_SOON)
			{
				MessageReceiveDialog.Show(SystemSettings.Words.END_DUNGEON3);
				return;
			}
			return;
		}

		// 画面遷移開始
		Disabler.Instance.Show(false, true);
		// From here the guard is set; a failed friend select or a failed cost save clears it
		// again.
		this.IsStarted = true;

		// ダンジョン選択を保存しておく
		MyStatus.status.UpdateFreeData();

		// 解析
		IGAWorks.Retention("dungeon_" + MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId.ToString() + "_" + MyStatus.status.DungeonManager.GetSelectedDifficulty());
		FabricManager.Retention("dungeon", new Dictionary<string, object>(){
			{"id", MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId.ToString() + "_" + MyStatus.status.DungeonManager.GetSelectedDifficulty()},
		});

		// ！ダンジョンのパーティーで選択しているフレンドのポイントを増加
		// 注.所持ポイントで表示しているので、フレンドを先に設定。ブーストアイテムでポイントを消費するため、増加はその後を行う
		if (MyStatus.status.DungeonManager.SelectedSupporter != null)
		{
			Reward reward = new Reward();
			reward.type = 11; // フレンドポイント
			reward.value = MyStatus.status.DungeonManager.SelectedSupporter.friendPoint;
			MyStatus.status.AddItem(reward);
		}

		// 解析
		if (BoosterItems.Instance.SelectedItemIds.Count > 0)
		{
			// Selected booster ids are joined with ':' for the analytics key; for example, ids 3
			// and 7 give "3:7".
			string itemIds = "";
			for (int i = 0; i < BoosterItems.Instance.SelectedItemIds.Count; i++)
			{
				itemIds += BoosterItems.Instance.SelectedItemIds[i].ToString();
				if (i != BoosterItems.Instance.SelectedItemIds.Count - 1)
				{
					itemIds += ":";
				}
			}

			// 解析
			IGAWorks.Retention("useboostitem_" + itemIds + "_" + MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId + "_" + MyStatus.status.DungeonManager.GetSelectedDifficulty());
			FabricManager.Retention("useboostitem", new Dictionary<string, object>(){
				{"id", itemIds},
				{"dungeon", MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId.ToString() + "_" + MyStatus.status.DungeonManager.GetSelectedDifficulty()},
			});
		}

		// Pending user saves are flushed first; OnFreeDataSave continues with StartSaveBeforeGame
		// only if that save succeeds.
		if (APIUserSave.saveQueue.Count > 0)
		{
			APIUserSave.Exec("DungeonConfirm.StartGame", null, this.OnFreeDataSave);
		}
		else
		{
			this.StartSaveBeforeGame();
		}
	}

	/// <summary>
	/// データ保存を開始
	/// </summary>
	private void StartSaveBeforeGame()
	{
		Disabler.Instance.Show(false, true);

		// ！ダンジョンのパーティーで選択しているフレンドを通信で設定する（自分のフレンド・フレンド申請でいないかに、IDが所属していれば）
		if (MyStatus.status.DungeonManager.SelectedSupporter != null)
		{
			// The count equals the expected DecStartGameWaitCount calls: friend-select success,
			// consumption effect, cost save and the booster step. Without a supporter the
			// friend-select step is skipped, so the count is 3.
			this.StartGameWaitCount = 4;
			APIFriendSelect.Exec(this, MyStatus.status.DungeonManager.SelectedSupporter.uid);
		}
		else
		{
			this.StartGameWaitCount = 3;
			this.ConsumeDungeonItem();
		}
	}

	/// <summary>
	/// ダンジョンに入るために必要なアイテムを消費
	/// </summary>
	private void ConsumeDungeonItem()
	{
		// Returns without deducting when the entry cost was already taken in this start attempt.
		if (this.IsConsumedItem)
		{
			return;
		}

		// Set before the booster ids are handed to GameManager; OnSaveCompelete reads them back
		// from GameManager.
		this.IsConsumedItem = true;

		// ！消費前に選択ブーストアイテムを覚えておく
		GameManager.Instance.SetSelectedBoostItemIds(BoosterItems.Instance.SelectedItemIds);

		NetLog.Log.d("DungeonConfirmScene.StartGame -> ConsumeItemA...", MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType, MyStatus.status.DungeonManager.GetSelectedDungeonData().price);

		// アイテム変化書く
		DungeonData.DUNGEON_DATA data = MyStatus.status.DungeonManager.GetSelectedDungeonData();

		int type = data.priceType;
		int id = data.priceItemId;
		int price = data.price;

		// Applies the same tower-key-to-energy substitution as UpdatePriceColor, so the deducted
		// cost matches the one on the button.
		bool isEnough = SGUtils.GetIsEnoughPrice(type, price, id, 0);
		if (!isEnough && type == Types.ITEMTYPE_TOWERDUNGEONENERGYKEY) // エナジーキー（塔）ならば、回復の薬許可
		{
			SystemSettings.CHALLENGE_AREA_REWARD challengeArea = SystemSettings.GetChallengeAreaRewardData(data.areaId);
			if (challengeArea != null && challengeArea.ENERGY > 0)
			{
				type = Types.ITEMTYPE_ENERGY;
				id = 0;
				price = challengeArea.ENERGY;
			}
		}

		// ダンジョンのコストを減算
		bool isUsed = MyStatus.status.ConsumeItem(type, price, false, this.OnSaveCompelete, id, true, this.OnPlayedConsumeEffect);
		// When ConsumeItem reports that nothing was used, only the input blocker is lifted here.
		if (!isUsed)
		{
			Disabler.Instance.Hide();
		}
	}

	/// <summary>
	/// ゲーム開始前に合図の音声を鳴らす
	/// </summary>
	private void OnWaitedStartGameForVoice(TimerController.TIMER iTimer)
	{
		SoundManager.Instance.PlayTopCharacterVoice("voice-go");
	}

	private void OnFreeDataSave(bool iSuccess)
	{
		// The blocker is hidden either way; on success StartSaveBeforeGame shows it again.
		Disabler.Instance.Hide();
		if (iSuccess)
		{
			this.StartSaveBeforeGame();
		}
	}

	private void OnPlayedConsumeEffect()
	{
		// Releases one of the expected completions and plays the go voice as the consumption
		// effect ends.
		this.DecStartGameWaitCount(10);
		SoundManager.Instance.PlayTopCharacterVoice("voice-go");
	}

	private void OnSaveCompelete(bool iSuccess)
	{
		NetLog.Log.d("DungeonConfirmScene.OnSaveComplete...", iSuccess);

		// Counts the cost save whether it succeeded or not.
		this.DecStartGameWaitCount(20);

		// Redraws the button so it reflects the balance after the deduction.
		this.UpdatePriceColor();

		// アイテム減らす
		if (iSuccess)
		{
			if (GameManager.Instance.SelectedBoostItemIds.Count > 0)
			{
				for (int i = 0; i < GameManager.Instance.SelectedBoostItemIds.Count; i++)
				{
					// Only the last booster consumption passes a callback, so all boosters
					// together release exactly one wait. For example, with three boosters the
					// first two pass null and the third calls OnSavedUseBoostItems.
					bool isNotWaitSaveComplete = (i == GameManager.Instance.SelectedBoostItemIds.Count - 1);

					if (isNotWaitSaveComplete)
					{
						// 消費アイテム処理（ゲーム開始用なので設定画面からでは無視する。）
						NetLog.Log.d("DungeonConfirmScene.OnSaveCompelete -> ConsumeBoostItemA");
						MyStatus.status.ConsumeItem(Types.ITEMTYPE_ITEM, 1, false, this.OnSavedUseBoostItems, GameManager.Instance.SelectedBoostItemIds[i], false);
					}
					else
					{
						NetLog.Log.d("DungeonConfirmScene.OnSaveCompelete -> ConsumeBoostItemB");
						MyStatus.status.ConsumeItem(Types.ITEMTYPE_ITEM, 1, false, null, GameManager.Instance.SelectedBoostItemIds[i], false);
					}
				}
			}
			else
			{
				// With no boosters the booster step is released here directly, so the total still
				// matches the count set in StartSaveBeforeGame.
				this.DecStartGameWaitCount(30);
			}
		}
		else
		{
			// A failed cost save clears both guards, so pressing start runs the sequence again.
			this.IsStarted = false;
			this.IsConsumedItem = false;
		}
	}

	/// <summary>
	/// iDebugId only tags the log line. When the count reaches zero, the blocker is lifted and main
	/// mode 1 is loaded, continuing in OnSwitchedGameScreen.
	/// </summary>
	private void DecStartGameWaitCount(int iDebugId)
	{
		this.StartGameWaitCount--;
		NetLog.Log.d("DungeonConfirmScene.DecStartGameWaitCount[", iDebugId, "]", this.StartGameWaitCount);
		if (this.StartGameWaitCount == 0)
		{
			Disabler.Instance.Hide();

			// ゲームに移動
			Loader.Instance.SwitchMainMode(1, true, this.OnSwitchedGameScreen);
		}
	}

	private void OnSavedUseBoostItems(bool iSuccess)
	{
		// アイテム消費
		this.DecStartGameWaitCount(31);
	}

	private void OnSwitchedGameScreen()
	{
		Disabler.Instance.Hide();

		// ダンジョンに入る直前にシナリオ再生
		bool rc = Scenario.Instance.PlayScenario("GameStart", this.OnPlayedDungeonScenario);
		// A false return means the GameStart scenario did not play, so the game is initialized at
		// once instead of waiting for OnPlayedDungeonScenario.
		if (!rc)
		{
			this.InitializeGame();
		}
	}

	private void OnPlayedDungeonScenario()
	{
		this.InitializeGame();
	}

	//----------------

	/// <summary>
	/// ゲームを初期化
	/// </summary>
	private void InitializeGame()
	{
		DialogManager.Instance.Clear();
		GameManager.Instance.StartGameManager();

		// The guards are cleared after the game manager starts, so this scene can start another
		// run later.
		this.IsStarted = false;
		this.IsConsumedItem = false;
	}

	public void ReloadBuyedItem(int iItemId)
	{
		BoosterItems.Instance.Reload(iItemId);
	}

	public override void BroadCast()
	{
		this.UpdatePriceColor();
	}

	public override void Active()
	{
		// Returning to this scene re-enables starting and redraws the price.
		this.IsStarted = false;

		this.UpdatePriceColor();

		// デッキを更新
		for (int i = 0; i < infiniteScroll.m_itemList.Count; i++)
		{
			// Each existing list item is re-initialized from the deck at its own stored index
			// rather than its list position, so recycled items show their own deck.
			DeckUnit unit = infiniteScroll.m_itemList[i].GetComponent<DeckUnit>();
			int index = unit.index;
			infiniteScroll.m_itemList[i].GetComponent<DeckUnit>().Initialize(MyStatus.status.deckDataList[index].name, MyStatus.status.deckDataList[index], MyStatus.status.deckDataList[index].charList);
		}

		this.scrollSnap.Initialize(MyStatus.status.deckDataList.Count, UserFreeData.freeData.deckId);
	}

	public override void OnHidden()
	{
		MyStatus.status.UpdateFreeData();

		// The save is sent only when the queue is non-empty, and the blocker stays up until
		// SaveComplete.
		if (APIUserSave.saveQueue.Count > 0)
		{
			Disabler.Instance.Show(false, true);
			APIUserSave.Exec("DungeonConfirmScene.OnHidden", null, this.SaveComplete);
		}
	}

	private void SaveComplete(bool iSuccess)
	{
		Disabler.Instance.Hide();
	}

	/// <summary>
	/// 左矢印・右矢印を表示するか
	/// </summary>
	public void OnSnapComplete(Vector2 pos)
	{
		// Both arrows are shown first, then one is hidden at an end: index 0 hides the left arrow,
		// and the last deck index hides the right one.
		this.leftArrow.SetActive(true);
		this.rightArrow.SetActive(true);

		// Update writes the same value every frame it differs.
		UserFreeData.freeData.deckId = this.scrollSnap.hIndex;

		if (UserFreeData.freeData.deckId == 0)
		{
			this.leftArrow.SetActive(false);
		}
		else if (UserFreeData.freeData.deckId == MyStatus.status.deckDataList.Count - 1)
		{
			this.rightArrow.SetActive(false);
		}
	}

	/// <summary>
	/// 詳細情報画面を開く
	/// </summary>
	public void OnClickItemInfo()
	{
		int priceType = MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType;
		int itemID = MyStatus.status.DungeonManager.GetSelectedDungeonData().priceItemId;

		ItemInfoUnit.ShowItemInfo(priceType, itemID, false, new Vector3(0, -400, 0), true, true);
	}

	void Update()
	{
		// Polls the snap each frame so the page marks follow drags as well as arrow presses.
		if (UserFreeData.freeData.deckId != this.scrollSnap.hIndex) // デッキ番号が変わったら、ページマークも再描画
		{
			UserFreeData.freeData.deckId = this.scrollSnap.hIndex;

			this.RedrawPageMarks();
		}
	}

	private void RedrawPageMarks()
	{
		for (int i = 0; i < this.PageMarks.Length; i++)
		{
			// The mark at the current page uses image 1 and every other mark uses image 0.
			int imageIndex = (this.scrollSnap.hIndex != i) ? 0 : 1;
			this.PageMarks[i].ChangeImage(imageIndex);
		}
	}

	public override void OnPressBack()
	{
		MyStatus.status.UpdateFreeData();
		Disabler.Instance.Show(false, true);
		// Going back waits for this save: APIEventHandler calls base.OnPressBack only when the
		// APIUserSave succeeds, so a failed save leaves the screen open.
		APIUserSave.Exec("Loader.APIEventHandler(DungeonConfirmScene)", this, null);
	}

	/// <summary>
	/// The sender type decides the branch: a finished user save goes back to the previous screen,
	/// and a finished friend select continues the start sequence. Failures lift the blocker, and a
	/// failed friend select also clears the start guard.
	/// </summary>
	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		Disabler.Instance.Hide();

		if (iSuccess)
		{
			// メソッドの呼ばれ方をみて、前の画面からでも戻るか、ダンジョン内容で進むかを分けられる

			// 結果用の通信後に呼ばれてる。保存成功で、前の画面へ戻る。
			if (iSender is APIUserSave)
			{
				base.OnPressBack();
				return;
			}

			// フレンド申請用じゃないと進まない
			if (iSender is APIFriendSelect)
			{
				// Shown again because the first line of this method hid it while the start
				// sequence is still running.
				Disabler.Instance.Show(false, true);
				// Releases the friend-select wait from the count of 4, then the entry cost is
				// consumed.
				this.DecStartGameWaitCount(901);
				this.ConsumeDungeonItem();
				return;
			}
		}
		else if (iSender is APIFriendSelect)
		{
			// Only IsStarted is reset, because no cost has been consumed at this point.
			this.IsStarted = false;
		}
	}

	public void OnPressRecoverEnergyKeyButton()
	{
		// Opens the recover dialog for the key type that matches the dungeon's price; any other
		// price type does nothing.
		if (MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_DAILYDUNGEONENERGYKEY)
		{
			RecoverEnergyKeyDialog.Show(UserFreeData.EnergyKeyType.Daily, this.OnCloseRecoverEnergyKeyDialog);
		}
		else if (MyStatus.status.DungeonManager.GetSelectedDungeonData().priceType == Types.ITEMTYPE_TOWERDUNGEONENERGYKEY)
		{
			RecoverEnergyKeyDialog.Show(UserFreeData.EnergyKeyType.Tower, this.OnCloseRecoverEnergyKeyDialog);
		}
	}

	private void OnCloseRecoverEnergyKeyDialog()
	{
		this.UpdatePriceColor();
	}

	public void OnPressDeckLeft()
	{
		// Moves the snap one page; Update then picks up the new index and redraws the page marks.
		this.scrollSnap.MovePageH(-1);
	}

	public void OnPressDeckRight()
	{
		this.scrollSnap.MovePageH(+1);
	}
}

/*
 * Shows one shimobe's detail screen: evolution images, level and experience gauge, stats, SP and
 * feature texts, accessory slots and action buttons, with the actions enabled only for the
 * player's own shimobe. Show stores the data, the show type and a hidden callback. PreInitialize
 * then draws the fixed parts and calls RedrawParams and RedrawAccessoryUnits, and Active calls the
 * same pair again. Each image load and accessory unit takes a wait before it starts and releases
 * it in its callback. InitializedForAwake selects whether the initialize counter or the Active
 * counter is used.
 */
using System;
using UnityEngine;

/// <summary>
/// シモベ詳細画面クラス
/// </summary>
public class ShimobeDetailScene : BaseScene
{
	public static ShimobeDetailScene Instance;											// ShimobeDetailSceneクラスのインスタンス

	public delegate void OnHiddenShimboeDetailScene();
	public enum ShowType
	{
		MyShimobe,
		PickupShimobe,
	}

	[SerializeField]
	Camera CameraForParticle;
	[SerializeField]
	UnityEngine.UI.Text ShimobeName;													// シモベの名前テキスト
	[SerializeField]
	TextureLoader AttachShimobe;														// シモベの画像
	[SerializeField]
	ImageSwitcher ShimobeNameBase;
	[SerializeField]
	ImageSwitcher TypeIcon;
	[SerializeField]
	private InvalidSickShields MyInvalidSickShields;
	[SerializeField]
	private RareStarsUnit RareStarsUnit;												// レアリティ表示部分
	[SerializeField]
	TextureLoader[] RebirthImages;														// 進化後シモベの画像
	[SerializeField]
	GameObject[] RebirthArrows;
	[SerializeField]
	GameObject[] RebirthFrames;															// 進化後シモベの画像枠
	[SerializeField]
	UnityEngine.UI.Text GPointText;														// 初期化ＧＰテキスト
	[SerializeField]
	UnityEngine.UI.Text SpText;															// SPテキスト
	[SerializeField]
	UnityEngine.UI.Text FeatureText;													// 特性テキスト
	[SerializeField]
	UnityEngine.UI.Text LevelText;														// レベルテキスト
	[SerializeField]
	UnityEngine.UI.Text StatusHpText;													// ステータスＨＰテキスト
	[SerializeField]
	UnityEngine.UI.Text StatusAttackText;												// ステータス攻撃テキスト
	[SerializeField]
	UnityEngine.UI.Text StatusHealingText;												// ステータス回復テキスト
	[SerializeField]
	UnityEngine.UI.Text StatusHpPlusText;												// ステータス＋ＨＰテキスト
	[SerializeField]
	UnityEngine.UI.Text StatusAttackPlusText;											// ステータス＋攻撃テキスト
	[SerializeField]
	UnityEngine.UI.Text StatusHealingPlusText;											// ステータス＋回復テキスト
	[SerializeField]
	NumberGauge ExpGauge;																// 経験値ゲージ
	[SerializeField]
	GameObject OooButton;																// Oooボタン
	[SerializeField]
	GameObject MaxLevel;																// 限界突破級情報表示
	[SerializeField]
	SGButtonEx TrainingButton;															// レベルアップボタン
	[SerializeField]
	SGButtonEx AccessoryButton;															// 装備変更ボタン
	[SerializeField]
	SGButtonEx UseExpStoneButton;
	[SerializeField]
	SGButtonEx UsePlusButton;
	[SerializeField]
	SGButtonEx LimitBreakButton;		
	[SerializeField]
	AccessoryUnit[] AccessoryUnits;


	private ShimobeData MyShimobeData;									// シモベデータ
	private ShowType MyShowType;
	private OnHiddenShimboeDetailScene OnHiddenShimobeDetailSceneDelegate;
	private ShimobeMaster.ShimobeMasterData MasterData;			// シモベマスタデータ
	/// <summary>
	/// True during the setup from PreInitialize and false after Active. OnLoaded and
	/// OnInitializedAccessoryUnit read it when a load finishes, so it must still hold the value it
	/// had when the matching wait was taken.
	/// </summary>
	private bool InitializedForAwake;

	/// <summary>
	/// Awake
	/// </summary>
	public void Awake ()
	{
		ShimobeDetailScene.Instance = this;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Initialize()
	{
	}

	/// <summary>
	/// 表示
	/// </summary>
	/// <param name="iShimobeData">表示するシモベデータ</param>
	public static void Show(ShimobeData iShimobeData, OnHiddenShimboeDetailScene iOnHiddenShimobeDetailScene = null, ShowType iShowType = ShowType.MyShimobe, bool iIsDeleteAllScene = false)
	{
        string sceneName = "ShimobeDetailScene";
        var duplicatedScene = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
		var script = duplicatedScene.GetComponent<ShimobeDetailScene>();
		// PreInitialize and RedrawParams read the data and show type, and OnHidden reads the
		// callback.
		script.MyShimobeData = iShimobeData;
		script.MyShowType = iShowType;
		script.OnHiddenShimobeDetailSceneDelegate = iOnHiddenShimobeDetailScene;
		duplicatedScene.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	/// <summary>
	/// 起動準備
	/// </summary>
	public override void PreInitialize()
	{
		NetLog.Log.d(new object[]{SceneName + ".PreInitialize"});

		MasterData = ShimobeMaster.GetShimobeDataById ((int)MyShimobeData.shimobeId);
		// When the master entry comes back with shimobeId 0, setup stops here before any wait is
		// taken, so nothing is drawn.
		if(MasterData.shimobeId == 0)
		{
			return;
		}

		// One wait per evolution stage, released by OnLoaded as each small image arrives.
		IncWaitInitializeCount(MasterData.rebirth.Length);

		ShimobeNameBase.ChangeImage(MyShimobeData.ShimobeType);
		TypeIcon.ChangeImage(MyShimobeData.ShimobeType);
		// シモベ画像の設定ここから
		for (int i = 0; i < MasterData.rebirth.Length; i++)
		{
			RebirthImages[i].gameObject.SetActive(true);
			string resourceName = ShimobeMaster.GetShimobeResourceName((int)MyShimobeData.shimobeId, i);
			RebirthImages[i].LoadImage(URLs.GetShimobeTextureURL(resourceName, URLs.TEXTURE_SIZE.small), OnLoaded);
			if (i != 0)
			{
				RebirthArrows[i - 1].SetActive(true);
			}
		}
		// Hides the slots beyond the master's stages. With 3 stages and 4 image slots, images 0 to
		// 2 and arrows 0 and 1 are shown, while image 3 and arrow 2 are hidden. Arrow i - 1 sits
		// before image i, so RebirthArrows needs at least RebirthImages.Length - 1 entries and the
		// stage count must be at least 1.
		for (int i = MasterData.rebirth.Length; i < RebirthImages.Length; i++)
		{
			RebirthImages[i].gameObject.SetActive(false);
			RebirthArrows[i - 1].SetActive(false);
		}
		// シモベ画像の設定ここまで

		OooButton.SetActive(ShimobeMaster.GetIsExistOoo((int)MyShimobeData.shimobeId));

		// ＧＰの設定ここから
		GPointText.text = "0";
		// ＧＰの設定ここまで

		MyInvalidSickShields.InitializeShields(true, MasterData.invalidSicks);

		// ボタンの表示設定ここから
		TrainingButton.SetEnabled(MyShowType == ShowType.MyShimobe);
		// RedrawParams sets the experience stone and plus buttons again for the player's own
		// shimobe, based on max level and max plus.
		UseExpStoneButton.SetEnabled(MyShowType == ShowType.MyShimobe);
		UsePlusButton.SetEnabled(MyShowType == ShowType.MyShimobe);
		AccessoryButton.SetEnabled(MyShowType == ShowType.MyShimobe);
		LimitBreakButton.SetEnabled(MyShowType == ShowType.MyShimobe);
		// ボタンの表示設定ここまで

		// パラメータ表示設定
		IncWaitInitializeCount(1);	// RedrawParams内で増やすとRedrawParamsとRedrawAccessoryUnitsのどちらが早く終わっても閉じてしまうため
		// Set before both redraws so their loads take and release waits on the initialize counter.
		// With 3 stages and 4 accessory units, the total is 3 + 1 + 4 = 8 waits.
		InitializedForAwake = true;
		RedrawParams();

		RedrawAccessoryUnits();
	}

	private void RedrawAccessoryUnits()
	{
		// アクセサリの表示
		for (int i = 0; i < AccessoryUnits.Length; i++)
		{
			if (InitializedForAwake == true)
			{
				IncWaitInitializeCount(1);
			}
			else
			{
				IncWaitInitializeCountForActive(1);
			}
			// Slot i is equip position i. The instance id stored for this shimobe at that position
			// is resolved to the user's accessory and handed to unit i, whose callback releases
			// the wait taken just above.
			long accessoryInstanceId = MyStatus.status.GetAccessoryInstanceIdByShimobeIdAndPosIndex((int)MyShimobeData.shimobeId, i);
			UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(accessoryInstanceId);
			AccessoryUnits[i].InitializeForEquipShimobe(i, userAccessory, MyShimobeData, null, null, OnInitializedAccessoryUnit);
		}
	}

	private void OnInitializedAccessoryUnit()
	{
		if (InitializedForAwake == true)
		{
			DecWaitInitializeCount(1);
		}
		else
		{
			DecWaitInitializeCountForActive(1);
		}
	}

	/// <summary>
	/// Lets the caller of Show react when the screen is hidden; without a callback nothing happens.
	/// </summary>
	public override void OnHidden()
	{
		if (OnHiddenShimobeDetailSceneDelegate != null)
		{
			OnHiddenShimobeDetailSceneDelegate();
		}
	}

	/// <summary>
	/// 画像ロード後コールバック
	/// </summary>
	/// <remarks>
	/// 待ち解除条件処理
	/// </remarks>
	/// <param name="sucess">成功フラグ</param>
	/// <param name="obj">オブジェクト</param>
	private void OnLoaded(bool success, UnityEngine.Object obj)
	{
		// Shared by the evolution images and the large image. Success is not read, so a failed
		// load still releases its wait.
		if (InitializedForAwake == true)
		{
			DecWaitInitializeCount(1);
		}
		else
		{
			DecWaitInitializeCountForActive(1);
		}
	}

	public void OnClickOooButton()
    {
        OooInfoDialog.Show((int)MyShimobeData.shimobeId, null, true, false, false);
    }

	public override void Active()
	{
		CameraForParticle.enabled = false;
		CameraForParticle.enabled = true;

		// パラメータ表示設定
		IncWaitInitializeCountForActive(1);
		InitializedForAwake = false;
		RedrawParams();

		RedrawAccessoryUnits();
	}

	private void RedrawParams()
	{
		MyShimobeData.Init((int)MyShimobeData.shimobeId);

		// シモベ画像の設定ここから
		string resourceName;
		// The large image follows the current evolution count, and OnLoaded releases the wait
		// PreInitialize or Active took for it.
		resourceName = MyShimobeData.GetResourceNameByDappiCount(MyShimobeData.DappiCount);
		AttachShimobe.LoadImage(URLs.GetShimobeTextureURL(resourceName, URLs.TEXTURE_SIZE.large), OnLoaded);
		// シモベ画像の設定ここまで

		// 名前表示ここから
		ShimobeName.text = MyShimobeData.Name + " " + MyShimobeData.PlusStr;
		// 名前表示ここまで

		// レアリティ表示ここから
		RareStarsUnit.Initialize(MyShimobeData.Rarity, MyShimobeData.DappiCount);
		// レアリティ表示ここまで

		ShimobeMaster.Rebirth rebirth = MasterData.rebirth[MyShimobeData.DappiCount];

		// SPの設定ここから
		SpMaster.SP_DATA spData = SpMaster.GetSpDataBySpId(MyShimobeData.SpId);
		// SP text is written only for a positive SpId that is found in the master; otherwise the
		// previous text stays. Literal backslash-n sequences become line breaks, and the turn
		// count follows in parentheses.
		if (MyShimobeData.SpId > 0 && spData != null)
		{
			SpText.text = spData.descript.Replace("\\n", "\n") + "\n" + "(" + SystemSettings.Words.SPTURN + ":" + MyShimobeData.SpTurn + ")";
		}
		// SPの設定ここまで

		// 特性の設定ここから
		FeatureText.text = string.Empty;
		// Features are listed only when the first id is positive. Found descriptions are joined by
		// line breaks and missing ones are skipped, so ids 3 and 7, both found, give two lines.
		if(MyShimobeData.FeatureIds.Length > 0 && MyShimobeData.FeatureIds[0] > 0)
		{
			for(int i=0;i<MyShimobeData.FeatureIds.Length;i++)
			{
				FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId(MyShimobeData.FeatureIds[i]);
				if(featureData != null)
				{
					if(FeatureText.text != string.Empty)
					{
						FeatureText.text += "\n" + featureData.descript;
					}
					else
					{
						FeatureText.text += featureData.descript;
					}
				}
			}
		}
		// 特性の設定ここまで

		for (int i = 0; i < RebirthFrames.Length; i++)
		{
			// Only the frame at the current evolution count is shown.
			RebirthFrames[i].gameObject.SetActive(i == MyShimobeData.DappiCount);
		}

		// レベルの設定ここから
		LevelText.text = SystemSettings.Words.LEVEL + " " + "<size=34>" + MyShimobeData.Level + "</size><size=28>" + "/" + MyShimobeData.TrueMaxLevel.ToString() + "</size>";
		// The level reads as the word, then the current level in a larger size and the max level
		// in a smaller one, via rich text size tags. A positive plus count appends the extra
		// levels in yellow, for example (+5).
		if (MyShimobeData.Plus > 0)
		{
			// リボン表示追加
			LevelText.text += " " + "<color=#ffff00>" + "(+" + MyShimobeData.PlusMaxLevel + ")" + "</color>";
		}
		// レベルの設定ここまで

		// 経験値ゲージの設定ここから
		if (MyShowType == ShowType.MyShimobe)
		{
			if (MyShimobeData.IsTrueMaxLevel == false)
			{
				ExpGauge.SetIsMax(false);
				// The gauge fill is progress within the current level: need is what remains to
				// NextExp, and total is the span from BaseExp. With BaseExp 100, NextExp 300 and
				// exp 250, need is 50 and total is 200, so the fill is (200 - 50) / 200 = 0.75,
				// and 50 is passed as the remaining amount.
				long needTotalExp = MyShimobeData.NextExp - (long)MyShimobeData.exp;
				long totalExp = MyShimobeData.NextExp - MyShimobeData.BaseExp;
				float exp = (float)(totalExp - needTotalExp) / (float)totalExp;
				ExpGauge.InitializeByPerLong(exp, needTotalExp, string.Empty);
				UseExpStoneButton.SetEnabled(true);
			}
			else
			{
				ExpGauge.SetIsMax(true);
				UseExpStoneButton.SetEnabled(false);
			}

			// The plus button stays enabled until GetIsAllMaxTasu returns true.
			if (MyShimobeData.GetIsAllMaxTasu() == false)
			{
				UsePlusButton.SetEnabled(true);
			}
			else
			{
				UsePlusButton.SetEnabled(false);
			}
		}
		else
		{
			ExpGauge.InitializeByPer(0.0f, string.Empty);
			UseExpStoneButton.SetEnabled(false);
			UsePlusButton.SetEnabled(false);
		}
		// 経験値ゲージの設定ここまで

		// ステータスの設定ここから（レアリティ4のランダム要素は考慮されていないのでステータス画面と一致しませんが、ステータス計算内で使われている数字はステータス画面と一致しています）
		StatusHpText.text = MyShimobeData.Life.ToString();
		StatusAttackText.text = MyShimobeData.Attack.ToString();
		StatusHealingText.text = MyShimobeData.Healing.ToString();
		StatusHpPlusText.text = MyShimobeData.LifePlusStr;
		StatusAttackPlusText.text = MyShimobeData.AttackPlusStr;
		StatusHealingPlusText.text = MyShimobeData.HealingPlusStr;
		// ステータスの設定ここまで
	}

	public void OnClickRebirthButton()
	{
		DappiInfoScene.Show(MyShimobeData, MyShowType, false, true);
	}

	public void OnClickUseExpStoneButton()
	{
		UseExpStoneScene.Show(false, (int)MyShimobeData.shimobeId);
	}

	public void OnClickUsePlusButton()
	{
		UsePlusScene.Show(false, (int)MyShimobeData.shimobeId);
	}

	public void OnClickUseLimitBreakButton()
	{
		// The dialog opens only while IsMaxPlus is false; otherwise a message box is shown, and
		// nothing is redrawn.
		if (MyShimobeData.IsMaxPlus == false)
		{
			UseLimitBreakDialog.Show(MyShimobeData, OnCloseUseLimitBreakDialog);
		}
		else
		{
			MessageReceiveDialog.Show("これ以上限界突破をすることは出来ません。");
		}
    }

	public void OnCloseUseLimitBreakDialog()
	{
		// 閉じた時に画面更新
		MyShimobeData.Init((int)MyShimobeData.shimobeId);
		RedrawParams(); 
	}

	/// <summary>
	/// アクセサリ装備ボタン押した時の処理
	/// </summary>
	public void OnPressAccessoryButton()
	{
		AccessoryEquipScene.Show(AccessoryMaster.CharacterType.Shimobe, (int)MyShimobeData.shimobeId, MyShimobeData, false);
	}
}

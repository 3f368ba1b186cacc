/*
 * Shows a delayed info balloon for one unit. ShowBalloon fills the texts, the invalid-sickness
 * shields and, when a position index is given, the stats and accessory units, then records the
 * start time. Update fires the animator's "Show" trigger and a sound once SHIMOBEBALLOON_TIME has
 * passed. HideBalloon plays the hide animation and resumes the Scenario only if the balloon
 * actually appeared, then clears both flags. Instance is set in Start, so it is null before this
 * object's Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShimobeBalloon : MonoBehaviour
{
	// シングルトン
	public static ShimobeBalloon	Instance	= null;

	[SerializeField] private InvalidSickShields MyInvalidSickShields	= null;		// 無効なやまいシールド

	[SerializeField] private Text MessageTextSp		= null;		// メッセージ テキスト「特技」バルーン
	[SerializeField] private Text MessageTextFeature= null;		// メッセージ テキスト「特徴」バルーン
	[SerializeField] private Animator MyAnimator	= null;		// アニメーター
	[SerializeField] private GameObject FeatureBalloon	= null;	// 「特徴」バルーンのかたまり

	// ステータス
	[SerializeField] private Text StatusHpText			= null;
	[SerializeField] private Text StatusAttackText		= null;
	[SerializeField] private Text StatusHealingText		= null;
	[SerializeField] private Text StatusHpPlusText		= null;
	[SerializeField] private Text StatusAttackPlusText	= null;
	[SerializeField] private Text StatusHealingPlusText	= null;

	// アクセサリー
	[SerializeField] private AccessoryUnit[] CharacterAccessoryUnits	= null;		// アクセサリーユニット
	[SerializeField] private AccessoryUnit[] ShimobeAccessoryUnits		= null;		// アクセサリーユニット


	// State
	private bool IsShow				= false;
	/// <summary>
	/// IsShow means a balloon was requested; IsStartShow means its show animation has actually
	/// fired. GetIsExistBalloon needs both.
	/// </summary>
	private bool IsStartShow		= false;
	private float StartShowTime		= 0.0f;

	/// <summary>
	/// -1 means no position; HideBalloon passes the value to the Scenario as a string.
	/// </summary>
	private int ShownPosIndex;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Instance			= this;
		MessageTextSp.text	= "";
		MessageTextFeature.text	= "";
		IsShow				= false;
		IsStartShow			= false;
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// Example: shown at time 10.0 with a delay d, the show trigger fires on the first frame
		// after 10.0 + d and only once, because IsStartShow then blocks it.
		if ( IsShow && !IsStartShow ) {
			if ( Time.time - StartShowTime > GameSettings.SHIMOBEBALLOON_TIME ) {
				IsStartShow				= true;
				MyAnimator.SetTrigger( "Show" );
				SoundManager.Instance.PlaySe( "SE_TIPS_SHOW" );
			}
		}
	}

	/// <summary>
	/// ゲーム開始時の初期化処理
	/// </summary>
	public void InitializeGame()
	{
		// HideBalloon already clears IsShow, so this line keeps the same state.
		HideBalloon();
		IsShow			= false;
	}

	/// <summary>
	/// バルーンの出現を取得する
	/// </summary>
	public bool GetIsExistBalloon()
	{
		return ( IsShow && IsStartShow );
	}

	/// <summary>
	/// バルーンを表示する
	/// </summary>
	public void ShowBalloon( int iShimobeId, string iMessageSp, string iMessageFeature = "", int iShownPosIndex = -1 )
	{
		// A call while a balloon is pending or shown is ignored entirely, including its texts,
		// until HideBalloon runs.
		if ( !IsShow ) {
			IsShow			= true;
			IsStartShow		= false;
			StartShowTime	= Time.time;
			ShownPosIndex	= iShownPosIndex;

			// 「特徴」バルーン
			if ( FeatureBalloon != null ) {
				// The feature balloon appears only when a position index is given.
				FeatureBalloon.SetActive( ( iShownPosIndex != -1 ) );
			}

			// テキスト
			MessageTextSp.text			= iMessageSp.Replace( "\\n", "\n" );
			MessageTextFeature.text		= iMessageFeature.Replace( "\\n", "\n" );

			// 無効なやまいシールド
			{
				ShimobeMaster.ShimobeMasterData lShimobeMasterData = ShimobeMaster.GetShimobeDataById( iShimobeId );
				// A master entry with shimobeId 0 is treated as not found, so the shields are set
				// up with no list.
				if ( lShimobeMasterData.shimobeId != 0 ) {
					MyInvalidSickShields.InitializeShields( true, lShimobeMasterData.invalidSicks );		// シモベ図鑑では有効に
				}
				else {
					MyInvalidSickShields.InitializeShields( true, null );
				}
			}


			// 表示位置があるなら
			if ( iShownPosIndex != -1 ) {
				// 情報を取得
				Shimobe lShimobe = ShimobeManager.Instance.GetShimobeByIndex( iShownPosIndex, false );

				// A fresh ShimobeData built from the id supplies the plus strings and the id for
				// the accessory lookup.
				ShimobeData lShimobeData = new ShimobeData();
				lShimobeData.Init( iShimobeId );

				// ステータス
				StatusHpText.text			= lShimobe.GetMaxHP().ToString();
				// Attack and resilience are cast to int, so fractional parts are dropped before
				// display.
				StatusAttackText.text		= ( (int)lShimobe.GetAttack( 0, false ) ).ToString();
				StatusHealingText.text		= ( (int)lShimobe.GetResilience( 0, false ) ).ToString();
				StatusHpPlusText.text		= lShimobeData.LifePlusStr;
				StatusAttackPlusText.text	= lShimobeData.AttackPlusStr;
				StatusHealingPlusText.text	= lShimobeData.HealingPlusStr;

				// シモベの装備アクセサリー
				for ( int i = 0; i < ShimobeAccessoryUnits.Length; ++i ) {
					// Each accessory unit shows the item equipped in the slot with the same index.
					long lId = MyStatus.status.GetAccessoryInstanceIdByShimobeIdAndPosIndex( (int)lShimobeData.shimobeId, i );
					UserAccessoryData.UserAccessory lUserAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId( lId );

					ShimobeAccessoryUnits[i].InitializeForEquipShimobe( i, lUserAccessory, lShimobeData, null, null, null );
				}

				// キャラの装備アクセサリー
				if ( ShownPosIndex >= 0 ) for ( int i = 0; i < CharacterAccessoryUnits.Length; ++i ) {
					// Only non-negative indices reach this line; the index picks a character from
					// the current deck's list.
					long lId = MyStatus.status.GetAccessoryInstanceIdByCharacterIdAndPosIndex( MyStatus.status.GetDeck().charList[ShownPosIndex].charId, i );
					UserAccessoryData.UserAccessory lUserAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId( lId );

					CharacterAccessoryUnits[i].InitializeForEquipCharacter( i, lUserAccessory, null, null, null );
				}
			}
		}
	}

	/// <summary>
	/// バルーンを非表示にする
	/// </summary>
	public void HideBalloon()
	{
		// The hide animation, sound and Scenario call run only for a balloon that actually
		// appeared; a pending one is cancelled silently.
		if ( IsShow && IsStartShow ) {
			MyAnimator.SetTrigger( "Hide" );
			SoundManager.Instance.PlaySe( "SE_TIPS_HIDE" );

			// シナリオ再生中だったらそれを続行する
			if ( Scenario.Instance != null ) {
				// The Scenario is told which position was shown.
				Scenario.Instance.Act( "ShownShimobeInfo", ShownPosIndex.ToString(), false );
			}
		}

		IsShow				= false;
		IsStartShow			= false;
	}
}

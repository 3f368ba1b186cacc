/*
 * Drives one result-screen card showing how a unit's experience and stats changed. SetResult
 * stores the unit data and result, then InitializeResult fills the gauge, level text, parameters
 * and Dappi lock button for either the before or the after state. StartAnimation runs the
 * NumberGauge animation with the rank experience table, and the gauge calls
 * OnCompleteGaugeAnimation back. Each callback updates the level text and may trigger the level-up
 * effect; the last one applies final stats, re-enables the lock button, decrements ResultScreen's
 * wait count and invokes the caller's delegate. SetResult must run before RefreshResult,
 * StartAnimation or Redraw, because they read MyShimobeData.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// リザルトシモベユニット
/// </summary>
public class ResultShimobeUnit : MonoBehaviour
{
	/// <summary>
	/// Pairs a level-up flag with a last-step flag; the constructor only copies its two arguments.
	/// </summary>
	public struct COMPLETE_PARAMS
	{
		public bool IsLevelUp;
		public bool IsLast;

		public COMPLETE_PARAMS( bool iIsLevelUp, bool iIsLast )
		{
			IsLevelUp	= iIsLevelUp;
			IsLast		= iIsLast;
		}
	}


	/// <summary>
	/// Assigned only in SetResult; RefreshResult keeps whatever unit was stored by the earlier
	/// SetResult call.
	/// </summary>
	private ShimobeData			MyShimobeData;
	public Result				Result { get; private set; }			// シモベのリザルト

	// アタッチアイテム
	[SerializeField] private NumberGauge ExpGauge				= null;			// 経験値ゲージ
	[SerializeField] private Text LevelText		                = null;			// レベル
	[SerializeField] private Animator LevelUpAnimator			= null;			// レベルアップアニメーター
	[SerializeField] private ShimobeParameterUnit ShimobeParameterUnit	= null;	// シモベのパラメータユニット
	[SerializeField] private SGButtonEx DappiLockButton				= null;		// 脱皮ロックボタン
	[SerializeField] private TextureLoader AttachiShimobeImage			= null; // 「装備」シモベ画像
	/// <summary>
	/// When true the lock button stays visible but is switched to disabled; when false it is hidden
	/// by deactivating its GameObject.
	/// </summary>
	[SerializeField] private bool ShowDappiLockButtonDisabled			= false;// 使用不能状態で表示するか

	public delegate void OnCompleteAnimation();

	// 経験値ゲージアニメーション
	private int ViewLevel				= 0;			// 現在表示しているレベル
	private int MaxLevel				= 0;			// 最大レベル
	private bool IsMaxLevel				= false;		// シモベのレベルはマックスに到達しているか
	/// <summary>
	/// Reset in Initialize and set the first time the level-up trigger fires, so the final gauge
	/// step does not repeat an effect already played.
	/// </summary>
	private bool IsShowLevelUp			= false;		// レベルアップ演出はすでに行われているかどうか
	private GameObject LevelUp			= null;			// レベルアップ演出
	private bool IsComplete				= false;		// アニメーションが終了しているか
	/// <summary>
	/// Set from Initialize; Redraw treats -1 as a special position.
	/// </summary>
	private int PosIndex				= 0;			// オブジェクトのインデックス
	private OnCompleteAnimation			OnCompleteAnimationDelegate;

	public delegate void OnSuccessDappi();
	private OnSuccessDappi OnSuccessDappiDelegate;

	private bool IsFirstUpdate			= false;

	/// <summary>
	/// The lock button starts off and is only turned on later by InitializeResult or the final
	/// gauge callback.
	/// </summary>
	void Awake()
	{
		SetDappiLockButtonEnabled( false );
	}

    /// <summary>
    /// Does nothing when no button is assigned; otherwise ShowDappiLockButtonDisabled chooses
    /// between disabling and hiding.
    /// </summary>
    private void SetDappiLockButtonEnabled( bool iEnabled )
    {
        if ( DappiLockButton != null ) {
            if ( ShowDappiLockButtonDisabled ) {
                DappiLockButton.SetEnabled( iEnabled, false );
            }
            else {
                DappiLockButton.gameObject.SetActive( iEnabled );
            }
        }
    }
   
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( GameObject iTarget, int iIndex,
                            OnSuccessDappi iOnSuccessDappi )
	{
		PosIndex = iIndex;
		OnSuccessDappiDelegate = iOnSuccessDappi;

		// Cleared so a reused unit can play the level-up effect again.
		IsShowLevelUp	= false;

		if ( iTarget != null ) {
			transform.SetParent( iTarget.transform );
			// Places the unit at the base x shifted by SCREEN_HEIGHT, keeping its current local y
			// and setting z to 0.
			gameObject.transform.localPosition = new Vector3( GameSettings.RESULT_SHIMOBEUNIT_BASEPOS.x + GameSettings.SCREEN_HEIGHT, gameObject.transform.localPosition.y, 0f );
		}
	}

	/// <summary>
	/// シモベのリザルトを設定する
	/// </summary>
	public void SetResult( ShimobeData iShimobeData, Result iResult, bool iIsBefore, bool iWithPlus )
	{
		NetLog.Log.d( "ResultShimobeUnit.SetResult...", iResult.beforeExp, iResult.afterExp, iResult.beforeLevel, iResult.afterLevel );
		MyShimobeData = iShimobeData;
		Result = iResult;

		bool lIsDappi2 = ( MyShimobeData.CheckDappi() == ShimobeData.DappiStatus.Success );

		// Passes iIsRefresh false so the unit image is loaded on this first setup.
		InitializeResult( false, iIsBefore, iWithPlus );
	}

	/// <summary>
	/// シモベのリザルトを再計算する
	/// </summary>
	public void RefreshResult( Result iResult, bool iIsBefore, bool iWithPlus )
	{
		NetLog.Log.d( "ResultShimobeUnit.SetResult...", iIsBefore, iResult.beforeExp, iResult.afterExp, iResult.beforeNextExp, iResult.afterNextExp, iResult.beforeLevel, iResult.afterLevel );
		Result = iResult;
		// Passes iIsRefresh true so the already loaded image is not requested again.
		InitializeResult( true, iIsBefore, iWithPlus );
	}
	
	/// <summary>
	/// 結果を更新する
	/// </summary>
	private void InitializeResult( bool iIsRefresh, bool iIsBefore, bool iWithPlus )
	{
		IsComplete		= false;

		// 経験値ゲージ
		if ( ExpGauge != null ) {
			if ( iIsBefore ) {
				// A unit at or above TrueMaxLevel shows a full gauge instead of being filled from
				// the result's before values.
				if ( Result.beforeLevel >= MyShimobeData.TrueMaxLevel ) {
					ExpGauge.SetIsMax( true );
				}
				else {
					ExpGauge.SetIsMax( false );
					ExpGauge.InitializeByResultBefore( Result );
				}
			}
			else {
				if ( Result.afterLevel >= MyShimobeData.TrueMaxLevel ) {
					ExpGauge.SetIsMax( true );
				}
				else {
					ExpGauge.SetIsMax( false );
					ExpGauge.InitializeByResultAfter( Result );
				}
            }
		}

		// シモベ画像
		if ( !iIsRefresh ) {
			if ( AttachiShimobeImage != null ) {
				RefreshShimobeImage();
			}
		}

		// レベルテキスト
		int lLevel = 0;
		if ( iIsBefore ) {
			lLevel = Result.beforeLevel;
		}
		else {
			lLevel = Result.afterLevel;
		}
		// The displayed level follows the same before/after choice as the gauge.
		RefreshLevelText( lLevel, MyShimobeData.TrueMaxLevel );
	
		ViewLevel		= lLevel;
		MaxLevel		= MyShimobeData.TrueMaxLevel;
		// True only when the shown level exactly equals TrueMaxLevel.
		IsMaxLevel		= ( lLevel == MyShimobeData.TrueMaxLevel );
	
		// パラメータ
		if ( iIsBefore ) {
			// The before state passes only the six before values, while the after state below also
			// passes the six after values so the unit can show both.
			if ( iWithPlus ) {
				ShimobeParameterUnit.InitializeWithPlus( Result.beforeLife, Result.beforeAttack, Result.beforeHealing, Result.beforeLifePlus, Result.beforeAttackPlus, Result.beforeHealingPlus );
			}
			else {
				ShimobeParameterUnit.Initialize( Result.beforeLife, Result.beforeAttack, Result.beforeHealing, Result.beforeLifePlus, Result.beforeAttackPlus, Result.beforeHealingPlus );
			}
		}
		else {
			if ( iWithPlus ) {
				ShimobeParameterUnit.InitializeWithPlus( Result.beforeLife, Result.beforeAttack, Result.beforeHealing, Result.beforeLifePlus, Result.beforeAttackPlus, Result.beforeHealingPlus, Result.afterLife, Result.afterAttack, Result.afterHealing, Result.afterLifePlus, Result.afterAttackPlus, Result.afterHealingPlus );
			}
			else {
				ShimobeParameterUnit.Initialize( Result.beforeLife, Result.beforeAttack, Result.beforeHealing, Result.beforeLifePlus, Result.beforeAttackPlus, Result.beforeHealingPlus, Result.afterLife, Result.afterAttack, Result.afterHealing, Result.afterLifePlus, Result.afterAttackPlus, Result.afterHealingPlus );
			}
		}

		// 脱皮ロックボタン
		{
			ShimobeData.DappiStatus lDappi2	= MyShimobeData.CheckDappi();
			bool lIsDappiSuccess			= ( lDappi2 == ShimobeData.DappiStatus.Success );
			// Example: Success with beforeExp 120 and afterExp 150 leaves the button off; only an
			// unchanged exp value keeps it on.
			lIsDappiSuccess					= ( lIsDappiSuccess && ( Result.beforeExp == Result.afterExp ) );	// 経験値が増えるなら使用不可
			SetDappiLockButtonEnabled( lIsDappiSuccess );
		}
	}

	/// <summary>
	/// レベルテキストを更新する
	/// </summary>
	private void RefreshLevelText( int iLevel, int iMaxLevel )
	{
		if ( LevelText != null ) {
			// Rich-text markup; level 12 of 50 gives "レベル", a line break, then 12 at size 50 and
			// "/50" at size 40.
			LevelText.text = "レベル\n<size=50>" + iLevel + "</size><size=40>/" + iMaxLevel + "</size>";
		}
	}

	/// <summary>
	/// シモベ画像を更新する
	/// </summary>
	private void RefreshShimobeImage()
	{
		if ( AttachiShimobeImage != null ) {
			// Requests the small texture for the unit's resource name, passing null for both extra
			// arguments.
			AttachiShimobeImage.LoadImage( URLs.GetShimobeTextureURL( MyShimobeData.ResourceName, URLs.TEXTURE_SIZE.small ), null, null );
		}
	}

	/// <summary>
	/// アニメーション開始
	/// </summary>
	public void StartAnimation( OnCompleteAnimation iOnCompleteAnimation = null )
	{
		// Without a result nothing runs, so no callback fires and ResultScreen's wait count is not
		// decremented.
		if(Result == null){ return; }

		// The button stays off for the whole animation and is re-evaluated on the last gauge step.
		SetDappiLockButtonEnabled( false );
		OnCompleteAnimationDelegate = iOnCompleteAnimation;

		// The experience table depends on both rarity and DappiCount, so the gauge steps through
		// the thresholds for this unit's current state.
		long[] lExpArray	= ShimobeRankMasterData.GetExpArray( MyShimobeData.Rarity, MyShimobeData.DappiCount );

		if ( ExpGauge != null ) {
			ExpGauge.StartGaugeAnimation( Result, lExpArray, new NumberGauge.OnCompleteAnimation( OnCompleteGaugeAnimation ), false, false );
		}
		else {
			// With no gauge the completion runs at once as the last step, with no level-up, at the
			// unit's current level.
			OnCompleteGaugeAnimation( true, false, MyShimobeData.Level );
		}
	}

	/// <summary>
	/// 経験値ゲージアニメーションを飛ばす
	/// </summary>
	public void SkipGaugeAnimation()
	{
		if ( ExpGauge != null ) {
			// Only forwards to the gauge; any completion callbacks come from NumberGauge.
			ExpGauge.CompleteGaugeAnimation();
		}
	}

	/// <summary>
	/// 経験値ゲージアニメーション終了。ゲージアニメーターから呼び出されます
	/// </summary>
	private void OnCompleteGaugeAnimation( bool iIsLast, bool iIsLevelUp, int iLevel )
	{
		NetLog.Log.d( "ResultShimobeUnit.OnCompleteGaugeAnimation", iIsLast, iIsLevelUp, iLevel );

		RefreshLevelText( iLevel, MyShimobeData.TrueMaxLevel );

		// && binds tighter than ||, so any level-up on a non-final step fires the effect, while a
		// level-up on the final step fires only if none has fired yet.
		if ( !iIsLast && iIsLevelUp || !IsShowLevelUp && iIsLevelUp ) {
			IsShowLevelUp = true;
			SoundManager.Instance.PlayLevelUpVoice();

			// レベルアップ演出アニメーションスタート
			LevelUpAnimator.SetTrigger( "levelup" );
		}

		// Everything below runs once per animation, on the step the gauge marks as last.
		if ( iIsLast ) {
			// シモベ最終ステータスを反映
			ShimobeParameterUnit.InitializeWithPlus( Result.beforeLife, Result.beforeAttack, Result.beforeHealing, Result.beforeLifePlus, Result.beforeAttackPlus, Result.beforeHealingPlus, Result.afterLife, Result.afterAttack, Result.afterHealing, Result.afterLifePlus, Result.afterAttackPlus, Result.afterHealingPlus );

			// 脱皮ロックボタン
			{
				ShimobeData.DappiStatus lDappi2	= MyShimobeData.CheckDappi();
				bool lIsDappiSuccess			= ( lDappi2 == ShimobeData.DappiStatus.Success );
				// Unlike InitializeResult, this ignores whether exp changed and enables the button
				// on Success alone.
				SetDappiLockButtonEnabled( lIsDappiSuccess );
			}

			if ( ResultScreen.Instance != null ) {
				// Each unit's final step removes one wait from ResultScreen, if a ResultScreen
				// exists.
				ResultScreen.Instance.DecWaitAnimationCount();
			}

			// 完了コールバック呼び出し
			if ( OnCompleteAnimationDelegate != null ) {
				OnCompleteAnimationDelegate();
			}

			// ゲージ最終更新
			if ( ExpGauge != null ) {
				// After the callback, the gauge is settled on the after state, or shown full at
				// max level.
				if ( Result.afterLevel >= MyShimobeData.TrueMaxLevel ) {
					ExpGauge.SetIsMax( true );
				}
				else {
					ExpGauge.SetIsMax( false );
					ExpGauge.InitializeByResultAfter( Result );
				}
			}
		}
	}

	/// <summary>
	/// 脱皮ロックボタンが押された
	/// </summary>
	public void OnPressDappiLock()
	{
        NetLog.Log.d("ResultShimobeUnit.OnPressDappiLock");

		// Opens the Dappi info scene for this unit with the MyShimobe show type.
		DappiInfoScene.Show( MyShimobeData, ShimobeDetailScene.ShowType.MyShimobe, false, true );
	}

	/// <summary>
	/// 脱皮の結果、見た目が変わる場合の再描画を行う
	/// </summary>
	public void Redraw()
	{
		NetLog.Log.d( "ResultShimobeUnit.Redraw" );

		RefreshShimobeImage();
		// Uses the stored result's after level, with the maximum read again from the unit data.
		RefreshLevelText( Result.afterLevel, MyShimobeData.TrueMaxLevel );

		// 脱皮後の経験値をリフレッシュ
		long lExp = ShimobeRankMasterData.GetExpArray( MyShimobeData.Rarity, MyShimobeData.DappiCount )[ MyShimobeData.Level ];

		// 脱皮ストーン使用シーンであることを示すインデックスが立てられていたら
		if ( PosIndex == -1 ) {
			// Only the -1 position from Initialize asks UseExpStoneScene to save at this point.
			UseExpStoneScene.Instance.SaveAtDappi();
		}

		// 指定のディスパッチ
		if ( OnSuccessDappiDelegate != null ) {
			OnSuccessDappiDelegate();
		}
	}

    /// <summary>
    /// Only writes the result to the log.
    /// </summary>
    void OnCloseDappiLockDialog( bool iSuccess )
    {
        NetLog.Log.d("ResultShimobeUnit.OnCloseDappiLockDialog", iSuccess);
    }
}

/*
 * Renders one unit slot on the field. Initialize binds it to a Shimobe and shows either the blank
 * slot or the unit's small sprite, stops effects, fills the SP gauge and sets the idle animation.
 * SetSpPer drives the SP gauge's scale and state animations, SetIsCurrent the selection highlight,
 * and the other methods start or stop particle effects. ChangeAnimation and InitializeForResult
 * read Parent, so Initialize must run first; a Parent whose ShimobeData is null stands for an
 * empty slot.
 */
using UnityEngine;

/// <summary>
/// シモベアイコン
/// </summary>
public class ShimobeIcon : MonoBehaviour
{
	// アニメーション種類
	public const int	ANIMATION_IDLE		= 0;
	public const int	ANIMATION_DAMAGE	= 4;
	public const int	ANIMATION_CHARGED	= 5;
	public const int	ANIMATION_PARALYZE	= 6;
	public const int	ANIMATION_SLEEP		= 7;
	public const int	ANIMATION_SCREAM	= 8;

	/// <summary>
	/// Both arrays share indices with the ANIMATION_ constants; indices 1 to 3 are idle variants
	/// reached by adding motionType to ANIMATION_IDLE, so motionType 2 gives "Hopping" and
	/// "ShimobeAnimationIdleHopping".
	/// </summary>
	public static string[] ANIM_TRIGGERS = { "Swing2", "Fly", "Hopping", "Breathe", "damage", "charged", "paralyze", "sleep", "scream" };
	public static string[] ANIM_NAMES = { "ShimobeAnimationIdle", "ShimobeAnimationIdleFly", "ShimobeAnimationIdleHopping", "ShimobeAnimationIdleBreathe", "ShimobeAnimationDamage", "ShimobeAnimationSPCharged", "ShimobeAnimationParalyze", "ShimobeAnimationSleep", "ShimobeAnimationScream" };

	/// <summary>
	/// Local positions for ShimobeExist; the selected slot sits 10 units higher.
	/// </summary>
	private static Vector3 POS_UNSELECT			= new Vector3( 0.0f, 20.0f, 0.0f );
	private static Vector3 POS_SELECTED			= new Vector3( 0.0f, 30.0f, 0.0f );

	private const string SPGAUGE_ANIM_IDLE		= "Idle";
	private const string SPGAUGE_ANIM_CHARGED	= "Charged";
	private const string SPGAUGE_ANIM_DISABLED	= "Disabled";


	[SerializeField] private Animator OooMarkAnimator				= null;
	[SerializeField] private GameObject Blank						= null;
	[SerializeField] private GameObject SelectedShimobeLight		= null;
	[SerializeField] private GameObject AttachiShimobeImage			= null;
	[SerializeField] private SpriteRenderer ShimobeImageLight		= null;
	[SerializeField] private GameObject ShimobeExist				= null;
	[SerializeField] private GameObject Option						= null;
	[SerializeField] private ParticleSystem[] SickEffects			= null;			// やまい状態エフェクト
	[SerializeField] private ParticleSystem RecoverSickKirakira		= null;			// やまい回復エフェクト
	[SerializeField] private ParticleSystem EffectSpChargeOK		= null;			// SPチャージOKエフェクト
	[SerializeField] private GameObject SpGauge						= null;			// SPゲージ
	[SerializeField] private Animator SpGaugeAnimator				= null;			// SPゲージアニメーター
	[SerializeField] private SpriteEx SpGaugeBar					= null;			// SPゲージの「中身」
	[SerializeField] private ParticleSystem EffectShow				= null;			// キャラクター表示エフェクト
	[SerializeField] private ParticleSystem SpEffectFirstFire		= null;			// 特技発射時エフェクト（砲台やキーパーなど）
	/// <summary>
	/// Static, so one timestamp is shared by every icon. Example: icons charging at 5.0 and 5.4
	/// play the sound once, because the second falls within one second.
	/// </summary>
	[SerializeField] private static float PlayedSpChargedSETime		= 0.0f;			// 同時にチャージ終了したシモベがいると演出過剰になるので抑止フラグ

	public Shimobe	Parent { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( Shimobe iShimobe )
	{
		Parent = iShimobe;
		Option.SetActive( true );
		// The unit image and SP gauge are shown only for an occupied slot.
		ShimobeExist.SetActive( iShimobe.ShimobeData != null );
		SpGauge.SetActive( iShimobe.ShimobeData != null );

		// 空きブロックスの表示
		if ( Blank != null ) {
			if ( iShimobe.ShimobeData == null ) {
				Blank.SetActive( true );
				// For an empty slot, initialization stops here, leaving effects, gauge and
				// animation as they were.
				return;
			}
			Blank.SetActive( false );
		}

		if ( Parent.ShimobeData != null ) {
			Sprite lSprite;
			SpriteResourceManager.Instance.ShimobeSmallSprites.TryGetValue( Parent.ShimobeData.ResourceName, out lSprite );
			AttachiShimobeImage.GetComponent<SpriteRenderer>().sprite = lSprite;
		}

		// 病気エフェクトを消す
		HideAllSickEffect( false );

		// HP回復キラキラエフェクトを消す
		RecoverSickKirakira.Stop();

		// SPゲージOK時エフェクトを消す
		EffectSpChargeOK.Stop();

		// 満タンSPゲージ
		SpGaugeBar.SetPivot( 1 );

		// Resets the shared sound timer, so no charge sound plays for one second after any icon
		// initializes.
		PlayedSpChargedSETime = Time.time;

		// アニメーション
		ChangeAnimation( ANIMATION_IDLE );

        // シモベ画像選択
        if (ShimobeImageLight != null)
        {
            // The light starts fully transparent and only flashes when SetIsCurrent selects the
            // slot.
            ShimobeImageLight.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
	}

	/// <summary>
	/// リザルト表示用に初期化
	/// </summary>
	public void InitializeForResult()
	{
		if ( Parent.ShimobeData != null ) {
			// Hides Option only for occupied slots.
			Option.SetActive( false );

			// アニメーション
			ChangeAnimation( ANIMATION_IDLE );
		}
	}

	/// <summary>
	/// SPゲージを設定する
	/// </summary>
	public void SetSpPer( float iPer, bool iIsChangeState, bool iIsSpOk )
	{
		// The old scale is read before it is overwritten, so the charge effect plays only on a
		// rise from below full: 0.8 to 1.0 plays it, 1.0 to 1.0 does not.
		float iPerBefore = SpGaugeBar.GetScale();
		SpGaugeBar.SetScale( iPer );

		// Without iIsChangeState only the bar scale changes and no trigger or effect runs.
		if ( iIsChangeState ) {
			if ( iIsSpOk ) {
				SpGaugeAnimator.SetTrigger( SPGAUGE_ANIM_CHARGED );
				if ( iPerBefore < 1.0f ) {
					EffectSpChargeOK.Play();

					// SE
					if ( Time.time - PlayedSpChargedSETime > 1.0f ) {
						PlayedSpChargedSETime = Time.time;
						SoundManager.Instance.PlaySe( "SE_SPCHARGED" );
					}
				}
			}
			else {
				SpGaugeAnimator.SetTrigger( SPGAUGE_ANIM_IDLE );
			}

			// 同期再生
			float lTime = 0.0f;
			ShimobeIcon lFirstShimobeIcon = ShimobeManager.Instance.GetFirstFindedShimobeWithSpGauge( this, iIsSpOk );

			// Restarts the gauge animator on layer 0 from normalized time 0.
			SpGaugeAnimator.Play( 0, 0, lTime );
		}
	}

	/// <summary>
	/// 選択状態を変える
	/// </summary>
	public void SetIsCurrent( bool iIsCurrent )
	{
		SelectedShimobeLight.SetActive( iIsCurrent );

		// Raises the unit image while selected and lowers it otherwise.
		ShimobeExist.transform.localPosition = iIsCurrent ? POS_SELECTED : POS_UNSELECT;

        // シモベ画像選択
        if ( iIsCurrent && ShimobeImageLight != null )
        {
            ShimobeImageLight.color = Color.white;
            // Flashes the light to white, then fades its alpha to 0 over one second with a cubic
            // ease-out; deselecting leaves the light alone.
            LeanTween.alpha(ShimobeImageLight.gameObject, 0.0f, 1.0f).setEase(LeanTweenType.easeOutCubic);
        }
    }

	/// <summary>
	/// やまいエフェクトを表示する
	/// </summary>
	public void ShowSickEffect( Health.Sick iSick )
	{
		// The sickness type is used directly as an index, so it must be within the SickEffects
		// array.
		SickEffects[iSick.Type].Play();
	}

	/// <summary>
	/// やまいエフェクトを非表示にする
	/// </summary>
	public void HideSickEffect( Health.Sick iSick, bool iIsShowRecoverEffect )
	{
		HideSickEffect( iSick.Type, iIsShowRecoverEffect );
	}

	/// <summary>
	/// すべてのやまいエフェクトを非表示にする
	/// </summary>
	public void HideAllSickEffect( bool iIsShowRecoverEffect )
	{
		for ( int i = 0; i < SickEffects.Length; ++i ) {
			HideSickEffect( i, iIsShowRecoverEffect );
		}
	}

	/// <summary>
	/// やまいエフェクトを非表示にする
	/// </summary>
	public void HideSickEffect( int iSickType, bool iIsShowRecoverEffect )
	{
		// Only a playing effect is stopped, so the recovery sparkle plays only when a sickness was
		// actually shown.
		if ( SickEffects[iSickType].isPlaying ) {
			SickEffects[iSickType].Stop();

			if ( iIsShowRecoverEffect ) {
				RecoverSickKirakira.Play();
			}
		}
	}

	/// <summary>
	/// アニメーションを変更する
	/// </summary>
	public void ChangeAnimation( int iAnimationType )
	{
		// Empty slots have no animation to change.
		if ( Parent.ShimobeData == null ) {
			return;
		}

		if ( iAnimationType == ANIMATION_IDLE ) {
			// Only the idle type is offset by the master data's motionType; other types index the
			// arrays as given.
			iAnimationType += Parent.ShimobeData.MasterData.motionType;
		}

		string lAnimName	= ANIM_NAMES[iAnimationType];
		string lAnimTrigger	= ANIM_TRIGGERS[iAnimationType];
	}

    /// <summary>
    /// 特技演出のために隠す
    /// </summary>
    public void HideForSpEffect()
    {
        // Hides only the unit image; the gauge and other children keep their state.
        ShimobeExist.SetActive( false );
    }

    /// <summary>
    /// シモベを表示してエフェクトを出す
    /// </summary>
    public void ShowForSpEffect()
    {
        ShimobeExist.SetActive( true );
        EffectShow.Play();
    }

	/// <summary>
	/// 特技
	/// </summary>
	public void ShowSpEffectFirstFire()
	{
		SpEffectFirstFire.Play();
	}

	/// <summary>
	/// ○×マークアニメーション
	/// </summary>
	public void ShowOooMarkAnimation()
	{
		OooMarkAnimator.SetTrigger( "Show" );
	}
}

/*
 * Holds the player's hit points and drives their on-screen bar and digits, with the shown value
 * easing toward the real one over time. Start looks up the child bar sprites, digit sprites and
 * particle system, so it must run before InitializeGame or any HP change. Every change goes
 * through the HP setter: it clamps, stores, snaps or prepares the bars, sets the per-second easing
 * speed and fires the death callback at zero. UpdateGameManager is then called each frame to step
 * the shown value and the green or red bar toward the real HP.
 */
using UnityEngine;

public class MyHP : MonoBehaviour {
	private const string ANIMATION_NORMAL = "normal";
	private const string ANIMATION_WARNING = "warning";

	public delegate void OnDeath();
	public OnDeath OnDeathDelegate;

	private SpriteEx MyHPBar;       // (緑)
	private SpriteEx MyHPBarRed;	// (赤)
	private NumberSprite NumberSpriteMyHP;
	private NumberSprite NumberSpriteMyMaxHP;

	private int _HP;
	private int _MaxHP;

	private float AnimationHP;
	private float AnimationOffsetHP;
	
	private Animator MyHPBarAnimator;
	private string AnimationState;

	private ParticleSystem MyHPBarKirakira;
	
	private bool IsLock;

	public static MyHP Instance
	{
		get;
		private set;
	}

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		// バーの設定
		MyHPBar = transform.FindChild ("MyHPBar").GetComponent<SpriteEx> ();
		MyHPBarRed = transform.FindChild ("MyHPBarRed").GetComponent<SpriteEx> ();
		MyHPBar.SetPivot (1);	
		MyHPBarRed.gameObject.SetActive (false);
		MyHPBarRed.SetPivot (1);	

		// アニメーター取得
		MyHPBarAnimator = MyHPBar.GetComponent<Animator> ();
		
		// スプライト初期化
		NumberSpriteMyHP = transform.FindChild ("NumberSpriteMyHP").GetComponent<NumberSprite> ();
		NumberSpriteMyMaxHP = transform.FindChild ("NumberSpriteMyMaxHP").GetComponent<NumberSprite> ();
		NumberSpriteMyHP.Initialize (SpriteResourceManager.Instance.NumbersSpriteGP3UI, false, NumberSprite.ADJUST_RIGHT);
		NumberSpriteMyMaxHP.Initialize (SpriteResourceManager.Instance.NumbersSpriteGP3UI, false, NumberSprite.ADJUST_LEFT);
		
		// キラキラさせとく
		MyHPBarKirakira = transform.FindChild ("MyHPBarKirakira").GetComponent<ParticleSystem> ();
		MyHPBarKirakira.Stop ();

		IsLock = false;
	}

	public void UpdateGameManager(float iDeltaTime)
	{
		// IsLock is true only while the HP setter runs, so no step happens against half-updated
		// values.
		if((AnimationHP != this.HP) && !IsLock)
		{
			AnimationHP += AnimationOffsetHP * iDeltaTime;
			// 回復時は緑、ダメージ時は赤バーを制御。AnimationManagerを使わずに済ませている。
			if(AnimationOffsetHP > 0f)
			{
				// Recovery: the green bar grows to the target. For example, HP 40 to 100 with
				// MaxHP 100 scales it from 0.4 up to 1.0, clamped so it never overshoots.
				if(AnimationHP > HP)
				{
					AnimationHP = HP;
				}
				float per = AnimationHP / this.MaxHP;
				MyHPBar.SetScale(per);
			}
			else
			{
				// Damage: the green bar already snapped down in the setter, so the red bar behind
				// it shrinks to show the lost part, then hides once the target is reached.
				MyHPBarRed.SetScale(AnimationHP / this.MaxHP);
				if(AnimationHP < this.HP)
				{
					AnimationHP = this.HP;
					MyHPBarRed.gameObject.SetActive(false);
				}
			}
			NumberSpriteMyHP.SetNumber((int)AnimationHP);
		}
	}

	public void InitializeGame(int iMaxHP, int iHP, OnDeath iOnDeath)
	{
		// MaxHP is set before HP because the HP setter clamps against it.
		this.MaxHP = iMaxHP;
		NetLog.Log.d ("MyHP.InitializeGame...", iMaxHP, iHP);
		this.HP = iHP;
		this.AnimationHP = this.HP;
		float percent = (float)this.HP / (float)this.MaxHP;
		MyHPBar.SetScale (percent);
		MyHPBarRed.gameObject.SetActive (false);
		OnDeathDelegate = iOnDeath;

		NumberSpriteMyHP.SetNumber (this.HP);

	}

	public void FinalizeManager()
	{
		OnDeathDelegate = null;
	}

	public int HP
	{
		get
		{
			return _HP;
		}
		private set
		{
			// Keeps UpdateGameManager from stepping until the setter finishes.
			IsLock = true;

			// 上下値の制限をここで行う
			if(value < 0)
			{
				value = 0;
			}
			if(value >= this.MaxHP)
			{
				value = this.MaxHP;
			}

			// 増加方向か減少方向かを判定
			bool isIncrease = ((value - _HP) >= 0);
			// 表示用数値を飛び飛びにならないよう前の値に基づかせる
			AnimationHP = _HP;

			_HP = value;

			float percent = (float)_HP / (float)MaxHP;
			// 飛び飛びにならないよう増加の時とかについて考慮する
			// 表示用数値が実際の数値と異なるうちは個別に座標を指定してゴリ押し。
			if(AnimationHP == _HP)
			{
				// No change in value: the bar and digits are set directly, as there is nothing to
				// ease.
				percent = AnimationHP / this.MaxHP;
				MyHPBar.SetScale (percent);
				NumberSpriteMyHP.SetNumber((int)AnimationHP);
			}
			if(!isIncrease)
			{
				MyHPBar.SetScale (percent);
			}
			
			// The animator trigger fires only when crossing the warning threshold, not on every
			// change.
			string state = ((percent <= GameSettings.MYHP_WARNING_PER)) ? ANIMATION_WARNING : ANIMATION_NORMAL;
			if(state != AnimationState)
			{
				AnimationState = state;
				MyHPBarAnimator.SetTrigger(AnimationState);
			}
			
			// Speed in HP per second, so the shown value reaches the target in
			// GAMEUI_MYHP_ANIMATION_TIME seconds whatever the size of the change.
			AnimationOffsetHP = (_HP - AnimationHP) / GameSettings.GAMEUI_MYHP_ANIMATION_TIME;
			if(AnimationOffsetHP < 0f)
			{
				MyHPBarRed.gameObject.SetActive(true);
				MyHPBarRed.SetScale(AnimationHP / this.MaxHP);
			}
			else
			{
				MyHPBarRed.gameObject.SetActive(false);
			}
			
			// ダメージ計算用の数値は常に反映。_HPは結果ですら無くなる
			DungeonPlayData.DungeonPlayDatas.MyHP = _HP;
			// HPが0になった時の挙動を最優先に追加
			if(_HP == 0)
			{
				if(OnDeathDelegate != null)
				{
					OnDeathDelegate();
				}
			}

			IsLock = false;
		}
	}

	public int MaxHP
	{
		get
		{
			return _MaxHP;
		}
		private set
		{
			_MaxHP = value;
			NumberSpriteMyMaxHP.SetNumber(value);
		}
	}

	public void StartGame()
	{
		NetLog.Log.d ("MyHP.StartGame:");
	}

	public int Damage(AttackManager.HIT_TYPE iHitType, int iValue, int iHitPosIndex)
	{
		// Already dead: no damage, no effects and no footer display.
		if(this.HP <= 0)
		{
			return 0;
		}

		float feBonus = ShimobeManager.Instance.GetDamageBonusRate();
		// Truncated at each step. For example, 50 at rate 1.25 gives 62.
		int damage = (int)((float)iValue * feBonus);

		// ひるみ補正
		if(iHitType == AttackManager.HIT_TYPE.Critical)
		{
			damage = (int)((float)damage * GameSettings.MATCH_SHIMOBE_TYPE_ATTACKBONUS);
		}
		else if (iHitType == AttackManager.HIT_TYPE.Guard)
		{
			damage = (int)((float)damage * GameSettings.UNMATCH_SHIMOBE_TYPE_ATTACKBONUS);
		}

		// スキルブーストの処理
		damage = (int)ShimobeManager.Instance.GetEffectedValueByFeatureEffectType(iHitPosIndex, "damagecut", "", damage);

		//メェールの効果
		if(BuffIcons.Instance.IsExistBuff(BuffIcons.TYPE_SHIELD))
		{
			damage = BuffIcons.Instance.GetBuffedValue(BuffIcons.TYPE_SHIELD, damage, false);
			BuffIcons.Instance.PlayUseEffect(BuffIcons.TYPE_SHIELD);
		}

		// The footer shows this unclamped amount, while the return value is the HP actually lost.
		int oldDamage = damage;

		// Zero or negative damage changes nothing and plays no sound.
		if(damage > 0)
		{
			// 記録データ - プレイヤー自身の総ダメージを記録
			GameManager.Instance.MyWaveDamageData.AddMyDamage(damage, true);

			if(damage > this.HP)
			{
				damage = this.HP;
			}

			this.HP -= damage;
            // An index of -1 hits all, so sleep is cured on all of them instead of one slot.
            if(iHitPosIndex == -1) ShimobeManager.Instance.RecoverAllShimobeSick(Health.SICKTYPE_SLEEP);
            else ShimobeManager.Instance.RecoverSick(iHitPosIndex, Health.SICKTYPE_SLEEP);

			SoundManager.Instance.PlaySe("SE08");
		}

		if(iHitType == AttackManager.HIT_TYPE.Critical)
		{
			NetLog.Log.d ("クリティカル！");
		}
		else if(iHitType == AttackManager.HIT_TYPE.Guard)
		{
			NetLog.Log.d ("ガード！");
		}

		GameFooter.Instance.ShowMyDamageAndHeal (iHitType, oldDamage);

		return damage;
	}

	public void Recover(int iValue, bool iIsForce = false /* HPが0でも回復させる */)
	{
		// Zero or negative amounts are ignored, and dead players heal only when forced.
		if (iValue > 0)
		{
			if (HP > 0 || iIsForce)
			{
				this.HP += iValue;
				MyHPBarKirakira.Play();
				SoundManager.Instance.PlaySe("SE09");

				// The footer gets the requested amount negated, even if the setter clamps the real
				// gain at MaxHP.
				GameFooter.Instance.ShowMyDamageAndHeal(AttackManager.HIT_TYPE.Normal, -iValue);

				GameManager.Instance.HealCount++;
			}
		}
	}

	public bool GetIsMaxHP()
	{
		return _HP == _MaxHP;
	}

	public void FullRecover()
	{
		Recover (this._MaxHP, true);
	}
	
	public void HalfRecover()
	{
		// Integer division: MaxHP 7 heals 3.
		Recover (this._MaxHP / 2, true);
	}

	public bool IsAlive()
	{
		return _HP > 0;
	}
}

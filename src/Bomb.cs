/*
 * Drives one bomb drawn on a SubLayerObject. Initialize finds the bomb's child image, fire,
 * animator and countdown and hooks up the animation observer, then InitializeBomb loads one wave's
 * bomb data. Each frame, UpdateGameManager cycles the fire sprite and finishes any pending turn.
 * Each turn, NextTurn may lower the countdown, and StartMyTurn either ends the turn on the next
 * update or, once the countdown reaches zero, starts the explosion. The explosion's animation
 * callbacks apply the effect, end the turn and report the bomb as gone.
 */
using UnityEngine;
using System;

public class Bomb
{
    private const string ANIMATION_TRIGGER_NORMAL = "normal";
    private const string ANIMATION_TRIGGER_HIDE = "bombHide";
    private const string ANIMATION_TRIGGER_EXPLOSION = "bombExplosion";
    private const string ANIMATION_TRIGGER_EXPLOSION_STANDBY = "bombExplosionStandby";
    public const int FIREANIMATIONCOUNT = 4;
    public const int BOMBTYPE_NORMAL = 0;
    public const int BOMBTYPE_POISON = 1;
    public const int BOMBTYPE_PARALYZE = 2;
    public const int BOMBTYPE_SLEEP = 3;
    public const int BOMBTYPE_FORGET = 4;
    public const int BOMBTYPE_FROZEN = 5;
    public const int BOMBTYPE_SPLIT = 6;
    public const int BOMBTYPE_TREE = 7;
	public const int BOMBTYPE_HEAL = 8;
	public const int BOMBTYPE_CHAIN = 9;
    public const int BOMBTYPECOUNT = BOMBTYPE_CHAIN + 1;

    public delegate void OnEndTurn();

    private SubLayerObject Parent;
    public bool IsEndMyTurn { get; private set; }
    private OnEndTurn OnEndTurnDelegate;

    /// <summary>
    /// Stays -1 until InitializeBomb sets it; it is also passed to the explosion particle.
    /// </summary>
    private int Type = -1;
    public Wave.WAVE_BOMB_DATA BombData { get; private set; }

    // bombのObject
    private GameObject BombImage;

    // 攻撃した時のエフェクト
    private GameObject BombFire;

    // Animator
    private Animator BombAnimator;

    // カウントダウン表示
    private NumberSpriteCountDown BombCountDownNumber;

    private int BombFireLastAnimationIndex = 0;
    /// <summary>
    /// Makes StartDeath act only once per bomb; InitializeBomb clears it.
    /// </summary>
    private bool IsDeath = false;

    float SumTime;
	/// <summary>
	/// Set by StartMyTurn so that EndTurn runs on the following UpdateGameManager call instead of
	/// inside StartMyTurn.
	/// </summary>
	private bool IsWaitEndTurn;

	public Bomb(SubLayerObject iParent)
	{
        Parent = iParent;
	}

	/// <summary>
	/// Must run before InitializeBomb, which uses the objects found here.
	/// </summary>
	public void Initialize()
    {
        BombFireLastAnimationIndex = 0;

		{
            BombImage = Parent.transform.FindChild("bombImage").gameObject;
            BombFire = BombImage.transform.FindChild ("bombfire").gameObject;
            BombAnimator = BombImage.GetComponent<Animator> ();
            BombCountDownNumber = BombImage.transform.FindChild ("NumberSpriteCountDown").GetComponent<NumberSpriteCountDown> ();

            BombImage.GetComponent<StopAnimationObserver>().OnStop = OnHideBomb;
            BombImage.GetComponent<StopAnimationObserver>().OnAction = OnExplosionBomb;
        }
        IsWaitEndTurn = false;

        RedrawFireImage ();
    }

    public void FinalizeManager()
    {
    }

    public void InitializeBomb(int iType, LayerObject iLayerObject, Wave.WAVE_BOMB_DATA iBombData, int iIdX, int iIdY)
    {
        Type = iType;
        BombData = iBombData;

        IsDeath = false;

        SumTime = 0.0f;

        IsWaitEndTurn = false;

        BombImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.BombSprites[iBombData.bombId];
        BombCountDownNumber.SetNumber(iBombData.leftTime);

        BombAnimator.SetTrigger(ANIMATION_TRIGGER_NORMAL);

        // シャチホコ判定などで爆弾位置を合わせるためにタイミングを調整
        float animationNormalizedTime = 0.0f;
        // If Parent has another object of type 5, its bomb's current animation time is read so
        // this bomb starts in step with it; with none, this bomb starts at 0.
        SubLayerObject bomb = SubLayerObjectManager.Instance.GetFirstFindedObjectWithType (5, Parent);
        if (bomb != null) {
            animationNormalizedTime = bomb.Bomb.GetBombAnimationNormalizedTime();
        }
        BombAnimator.Play(0, 0, animationNormalizedTime);
    }

    public void UpdateGameManager(float iDeltaTime)
    {
        SumTime += iDeltaTime;
        // One fire frame every 0.1 s, wrapping at FIREANIMATIONCOUNT: SumTime 0.47 gives 4, and 4
        // % 4 = 0.
        int resultAnimIndex = (int)(SumTime / 0.1f);
        resultAnimIndex %= FIREANIMATIONCOUNT;

        // The sprite is swapped only when the frame changes.
        if (resultAnimIndex != BombFireLastAnimationIndex)
        {
            BombFireLastAnimationIndex = resultAnimIndex;
            RedrawFireImage();
        }

		if (IsWaitEndTurn == true)
		{
			EndTurn();
		}
    }

    public void NextTurn(bool iIsStepTurn)
    {
        IsEndMyTurn = false;

        int bombNextTime = BombCountDownNumber.GetNumber();

		// The countdown drops only on a step turn; otherwise the same number is written back.
		if (iIsStepTurn == true)
        {
            bombNextTime--;
        }

        BombCountDownNumber.SetNumber (bombNextTime);
    }

    public void StartMyTurn(OnEndTurn iOnEndTurn)
    {
        OnEndTurnDelegate = iOnEndTurn;

        int bombNextTime = BombCountDownNumber.GetNumber();
        // At zero or less the bomb explodes. The turn then ends through OnHideBomb when the
        // observer's OnStop fires, not through IsWaitEndTurn.
        if (bombNextTime <= 0)
        {
            StartDeath(true);
        }
		else
		{
			IsWaitEndTurn = true;
		}
    }

	public void StartDeath(bool iIsExplosion)
    {
        if (IsDeath == false)
        {
            IsDeath = true;

            if (iIsExplosion == true)
            {
                BombAnimator.SetTrigger(ANIMATION_TRIGGER_EXPLOSION);
                // BombExplosion at position
                ParticleManager.Instance.Play ("BombExplosion", Parent.GetPos(), null, Type);
				SoundManager.Instance.PlaySe("SE_BOMB");
            }
            else {
                BombAnimator.SetTrigger(ANIMATION_TRIGGER_HIDE);
            }
        }
    }

    public void StandbyExplosion()
    {
        BombAnimator.SetTrigger(ANIMATION_TRIGGER_EXPLOSION_STANDBY);
        Parent.StandbyExplosion();
    }

    public float GetBombAnimationNormalizedTime()
    {
        return BombAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    public void DirectAttacked(string iAttackType)
    {
        // The "normal" attack type removes the bomb with the hide animation; any other type puts
        // it into explosion standby.
        if (iAttackType == ANIMATION_TRIGGER_NORMAL) {
            StartDeath(false);
        }
        else {
            StandbyExplosion();
        }
    }

    private void EndTurn()
    {
        IsEndMyTurn = true;
		IsWaitEndTurn = false;

        if (OnEndTurnDelegate != null)
        {
            OnEndTurnDelegate();
        }
    }

    /// <summary>
    /// Wired to the observer's OnStop: it ends the turn first, then tells Parent the bomb is gone.
    /// </summary>
    void OnHideBomb()
    {
        EndTurn();
        Parent.DeathBomb();
    }

    /// <summary>
    /// Wired to OnAction. Heal bombs call HealAllEnemy with effectiveNum; every other type calls
    /// ShowColorBlockSickAround with the bomb's cell and its type. The stage shakes in both cases.
    /// </summary>
    void OnExplosionBomb()
    {
        if (Type != BOMBTYPE_HEAL)
        {
            if (Type == BOMBTYPE_CHAIN)
            {
                // A chain bomb passes the next type value, 10, to the color block manager.
                Type++;
            }
            ColorBlockManager.Instance.ShowColorBlockSickAround(Parent.GetIdX(), Parent.GetIdY(), Type);
        }
        else
        {
            LayerObjectManager.Instance.HealAllEnemy(BombData.effectiveNum);
        }

        GameStage.Instance.Shake(1, 0, -1);
    }

    void RedrawFireImage()
    {
        BombFire.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.BombFireSprites[BombFireLastAnimationIndex];
    }
}

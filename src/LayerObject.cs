/*
 * Ties one grid cell (IdX, IdY) to what sits on its layer: nothing, a skill, an enemy, a boss or a
 * bomb. ChangeLayerType sets Type, shows or hides the object and its shadow, and resets position.
 * Switching to blank returns the pooled SubLayerObject. The ChangeLayerObjectTo methods fetch a
 * free SubLayerObject from SubLayerObjectManager and initialize it. Attacked computes damage and
 * changes HP at once; AttackedReal later plays the reaction and, through OnAttackedReal,
 * ReserveDeath and DoReserveDeath, flags a death that UpdateGameManager finishes on a later frame
 * by advancing a boss wave or calling Death. Initialize must run first, because it finds the
 * AttachTarget and shadow children that ChangeLayerType touches.
 */
using UnityEngine;
using System;

public class LayerObject : Block
{
    // タイプ
    public const int COINBOX_TYPE = 3;
    public const int COIN_TYPE = 3;
    public const int ENEMY_TYPE = 3;
    public const int CRACK_TYPE = 5;

    // スキル・空欄
    public const int TYPE_BLANK = -1;
    public const int TYPE_SKILL = 0;
    public const int TYPE_ENEMY = 2;
    public const int TYPE_BOSS = 3;
    public const int TYPE_BOMB = 5;
    public const int MAX_TYPE = 6;

    // 魔法のサブタイプ（8 はブロックに状態異常を付けずスキルを壊す）
    public enum LAYER_TYPE
    {
        BombSkill = 8,
    }

    /// <summary>
    /// Changed only through ChangeLayerType, which also resets shadow, offset and flags for the new
    /// occupant.
    /// </summary>
    public int Type { get; private set; }           // 対象Type
    /// <summary>
    /// Null while the cell is blank; ChangeLayerType frees it back to its pool and clears the
    /// reference only when switching to TYPE_BLANK.
    /// </summary>
    private SubLayerObject SubLayerObject;              // スキル・敵・爆弾の作成に使用

    /// <summary>
    /// Set by DoReserveDeath; OnCompleteEnemyDeathAnimation turns it into IsWaitFinishAllEffect
    /// only while it is set, and Death clears it.
    /// </summary>
    private bool IsWaitFinishDeathAnimation;
    /// <summary>
    /// Consumed once by the next UpdateGameManager call, which then either advances a boss wave or
    /// calls Death.
    /// </summary>
    private bool IsWaitFinishAllEffect;

    public int MaxHP { get; private set; }

    private bool IsShake;
    private float ShakeSize;
    /// <summary>
    /// Makes repeated skill-sourced hits reserve this skill block only once;
    /// ChangeLayerObjectToSkill and Initialize clear it.
    /// </summary>
    private bool IsReceivedDoSkill;     // スキルが動いているかどうか

    // 格納用
    private int LastHP;
    /// <summary>
    /// HP changes at once inside Attacked, while LastHP keeps the value from before the last shown
    /// reaction; AttackedReal compares the two to decide whether to animate, then catches LastHP
    /// up.
    /// </summary>
    public int HP { get; private set; }

    private bool IsRealDead;

    // Flay
    private bool IsFly;      // フライ
    /// <summary>
    /// While true, StartJumpMove ignores new requests; OnFinishJumpMove clears it.
    /// </summary>
    private bool IsJumMove;
    /// <summary>
    /// Start point of the current jump; OnUpdateJumpMove interpolates from here to the cell's fixed
    /// position.
    /// </summary>
    private Vector3 JumpMoveFromPos;
    private float JumpMoveMaxHeight;

    // Dove
    private int LastBlockPosIDYForJumpMove;

    // Shadow
    private GameObject Shadow;
    private Color ShadowColor;
    /// <summary>
    /// Normal occupants get a shadow 10 units below their origin at scale one; ChangeLayerType
    /// gives a boss a centered shadow at double scale.
    /// </summary>
    private static Vector3 NORMAL_SHADOW_POS = new Vector3(0f, -10f, 0f);
    private static Vector3 BOSS_SHADOW_POS = new Vector3(0f, 0f, 0f);

    // 演出
    public GameObject AttachTarget { get; private set; }

    // 敵が死ぬ演出の数
    private int DeathIndex;

    // スキルを表示するデリゲート
    private OnShownSpawnSkillMarkEffect OnShownSpawnSkillMarkEffectDelegate;
    public delegate void OnShownSpawnSkillMarkEffect(Block iBlock);

    // スキルを使用する合図用のデリゲート
    private OnShownDoSkillMarkEffect OnShownDoSkillMarkEffectDelegate;
    public delegate void OnShownDoSkillMarkEffect(Block iBlock);

    // 落下アニメーション完了時のデリゲート
    private OnFinishStartFallAnimation OnFinishStartFallAnimationDelegate;
    public delegate void OnFinishStartFallAnimation();

    // 敵が被ダメージした時のデリゲート
    private OnAttackedRealAndAnimation OnAttackedRealAndAnimationDelegate;
    /// <summary>
    /// Invoked with this object after a surviving enemy's reaction, after Death of a non-boss or of
    /// a boss on its finishing wave, and from OnWaitedNextWaveAnimation.
    /// </summary>
    public delegate void OnAttackedRealAndAnimation(LayerObject iLayerObject);

    // ジャンプ移動アニメーション時のデリゲート
    private OnFinishJumpMoveAnimation OnFinishJumpMoveAnimationDelegate;
    public delegate void OnFinishJumpMoveAnimation();

    /// <summary>
    /// Kept so NextWave can read the maxHp of the enemy's new wave from the same data.
    /// </summary>
    private Wave.WAVE_ENEMY_DATA MyEnemyData;
    private bool IsShowGetDownEffect;
    private bool IsChangeScaleAtJump;

    private void Awake()
    {
        IsShake = false;
    }

    /**
     * GameManager　から呼ばれる
     **/
    public void UpdateGameManager(float iDeltaTime)
    {
        if (Type == -1) {
            return;
        }

        // 全エフェクト終了待ち
        if (IsWaitFinishAllEffect) {
            // Cleared first so the finishing branch runs exactly once per reserved death.
            IsWaitFinishAllEffect = false;
            bool SendIsLastEnemy = false;

            // For a boss whose GetIsTodomeByWaveIndex is false, NextWave moves to the next wave
            // and refills HP; a true result skips Death and asks GameManager to check whether all
            // are killed. Every other case, including any normal enemy, ends in Death(false).
            if (GetEnemyData().isBoss && !GetEnemy().GetIsTodomeByWaveIndex()) {
                // Wave が残っている場合
                SendIsLastEnemy = NextWave();
            }

            if (!SendIsLastEnemy) {
                // SendIsLastEnemy == false
                Death(false);
            }
            else {
                // 全てのウェーブが終了してる場合
                GameManager.Instance.CheckKilledAllAndContinueGame(this);
            }
        }

        // アニメーション
        if (IsFly) {
            // While flying, the shadow fades with the drawn height: alpha = 1 - height * 0.005, so
            // height 0 gives 1, 100 gives 0.5, and 200 or more clamps to 0. Height adds the sub
            // object's local y and its enemy image offset when one exists.
            float PosY;
            Vector3 Pos = AttachTarget.transform.localPosition;
            PosY = Pos.y;
            if (SubLayerObject != null) {
                 PosY += SubLayerObject.gameObject.transform.localPosition.y + SubLayerObject.GetEnemyImageOffsetY();
            }

            float Alpha = 1 - (PosY * 0.005f);
            if (Alpha < 0f) {
                Alpha = 0f;
            }
            ShadowColor.a = Alpha;
            Shadow.GetComponent<SpriteRenderer>().color = ShadowColor;
        }

        // SubLayerObject更新
        if (SubLayerObject != null) {
            // The sub object is updated after this object's own finishing and shadow steps in the
            // same frame.
            SubLayerObject.UpdateGameManager(iDeltaTime);
        }
    }

    /**
     * 救出終了時（タイムオーバー）
     * */
    private void OnRescued(TimerController.TIMER iTimer)
    {
        // ゲーム進行を再開させる
        GameManager.Instance.SetIsRescuing(false);
        Death(false);
    }

    /**
     * インスタンス生成時に呼ばれる（LayerObjectManager）
     **/
    public void Initialize(int iIdX, int iIdY)
    {
        // InitializeCommon receives the manager's transform and the grid ids, which set IdX and
        // IdY used by every lookup below.
        InitializeCommon(LayerObjectManager.Instance.gameObject.transform, iIdX, iIdY);

        // Names the object after its ids, for example "LayerObject3_5" for IdX 3 and IdY 5.
        gameObject.name = "LayerObject" + IdX + "_" + IdY;

        // 自動的にリセットされる
        IsWaitFinishDeathAnimation = false;
        IsWaitFinishAllEffect = false;
        IsHide = false;
        IsReceivedDoSkill = false;

        //Flay
        StopFly();
        IsJumMove = false;

        // Both child lookups must succeed; a missing child leaves FindChild with null and the
        // .gameObject access throws before ChangeLayerType can run.
        AttachTarget = transform.FindChild("AttachTarget").gameObject;

        // A dark gray, fully transparent shadow; ChangeLayerType raises alpha to 1 when the cell
        // gets an occupant that casts one.
        ShadowColor = new Color(0.156f, 0.156f, 0.156f, 0f);
        Shadow = transform.FindChild("shadow").gameObject;
        Shadow.GetComponent<SpriteRenderer>().color = ShadowColor;
        // Each step of IdY lowers the shadow's sortingOrder by 10, so rows with a smaller IdY draw
        // in front.
        Shadow.GetComponent<SpriteRenderer>().sortingOrder = (GameSettings.BLOCKCOUNT_Y - iIdY) * 10;

        // Every cell starts blank, which also deactivates its GameObject until something is
        // placed.
        ChangeLayerType(LayerObject.TYPE_BLANK);
    }

    /**
     * ゲーム終了時に呼ばれる（LayerObjectManager）
     * */
    public void FinalizeManager()
    {
        // SubLayerObjectを開放
        if (SubLayerObject != null) {
            // Switching to blank returns the sub object to its pool and clears the reference.
            FreeLayerObject();
        }
    }

    /**
     * Typeが空欄かどうかを取得
     * */
    public bool GetIsBlank()
    {
        // Reads Type from whatever LayerObject the manager holds at this cell's ids rather than
        // from this instance's field.
        LayerObject LayerObject = LayerObjectManager.Instance.GetLayerObject(IdX, IdY);
        return LayerObject.Type == LayerObject.TYPE_BLANK;
    }

    /**
     *  取得
     **/
    public float GetDistance(LayerObject iTarget)
    {
        // Euclidean length of the two axis gaps, for example X gap 3 and Y gap 4 give 5.
        return Vector2.Distance(Vector2.zero, new Vector2(GetDistanceX(iTarget), GetDistanceY(iTarget)));
    }

    /**
     * X相対座標の距離を取得
     **/
    public float GetDistanceX(LayerObject iTarget)
    {
        // iTarget must hold a SubLayerObject with an Enemy, since both are dereferenced unchecked.
        // A boss is measured against both its own column and the next one, taking the nearer: self
        // IdX 5 and boss IdX 3 give 2 and 1, so 1.
        if (iTarget.SubLayerObject.Enemy.GetIsBoss()) {
            float Distance = Mathf.Abs(IdX - iTarget.IdX);
            float DistanceOtherSide = Mathf.Abs(IdX - (iTarget.IdX + 1));

            return (Distance >= DistanceOtherSide) ? DistanceOtherSide : Distance;
        }

        return Mathf.Abs(IdX - iTarget.IdX);
    }

    /**
     * Y相対座標の距離を取得
     **/
    public float GetDistanceY(LayerObject iTarget)
    {
        // Same two-cell rule on the Y axis: self IdY 1 and boss IdY 3 compare 2 with 3 and return
        // 2.
        if (iTarget.SubLayerObject.Enemy.GetIsBoss()) {
            float Distance = Mathf.Abs(IdY - iTarget.IdY);
            float DistanceOtherSide = Mathf.Abs(IdY - (iTarget.IdY + 1));

            return (Distance >= DistanceOtherSide) ? DistanceOtherSide : Distance;
        }

        return Mathf.Abs(IdY - iTarget.IdY);
    }

    /**
     * スキルレベルを上げる
     * */
    public void SkillLevelUp(int iIncLevel, int iShimobeIndex)
    {
        // Only skill blocks take the level-up; any other occupant ignores the call.
        if (GetIsSkillBlock()) {
            SubLayerObject.AddSkillLevel(iIncLevel, true, iShimobeIndex);
        }
    }

    /**
     * 通常時のColorブロックかどうか
     **/
    public bool GetIsNormalBlockState()
    {
        // Asks the color block at the same ids, not this layer.
        ColorBlock targetBlock = ColorBlockManager.Instance.GetBlockByID(IdX, IdY);
        return targetBlock.ColorBlockHealth.GetIsNormalBlockState();
    }

    public bool GetIsSkillBlock()
    {
        return Type == LayerObject.TYPE_SKILL;
    }

    public bool GetIsBlankAndIsNormalBlockState()
    {
        return GetIsBlank() && GetIsNormalBlockState();
    }

    /**
     * 対象Typeかどうかを判定
     **/
    public bool GetIsMatchType(int iType)
    {
        LayerObject LayerObject = LayerObjectManager.Instance.GetLayerObject(IdX, IdY);
        return LayerObject.Type == iType;
    }

    public void HideSkillLayerObject()
    {
        // Only skill occupants can be hidden; IsHide also stops Attacked from reserving the skill.
        if (Type == TYPE_SKILL) {
            IsHide = true;
            gameObject.SetActive(false);
        }
    }

    public void ShowLayerObject()
    {
        IsHide = false;
        gameObject.SetActive(true);
    }

    public void FreeLayerObject()
    {
        ChangeLayerType(TYPE_BLANK);
    }

    /**
     * スキルブロックに変更
     **/
    public void ChangeLayerObjectToSkill(AttackData.SKILL_DATA iSkillData)
    {
        // Placement only happens on a blank cell; otherwise the call does nothing. The color block
        // underneath is then turned from a heal block back to normal.
        if (GetIsBlank()) {
            ChangeLayerType(TYPE_SKILL);
            IsHide = false;
            IsReceivedDoSkill = false;

            SubLayerObject = SubLayerObjectManager.Instance.GetFreeSubLayerObject(TYPE_SKILL);
            SubLayerObject.InitializeSkill(this, iSkillData);
            ColorBlock Block = ColorBlockManager.Instance.GetBlockByID(IdX, IdY);
            Block.ChangeHealBlockToNormal();
        }
    }

    /**
     * エネミーブロックに変更
     **/
    public void ChangeLayerObjectToEnemy(Wave.WAVE_ENEMY_DATA iEnemyData)
    {
        MyEnemyData = iEnemyData;

        // isBoss picks both the Type value and which pool the sub object comes from.
        if (!MyEnemyData.isBoss) {
            ChangeLayerType(TYPE_ENEMY);
        }
        else {
            ChangeLayerType(TYPE_BOSS);
        }

        IsWaitFinishDeathAnimation = false;
        IsWaitFinishAllEffect = false;

        if (!MyEnemyData.isBoss) {
            SubLayerObject = SubLayerObjectManager.Instance.GetFreeSubLayerObject(TYPE_ENEMY);
        }
        else {
            SubLayerObject = SubLayerObjectManager.Instance.GetFreeSubLayerObject(TYPE_BOSS);
        }

        SubLayerObject.InitializeEnemy(this, MyEnemyData, IdX, IdY);

        // MaxHP comes from the enemy's current wave while HP comes from the data's hp, clamped by
        // SetHP to MaxHP; LastHP is synced so no reaction is pending.
        int WaveIndex = SubLayerObject.Enemy.GetWaveIndex();
        MaxHP = MyEnemyData.weveEnemyWaveData[WaveIndex].maxHp;
        SetHP(MyEnemyData.hp);

        LastHP = HP;
    }

    // 敵が怒り状態になっているかチェックして移行
    public void CheckAngry()
    {
        // Requires an occupant; SubLayerObject is not null-checked here.
        SubLayerObject.CheckAngry();
    }

    /**
     * 爆弾を投げるエフェクト付きで爆弾に初期化
     * */
    public void ChangeLayerObjectToBombAndThrowFromEnemy(Vector3 iFrom, Wave.WAVE_BOMB_DATA iBombData, OnFinishJumpMoveAnimation iOnFinishJumpMoveAnimationDelegate)
    {
        // The bomb is placed first, then jumps from iFrom to this cell with no delay, no shake or
        // particles and default height and time.
        ChangeLayerObjectToBomb(iBombData);
        
        this.StartJumpMove(iFrom, 0f, iOnFinishJumpMoveAnimationDelegate, false);
    }

    /**
     * 爆弾ブロックに初期化
     * */
    public void ChangeLayerObjectToBomb(Wave.WAVE_BOMB_DATA iBombData)
    {
        ChangeLayerType(TYPE_BOMB);

        // A bombId of -1 requests a random id from RandomManager.Range(0, 10). The data is a
        // reference type, since GetBombData can return null for it, so the chosen id is written
        // back into the caller's data.
        if (iBombData.bombId == -1) {
            iBombData.bombId = RandomManager.Range(0,10);
        }

        SubLayerObject = SubLayerObjectManager.Instance.GetFreeSubLayerObject(TYPE_BOMB);
        SubLayerObject.InitializeBomb(iBombData.bombId, this, iBombData, IdX, IdY);
    }

    /**
     * 影を隠す
     * */
    public void HideShadow()
    {
        Shadow.SetActive(false);
    }


    /**
     * 影を表示してもいいかどうか
     * */
    private bool IsExistShadow()
    {
        // Enemies, bosses and bombs cast a shadow; blank and skill cells do not.
        return (Type != TYPE_BLANK && Type != TYPE_SKILL);
    }

    /**
     * Layer ObjectのIDを変更
     * */
    public void ChangeLayerType(int iType)
    {
        Type = iType;
        gameObject.SetActive(Type != TYPE_BLANK);
        Shadow.SetActive(IsExistShadow());

        // リセット
        if (IsExistShadow()) {
            // Falls and jumps may have left alpha low, so each new shadowed occupant starts fully
            // visible.
            ShadowColor.a = 1f;
            Shadow.GetComponent<SpriteRenderer>().color = ShadowColor;
        }
        
        // 影の補正
        if (iType == TYPE_BOSS) {
            Shadow.transform.localScale = new Vector3(2f, 2f, 1f);
            Shadow.transform.localPosition = BOSS_SHADOW_POS;
        }
        else {
            Shadow.transform.localScale = Vector3.one;
            Shadow.transform.localPosition = NORMAL_SHADOW_POS;
        }

        // Resets the AttachTarget scale, the shake and dead flags for the new occupant.
        AttachTarget.transform.localScale = Vector3.one;

        IsRealDead = false;
        IsShake = false;
        ShakeSize = 0;
        if (Type == TYPE_BOSS) {
            // A boss gets an OffsetPos of (50, 0) and every other type gets zero; ResetPosByID
            // then places the object from its ids.
            OffsetPos = new Vector2(50, 0);
        }
        else {
            OffsetPos = new Vector2(0, 0);
        }
        ResetPosByID();

        // The sub object is freed only on the switch to blank; changing between non-blank types
        // keeps the reference until a ChangeLayerObjectTo method overwrites it.
        if (SubLayerObject != null && Type == TYPE_BLANK) {
            StopFly();
            SubLayerObject.Free();
            SubLayerObject = null;
        }
    }

    /**
     * 対象に向けて移動 
     **/
    public void StartJumpMove(Vector3 iFrom, float iDelay, OnFinishJumpMoveAnimation iOnFinishJumpMoveAnimation, bool iIsShowEffect, float iJumpHeightRate = 1.0f, float iTimeRate = 1.0f)
    {
        // A jump already in progress makes later requests do nothing, including their callbacks.
        if (!IsJumMove) {
            IsShowGetDownEffect = iIsShowEffect;
            IsChangeScaleAtJump = iIsShowEffect;

            Vector2 SZ = new Vector2(iFrom.x, iFrom.y);
            Vector2 SG = new Vector2(GetFixedX(), GetFixedY());
            float Distance = Vector2.Distance(SZ, SG);
            // Duration is ENEMY_THROW_BASETIME times iTimeRate, and the peak height is 300 times
            // iJumpHeightRate.
            float Time = GameSettings.ENEMY_THROW_BASETIME * iTimeRate;
            StartFly();
            IsJumMove = true;
            JumpMoveFromPos = SZ;
            JumpMoveMaxHeight = 300.0f * iJumpHeightRate;
            OnFinishJumpMoveAnimationDelegate = iOnFinishJumpMoveAnimation;
            // The object snaps to the start point immediately, so it sits there during any delay.
            SetPos(SZ.x, SZ.y);

            // Doveの前後を判定するために
            LastBlockPosIDYForJumpMove = -1;
            ResetSortingOrder();

            // Height rises over the first half with easeOutQuad and falls over the second with
            // easeInQuad, while the linear move spans the whole time; with a 1 second time and
            // rates of 1, the peak of 300 comes at 0.5 seconds.
            float HalfTime = Time * 0.5f;

            // Stops any tween still running on this GameObject so older update callbacks cannot
            // fight the new ones.
            LeanTween.cancel(gameObject);
            // 移動
            LeanTween.value(gameObject, 0, 1, Time)
                    .setDelay(iDelay)
                    .setEase(LeanTweenType.linear)
                    .setOnUpdate(OnUpdateJumpMove)
                    .setOnComplete(OnFinishJumpMove);
            // 高さ
            LeanTween.value(gameObject, 0, 1, HalfTime)
                    .setDelay(iDelay)
                    .setEase(LeanTweenType.easeOutQuad)
                    .setOnUpdate(OnUpdateJumpMoveHeight);

            // 移動中腹あたり
            LeanTween.value(gameObject, 1, 0, HalfTime)
                .setDelay(iDelay + (HalfTime))
                .setEase(LeanTweenType.easeInQuad)
                .setOnUpdate(OnUpdateJumpMoveHeight);

            if (iIsShowEffect) {
                GameStage.Instance.Shake(0.3f, 0.0f, -1);
                ParticleManager.Instance.Play("GetUpAndDown", iFrom);
            }

        }
    }

    /**
     * jumpの移動中
     * */
    public void OnUpdateJumpMove(float iValue)
    {
        // Linear interpolation toward the cell's fixed position: at iValue 0.5 the object is
        // halfway between the start and the target.
        float XSpan = GetFixedX() - JumpMoveFromPos.x;
        float YSpan = GetFixedY() - JumpMoveFromPos.y;

        float X = JumpMoveFromPos.x + (XSpan * iValue);
        float Y = JumpMoveFromPos.y + (YSpan * iValue);
        SetPos(X,Y);

        ResetSortingOrder();
    }

    /**
     * jumpの移動中
     * */
    public void OnUpdateJumpMoveHeight(float iValue)
    {
        // Lifts only the AttachTarget child, so the cell position and the shadow stay on the
        // ground while UpdateGameManager fades the shadow.
        AttachTarget.transform.localPosition = new Vector3(0f, (iValue * JumpMoveMaxHeight), 0f);

        if (IsChangeScaleAtJump) {
            // Stretches with height: at the peak value 1 the scale is 0.8 wide and 1.2 tall.
            gameObject.transform.localScale = new Vector3(1 - iValue * 0.2f, 1 + iValue * 0.2f); // Scaleを変える
        }
    }

    /**
     * jumpの移動が終了
     * */
    public void OnFinishJumpMove()
    {
        IsJumMove = false;
        // Undoes the stretch applied during the height tweens.
        gameObject.transform.localScale = Vector3.one; // Scaleを元に戻す

        if (IsShowGetDownEffect) {
            GameStage.Instance.Shake(0.8f, 0.0f, -1);

            SoundManager.Instance.PlaySe("SE_BOUND3");
            ParticleManager.Instance.Play("GetUpAndDown", GetPos());
        }

        // Called after IsJumMove is cleared, so the callback may start another jump.
        if (OnFinishJumpMoveAnimationDelegate != null) {
            OnFinishJumpMoveAnimationDelegate();
        }
    }

    /**
     * Layer objectの引数SortingORderをもとに SortingOrderをはセットする
     * */
    void ResetSortingOrder()
    {
        // Y座標に応じて、移動先を検索
        int IDY = (int)(GetY() / 100f);

        // Row index from y truncated to 100-unit steps, for example y 250 gives 2; the sub
        // object's sorting is updated only when that row changes.
        if (IDY != LastBlockPosIDYForJumpMove) {
            LastBlockPosIDYForJumpMove = IDY;
            SubLayerObject.SetSortingOrder(LastBlockPosIDYForJumpMove);
        }
    }

    /**
     * ジャンプなど上に出現できるブロックか判定
     * */
    public bool GetIsSpawnableUnderColorBlock()
    {
        return Type == TYPE_BLANK;
    }

    /**
     * 攻撃可能な対象かどうか
     * */
    public bool GetIsDamageable()
    {
        // Enemies, bosses and bombs take damage; skill and blank cells go to the else branch of
        // Attacked.
        return Type == TYPE_ENEMY || Type == TYPE_BOSS || Type == TYPE_BOMB;
    }

    /**
     * Enemy の被ダメージ処理
     **/
    public int Attacked(int iShimobePosIndex, string iAttckType, int iDamage, int iAttackShimobeType, bool iIsAttackedFromSkill, bool iIsBuffable, bool iIsShowEffect = true, Health.Sick[] iSicks = null, float iShakeSize = 1, int iScream = 0, Enemy.OnHealed iOnHealed = null, bool iIsFirstAttack = true, bool iIsWeakPoint = false)
    {
        // Returns the damage applied, which may be 0. "heal" returns 0 at once, "healfromenemy"
        // heals by iDamage and returns it, and "drain" skips the buff multipliers. Other buffable
        // damage goes through attack buffs, bonus rate, resistance, sword buff and
        // AttackBoostValue, each truncated to int: 101 times a 1.5 rate gives 151.
        if (GetIsDamageable()) {
            AttackManager.HIT_TYPE HitType = AttackManager.HIT_TYPE.Normal;

            // 回復
            if (iAttckType == "heal") {
                return 0;
            }
            else if (iAttckType == "healfromenemy") {
                // Healing skips the whole damage block below, so the method returns iDamage
                // unchanged.
                Heal(iDamage, iOnHealed);
            }

            else if (iAttckType == "drain") {
                // 吸収
            }
            else {
                // かぎづめ　などを反映
                if (iIsBuffable) {
                    // Feature buffs on the attacking slot apply whenever iIsBuffable is set, even
                    // to zero damage.
                    iDamage = (int)ShimobeManager.Instance.GetEffectedValueByFeatureEffectType(iShimobePosIndex, "attackbuff", iAttckType.ToString(), iDamage);
                }
            }

            // 回復の場合はここからスキップ
            if (iAttckType != "healfromenemy") {
                HitType = AttackManager.HIT_TYPE.Normal;

                // 吸収の場合はここからスキップ
                if (iDamage > 0) {
                    // Drain and unbuffable hits skip the multipliers but still meet the barrier
                    // and the hit-type rules.
                    if (iAttckType != "drain") {
                        if (iIsBuffable) {

                            // ゲーム内ボタンバフ攻撃力増加等
                            float RateBonus = this.SubLayerObject.GetDamageBonusRate();
                            // Rate from the sub object's in-game buttons; the cast truncates
                            // toward zero.
                            iDamage = (int)(iDamage * RateBonus);

                            if (GetIsEnemy()) {
                                int waveIndex = this.SubLayerObject.Enemy.GetWaveIndex();
                                iDamage = EnemyData.GetDamageByResistance(this.SubLayerObject.Enemy.WaveEnemyData.weveEnemyWaveData[waveIndex].resistance, iAttckType, iDamage);
                                // A negative value after resistance means the enemy absorbs the
                                // hit: it heals by the magnitude and returns it as positive,
                                // skipping HP loss, particles and the sub object's reaction. Under
                                // a barrier it instead falls through and changes nothing.
                                if (iDamage < 0 && (!this.SubLayerObject.Enemy.IsBarrier())) {
                                    Heal(-iDamage, iOnHealed);
                                    return -iDamage;
                                }
                            }
                            if (BuffIcons.Instance.IsExistBuff(BuffIcons.TYPE_SWORD)) {
                                iDamage = BuffIcons.Instance.GetBuffedValue(BuffIcons.TYPE_SWORD, iDamage, true);
                                BuffIcons.Instance.PlayUseEffect(BuffIcons.TYPE_SWORD); //ここでバフ消滅
                            }

                            // ゲームマネージャーからかかってる何かの倍率
                            iDamage = (int)(iDamage * GameManager.Instance.AttackBoostValue);
                        }
                    }

                    // バリア持ちの場合は　０
                    if (Type == TYPE_ENEMY || Type == TYPE_BOSS) {
                        // A barrier zeroes damage for enemies and bosses, and the effect branch
                        // below then shows no particle.
                        if (SubLayerObject.Enemy.IsBarrier()) {
                            iDamage = 0;
                        }
                    }

                    // 敵の場合
                    if (GetIsEnemy()) {
                        // Bombs keep HitType Normal; enemies get Critical or Guard from the
                        // attacker type against EnemyType, each scaling damage by its GameSettings
                        // factor.
                        HitType = AttackManager.GetHitType(iAttackShimobeType, GetEnemy().EnemyType);
                        // 致命的な一撃はボーナス
                        if (HitType == AttackManager.HIT_TYPE.Critical) {
                            iDamage = (int)(iDamage * GameSettings.MATCH_SHIMOBE_TYPE_ATTACKBONUS);
                        }
                        // ガード
                        else if (HitType == AttackManager.HIT_TYPE.Guard) {
                            iDamage = (int)(iDamage * GameSettings.UNMATCH_SHIMOBE_TYPE_ATTACKBONUS);
                        }
                    }
                }

                // ダメージを表示
                if (iDamage > 0) {
                    // SetHP clamps to the range 0 to MaxHP; its result is true only when HP was
                    // already 0 and the new value is below 0, and ShowDamage receives it.
                    bool diamEscaped = SetHP(HP - iDamage);
                    NumberSpriteDamageAndHealManager.Instance.ShowDamage(HitType, this, GetPos().x, GetPos().y, iDamage, diamEscaped);

                    ShimobeManager.Instance.ShowMyTurnDamage(iDamage);

                    // 集計データ
                    GameManager.Instance.MyWaveDamageData.AddDamage(iDamage, (Type == TYPE_BOSS));
                }

                // Barrier hits and heal types show no particle; weak points use their own
                // explosion.
                if (iIsShowEffect) {
                    if ((Type == TYPE_ENEMY || Type == TYPE_BOSS) && (SubLayerObject.Enemy.IsBarrier())) {
                    }
                    else if (iAttckType == "healfromenemy" || iAttckType == "heal") {
                    }
                    else if (iIsWeakPoint) {
                        ParticleManager.Instance.Play("HitEffect_WP_Explosion", GetPos());
                    }
                    else {
                        ParticleManager.Instance.Play("HitEffect_Explosion", GetPos());
                    }
                }
                // The sub object gets the old LastHP and the new HP to play the reaction; bombs
                // always get scream 0 and a first attack.
                if (Type == TYPE_ENEMY || Type == TYPE_BOSS) {
                    SubLayerObject.Attacked(iAttckType, LastHP, HP, MaxHP, iSicks, iShakeSize, iScream, iIsFirstAttack);
                }
                else if (Type == TYPE_BOMB) {
                    SubLayerObject.Attacked(iAttckType, LastHP, HP, MaxHP, iSicks, iShakeSize, 0, true);
                }
            }
        }
        else {
            // スキルブロックへの攻撃
            if (Type == TYPE_SKILL) {
                // Only a skill-sourced hit on a visible skill block that has not fired yet
                // reserves it as a combo and blinks it red.
                if (iIsAttackedFromSkill && !IsReceivedDoSkill && !IsHide) {
                    IsReceivedDoSkill = true;
                    ColorBlockManager.Instance.AddReserveComboLayerObjects(this);
                    SkillImageLightAnimationToRedBlink();
                }
            }
            return 0;
        }

        return iDamage;
    }

    /**
     * HP取得
     * */
    public int GetHP()
    {
        return HP;
    }

    /**
     * HPの割合取得
     * */
    public float GetHPPer()
    {
        // For example HP 30 of 120 gives 0.25; a MaxHP of 0 yields a non-finite float.
        return (float)HP / (float)MaxHP;
    }

    /**
     * HPセット
     * */
    private bool SetHP(int iHP)
    {
        // With MaxHP 100 and HP 20, a 50 hit gives -30, stored as 0 and not escaped; another hit
        // at 0 returns true. The value is mirrored into the enemy's WaveEnemyData.hp so the wave
        // data follows HP.
        bool IsEscaped = false;
        if (iHP >= MaxHP) {
            iHP = MaxHP;
        }
        else if (iHP < 0) {
            iHP = 0;
            if (HP == 0) {
                IsEscaped = true;
            }
        }

        HP = iHP;
        if (GetIsEnemy()) {
            GetEnemy().WaveEnemyData.hp = HP;
        }

        return IsEscaped;
    }

    public void FullHeal() {
        
    }

    /**
     * Enemy の回復処理
     **/
    public void Heal(int iHealValue, Enemy.OnHealed iOnHealed = null)
    {
        // Only living occupants heal; LastHP is synced so AttackedReal does not treat the heal as
        // damage. The shown number is -iHealValue even when MaxHP clamped the real gain.
        if (HP > 0) {
            SetHP(HP + iHealValue);
            SubLayerObject.Heal(HP, MaxHP, iOnHealed);

            LastHP = HP;

            NumberSpriteDamageAndHealManager.Instance.ShowDamage(AttackManager.HIT_TYPE.Normal, this, GetPos().x, GetPos().y, -iHealValue, false);
        }
    }

    public bool GetIsWaitReserveDeath()
    {
        // HP at or below 0 means a death is pending until Death frees the cell.
        return HP <= 0;
    }

    /**
     * 本体が被ダメージしたときに呼ばれるデリゲート + 表示されるアニメーション
     * 投げる系のアニメーションのDelayは入れていない
     * 特にターンがあるボスとかは注意
     **/
    public bool AttackedReal(int iDeathIndex, OnAttackedRealAndAnimation iOnAttackedRealAndAnimation)
    {
        // Runs only when HP changed since the last reaction; a DeathIndex of -1 becomes 0, which
        // means no delay in ReserveDeath.
        if (LastHP != HP) {
            if (iDeathIndex == -1) {
                iDeathIndex = 0;
            }
            DeathIndex = iDeathIndex;
            OnAttackedRealAndAnimationDelegate = iOnAttackedRealAndAnimation;

            // Enemy.AttackedReal receives OnAttackedReal as its callback; LastHP is synced right
            // away, so a second call before new damage returns false.
            SubLayerObject.Enemy.AttackedReal(OnAttackedReal);

            LastHP = HP;

            return true;
        }
        return false;
    }

    /**
     * update内で呼ばれる
     * */
    void OnAttackedReal()
    {

        // At 0 HP the callback moves to reserving death; otherwise the stored delegate is told
        // this object survived.
        if (HP <= 0) {
            ReserveDeath();
        }
        else {
            if (OnAttackedRealAndAnimationDelegate != null) {
                OnAttackedRealAndAnimationDelegate(this);
            }
        }
    }

    /**
     * 落下開始
     * */
    public void StartFall(float iDelay, LayerObject.OnFinishStartFallAnimation iOnFinishStartFallAnimation)
    {
        // The occupant drops from 1280 above the cell to 0 over 0.7 seconds with easeInCubic after
        // iDelay. The shadow starts at alpha 0 and, through IsFly, fades in once the height falls
        // below 200.
        StartFly();
        ShadowColor.a = 0;
        Shadow.GetComponent<SpriteRenderer>().color = ShadowColor;
        Shadow.SetActive(true);

        SubLayerObject.StartFall();

        OnFinishStartFallAnimationDelegate = iOnFinishStartFallAnimation;

        AttachTarget.transform.localPosition = new Vector3(0, 1280, 0);
        LeanTween.moveLocalY(AttachTarget, 0.0f, 0.7f)
            .setDelay(iDelay)
            .setEase(LeanTweenType.easeInCubic)
            .setOnComplete(OnCompleteStartFallAnimaion);
    }

    /**
     * 飛んでいるLayerObjectの開始
     * */
    public void StartFly()
    {
        IsFly = true;
    }

    /**
     * 飛んでいるLayerObjectの停止
     * */
    private void StopFly()
    {
        IsFly = false;
    }

    /**
     * 落下開始アニメーション 終了
     */
    public void OnCompleteStartFallAnimaion()
    {

        // Landing plays the sound, stops flying, shows the shadow fully and shakes the stage.
        // GetEnemy must be non-null here, and its boss balloon callback continues the chain.
        SoundManager.Instance.PlaySe("SE_BOUND3");

        StopFly();
        if (Shadow != null) {
            ShadowColor.a = 1;
            Shadow.GetComponent<SpriteRenderer>().color = ShadowColor;
        }

        GameStage.Instance.Shake(1f, 0.0f, -1);
        GetEnemy().ShowBossBalloon(OnShownBossBalloonAtStart);
    }


    /**
     * 落下アニメーションの初めのボスの会話終了時
     * */
    private void OnShownBossBalloonAtStart()
    {
        // The sub object completes its fall before the caller's delegate runs.
        SubLayerObject.OnCompleteStartFall();
        if (OnFinishStartFallAnimationDelegate != null) {
            OnFinishStartFallAnimationDelegate();
        }
    }

    /**
     * 特定ブロック以外の攻撃が可能かどうか
     * */
    public bool GetIsAliveAttackableObject()
    {
        // Bombs and enemies count only while HP is above 0.
        return (GetIsAttackable() && (HP > 0));
    }

    /**
     * 敵判定　特定ブロックではなく　生存確認の場合は特殊
     * */
    public bool GetIsAliveEnemy()
    {
        // An enemy at 0 HP still counts as alive while GetIsTodomeByWaveIndex returns false, since
        // a wave boss then refills in NextWave.
        return (GetIsEnemy() && ((HP > 0) || (!GetEnemy().GetIsTodomeByWaveIndex())));
    }

    /**
     * ダメージを食らった分
     * */
    public int GetDamage()
    {
        // For example MaxHP 120 and HP 45 give 75.
        return MaxHP - HP;
    }

    /**
     * 攻撃可能かどうか
     * */
    public bool GetIsAttackable()
    {
        return (GetIsEnemy() || GetIsBomb());
    }

    /**
     * Enemy または ボス
     * */
    public bool GetIsEnemy()
    {
        return (Type == TYPE_ENEMY) || (Type == TYPE_BOSS);
    }

    /**
     * 敵検索　特に大ボス周りが敵と判定される範囲
     * */
    public bool GetIsEnemyThinkLargeSize()
    {
        // Like GetIsBlank, reads the Type of the manager's object at these ids.
        LayerObject LayerObject = LayerObjectManager.Instance.GetLayerObject(IdX, IdY);
        return (LayerObject.Type == TYPE_ENEMY) || (LayerObject.Type == TYPE_BOSS);
    }

    /**
     * 爆弾
     * */
    public bool GetIsBomb()
    {
        return (Type == TYPE_BOMB);
    }


    /**
     * エネミーのターンが自分かどうか
     * */
    public bool GetIsActiveTurn()
    {
        return (SubLayerObject != null&& SubLayerObject.GetIsActiveTurn());
    }

    /**
     * Enemy のターンをリセット
     * */
    public void ResetTurnEnemy()
    {
        if (SubLayerObject != null) {
            SubLayerObject.ResetTurn();
        }
    }

    /**
     * エネミーのカウント
     * */
    public void NextTurnEnemy(bool iIsStepTurn)
    {
        if (SubLayerObject != null) {
            SubLayerObject.NextTurnEnemy(iIsStepTurn);
        }
    }

    /**
     * 爆弾のカウント
     * */
    public void NextTurnBomb(bool iIsStepTurn)
    {
        if (SubLayerObject != null) {
            SubLayerObject.NextTurnBomb(iIsStepTurn);
        }
    }

    /**
     * ターンを処理したかをエネミーが判定
     * */
    public bool GetIsEndMyTurnEnemy()
    {
        // Unlike the turn calls above, this and the next few methods do not null-check and need an
        // occupant.
        return SubLayerObject.GetIsEndMyTurnEnemy();
    }

    /**
     * ターンを処理したかを爆弾が判定
     * */
    public bool GetIsEndMyTurnBomb()
    {
        return SubLayerObject.GetIsEndMyTurnBomb();
    }


    /**
     * 自分のターンがきたら処理を開始 enemy
     * */
    public void StartMyTurnEnemy(Enemy.OnEndTurn iOnEndTurn)
    {
        SubLayerObject.StartMyTurnEnemy(iOnEndTurn);
    }

    /**
     * 自分のターンがきたら処理を開始 bomb
     * */
    public void StartMyTurnBomb(Bomb.OnEndTurn iOnEndTurn)
    {
        SubLayerObject.StartMyTurnBomb(iOnEndTurn);
    }

    /**
     * 中の物体のアルファを0に
     * */
    public void ChangeObjectAlpha(bool iIs0)
    {
        // true fades the occupant to ENEMY_COLOR_ALPHA; false restores ENEMY_COLOR_NORMAL.
        if (iIs0) {
            SubLayerObject.ChangeAlpha(GameSettings.ENEMY_COLOR_ALPHA);
        }
        else {
            SubLayerObject.ChangeAlpha(GameSettings.ENEMY_COLOR_NORMAL);
        }
    }

    /**
     * 中の物体を表示・非表示
     * */
    public void ChangeObjectActive(bool iIsActive)
    {
        if (SubLayerObject != null) {
            SubLayerObject.ChangeActive(iIsActive);
        }
    }
    
    /**
     * バレン・大ボスのリザーブダイ
     * */
    public void OnCompleteEnemyDeathAnimation()
    {
        // Counts only after DoReserveDeath set the wait flag; the next UpdateGameManager then
        // finishes the death.
        if (IsWaitFinishDeathAnimation) {
            IsWaitFinishAllEffect = true;
        }
    }

    /**
     * 最終ボスが逃げるアニメーションの終了
     * */
    public void OnCompleteEnemyEscapeAnimation()
    {
        // Escape goes through Death(true), which calls CheckKilledAllAndContinueGame instead of
        // OnKilledEnemy.
        Death(true);
    }

    /**
     * スキルの光が1回点滅する
     * */
    public void SkillImageLightAnimationToRedBlink()
    {
        SubLayerObject.SkillImageLightAnimationToRedBlink();
    }

    /**
     * コマ付　死亡
     * */
    public void DeathByPoison()
    {
        // Ends in the same Death(false) path as a normal kill.
        Death(false);
    }

    /**
     * 爆発死
     * */
    public void DeathBomb()
    {
        Death(false);
    }

    /**
     * 回転アニメーション化像付
     * */
    public void ChangeAttachTargetAnimation(string iAnimationID)
    {
        // The animator trigger fires only on an occupied, non-skill cell whose AttachTarget has a
        // child.
        if (!GetIsBlank() && !GetIsMatchType(TYPE_SKILL) && AttachTarget.transform.childCount > 0) {
            AttachTarget.GetComponent<Animator>().SetTrigger(iAnimationID);
        }
    }
    #region Private Method

    /// <summary>
    /// The enemy must advance its wave before the index is read, so MaxHP comes from the new wave;
    /// HP refills to it and LastHP syncs so no reaction is pending.
    /// </summary>
    private bool NextWave()
    {
        NetLog.Log.d("2.1 LayerObject.NextWave");
        bool IsLastEnemy = GetEnemy().NextWave();
        int WaveIndex = SubLayerObject.Enemy.GetWaveIndex();
        MaxHP = MyEnemyData.weveEnemyWaveData[WaveIndex].maxHp;
        SetHP(MaxHP);

        LastHP = HP;

        return IsLastEnemy;
    }

    /**
     * ダメージ処理
     * */
    private void ReserveDeath()
    {
        NetLog.Log.d("LayerObject.OnAttackedReal...", (HP <= 0));

        // DeathIndex staggers several deaths: index 2 waits two DEATH_ANIMATION_INTERVAL periods,
        // and index 0 dies at once.
        if (DeathIndex > 0) {
            TimerController.Instance.AddTimer(DeathIndex * GameSettings.DEATH_ANIMATION_INTERVAL, OnWaitedReserveDeath);
        }
        else {
            DoReserveDeath();
        }
    }

    /** 
     * ダメージによる死亡
     * */
    private void OnWaitedReserveDeath(TimerController.TIMER iTimer)
    {
        DoReserveDeath();
    }

    /**
     * ダメージによる死亡 タイマー発射後
     **/
    private void DoReserveDeath()
    {
        // A boss whose GetIsTodomeByWaveIndex is false skips waiting for the death animation and
        // flags IsWaitFinishAllEffect directly, so the next update advances its wave; others wait
        // for OnCompleteEnemyDeathAnimation.
        SubLayerObject.Enemy.ReserveDeath();

        bool IsDelayFinishWave = true;
        if (GetEnemyData().isBoss && !GetEnemy().GetIsTodomeByWaveIndex()) {
            IsWaitFinishAllEffect = true;
            IsDelayFinishWave = false;
        }
        if (IsDelayFinishWave) {
            IsWaitFinishDeathAnimation = true;
        }
    }

    /**
     * 死亡　共通
     * */
    private void Death(bool iIsEscape)
    {
        // Clears the wait flag and forces HP to 0 before the enemy and managers are told.
        IsWaitFinishDeathAnimation = false;
        IsRealDead = true;
        SetHP(0);

        if (GetIsEnemy()) {
            SubLayerObject.Enemy.Death(iIsEscape);
            if (!iIsEscape) {
                LayerObjectManager.Instance.OnKilledEnemy(this);
            }
            else {
                // 撤退
                GameManager.Instance.CheckKilledAllAndContinueGame(this);
            }

            // Non-bosses and bosses on their finishing wave report through the stored delegate; a
            // wave boss reports later through OnWaitedNextWaveAnimation.
            if (!GetEnemyData().isBoss || GetEnemy().GetIsTodomeByWaveIndex()) {
                if (OnAttackedRealAndAnimationDelegate != null) {
                    OnAttackedRealAndAnimationDelegate(this);
                }
            }
        }

        // Every death ends by making the cell blank, which frees the sub object and deactivates
        // this GameObject.
        FreeLayerObject();
    }

    public void OnWaitedNextWaveAnimation()
    {
        // Lets a boss that moved to its next wave report through the same delegate once that
        // animation ends.
        if (OnAttackedRealAndAnimationDelegate != null) {
            OnAttackedRealAndAnimationDelegate(this);
        }
    }

    /**
     * 救出開始
     */
    private void OnstartRescue()
    {
        // Needs an enemy occupant, since Enemy is dereferenced unchecked.
        SubLayerObject.Enemy.StartRescue();
    }

    /**
     * 救出終了時（時間切れ以外）
     * */
    private void OnFinishRescue()
    {
        // Ends the rescue as a normal kill through Death(false).
        Death(false);
    }

    /**
     * 宝箱回収
     * */
    private void OnGotChest(int iChestBoxType)
    {
        // Adds one chest of the given type to GameManager's count.
        GameManager.Instance.IncChestCount(iChestBoxType, 1);
    }
    #endregion

    /**
     * 情報取得
     * */
    public AttackData.SKILL_DATA GetSkillData()
    {
        // Returns null while the cell is blank.
        if (SubLayerObject != null) {
            return SubLayerObject.SkillData;
        }
        return null;
    }
    public Enemy GetEnemy()
    {
        if (SubLayerObject != null) {
            return SubLayerObject.Enemy;
        }
        return null;
    }

    /**
     * バリアがついているか
     * */
    public bool GetIsExistBarrier()
    {
        if (GetIsEnemy()) {
            Enemy Enemy = GetEnemy();
            if (Enemy != null) {
                return Enemy.GetIsExistBarrier();
            }
        }
        return false;
    }

    /**
     * 無効アイコンがついているか
     * */
    public bool GetIsExistInvalidSickShields()
    {
        if (GetIsEnemy()) {
            Enemy Enemy = GetEnemy();
            if (Enemy != null) {
                return Enemy.GetIsExistInvalidSickShields();
            }
        }
        return false;
    }

    public Wave.WAVE_ENEMY_DATA GetEnemyData()
    {
        // Returns null when there is no sub object; otherwise reads the data from its Enemy.
        if (SubLayerObject != null) {
            return SubLayerObject.Enemy.WaveEnemyData;
        }

        return null;
    }

    public Wave.WAVE_BOMB_DATA GetBombData()
    {
        // Also needs the sub object to hold a Bomb, so enemy and skill cells return null.
        if (SubLayerObject != null && SubLayerObject.Bomb != null) {
            return SubLayerObject.Bomb.BombData;
        }

        return null;
    }
}

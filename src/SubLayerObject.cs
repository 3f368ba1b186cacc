/*
 * Pooled sprite object that sits under a grid block and shows it as an enemy, boss, skill mark or
 * bomb, handing the type-specific behaviour to its own Enemy and Bomb helpers. Initialize runs
 * once per pooled instance and ends in Free, which parks it inactive under the manager. An
 * InitializeEnemy, InitializeSkill or InitializeBomb call then binds it to a LayerObject through
 * Active, and Free returns it to the pool. HP, position and grid ids are read back from that
 * parent LayerObject, so most getters need a prior Active call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubLayerObject : MonoBehaviour
{
	public bool IsActive { get; private set; }
	public AttackData.SKILL_DATA SkillData { get; private set; }
	public Enemy Enemy { get; private set; }
	public Bomb Bomb { get; private set; }
	/// <summary>
	/// Set only by Active and kept after Free. Null before the first activation, which is why
	/// ChangeAlpha checks it.
	/// </summary>
	LayerObject Parent;
	int SkillLevel;
	bool IsEnemy;
	bool IsBomb;
	[SerializeField] GameObject EnemyImage;
	[SerializeField] GameObject SkillImage;
	[SerializeField] GameObject SkillImageLight;
	[SerializeField] GameObject MatchTypeIcon;
	[SerializeField] GameObject UnMatchTypeIcon;
	[SerializeField] NumberSprite SkillLevelNumberSprite;
	[SerializeField] GameObject ChestImage;
	[SerializeField] SortingLayerGroup SortingLayerGroup;
	[SerializeField] ParticleSystem AngryMark;
	[SerializeField] GameObject WeakPoint;
	[SerializeField] InvalidSickShields InvalidSickShields;

	float DeathAnimationTargetRot;
	float DeathAnimationOrgX;
	float DeathAnimationOrgY;
	float DeathAnimationMoveX;
	float DeathAnimationMoveY;
	float DeathAnimationCurX;

	/// <summary>
	/// Both helpers are created for every type, but only the IsEnemy or IsBomb flag set here
	/// decides whether per-frame updates, CheckAngry and the fall calls reach them. A skill object
	/// only prepares its hidden level counter. The closing Free call leaves the new instance
	/// inactive in the pool.
	/// </summary>
	public void Initialize(int iType)
	{
		IsActive = false;
		IsEnemy = false;
		IsBomb = false;

		Enemy = new Enemy(this);
		Bomb = new Bomb(this);

		if(AngryMark != null) AngryMark.Stop();

		switch(iType)
		{
			case LayerObject.TYPE_ENEMY:
			case LayerObject.TYPE_BOSS:
				IsEnemy = true;
				Enemy.Initialize(iType, InvalidSickShields);
				break;
			case LayerObject.TYPE_SKILL:
				SkillLevelNumberSprite.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP0BWMini, false, NumberSprite.ADJUST_RIGHT, false);
				SkillLevelNumberSprite.gameObject.SetActive(false);
				break;
			case LayerObject.TYPE_BOMB:
				IsBomb = true;
				Bomb.Initialize();
				break;
		}

		SortingLayerGroup = GetComponent<SortingLayerGroup>();

		Free();
	}

	public void FinalizeManager()
	{
		Enemy.FinalizeManager();
		Bomb.FinalizeManager();
	}

	public void UpdateGameManager(float iDeltaTime)
	{
		if(IsEnemy) Enemy.UpdateGameManager(iDeltaTime);
		else if(IsBomb) Bomb.UpdateGameManager(iDeltaTime);
	}

	public ParticleSystem GetAngryMark() { return AngryMark; }

	public float GetSkillAnimationNormalizedTime()
	{
		return SkillImageLight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
	}
	
	public float GetChestAnimationNormalizedTime()
	{
		return ChestImage.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	/// <summary>
	/// Active runs first, so this object is already marked active when the search below skips it by
	/// reference. The light animation then starts at the normalized time of another active skill
	/// mark, or at 0 when there is none. Resetting SkillLevel to 0 before adding means the level
	/// equals iSkillData.SkillLevel rather than piling onto a value left from earlier pool use.
	/// </summary>
	public void InitializeSkill(LayerObject iLayerObject, AttackData.SKILL_DATA iSkillData)
	{
		SkillData = iSkillData;
		Active(iLayerObject);

		SkillImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.SkillMarks[iSkillData.SkillID];
		SkillImageLight.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.SkillMarkLights[iSkillData.SkillID];

		float Normalize = 0;
		SubLayerObject _object = SubLayerObjectManager.Instance.GetFirstFindedObjectWithType(LayerObject.TYPE_SKILL, this);
		if(_object != null)
		{
			Normalize = _object.GetSkillAnimationNormalizedTime();
		}
		SkillImageLight.GetComponent<Animator>().Play(0, 0, Normalize);

		SkillLevel = 0;
		AddSkillLevel(iSkillData.SkillLevel, false);
	}
	/// <summary>
	/// A iShimobeIndex of -2 means no index is recorded. Any other value is appended to lvupSIndex,
	/// and the list is created on first use. The counter shows only from level 2 up. For example, a
	/// skill created at level 1 has a hidden counter, and AddSkillLevel(1) raises it to 2 and shows
	/// "2".
	/// </summary>
	public void AddSkillLevel(int iAddLevel, bool iIsEffective = true, int iShimobeIndex = -2)
	{
		SkillLevel += iAddLevel;
		SkillData.SkillLevel = SkillLevel;
		if (iShimobeIndex != -2)
		{
			if (SkillData.lvupSIndex == null)
				SkillData.lvupSIndex = new List<int>();
			SkillData.lvupSIndex.Add(iShimobeIndex);
		}

		SkillLevelNumberSprite.gameObject.SetActive(SkillLevel > 1);
		if(SkillLevel > 1)
		{
			SkillLevelNumberSprite.SetNumber(SkillLevel, false);
		}
	}

	public void SkillImageLightAnimationToRedBlink()
	{
		SkillImageLight.GetComponent<Animator>().SetTrigger("redblink");
	}

	public void StandbyExplosion()
	{
		SubLayerObjectManager.Instance.AddStandbyExplosionBomb(Bomb);
	}

	/// <summary>
	/// Returns 0 when no EnemyImage is assigned, which happens on the non-enemy prefabs.
	/// </summary>
	public float GetEnemyImageOffsetY()
	{
		if(EnemyImage != null)
		{
			return EnemyImage.transform.localPosition.y + 33 /* = Adjust Move HPGage */;
		}
		return 0;
	}
	
	public void InitializeEnemy(LayerObject iLayerObject, Wave.WAVE_ENEMY_DATA iEnemyData, int iIdX, int iIdY)
	{
		Active(iLayerObject);

		SetMatchType(AttackManager.HIT_TYPE.Normal);

		Enemy.InitializeEnemy(iLayerObject, iEnemyData, iIdX, iIdY);
	}
	public void CheckAngry()
	{
		if(IsEnemy) Enemy.CheckAngry();
	}
	public void InitializeBomb(int iBombType, LayerObject iLayerObject, Wave.WAVE_BOMB_DATA iBombData, int iIdX, int iIdY)
	{
		Active(iLayerObject);

		Bomb.InitializeBomb(iBombType, iLayerObject, iBombData, iIdX, iIdY);
	}

	public float GetDamageBonusRate()
	{
		if(GetIsEnemy())
		{
			return Enemy.GetDamageBonusRate();
		}

		return 1.0f;
	}

	/// <summary>
	/// Dispatches on the parent's type, not on the IsEnemy flag. Skill-type parents fall through
	/// and ignore the hit.
	/// </summary>
	public void Attacked(string iAttackType, int iLastHP, int iHP, int iMaxHP, Health.Sick[] iSicks, float iShakeSize, int iScream = 0, bool iIsAttackableBarrier = true)
	{
		switch(Parent.Type)
		{
			case LayerObject.TYPE_ENEMY:
			case LayerObject.TYPE_BOSS:
				Enemy.Attacked(iAttackType, iLastHP, iHP, iMaxHP, iSicks, iShakeSize, iScream, iIsAttackableBarrier);
				break;
			case LayerObject.TYPE_BOMB:
				Bomb.DirectAttacked(iAttackType);
				break;
		}
	}

	public void Heal(int iHP, int iMaxHP, Enemy.OnHealed iOnHealed)
	{
		Enemy.Heal(iHP, iMaxHP, iOnHealed);
	}

	public int GetHP()
	{
		return Parent.GetHP();
	}

	public float GetHPPer()
	{
		return Parent.GetHPPer();
	}

	public Vector3 GetPos()
	{
		return Parent.GetPos();
	}

	public Vector3 GetEffectPos()
	{
		return Parent.GetEffectPos();
	}

	public int GetIdX()
	{
		return Parent.IdX;
	}

	public int GetIdY()
	{
		return Parent.IdY;
	}

	public void DeathBomb()
	{
		Parent.DeathBomb();
	}

	/// <summary>
	/// Tweens are cancelled first so a running death animation cannot overwrite the reset scale,
	/// rotation and position afterwards. The object is then reparented under the manager and
	/// disabled, which makes it available again to GetFreeSubLayerObject.
	/// </summary>
	public void Free()
	{
		LeanTween.cancel(gameObject);
		ChangeAlpha(Color.white);
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
		transform.SetParent(SubLayerObjectManager.Instance.gameObject.transform);
		gameObject.SetActive(false);
		IsActive = false;
	}

	/// <summary>
	/// Reparents under the parent's AttachTarget and resets rotation, scale and alpha so nothing
	/// from earlier pool use remains. It places enemies and bosses at their configured offsets and
	/// everything else at the origin, then sets draw order from the row.
	/// </summary>
	void Active(LayerObject iLayerObject)
	{
		IsActive = true;
		Enemy.Active();

		Parent = iLayerObject;

		LeanTween.cancel(gameObject);

		transform.SetParent(Parent.AttachTarget.transform);
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;

		ChangeAlpha(Color.white);

		if(Parent.Type == LayerObject.TYPE_ENEMY)
		{
			transform.localPosition = GameSettings.ENEMY_POSITION;
		}
		else if(Parent.Type == LayerObject.TYPE_BOSS)
		{
			transform.localPosition = GameSettings.BOSS_POSITION;
		}
		else
		{
			transform.localPosition = Vector3.zero;
		}
		
		gameObject.SetActive(true);
		
		SetSortingOrder(iLayerObject.IdY);
	}
	
	/// <summary>
	/// Rows with a larger IdY get a lower order and draw behind, with 30 orders between adjacent
	/// rows. If BLOCKCOUNT_Y is 8, row 2 gets order 180 and row 3 gets 150.
	/// </summary>
	public void SetSortingOrder(int iIDY)
	{
		SortingLayerGroup.SetSortingOrder((GameSettings.BLOCKCOUNT_Y - iIDY) * 30);
	}

	/// <summary>
	/// Does nothing until a parent has been set. Enemies and bosses tint through Enemy, and other
	/// types tint the whole game object.
	/// </summary>
	public void ChangeAlpha(Color iColor)
	{
		if(Parent != null)
		{
			if(Parent.Type == LayerObject.TYPE_ENEMY || Parent.Type == LayerObject.TYPE_BOSS)
			{
				Enemy.ChangeAlpha(iColor);
			}
			else
			{
				SGUtils.ChangeColorOfGameObject(gameObject, iColor);
			}
		}
	}

	/// <summary>
	/// Skipped entirely while the parent reports blank.
	/// </summary>
	public void ChangeActive(bool iIsActive)
	{
		if(!Parent.GetIsBlank())
		{
			if(Parent.Type == LayerObject.TYPE_ENEMY || Parent.Type == LayerObject.TYPE_BOSS)
			{
				Enemy.ChangeActive(iIsActive);
			}
			else
			{
				gameObject.SetActive(iIsActive);
			}
		}
	}

	public bool GetIsEnemy()
	{
		return IsEnemy;
	}

	public void StartFall()
	{
		if(IsEnemy) Enemy.StartFall();
	}

	public void OnCompleteStartFall()
	{
		if(IsEnemy) Enemy.OnCompleteStartFall();
	}

	public void OnCompleteEnemyDeathAnimation()
	{
		Parent.OnCompleteEnemyDeathAnimation();
	}

	public void OnCompleteEnemyEscapeAnimation()
	{
		Parent.OnCompleteEnemyEscapeAnimation();
	}

	public bool GetIsActiveTurn()
	{
		return Enemy.GetIsActiveTurn();
	}

	public void ResetTurn()
	{
		Enemy.ResetTurn();
	}

	public void NextTurnEnemy(bool iIsStepTurn)
	{
		Enemy.NextTurn(iIsStepTurn);
	}

	public void NextTurnBomb(bool iIsStepTurn)
	{
		Bomb.NextTurn(iIsStepTurn);
	}

	public bool GetIsEndMyTurnEnemy()
	{
		return Enemy.IsEndMyTurn;
	}

	public bool GetIsEndMyTurnBomb()
	{
		return Bomb.IsEndMyTurn;
	}

	public void StartMyTurnEnemy(Enemy.OnEndTurn iOnEndTurn)
	{
		Enemy.StartMyTurn(iOnEndTurn);
	}

	public void StartMyTurnBomb(Bomb.OnEndTurn iOnEndTurn)
	{
		Bomb.StartMyTurn(iOnEndTurn);
	}

	public LayerObject GetLayerObject()
	{
		return Parent;
	}

	/// <summary>
	/// The target spin is an integer from 250 to 599 degrees, flipped to the other direction half
	/// the time. Bosses get 1.2 times the travel. All three tweens share the same duration and 0.05
	/// second delay. The ease-out tween drives scale and position, and the linear tween drives
	/// rotation.
	/// </summary>
	public void StartEnemyDeathAnimation()
	{
		DeathAnimationTargetRot = Random.Range(250, 600);
		if(Random.value > 0.5f) DeathAnimationTargetRot *= -1;

		float Rate = !Enemy.GetIsBoss() ? 1.0f : 1.2f;
		DeathAnimationOrgX = transform.localPosition.x;
		DeathAnimationOrgY = transform.localPosition.y;
		DeathAnimationMoveX = Random.Range(-GameSettings.DEATH_ANIMATION_MAXDIST_X * Rate, GameSettings.DEATH_ANIMATION_MAXDIST_X * Rate);
		DeathAnimationMoveY = GameSettings.DEATH_ANIMATION_MAXDIST_Y * Rate;
		DeathAnimationCurX = DeathAnimationOrgX;

		LeanTween.cancel(gameObject);

		LeanTween.value(gameObject, 0.0f, 1.0f, GameSettings.DEATH_ANIMATION_TIME).setDelay(0.05f).setEase(LeanTweenType.easeOutCubic).setOnUpdate(OnUpdateDeathAnimationOQ);
		LeanTween.value(gameObject, 0.0f, 1.0f, GameSettings.DEATH_ANIMATION_TIME).setDelay(0.05f).setEase(LeanTweenType.linear).setOnUpdate(OnUpdateDeathAnimationLinear);
		LeanTween.value(gameObject, 0.0f, 1.0f, GameSettings.DEATH_ANIMATION_TIME).setDelay(0.05f).setEase(LeanTweenType.easeInCubic).setOnUpdate(OnUpdateDeathAnimationIE);
	}

	void OnUpdateDeathAnimationLinear(float iValue)
	{
		gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, iValue * DeathAnimationTargetRot);
		DeathAnimationCurX = DeathAnimationOrgX + iValue * DeathAnimationMoveX;
	}

	void OnUpdateDeathAnimationOQ(float iValue)
	{
		// With iValue at 1 the scale reaches 1 + DEATH_ANIMATION_SCALE, and the object sits at its
		// start point plus the full X and Y travel.
		float Scale = 1 + (iValue * GameSettings.DEATH_ANIMATION_SCALE);
		gameObject.transform.localScale = new Vector3(Scale, Scale, 1.0f);
		gameObject.transform.localPosition = new Vector3(DeathAnimationOrgX + iValue * DeathAnimationMoveX, DeathAnimationOrgY + iValue * DeathAnimationMoveY);
	}

	void OnUpdateDeathAnimationIE(float iValue)
	{
	}

	/// <summary>
	/// Normal hides both icons, Critical shows only the match icon and Guard shows only the unmatch
	/// icon. Any other hit type leaves the icons as they were.
	/// </summary>
	public void SetMatchType(AttackManager.HIT_TYPE iHitType)
	{
		if(iHitType == AttackManager.HIT_TYPE.Normal)
		{
			MatchTypeIcon.SetActive(false);
			UnMatchTypeIcon.SetActive(false);
		}
		else if(iHitType == AttackManager.HIT_TYPE.Critical)
		{
			MatchTypeIcon.SetActive(true);
			UnMatchTypeIcon.SetActive(false);
		}
		else if(iHitType == AttackManager.HIT_TYPE.Guard)
		{
			MatchTypeIcon.SetActive(false);
			UnMatchTypeIcon.SetActive(true);
		}
	}
}

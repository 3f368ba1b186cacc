/*
 * Models one shimobe slot in a battle: its stats, its SP charge counter, its sicknesses and its
 * equipped features, and it drives the slot's icon. InitializeShimobe must run first. It binds the
 * icon for PosIndex, creates the Health whose callbacks (OnSick, OnRecoveredSick, OnTurnedHealth)
 * report sickness changes back here, computes the area-based multipliers and collects features.
 * StartMyTurn and ChangeSpTurn move LeftSPCounter toward zero, and each change is pushed to the
 * icon through SetSpPer. DoSP checks the SP effects, resets the counter and hands off to SPEffect
 * and SpSkill, holding a GameManager wait count until OnEndSpSkill releases it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Shimobe
{
	public ShimobeData ShimobeData { get; private set; }
	public int PosIndex { get; private set; }
	/// <summary>
	/// Set only by InitializeShimobe; StartMyTurn does nothing until it is true.
	/// </summary>
	private bool IsInitialized;

	public ShimobeIcon ShimobeIcon { get; private set; }
	/// <summary>
	/// Turns of charge still needed before SP is ready. ChangeSpTurn keeps it at 0 or above and
	/// caps it at SpTurn, and 0 means charged.
	/// </summary>
	private float LeftSPCounter;
	private SpSkill SpSkill;
	/// <summary>
	/// Features from the shimobe itself and from accessories, filled by InitializeFeatureDatas;
	/// empty for a blank slot.
	/// </summary>
	private List<FeatureMaster.FEATURE_DATA> FeatureDatas;

	/// <summary>
	/// Attack, healing and HP multipliers. InitializeShimobe copies them from the Ooo values, and
	/// they are 1 when the slot is blank.
	/// </summary>
	public float MatchShimobeTypeBonusAttack { get; private set; }
	public float MatchShimobeTypeBonusHealing { get; private set; }
	public float MatchShimobeTypeBonusHp { get; private set; }
	/// <summary>
	/// Damage-ranking multiplier, applied on top of the others in GetAttack, GetResilience and
	/// GetMaxHP.
	/// </summary>
	public float DamageRankingMatchShimobeTypeBonus { get; private set; }

	public float OooHPStatusUpValue { get; private set; }
	public float OooAttackStatusUpValue { get; private set; }
	public float OooHealingStatusUpValue { get; private set; }

	public Health MyHealth { get; private set; }
	private InvalidSickShields MyInvalidSickShields;
	private bool IsCurrent;
	
	// ========================================================================
	//
	// Public
	//

	public void InitializeShimobe( int iPosIndex, ShimobeData iShimobeData, float iLeftSpCounter )
	{
		// Set first so a later StartMyTurn proceeds. The setup order below matters: the icon must
		// be bound before SetSpPer and SetIsCurrent use it, and MyHealth must exist before
		// GetIsSpOK asks it.
		IsInitialized = true;
		
		this.IsCurrent = false;
		this.ShimobeData = iShimobeData;
		// Position -1 marks the supporter slot, which ChangeSpTurn and DoSP treat separately.
		this.PosIndex = iPosIndex;
		// The icon is looked up by position and told about this shimobe before any SP or
		// current-state update is sent to it.
		this.ShimobeIcon = ShimobeManager.Instance.GetShimobeIcon( this.PosIndex );
		ShimobeIcon.Initialize( this );

		// Health reports sickness onset, recovery and per-turn effects back through these three
		// callbacks.
		MyHealth = new Health( true );
		MyHealth.Initialize( PosIndex,
		                     OnSick,
		                     OnRecoveredSick,
		                     OnTurnedHealth);
						   

		SpSkill = new SpSkill( this );
		
		LeftSPCounter = iLeftSpCounter;
		// Blank slots skip the SP display because SetSpPer reads SpTurn from ShimobeData. The
		// state-change flag is forced so the icon shows the initial state.
		if( ShimobeData != null ) SetSpPer( true, this.GetIsSpOK() );

		OooHPStatusUpValue = GetOooHPStatusUpValue();
		OooAttackStatusUpValue = GetOooAttackStatusUpValue();
		OooHealingStatusUpValue = GetOooHealingStatusUpValue();
		
		// The type bonuses start equal to the Ooo values. GetAttack and GetResilience read the
		// bonus fields, while GetMaxHP reads OooHPStatusUpValue directly.
		MatchShimobeTypeBonusAttack = OooAttackStatusUpValue;
		MatchShimobeTypeBonusHealing = OooHealingStatusUpValue;
		MatchShimobeTypeBonusHp = OooHPStatusUpValue;
		DamageRankingMatchShimobeTypeBonus = GetDamageRankingMatchiShimobeTypeStatusUpValue();
		
		NetLog.Log.i(new object[]{ "Shimboe.InitializeShimobe Attack/Healing/Hp/OooStatusUp...",
			MatchShimobeTypeBonusAttack,
			MatchShimobeTypeBonusHealing,
			MatchShimobeTypeBonusHp,
			OooAttackStatusUpValue} );

		SetIsCurrent(false);

		//無効化装備
		this.MyInvalidSickShields = new InvalidSickShields();
		if( ShimobeData != null ) {
			// A master record with shimobeId 0 is treated as not found, so the shimobe gets no
			// invalid-sickness shields, the same as a blank slot.
			ShimobeMaster.ShimobeMasterData masterData = ShimobeMaster.GetShimobeDataById((int)this.ShimobeData.shimobeId);
			if(masterData.shimobeId != 0) {
				this.MyInvalidSickShields.InitializeShields( false, masterData.invalidSicks );
			} else {
				this.MyInvalidSickShields.InitializeShields( false, null );
			}
		} else {
			this.MyInvalidSickShields.InitializeShields( false, null );
		}

		//アクセサリ、特技を初期化
		this.InitializeFeatureDatas();
		
		// サポートシモベのフラグ設定
		if( ShimobeData != null ) ShimobeData.SetIsSupprter( PosIndex == -1 );
	}

	public bool HasInvalidShield( int iSickId )
	{
		return MyInvalidSickShields.HasInvalidShield( iSickId );
	}

	/// <summary>
	/// 最大HP
	/// </summary>
	public int GetMaxHP()
	{
		// The cast truncates. Example: life 1000, Ooo HP value 1.2 and ranking bonus 1.5 give
		// 1800.
		return (int)(this.GetHP() * this.OooHPStatusUpValue * this.DamageRankingMatchShimobeTypeBonus);
	}

	public void InitializeForResult()
	{
		ShimobeIcon.InitializeForResult();
	}
	
	/// <summary>
	/// Returns sicknesses in the form Health keeps for a continue; InitializeSicks feeds such a
	/// list back in.
	/// </summary>
	public List<Health.Sick> GetSicks()
	{
		return MyHealth.GetSicksForContinue();
	}
	
	public void InitializeSicks(List<Health.Sick> iSicks)
	{
		MyHealth.SetSicks(iSicks);
	}
	
	/// <summary>
	/// Releases Health and drops the data and icon references; methods that read either need
	/// InitializeShimobe again after this.
	/// </summary>
	public void FinalizeManager()
	{
		MyHealth.FinalizeManager();
		ShimobeData = null;
		ShimobeIcon = null;
	}
	
	public float GetAttack(int iChainBlockCount = 0, bool iWithAttackRate = true)
	{
		// Chain count 0 means no chain and skips the bonus table. The bonus is worked out even
		// when the shimobe then returns 0.
		float blockBonus = iChainBlockCount == 0 ? 1 : GetChainAttackBonus(iChainBlockCount);

		// A shimobe that Health says cannot move deals no attack.
		if( !MyHealth.IsMoveable()) return 0;

		// Base attack × chain bonus × type bonus × ranking bonus; ATTACK_RATE is applied only when
		// iWithAttackRate is true.
		float attack = (ShimobeData.InitializedAttackWithCharAcce * blockBonus)
			* MatchShimobeTypeBonusAttack * DamageRankingMatchShimobeTypeBonus;
		if(iWithAttackRate){
			 return attack *  GameSettings.ATTACK_RATE;
		}else{
			return attack;
		}
	}
	
	public void SetIsCurrent(bool iIsCurrent)
	{
		IsCurrent = iIsCurrent;
		ShimobeIcon.SetIsCurrent(IsCurrent);
	}
	
	/// <summary>
	/// Each Ooo getter asks ShimobeMaster for this shimobe's multiplier in the selected dungeon's
	/// area. It returns 1 for a blank slot so products stay unchanged.
	/// </summary>
	private float GetOooAttackStatusUpValue()
	{
		if (ShimobeData != null) {
			return ShimobeMaster.GetOooAttackStatusUpValue((int)ShimobeData.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, true);
		}

		return 1;

	}

	private float GetOooHPStatusUpValue()
	{
		if (ShimobeData != null)
		{
			return ShimobeMaster.GetOooHPStatusUpValue((int)ShimobeData.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, true);
		}
		
		return 1;
		
	}

	private float GetOooHealingStatusUpValue()
	{
		if(ShimobeData != null){
			return ShimobeMaster.GetOooHealingStatusUpValue((int)ShimobeData.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, true);
		}
		
		return 1;
		
	}


	/// <summary>
	/// シモベのターンにおいて回復量
	/// </summary>
	public int GetHealing()
	{
		return ShimobeData.InitializedHealingWithCharAcce;
	}

	/// <summary>
	/// HP
	/// </summary>
	public int GetHP()
	{
		return ShimobeData.InitializedLifeWithCharAcce;
	}

	/// <summary>
	/// ダメージランキングで一致した時のシモベステータスアップ補正値
	/// </summary>
	public float GetDamageRankingMatchiShimobeTypeStatusUpValue()
	{
		if (ShimobeData != null) {
			return ShimobeMaster.GetDamageRankingMatchiShimobeTypeStatusUpValue((int)ShimobeData.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
		}
		
		return 1;
	}

	/// <summary>
	/// シモベのターンにおいて腐敗ブロック回復量
	/// </summary>
	/// <param name="iChainBlockCount">Chain block count.</param>
	/// <param name="iWithHealingRate">If set to <c>true</c> i with healing rate.</param>
	public float GetResilience(int iChainBlockCount, bool iWithHealingRate)
	{
		// Uses the same chain bonus as attack, so chain counts past the end of the table reuse its
		// last entry.
		float blockBonus = iChainBlockCount == 0 ? 1 : GetChainAttackBonus(iChainBlockCount);
		float colorBonus = 1;
		float healingBonus = !iWithHealingRate ? 1 : GameSettings.HEALING_RATE;

		// Same shape as GetAttack but without the movability check: healing × optional
		// HEALING_RATE × chain × healing type bonus × ranking bonus.
		return GetHealing() * healingBonus * blockBonus * colorBonus * MatchShimobeTypeBonusHealing * DamageRankingMatchShimobeTypeBonus;
	}

	public void InitializeContinue()
	{

	}

	public void StartMyTurn()
	{
		// Nothing happens before InitializeShimobe. Sickness advances every turn through StepTurn,
		// whether or not the shimobe could charge.
		if( !IsInitialized ) return;
	
		// SP
		if( MyHealth.IsMoveable() )
		{
			// Only a shimobe that can move charges. A normal turn lowers the counter by 1, and
			// fever time lowers it by FEVERTIME_MYTURNSPCHARGE.
			if( !FeverManager.Instance.IsFeverTime )
				ChangeSpTurn( -1f );
			else
				ChangeSpTurn( -GameSettings.FEVERTIME_MYTURNSPCHARGE );
		}
		
		// 病気進行
		MyHealth.StepTurn();
	}
	
	/// <summary>
	/// Negative offsets charge and positive ones push SP back. Once the supporter has used SP
	/// SUPPORTER_SP_COUNT times, its counter no longer moves at all.
	/// </summary>
	public void ChangeSpTurn( float iOffset )
	{
		// サポートシモベは、SP回復制限がかかる
		if( PosIndex < 0 && GameManager.Instance.SupporterUsedSpCount >= GameSettings.SUPPORTER_SP_COUNT ) return;
	
		// Ready state before and after is judged on the counter alone, so only a crossing to or
		// from 0 counts as a state change. Example: SpTurn 5, counter 1, offset -1 gives 0, old
		// false and new true, so the icon plays the change.
		bool blIsOldSpOk = (LeftSPCounter <= 0);
		bool blIsSpOk = false;
		
		LeftSPCounter += iOffset;
		if( LeftSPCounter <= 0 ) {
			blIsSpOk = true;
			LeftSPCounter = 0;
		}
		// カウンタ最大値調整
		else if( LeftSPCounter > ShimobeData.SpTurn ) {
			// The cap keeps the display fraction from going below zero when a large positive
			// offset is applied.
			LeftSPCounter = ShimobeData.SpTurn;
		}
		bool blIsSpOkStateChanged = ( blIsOldSpOk != blIsSpOk );
		
		// SP%
		SetSpPer( blIsSpOkStateChanged, this.GetIsSpOK() );
	}
	
	public bool GetIsBlank(){ return ShimobeData == null ? true : false; }
	public float GetLeftSpCounter(){ return LeftSPCounter; }
	
	/// <summary>
	/// SP is ready only when the counter is at 0 and Health allows SP, so a sickness can block a
	/// charged shimobe.
	/// </summary>
	public bool GetIsSpOK()
	{
		if(this.LeftSPCounter > 0) return false;
		return MyHealth.IsAbleSp();
	}
	
	public void DoSP()
	{
		// A pause or an uncharged SP returns silently; only effect-specific failures show a
		// dialog.
		if (FeverManager.Instance.GetIsPause() || !GetIsSpOK())
		{
			return;
		}
		
		if(!CheckSpOKAndShowErrorMessage()){
			return;
		}
		
		Scenario.Instance.Act( "DoneSpSkill", this.PosIndex.ToString(), true );

		// Holds a wait count for the whole SP; OnEndSpSkill releases it after SpSkill finishes.
		GameManager.Instance.IncWaitFreeCount();
		
		// char_id取得
		MyStatus.DeckData deck = MyStatus.status.GetDeck( -1 );
		int charId;
		// The supporter has no deck slot of its own, so the current shimobe's character supplies
		// charId and the voice. Each supporter use counts toward the cap checked in ChangeSpTurn.
		if( PosIndex >= 0 )
			charId = deck.charList[PosIndex].charId;
		else
		{
			int currentShimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
			charId = deck.charList[currentShimobeIndex].charId;
			++GameManager.Instance.SupporterUsedSpCount;
		}

		GameManager.Instance.UseSpCount += 1;

		// OnShownSpEffect runs when the effect presentation ends, and it then starts the actual
		// skill.
		SPEffect.Instance.ShowSPEffect( this,
		                                ShimobeData,
		                                charId,
		                                OnShownSpEffect );
		
		ShimobeIcon.ShowSpEffectFirstFire();

		// Challenge dungeons scale the recharge: towers index the table by ChallengeIndex and
		// temples use entry 0. Example: SpTurn 5 and factor 1.5 give Ceil(7.5) = 8 turns. A factor
		// of 0 or less falls back to plain SpTurn.
		if(DungeonManager.Instance.IsChallenge){
			float magunification;
			if (DungeonManager.Instance.IsTower) {
				magunification = SystemSettings.Parameters.CHALLENGE_AREA_SPCHARGENEXT.TOWER [DungeonManager.Instance.ChallengeIndex];
			} else {
				magunification = SystemSettings.Parameters.CHALLENGE_AREA_SPCHARGENEXT.TEMPLE [0];
			}
	
			if(magunification > 0){
				int addTurnCount = (int)UnityEngine.Mathf.Ceil (ShimobeData.SpTurn * magunification);
				LeftSPCounter = addTurnCount;
			}else{
				LeftSPCounter = ShimobeData.SpTurn;
			}
		}else{
			LeftSPCounter = ShimobeData.SpTurn;
		}

		// The state change is forced so the icon shows the reset.
		SetSpPer( true, this.GetIsSpOK());

		IGAWorks.Retention( "usesp_" + ShimobeData.shimobeId );

		Dictionary<string,object> dic = new Dictionary<string, object>();
		dic.Add ("id", ShimobeData.shimobeId.ToString());
		FabricManager.Retention("usesp",dic);

		DungeonPlayDataManager.AddSpCount ();

		SoundManager.Instance.PlaySe("SE11");

		// 今SP発動したシモベのINDEXを通知
		ShimobeManager.Instance.SetCurrentUseSpShimobeIndex( PosIndex );
		// サポートなら専用のボイスに切り替え
		if( PosIndex >= 0 )
		{
			SoundManager.Instance.PlayVoice( "voice-sp", (SoundManager.CHARACTER)charId );
		}
		else
		{
			SoundManager.Instance.PlayCurrentCharacterVoice( "voice-sp" );
		}
	}

	/// <summary>
	/// Checks every effect of the SP against the board. The SP runs only if at least one effect can
	/// act and no effect would duplicate a skill block this shimobe already placed. Otherwise the
	/// collected messages are shown in one dialog and false is returned. Effect types not listed
	/// count as executable.
	/// </summary>
	private bool CheckSpOKAndShowErrorMessage(){
		SpMaster.SP_DATA spMasterData = SpMaster.GetSpDataBySpId(ShimobeData.SpId);

		string errorMessage = string.Empty;
		bool isExec = false;	//実行可能
		bool isDouble = false;	//重複中
		for(int i = 0; i < spMasterData.effects.Length; i++){
			string spKind = spMasterData.effects[i].type;
			switch(spKind){
				case "spawnskill":		//スキルブロック
					if(LayerObjectManager.Instance.GetBlankCount() == 0){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_SPAWNSKILL);
					} else if(LayerObjectManager.Instance.GetIsExistSkillBlockByShimobe(PosIndex)){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.DOUBLE_SPSKILLBLOCK_ERROR);
						isDouble = true;
					} else {
						isExec = true;
					}
				break;
				case "skilllevelup":	//スキルレベルアップ
					if(LayerObjectManager.Instance.GetSkillBlockCount() == 0){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_SKILLBLOCK_ERROR);
					} else if(LayerObjectManager.Instance.GetIsExistLvupSkillBlockByShimobe(PosIndex)){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.DOUBLE_SPSKILLLEVELUP_ERROR);
						isDouble = true;
					} else {
						isExec = true;
					}
				break;
				case "skillrandomdrop":	//スキルブロック
					if(LayerObjectManager.Instance.GetBlankCount() == 0){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_SPAWNSKILL);
					} else if(LayerObjectManager.Instance.GetIsExistSkillBlockByShimobe(PosIndex)){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.DOUBLE_SPSKILLBLOCK_ERROR);
						isDouble = true;
					} else {
						isExec = true;
					}
				break;
				case "heal":			//治療
					// For hp and hpandsick, a full HP adds the message and the break leaves the
					// switch, so the sick check for this effect is skipped.
					if(spMasterData.effects[i].subtype == "hp" || spMasterData.effects[i].subtype == "hpandsick"){
						if(MyHP.Instance.GetIsMaxHP()){
							errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.HP_FULL);
							break;
						} else {
							isExec = true;
						}
					}
					if(spMasterData.effects[i].subtype == "sick" || spMasterData.effects[i].subtype == "hpandsick"){
						if(!ShimobeManager.Instance.GetIsExistSick()){
							errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_SICK);
						} else {
							isExec = true;
						}
					}
				break;
				case "colorchange":		//スキルブロック変換
					if(!SpSkill.GetIsEnableColorChange(spMasterData, i)){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_MATCHCOLOR);
					} else {
						isExec = true;
					}
				break;
				case "breaksickblock":	//特定状態異常ブロック破壊
					if(!AttackManager.Instance.GetIsExistSpecificSickBlock(spMasterData.effects[i])){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_SICKBLOCK);
					} else {
						isExec = true;
					}
				break;
				case "breakbomb":		//爆弾破壊
					if(!AttackManager.Instance.GetIsExistBoms(spMasterData.effects[i])){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_BOMB);
					} else {
						isExec = true;
					}
				break;
				case "remakeskill":
					if(LayerObjectManager.Instance.GetIsExistSkillBlockByShimobe(PosIndex)){
						errorMessage = AddErrorMessage(errorMessage, GameSettings.DOUBLE_SPSKILLBLOCK_ERROR);
						isDouble = true;
					} else {
						// The subtype is parsed as an integer. Value 99 accepts heal blocks as
						// well as sick blocks; other values need a sick block.
						if(int.Parse(spMasterData.effects[i].subtype) == 99){ //腐敗以外の状態異常と回復ブロックを変換
							if(!AttackManager.Instance.GetIsExistSickBlock() && !AttackManager.Instance.GetIsExistHeardBlock()){
								errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_SICKBLOCKORHEALBLOCKFORCHANGESKILL);
							} else {
								isExec = true;
							}
						} else {
							if(!AttackManager.Instance.GetIsExistSickBlock()){
								errorMessage = AddErrorMessage(errorMessage, GameSettings.SP_ERRORS.NOEXIST_SICKBLOCKFORCHANGESKILL);
							} else {
								isExec = true;
							}
						}
					}
				break;
				default:
					isExec = true;
				break;
			
			}
		}

		// A duplicate blocks the SP even when another effect could run.
		if(!isExec || isDouble){
			MessageReceiveDialog.Show(errorMessage);
			return false;
		}

		return true;
	}

	private string AddErrorMessage(string iOrg, string iAdd){
		NetLog.Log.i(new object[] {"Shimobe.AddErrorMessage...Org:", iOrg, "Add:", iAdd});
		// Messages already present are not added twice; others are joined with a blank line.
		// Example: "A", then "B", then "A" yields "A\n\nB".
		if(!string.IsNullOrEmpty(iOrg) && iOrg.Contains(iAdd)) return iOrg;

		if(!string.IsNullOrEmpty(iOrg)){
			iOrg = iOrg + "\n\n" + iAdd;
		} else {
			iOrg = iAdd;
		}

		return iOrg;
	}

	public void HideForIconForSpEffect()
	{
		this.ShimobeIcon.HideForSpEffect();
	}
	
	public void OnSick( Health.Sick iSick )
	{
		NetLog.Log.d(new object[] {
			"Shimobe.OnSick [",
			PosIndex,
			"]",
			"!!! >>",
			iSick.Type,
			iSick.Level,
			iSick.Turn
		});
		
		// The icon effect is shown for every sickness type, and sounds depend on the type. After
		// the switch, a shimobe that can no longer use SP is redrawn as not ready.
		ShimobeIcon.ShowSickEffect(iSick);
		switch (iSick.Type) {
		case Health.SICKTYPE_POISON:
			SoundManager.Instance.PlaySe("SE24");
			break;
		case Health.SICKTYPE_PARALYZE:
			SoundManager.Instance.PlaySe("SE25");
			break;
		case Health.SICKTYPE_SLEEP:
			SoundManager.Instance.PlaySe("SE26");
			break;
		case Health.SICKTYPE_FORGET:
			SoundManager.Instance.PlaySe("SE27");
			// Forget also shifts the SP counter by SICK_FORGET_MINUSCHARGE_COUNT through
			// ChangeSpTurn, including its clamping and supporter cap.
			ChangeSpTurn( GameSettings.SICK_FORGET_MINUSCHARGE_COUNT );
			break;
		}

		// SP%
		if( !this.GetIsSpOK() ) SetSpPer( true, false );
	}
	
	public bool OnTurnedHealth( Health.Sick iSick )
	{
		NetLog.Log.d(new object[] {
			"Shimobe.OnTurnedHealth [",
			"" + PosIndex + "]",
			"!!! >>",
			iSick.Type,
			iSick.Level,
			iSick.Turn
		});
		
		switch( iSick.Type )
		{
		// ダメージアニメ
		case Health.SICKTYPE_POISON:
			ShimobeIcon.ChangeAnimation( ShimobeIcon.ANIMATION_DAMAGE );
			break;
			
		// 状態異常効果
		case Health.SICKTYPE_PARALYZE:
		case Health.SICKTYPE_SLEEP:
		case Health.SICKTYPE_FORGET:
			break;
		}
			
		// Always returns true; only poison changes the icon here.
		return true;
	}
	
	public void OnRecoveredSick( Health.Sick iSick, bool iIsFullRecovered, bool iIsShowRecoverEffect )
	{
		NetLog.Log.d(new object[] {
			"Shimobe.OnRecoveredSick [",
			"" + PosIndex + "]",
			"!!! >>",
			iSick.Type,
			iSick.Level,
			iSick.Turn
		});
		
		// After recovery, a shimobe whose SP is now usable is redrawn as ready, since the sickness
		// may have been the only block.
		ShimobeIcon.HideSickEffect(iSick, iIsShowRecoverEffect);
		switch (iSick.Type) {
		case Health.SICKTYPE_POISON:
			break;
			
		// 状態異常解除効果のないタイプ
		case Health.SICKTYPE_PARALYZE:
		case Health.SICKTYPE_SLEEP:
			break;

		case Health.SICKTYPE_FORGET:
			break;
		}

		// SP%
		if( GetIsSpOK() ) SetSpPer( true, true );
	}
	
	public int GetPoisonDamage()
	{
		if( MyHealth.GetState( Health.SICKTYPE_POISON ) == false ) return 0;

		// Poison costs a share of base HP, truncated, with a floor of 1. Example: HP 150 and a
		// rate of 0.05 give 7.
		int damage = (int)(GetHP() * GameSettings.POISON_MYDAMAGERATE);
		if (damage <= 0)damage = 1;
		return damage;
	}
	
	public List<FeatureMaster.FEATURE_DATA> GetFeatureDatas()
	{
		return FeatureDatas;
	}


	public string GetSpCounterStr(){
		// Example: SpTurn 5 and counter 2 give "3/5"; a counter of 0 gives "OK!".
		if(LeftSPCounter == 0){
			return "OK!";
		} else {
			return (ShimobeData.SpTurn - LeftSPCounter) + "/" + ShimobeData.SpTurn;
		}
	}

	/// <summary>
	/// 特技を初期化する.
	/// </summary>
	private void InitializeFeatureDatas()
	{

		// The list is rebuilt on each call. Features come from three sources in this order: the
		// shimobe's own FeatureIds (marked as shimobe features), its accessories, and the
		// accessories of the deck character holding this shimobe (both marked false). Ids the
		// master does not know are skipped, and duplicates are kept.
		this.FeatureDatas = new List<FeatureMaster.FEATURE_DATA>();
		
		if (ShimobeData != null) {
			for(int i=0; i < ShimobeData.FeatureIds.Length; i++){
				FeatureMaster.FEATURE_DATA fdata = FeatureMaster.GetFeatureDataByFeatureId(ShimobeData.FeatureIds[i]);
				if(fdata != null){
					fdata.isShimobeFeature = true;
					FeatureDatas.Add(fdata);
				}
			}
		}

		if (ShimobeData != null && ShimobeData.Acce != null) {
			for(int i=0; i < ShimobeData.Acce.Count; i++){
				UserAccessoryData.UserAccessory acce = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(ShimobeData.Acce[i]);

				//装備特殊効果をセット
				if(acce != null && acce.masterData.feature != null){
					for(int j=0; j < acce.masterData.feature.Length; j++){
						FeatureMaster.FEATURE_DATA fdata = FeatureMaster.GetFeatureDataByFeatureId(acce.masterData.feature[j]);
						if(fdata != null){
							fdata.isShimobeFeature = false;
							FeatureDatas.Add(fdata);
						}
					}
				}

				//特定シモベ、キャラ装備成功
				if(acce != null && acce.masterData.matchFeature >= 0 ){
					// An accessory's matchFeature is added only when the accessory matches this
					// shimobe; a negative matchFeature means there is none.
					AccessoryMaster.MatchType matchResult = AccessoryMaster.GetAccessoryMatchType(AccessoryMaster.CharacterType.Shimobe, (int)ShimobeData.shimobeId, acce);
					if(matchResult != AccessoryMaster.MatchType.none){
						FeatureMaster.FEATURE_DATA fdata = FeatureMaster.GetFeatureDataByFeatureId(acce.masterData.matchFeature);
						if(fdata != null){
							fdata.isShimobeFeature = false;
							FeatureDatas.Add(fdata);
						}				
					}
				}

			}
		}

		if (ShimobeData != null) {
			//通常キャラ装着シモベも見る
			int char_id = MyStatus.status.GetCharacterIdInCurrentDeck((int)ShimobeData.shimobeId);
			// -1 means no character in the current deck carries this shimobe.
			if(char_id != -1){

				for(int i=0; i < UserFreeData.freeData.accessories[char_id].Count; i++){
					UserAccessoryData.UserAccessory acce = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(UserFreeData.freeData.accessories[char_id][i]);
					
					//装備特殊効果をセット
					if(acce != null && acce.masterData.feature != null){
						for(int j=0; j < acce.masterData.feature.Length; j++){
							FeatureMaster.FEATURE_DATA fdata = FeatureMaster.GetFeatureDataByFeatureId(acce.masterData.feature[j]);
							if(fdata != null){
								fdata.isShimobeFeature = false;
								FeatureDatas.Add(fdata);
							}
						}
					}
					
					//特定シモベ、キャラ装備成功
					if(acce != null && acce.masterData.matchFeature >= 0 ){
						// Here the match is checked against the character, not the shimobe.
						AccessoryMaster.MatchType matchResult = AccessoryMaster.GetAccessoryMatchType(AccessoryMaster.CharacterType.Character, char_id, acce);
						if(matchResult != AccessoryMaster.MatchType.none){
							FeatureMaster.FEATURE_DATA fdata = FeatureMaster.GetFeatureDataByFeatureId(acce.masterData.matchFeature);
							if(fdata != null){
								fdata.isShimobeFeature = false;
								FeatureDatas.Add(fdata);
							}				
						}
					}
				}
			}
		}
	}
	
	private float GetSpPerByLeftSPCounter()
	{
		// The fraction of charge done runs from 0 to 1 while the counter stays within 0..SpTurn.
		// Example: SpTurn 4 and counter 1 give 0.75.
		return (ShimobeData.SpTurn - LeftSPCounter) / ShimobeData.SpTurn;
	}
	
	private void OnShownSpEffect()
	{
		// The skill gets OnEndSpSkill as its completion callback, which closes the wait started in
		// DoSP.
		SpSkill.DoSpSkill( this, ShimobeData.SpId, OnEndSpSkill );
		ShimobeIcon.ShowForSpEffect();
	}
	
	private void OnEndSpSkill()
	{
		NetLog.Log.d(new object[] {
			"Shimobe.OnEndSpSkill",
			PosIndex
		});

		// Pairs with IncWaitFreeCount in DoSP.
		GameManager.Instance.DecWaitFreeCount();

		if(Scenario.Instance != null) Scenario.Instance.Act ( "DoneSpSkill", this.PosIndex.ToString(), false );
	}
	
	// 通常攻撃から同じ数(or以下)の連鎖数に対しての加算値を取得する (連鎖0、連鎖1は通常)
	private float GetChainAttackBonus(int iChainCount)
	{
		// Counts past the end of the table reuse its last entry. For example, with a table of 5
		// entries, chain 9 maps to index 4.
		if (iChainCount >= GameSettings.CHAIN_BLOCK_ATTACK_BONUS.Length) iChainCount = GameSettings.CHAIN_BLOCK_ATTACK_BONUS.Length - 1;
		
		float ret = GameSettings.CHAIN_BLOCK_ATTACK_BONUS[iChainCount];
		
		// Features of type addchainbonus multiply the table value; a sum of 1 leaves it unchanged.
		ShimobeManager.EFFECTED_VALUE evalue = ShimobeManager.Instance.GetEffectedValuesByFeatureEffectType(PosIndex, "addchainbonus");
		if(evalue.SumPerValue != 1)
		{
			ret *= evalue.SumPerValue;
		}
		
		return ret;
	}
	
	private float GetSameColorBonus( int iColorA, int iColorB )
	{
		return( iColorA == iColorB ) ? GameSettings.SAME_COLOR_ATTACK_BONUS : 1f;
	}
	
	/// <summary>
	/// Reads SpTurn, so it needs non-null ShimobeData and a bound icon.
	/// </summary>
	private void SetSpPer( bool iIsChangeState, bool iIsSpOK ) { ShimobeIcon.SetSpPer( GetSpPerByLeftSPCounter(), iIsChangeState, iIsSpOK ); }
	
	public void OnHitAttack()
	{
		NetLog.Log.d(new object[] { "Shimobe.OnHitAttack!!!!!" });
		
		ShimobeIcon.ChangeAnimation( ShimobeIcon.ANIMATION_DAMAGE );
	}

	public void ShowOooMarkAnimation(){
		ShimobeIcon.ShowOooMarkAnimation();
	}
}

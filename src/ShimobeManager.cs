/*
 * Manages a fixed row of party slots plus one supporter for a dungeon battle, and answers the
 * battle's questions about them. InitializeGame starts a coroutine that spreads setup over frames:
 * it fills every slot, computes starting SP counters, builds the supporter, signals GameManager,
 * allocates reusable buffers and, on a continue, restores saved state. Each turn, StartMyTurn
 * applies poison, advances every member and rotates the current slot round-robin. Icon presses
 * show a balloon; taps trigger SP on the last tapped member. EffectsForResult, SicksForContinue
 * and LeftSpCountersForContinue are shared buffers that each call overwrites.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// しもべ全般管理クラス
/// </summary>
public class ShimobeManager : MonoBehaviour
{
		/// <summary>
		/// Assigned in Awake, so it points at whichever instance woke last.
		/// </summary>
		public static ShimobeManager Instance { get; private set; }

		/// <summary>
		/// しもべたち
		/// </summary>
		public Shimobe[] Shimobes { get; private set; }

		/// <summary>
		/// サポーター
		/// </summary>
		public Shimobe Supporter { get; private set; }

		/// <summary>
		/// Shows per-turn damage; ShowMyTurnDamage passes it CurrentShimobeIndex.
		/// </summary>
		[SerializeField]
		private MyTurnDamageAndHeal MyTurnDamage;
		/// <summary>
		/// Indexed by slot position; GetShimobeIcon returns these for non-negative positions.
		/// </summary>
		[SerializeField]
		private ShimobeIcon[] ShimobeIcons;
		/// <summary>
		/// Returned by GetShimobeIcon for any negative position.
		/// </summary>
		[SerializeField]
		private ShimobeIcon SupporterShimobeIcon;

		/// <summary>
		/// Slot icon positions are this base plus OFFSET_X per slot, e.g. slot 2 gives (42 + 260,
		/// -162) = (302, -162); any negative position maps to SUPPORTER_POS.
		/// </summary>
		public static readonly Vector2 BASEPOS_FOR_BLOCKPOS = new Vector2(42, -162);
		public static readonly Vector2 SUPPORTER_POS = new Vector2(566, -172);
		public const int OFFSET_X = 130;

		// タップされたしもべ
		private Shimobe TappedShimobe;

		/// <summary>
		/// Count of non-blank slots, cached once at initialization and used by
		/// GetFreeRandomShimobe.
		/// </summary>
		private int ShimobeCount;

		private float SumAttack;
		/// <summary>
		/// These per-slot lists get one entry per slot up to MAX_SHIMOBE_COUNT and are zeroed
		/// during initialization.
		/// </summary>
		private List<float> OneSumAttack;
		private List<Health.Sick> SicksForContinue;
		private List<float> OneDamagesOffset;
		private List<int> OneDamages;
		private List<int> OneHealings;
		/// <summary>
		/// First non-blank slot; GetNextShimobeIndex wraps to it. It stays 0 if every slot is
		/// blank.
		/// </summary>
		private int TopIndex;
		/// <summary>
		/// -1 means no current slot. It starts at the C# default 0, so the first
		/// SetShimobeIndex(-1) clears slot 0's current flag before storing -1.
		/// </summary>
		private int CurrentShimobeIndex;

		void Awake () {
				Instance = this;
		}

		/// <summary>
		/// ゲーム初期化時に呼び出されます
		/// </summary>
		public void InitializeGame()
		{
				NetLog.Log.d(new object[] {"ShimobeManager.InitializeGame"});

				// Runs as a coroutine because setup yields a frame per slot.
				StartCoroutine (InitializeGameCo ());
		}
		private IEnumerator InitializeGameCo()
		{
				// Every slot gets a Shimobe object, blank or not, so other methods can index
				// Shimobes[i] freely and test GetIsBlank instead of null.
				Shimobes = new Shimobe[GameSettings.MAX_SHIMOBE_COUNT];
				this.OneSumAttack = new List<float>();
				this.OneDamages   = new List<int>();
				this.OneDamagesOffset = new List<float>();
				this.OneHealings  = new List<int>();
				for(int i = 0; i < GameSettings.MAX_SHIMOBE_COUNT; ++i)
				{
						Shimobe shimobe = new Shimobe();
						this.Shimobes[i] = shimobe;

						// ダメージリスト初期化
						this.OneSumAttack.Add(0);
						this.OneDamages.Add(0);
						this.OneDamagesOffset.Add(0);
						this.OneHealings.Add(0);
				}

				// 1フレーム待機
				yield return 0;

				// しもべ情報初期化
				List<ShimobeData> ShimobeList = SGUtils.GetUseableShimobeList();
				// Writes Shimobes[i] for each list entry, so the usable list must not be longer
				// than MAX_SHIMOBE_COUNT.
				for(int i = 0; i < ShimobeList.Count; i++)
				{
						// Starting SP counter: the saved value when resuming, otherwise the SP
						// turn plus one. In challenges the SP turn is scaled and ceiled first,
						// e.g. SpTurn 10 at rate 0.5 gives ceil(5) + 1 = 6. A null entry with no
						// saved data gets 0.
						float leftSpTurn;
						if(DungeonPlayData.DungeonPlayDatas.exist) {
							leftSpTurn = DungeonPlayData.DungeonPlayDatas.LeftSpCounters [i];

						} else if (ShimobeList [i] != null) {
							// チャレンジ
							if(DungeonManager.Instance.IsChallenge) {
								float spTurnRate;
								if(DungeonManager.Instance.IsTower) {
									// Tower challenges pick the rate by ChallengeIndex; temple
									// challenges always use element 0.
									spTurnRate = SystemSettings.Parameters.CHALLENGE_AREA_SPCHARGE.TOWER[DungeonManager.Instance.ChallengeIndex];
								} else {
									spTurnRate = SystemSettings.Parameters.CHALLENGE_AREA_SPCHARGE.TEMPLE[0];
								}
								int hLeftSpTuen = (int)Mathf.Ceil(ShimobeList [i].SpTurn * spTurnRate);
								leftSpTurn = hLeftSpTuen + 1;
							} else {
								leftSpTurn = ShimobeList [i].SpTurn + 1;
							}

						} else {
							leftSpTurn = 0;
						}
						// Called for null entries too, so blank slots still get their index.
						Shimobes [i].InitializeShimobe (i, ShimobeList [i], leftSpTurn);

						// パラメータリスト作成
						if (Shimobes [i].ShimobeData != null)
						{
								Shimobes[i].ShimobeData.InitializeParameters();
						}

						// 1フレーム待機
						yield return 0;
				}

				// サポーター初期化
				ShimobeData supporterShimobeData = MyStatus.status.DungeonManager.SelectedSupporterShimoeData;
				// Sp残りターン初期化
				float supporterLeftSpTurn;
				// Same rule as the slots but scaled by SUPPORTER_SP_GAUGE, e.g. SpTurn 8 at 0.5
				// gives 4 + 1 = 5.
				if(DungeonPlayData.DungeonPlayDatas.exist) {
						supporterLeftSpTurn = DungeonPlayData.DungeonPlayDatas.SupporterLeftSpCounter;
				} else if (supporterShimobeData != null){
						int hLeftSpTuen = (int)Mathf.Ceil(supporterShimobeData.SpTurn * GameSettings.SUPPORTER_SP_GAUGE);
						supporterLeftSpTurn = hLeftSpTuen + 1;
				} else {
						supporterLeftSpTurn = 0;
				}
				this.Supporter = new Shimobe();
				// Position -1 marks the supporter; the icon and position helpers map negatives to
				// the supporter.
				this.Supporter.InitializeShimobe(-1, supporterShimobeData, supporterLeftSpTurn);

				// ターン中のダメージ表示を初期化
				this.MyTurnDamage.InitializeGame(true);

				// 初期値
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						// Finds the first occupied slot for round-robin wraparound.
						if(!this.Shimobes[i].GetIsBlank())
						{
								TopIndex = i;
								break;
						}
				}

				ShimobeCount = GetShimobeCount ();

				// Runs before EffectsForResult, the continue counters and SicksForContinue are
				// allocated below. GetIsEffectedByFeatureEffectType, GetLeftSpCounters and
				// GetSicks need this coroutine to have passed those lines.
				GameManager.Instance.DoNextInitializeGameStep();

				// Fixed capacity of 30. A query matching more effects would index past the end and
				// throw.
				this.EffectsForResult = new FeatureMaster.FEATURE_EFFECT[30];

				// コンティニュー情報初期化
				LeftSpCountersForContinue = new float[GameSettings.MAX_SHIMOBE_COUNT];
				for (int i = 0; i < GameSettings.MAX_SHIMOBE_COUNT; i++) {
						this.LeftSpCountersForContinue [i] = 0;
				}
				LeftSupporterSpCounterForContinue = 0;
				this.SicksForContinue = new List<Health.Sick> ();

				// ダメージリストをクリア
				for (int i = 0; i < this.OneDamages.Count; i++) {
						this.OneSumAttack [i] = 0;
						this.OneDamages [i]      = 0;
						this.OneDamagesOffset [i]       = 0;
						this.OneHealings [i]     = 0;
				}

				// しもべをセット
				SetShimobeIndex(-1);

				// コンティニュー開始なら
				if(GameManager.Instance.GetIsContinue())
				{
						// Continue restore runs last, after current index and buffers are reset.
						this.InitializeContinue();
				}
		}
		/// <summary>
		/// 再開時の初期化
		/// </summary>
		public void InitializeContinue()
		{
				// Restores the saved current slot first, then each member's state, then sick
				// states, then the supporter.
				NetLog.Log.d(new object[] {"ShimobeManager.InitializeContinue"});

				SetShimobeIndex(DungeonPlayData.DungeonPlayDatas.ShimobeIndex);
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								this.Shimobes[i].InitializeContinue();
						}
				}
				// 状態異常
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								// Every non-blank slot receives the same full saved sick list.
								this.Shimobes[i].InitializeSicks(DungeonPlayData.DungeonPlayDatas.ShimobeSicks);
						}
				}
				// サポーター
				if(!this.Supporter.GetIsBlank())
				{
						this.Supporter.InitializeContinue();
				}
		}
		/// <summary>
		/// 現在のしもべを変更
		/// </summary>
		private void SetShimobeIndex(int iIndex)
		{
				// Clears the old slot's current flag, sets the new one and pushes its ShimobeType
				// to SubLayerObjectManager. With -1 nothing is marked current and the match types
				// are left as they were. A non-negative index needs non-null ShimobeData.
				NetLog.Log.d(new object[] {"ShimobeManager.SetShimobeIndex:", iIndex, "(", CurrentShimobeIndex, ")"});

				if(CurrentShimobeIndex != -1)
				{
					this.Shimobes[CurrentShimobeIndex].SetIsCurrent(false);
				}
				CurrentShimobeIndex = iIndex;
				if(iIndex != -1)
				{
						this.Shimobes[CurrentShimobeIndex].SetIsCurrent(true);
				}

				if(CurrentShimobeIndex >= 0) {
						SubLayerObjectManager.Instance.SetMatchTypes(this.Shimobes[CurrentShimobeIndex].ShimobeData.ShimobeType);
				}
		}
		/// <summary>
		/// Only stored and returned here.
		/// </summary>
		private int CurrentUseSpShimobeIndex; // SPを使う際に選択しているしもべ
		public void SetCurrentUseSpShimobeIndex(int iIndex) {
				CurrentUseSpShimobeIndex = iIndex;
		}

		// リザルト画面で呼び出される
		public void InitializeForResult()
		{
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								this.Shimobes[i].InitializeForResult();
						}
				}
		}

		/// <summary>
		/// Checks for null because it can run before the coroutine has built the slots or the
		/// supporter.
		/// </summary>
		public void FinalizeManager()
		{
				// 記録したしもべの参照を解除
				if(this.Shimobes != null)
				{
						for(int i = 0; i < this.Shimobes.Length; ++i)
						{
								if(this.Shimobes[i] != null)
								{
										this.Shimobes[i].FinalizeManager();
								}
						}
				}
				if(this.Supporter != null)
				{
						this.Supporter.FinalizeManager();
				}
		}

		#region AreaStart

		public void StartGame()
		{
				NetLog.Log.d(new object[] {"ShimobeManager.StartGame"});
		}
		#endregion

		#region Powers
		/// <summary>
		/// しもべを指定してその攻撃力を取得する
		/// -1はサポーター
		/// -2は全しもべ
		/// </summary>
		public int GetSumAttack(int iShimobePosIndex, int iChainBlockCount, bool iWithAttackRate)
		{
				// -2 sums every moveable, non-blank slot; -1 gives only the supporter; 0 or more
				// gives one slot. Other negatives return 0. The float total is truncated at the
				// end, e.g. 120.6 + 80.7 = 201.3 returns 201.
				float sum = 0;

				// -2の時は全員
				if(iShimobePosIndex == -2)
				{
						for(int i = 0; i < this.Shimobes.Length; ++i)
						{
								if(!this.Shimobes[i].GetIsBlank()
								   && this.Shimobes[i].MyHealth.IsMoveable())
								{
										sum += this.Shimobes[i].GetAttack(iChainBlockCount, iWithAttackRate);
								}
						}
				}

				if(iShimobePosIndex == -1)
				{
						if(!this.Supporter.GetIsBlank()
						   && this.Supporter.MyHealth.IsMoveable())
						{
								sum += this.Supporter.GetAttack(iChainBlockCount, iWithAttackRate);
						}
				}
				else if(iShimobePosIndex >= 0 && !this.Shimobes[iShimobePosIndex].GetIsBlank()
				   && this.Shimobes[iShimobePosIndex].MyHealth.IsMoveable())
				{
						sum += this.Shimobes[iShimobePosIndex].GetAttack(iChainBlockCount, iWithAttackRate);
				}

				return (int)sum;
		}

		/// <summary>
		/// 指定するしもべの防御力
		/// </summary>
		/// <param name="iShimobePosIndex">Shimobe index.</param>
		/// <param name="iChainBlockCount">Chain block count.</param>
		/// <param name="iWithHealingRate">With healing rate.</param>
		public int GetSumResilience(int iShimobePosIndex, int iChainBlockCount, bool iWithHealingRate)
		{
				// Here -1 means all slots, unlike GetSumAttack where -1 is the supporter; the
				// supporter is never counted. Members that can't move add nothing, and any index
				// below -1 goes out of range.
				float sum = 0;
				if(iShimobePosIndex == -1)
				{
						// もし-1なら全しもべの防御力
						// ただし、違う顔付きが混じっていてもいいとする
						for(int i = 0; i < this.Shimobes.Length; ++i)
						{
								if(!this.Shimobes[i].GetIsBlank()
								   && this.Shimobes[i].MyHealth.IsMoveable())
								{
										sum += this.Shimobes[i].GetResilience(iChainBlockCount, iWithHealingRate);
								}
						}
				}
				else if(!this.Shimobes[iShimobePosIndex].GetIsBlank()
				   && this.Shimobes[iShimobePosIndex].MyHealth.IsMoveable())
				{
								sum += this.Shimobes[iShimobePosIndex].GetResilience(iChainBlockCount, iWithHealingRate);
				}
				return (int)sum;
		}
		/// <summary>
		/// Members that can't move are left out of the total.
		/// </summary>
		public int GetSumMaxHP()
		{
				int sum = 0;
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank()
						   && this.Shimobes[i].MyHealth.IsMoveable())
						{
								sum += this.Shimobes[i].GetMaxHP();
						}
				}
				return sum;
		}
		#endregion

		#region MyTurns
		/// <summary>
		/// しもべマネージャーから見たしもべアイコンをゲットする
		/// </summary>
		public ShimobeIcon GetShimobeIcon(int iPosIndex)
		{
				// Any negative position returns the supporter icon.
				if(iPosIndex >= 0)
				{
						return this.ShimobeIcons[iPosIndex];
				}
				return this.SupporterShimobeIcon;
		}

		/// <summary>
		/// 自分のターン開始時
		/// </summary>
		public void StartMyTurn()
		{
				// Order matters: poison hits every slot before any member's turn starts. Then the
				// supporter starts, the rescue heal applies and ticks down, the current slot
				// advances, and the sleep and revelation buffs tick down.
				NetLog.Log.d(new object[] {"ShimobeManager.StartMyTurn"});

				// 順番に毒を吐きながらスタートさせる
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								// 毒判定を行う（この中でスターゲージが貯められる）
								int poisonDamage = this.Shimobes[i].GetPoisonDamage();
								if(poisonDamage > 0)
								{
										// Poison damage is reported with the slot index as the
										// source.
										MyHP.Instance.Damage(AttackManager.HIT_TYPE.Normal, poisonDamage, i);
								}
						}
				}

				// 各しもべの自分のターンスタート処理
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								this.Shimobes[i].StartMyTurn();
						}
				}

				//サポーター
				if(!this.Supporter.GetIsBlank())
				{
						this.Supporter.StartMyTurn();
				}

				// きゅうじょボタン-HP回復
				if(BuffIcons.Instance.IsExistBuff(Const.BuffIcon.DefKyuujo))
				{
						// The heal amount comes from the buff, computed against MyHP's MaxHP.
						int recoverValue = BuffIcons.Instance.GetBuffedValue(Const.BuffIcon.DefKyuujo, MyHP.Instance.MaxHP, true);
						MyHP.Instance.Recover(recoverValue, false);
						// 残りターンを減らす
						BuffIcons.Instance.DecBuff(Const.BuffIcon.DefKyuujo, true);
				}

				// 次のしもべにする
				SetShimobeIndex(GetNextShimobeIndex(this.CurrentShimobeIndex));

				// ねむり終了判定
				if(BuffIcons.Instance.IsExistBuff(Const.BuffIcon.AddSleep))
				{
						BuffIcons.Instance.DecBuff(Const.BuffIcon.AddSleep, true);
				}
				// きりふださくれつバフ終了判定
				if(BuffIcons.Instance.IsExistBuff(Const.BuffIcon.AddRevelation))
				{
						BuffIcons.Instance.DecBuff(Const.BuffIcon.AddRevelation, true);
				}
		}

		/// <summary>
		/// 順番にしもべをめぐる
		/// </summary>
		private int GetNextShimobeIndex(int iShimobeIndex)
		{
				// Ignores whether a member can move. For example, with slots 1 and 3 filled and
				// current 3, nothing is found after 3 and it wraps to TopIndex 1. From -1 it gives
				// the first filled slot.
				for(int i = iShimobeIndex + 1; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								return i;
						}
				}
				return this.TopIndex;
		}

		/// <summary>
		/// 全しもべの状態異常を治す
		/// </summary>
		/// <param name="iSickType">I sick type.</param>
		public void RecoverAllShimobeSick(int iSickType = -1)
		{
				// The supporter is not included; iSickType is passed through unchanged.
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								this.Shimobes[i].MyHealth.RecoverSick(iSickType, false);
						}
				}
		}

		/// <summary>
		/// 状態異常が1つでも存在したらtrue
		/// </summary>
		public bool GetIsExistSick()
		{
				// Checks slots only, not the supporter.
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank()
						   && !this.Shimobes[i].MyHealth.IsHealthy())
						{
								return true;
						}
				}
				return false;
		}

		/// <summary>
		/// 「おお！」を持つしもべのエンカウント率のUP率を総計
		/// </summary>
		/// <returns>The sum of oooep boost up rate.</returns>
		public float GetSumEPBoostUpUpValue(int iAreaId = -1)
		{
				// Multiplies only the rates above 1, starting from 1, e.g. 1.2 and 1.5 give 1.8,
				// so the result is never below 1. The list is read fresh from SGUtils rather than
				// from Shimobes.
				float sum = 1;

				List<ShimobeData> bld = SGUtils.GetUseableShimobeList();
				for(int i = 0; i < bld.Count; ++i)
				{
						if(bld[i] != null)
						{
								float rawValue = ShimobeMaster.GetOooEPBoostUpValue((int)bld[i].shimobeId, iAreaId);
								// エンカウント率が上がる時だけ
								if(rawValue > 1)
								{
										sum *= rawValue;
								}
						}
				}
				return sum;
		}

		/// <summary>
		/// 特定のしもべのみ、状態異常を治す
		/// </summary>
		public void RecoverSick(int iPosIndex, int iSickType = -1)
		{
				// No blank or range check; the caller must pass a valid slot.
				this.Shimobes[iPosIndex].MyHealth.RecoverSick(iSickType, false);
		}

		/// <summary>
		/// 敵からのダメージ倍率をゲット（現在はねむり中のみ）
		/// </summary>
		public float GetDamageBonusRate()
		{
				// Additive per sleeping slot, e.g. two sleepers with an add rate of 0.25 give 1.5.
				float rate = 1;
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank()
						   && this.Shimobes[i].MyHealth.GetState(Health.SICKTYPE_SLEEP))
						{
								rate += GameSettings.SLEEP_MYDAMAGEADDRATE;
						}
				}
				return rate;
		}

		/// <summary>
		/// 全体ダメージ
		/// </summary>
		public void OnHitAttackAll(int iDamage)
		{
				// Each occupied slot gets the hit effect and reaction, but the damage is applied
				// once in total, with source -1.
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								// エフェクト
								Vector2 pos = Instance.GetShimobeIconPosByPosIndex(this.Shimobes[i].PosIndex);
								ParticleManager.Instance.Play("HitEffect_Me_Explosion", (Vector3)pos, null, 0, string.Empty);

								this.Shimobes[i].OnHitAttack();
						}
				}

				// ダメージ
				MyHP.Instance.Damage(AttackManager.HIT_TYPE.Normal, iDamage, -1);

				// 揺らす
				GameUI.Instance.Shake(1f);
		}

		/// <summary>
		/// 全しもべのスターターン加算
		/// </summary>
		public void ChangeSpTurn(int iOffset)
		{
				// Applies to the supporter as well as every slot.
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								this.Shimobes[i].ChangeSpTurn(iOffset);
						}
				}

				// サポーターも
				if(!this.Supporter.GetIsBlank())
				{
						this.Supporter.ChangeSpTurn(iOffset);
				}
		}
		#endregion
		#region Events
		/// <summary>
		/// しもべアイコンが押された時
		/// </summary>
		public void OnDownShimobeIcon(ShimobeIcon iShimobeIcon)
		{
				// タップ出来るか？
				if(!MyTurnController.Instance.IsPlayable())
				{
						return;
				}

				// Stored on each press and tap; DoSP later acts on whichever was stored last.
				this.TappedShimobe = iShimobeIcon.Parent;

				if(this.TappedShimobe == null || this.TappedShimobe.ShimobeData == null)
				{
						return;
				}

				// The balloon only appears when SP data exists for the member.
				SpMaster.SP_DATA sp = SpMaster.GetSpDataBySpId(this.TappedShimobe.ShimobeData.SpId);

				// 特性を知る
				List<FeatureMaster.FEATURE_DATA> featureDatas = TappedShimobe.GetFeatureDatas();

				// バルーン
				if(sp != null)
				{
						string spMessage = string.Empty;
						// If SP is usable, shows its description and counter. Otherwise a random
						// message is chosen by first match in the order paralyze, sleep, forget.
						// If none matches, the text is empty.
						if(TappedShimobe.MyHealth.IsAbleSp())
						{
								spMessage = sp.descript + "\nターン[" + TappedShimobe.GetSpCounterStr() + "]";
						}
						else if(TappedShimobe.MyHealth.GetState(Health.SICKTYPE_PARALYZE))
						{
								spMessage = GameSettings.SICK_PARALYZE_SP_MESSAGES[Random.Range(0, GameSettings.SICK_PARALYZE_SP_MESSAGES.Length)];
						}
						else if(TappedShimobe.MyHealth.GetState(Health.SICKTYPE_SLEEP))
						{
								spMessage = GameSettings.SICK_SLEEP_SP_MESSAGES[Random.Range(0, GameSettings.SICK_SLEEP_SP_MESSAGES.Length)];
						}
						else if(TappedShimobe.MyHealth.GetState(Health.SICKTYPE_FORGET))
						{
								spMessage = GameSettings.SICK_FORGET_SP_MESSAGES[Random.Range(0, GameSettings.SICK_FORGET_SP_MESSAGES.Length)];
						}

						// 特性メッセージ
						string featureMessage = string.Empty;
						// サポーターかどうか
						if(featureDatas != null && iShimobeIcon.Parent.PosIndex >= 0)
						{
								for(int i = 0; i < featureDatas.Count; ++i)
								{
										if(featureDatas[i] != null
										   && featureDatas[i].isShimobeFeature)
										{
												featureMessage += "●" + featureDatas[i].descript + "\n";
										}
								}
						}

						// Drops the trailing newline, e.g. "●A\n●B\n" becomes "●A\n●B".
						if(featureMessage != string.Empty)
						{
								// 最後の改行を消す
								featureMessage = featureMessage.Substring(0, featureMessage.Length-1);
						}

						// バルーンを表示させる
						ShimobeBalloon.Instance.ShowBalloon((int)TappedShimobe.ShimobeData.shimobeId, spMessage, featureMessage, TappedShimobe.PosIndex);
				}
		}

		/// <summary>
		/// しもべアイコンがタップされた時
		/// </summary>
		public void OnTapShimobeIcon(ShimobeIcon iShimobeIcon)
		{
				// タップ出来るか？
				if(!MyTurnController.Instance.IsPlayable() || !GameManager.Instance.GetIsFree())
				{
						return;
				}

				// 説明中なら
				if(ShimobeBalloon.Instance.GetIsExistBalloon())
				{
						ShimobeBalloon.Instance.HideBalloon();
						return;
				}

				this.TappedShimobe = iShimobeIcon.Parent;

				if(this.TappedShimobe.ShimobeData == null)
				{
						return;
				}

				SpMaster.SP_DATA sp = SpMaster.GetSpDataBySpId(this.TappedShimobe.ShimobeData.SpId);

				// 溜まってるならSP
				if(this.TappedShimobe.MyHealth.IsAbleSp() && sp != null
				   && this.TappedShimobe.GetIsSpOK())
				{
						DoSP();
				}
		}
		#endregion
		#region Continue
		// コンティニュー用スターゲージ
		float[] LeftSpCountersForContinue;
		/// <summary>
		/// Refreshes and returns the same array each call; blank slots report 0, and the supporter
		/// is handled separately.
		/// </summary>
		public float[] GetLeftSpCounters()
		{
				for(int i = 0; i < Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								this.LeftSpCountersForContinue[i] = this.Shimobes[i].GetLeftSpCounter();
						} else {
								this.LeftSpCountersForContinue[i] = 0;
						}
				}
				return this.LeftSpCountersForContinue;
		}

		float LeftSupporterSpCounterForContinue;
		public float GetSupporterLeftSpCounter()
		{
				if(!this.Supporter.GetIsBlank())
				{
						this.LeftSupporterSpCounterForContinue = this.Supporter.GetLeftSpCounter();
				} else {
						this.LeftSupporterSpCounterForContinue = 0;
				}
				return this.LeftSupporterSpCounterForContinue;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// 最初に見つかるシモべの位置のインデックス
		/// Supporterは除く
		/// </summary>
		public int GetFirstFindShimobeIndex()
		{
				// まずは移動できる最初のしもべ
				for(int i = 0; i < Shimobes.Length; ++i)
				{
						// Prefers the first moveable slot, then any filled slot, and returns 0
						// when all are blank.
						if(!Shimobes[i].GetIsBlank() && Shimobes [i].MyHealth.IsMoveable())
						{
							return i;
						}
				}

				// 移動できるしもべがいない時はとりあえず最初に見つかったしもべ
				// しもべが見つからなければ0番目
				for(int i = 0; i < Shimobes.Length; ++i) {
						if(!Shimobes [i].GetIsBlank()) {
								return i;
						}
				}

				return 0;
		}
		/// <summary>
		/// 指定したインデックスの次に見つかるシモべの位置のインデックス
		/// </summary>
		public int GetNextFindShimobeIndex(int iIndex)
		{
				// Wraps by falling back to GetFirstFindShimobeIndex. For example, with only slots
				// 0 and 2 moveable, searching from 2 returns 0.
				for(int i = iIndex + 1; i < Shimobes.Length; ++i)
				{
						if(!Shimobes[i].GetIsBlank() && Shimobes[i].MyHealth.IsMoveable()) {
								return i;
						}
				}
				return GetFirstFindShimobeIndex();
		}

		/// <summary>
		/// 指定したゲージの状態にあるしもべをもらう
		/// </summary>
		/// <returns>The first finded shimobe with sp gauge.</returns>
		/// <param name="iIgnoreShimobeIcon">Ignore shimobe icon.</param>
		/// <param name="iIsCharged">If set to <c>true</c> i is charged.</param>
		public ShimobeIcon GetFirstFindedShimobeWithSpGauge(ShimobeIcon iIgnoreShimobeIcon, bool iIsCharged)
		{
				// Returns null when no other slot has the requested gauge state.
				for(int i = 0; i < Shimobes.Length; ++i)
				{
						if(!Shimobes[i].GetIsBlank()
								&& Shimobes[i].ShimobeIcon != iIgnoreShimobeIcon
								&& Shimobes[i].GetIsSpOK() == iIsCharged)
						{
								return Shimobes[i].ShimobeIcon;
						}
				}
				return null;
		}
		/// <summary>
		/// 描画上のビジュアルの座標
		/// </summary>
		public Vector2 GetShimobeIconPosByPosIndex(int iPosIndex)
		{
				if(iPosIndex >= 0)
				{
						return BASEPOS_FOR_BLOCKPOS + new Vector2(OFFSET_X * iPosIndex, 0);
				}
				return SUPPORTER_POS;
		}

		/// <summary>
		/// 完全にランダムなシモべを選ぶ
		/// </summary>
		public Shimobe GetFreeRandomShimobe()
		{
				// Picks a position among the filled slots counted at initialization.
				int rand = RandomManager.Range(0, ShimobeCount);
				return GetShimobeByIndex(rand, true);
		}
		/// <summary>
		/// When blanks are skipped, iIndex counts only filled slots, e.g. with [blank, A, blank,
		/// B], index 1 returns B; otherwise it is the raw slot. Returns null past the end.
		/// </summary>
		public Shimobe GetShimobeByIndex(int iIndex, bool iIsThinkBlank = true)
		{
				int count = 0;
				for(int i = 0; i < Shimobes.Length; ++i)
				{
						if(!iIsThinkBlank || !Shimobes[i].GetIsBlank())
						{
							if(count == iIndex)
							{
								return Shimobes[i];
							}
							count ++;
						}
				}
				return null;
		}
		public int GetShimobeCount()
		{
				int count = 0;
				for (int i = 0; i < Shimobes.Length; ++i) 
				{
						if(!Shimobes[i].GetIsBlank())
						{
								count ++;
						}
				}
				return count;
		}

			/// <summary>
			/// 効果タイプを指定してその補正値を取得
			/// </summary>
		public float GetEffectedValueByFeatureEffectType(int iShimobePosIndex, string iType, string iSubType, float iBaseValue)
		{
				// Applies base times multiplier plus flat sum, e.g. base 100 with per effects 1.2
				// and 1.1 gives 1 + 0.2 + 0.1 = 1.3, and a flat +5 gives 135.
				EFFECTED_VALUE effected = this.GetEffectedValuesByFeatureEffectType(iShimobePosIndex, iType, iSubType);
				return iBaseValue * effected.SumPerValue + effected.SumValue;
		}

		/// <summary>
		/// Includes all slots when the position is -1, otherwise the given slot plus any feature
		/// with target 0. Subtype matches if either side is empty or they are equal. "per"
		/// multipliers are summed as offsets, not multiplied, and other value types are ignored.
		/// The supporter's features are not read.
		/// </summary>
		public EFFECTED_VALUE GetEffectedValuesByFeatureEffectType(int iShimobePosIndex, string iType, string iSubType = "")
		{
				EFFECTED_VALUE effected = new EFFECTED_VALUE();
				effected.SumPerValue = 1;
				effected.SumValue = 0;

				if(this.Shimobes != null)
				{
						for(int i = 0; i < this.Shimobes.Length; ++i)
						{
								if(!this.Shimobes[i].GetIsBlank())
								{
										List<FeatureMaster.FEATURE_DATA> featureDatas = this.Shimobes[i].GetFeatureDatas();
										for(int dataCount = 0; dataCount < featureDatas.Count; ++dataCount)
										{
												if(featureDatas[dataCount] != null)
												{
														if(iShimobePosIndex == -1
														   || i == iShimobePosIndex || featureDatas[dataCount].target == 0)	// 0の時は全しもべ対象
														{
																for(int effectsCount = 0; effectsCount < featureDatas[dataCount].effects.Length; ++effectsCount)
																{
																		// タイプが一致していたら数値を算出
																		// サブタイプも一致しているかどうか(もしくは設定されていない)
																		if(featureDatas[dataCount].effects[effectsCount].type == iType)
																		{
																				if(iSubType == string.Empty || featureDatas[dataCount].effects[effectsCount].subtype == string.Empty
																						 || featureDatas[dataCount].effects[effectsCount].subtype == iSubType)
																				{
																						if(featureDatas[dataCount].effects[effectsCount].valuetype == "per")
																						{
																								effected.SumPerValue += featureDatas[dataCount].effects[effectsCount].value - 1;
																						}
																						else if(featureDatas[dataCount].effects[effectsCount].valuetype == "value")
																						{
																								effected.SumValue += featureDatas[dataCount].effects[effectsCount].value;
																						}
																				}
																		}
																}
														}
												}
										}
								}
						}
				}
				return effected;
		}
		/// <summary>
		/// 効果タイプを指定してその補正値を取得
		/// </summary>
		public EFFECTED_VALUE GetEffectedValuesByFeatureEffectType(int iShimobePosIndex, string iType, float iCount)
		{
				// An effect applies when either count is -1 or iCount reaches the effect's count,
				// e.g. count 5 passes for iCount 7 but not for 3. Unlike the other overload,
				// Shimobes is not null-checked.
				EFFECTED_VALUE effected = new EFFECTED_VALUE();
				effected.SumPerValue = 1;
				effected.SumValue = 0;
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								List<FeatureMaster.FEATURE_DATA> featureDatas = this.Shimobes[i].GetFeatureDatas();
								for(int dataCount = 0; dataCount < featureDatas.Count; ++dataCount)
								{
										if(featureDatas[dataCount] != null)
										{
												if(iShimobePosIndex == -1
												   || i == iShimobePosIndex || featureDatas[dataCount].target == 0)	// 0の時は全しもべ対象
												{
														for(int effectsCount = 0; effectsCount < featureDatas[dataCount].effects.Length; ++effectsCount)
														{
															// タイプが一致していたら数値を算出
															if(featureDatas[dataCount].effects[effectsCount].type == iType)
															{
																if(iCount == -1 || featureDatas[dataCount].effects[effectsCount].count == -1
																   || iCount >= featureDatas[dataCount].effects[effectsCount].count)
																{
																		if(featureDatas[dataCount].effects[effectsCount].valuetype == "per")
																		{
																				effected.SumPerValue += featureDatas[dataCount].effects[effectsCount].value - 1;
																		}
																		else if(featureDatas[dataCount].effects[effectsCount].valuetype == "value")
																		{
																				effected.SumValue += featureDatas[dataCount].effects[effectsCount].value;
																		}
																}
															}
														}
												}
										}
								}
						}
				}
				return effected;
		}

		// 関数内のみで処理して値を返す場合、
		// gcが呼ばれフレーム落ち発生の条件となるので
		// static新規作成を避けるため、あらかじめ作成しておいたものを
		// 再初期化してから流し込む
		FeatureMaster.FEATURE_EFFECT[] EffectsForResult;
		/// <summary>
		/// 特殊能力
		/// </summary>
		public FeatureMaster.FEATURE_EFFECT[] GetIsEffectedByFeatureEffectType(int iShimobePosIndex, string iType, string iSubType = "", bool iIsRandamInvoke = true)
		{
				// 初期化
				int count;
				// Clears from the front until the first null; this works because results are
				// always packed from index 0. Callers should read up to the first null, and the
				// next call overwrites the array.
				for(count = 0; count < EffectsForResult.Length; ++count) {
						if(this.EffectsForResult[count] != null) {
								this.EffectsForResult [count] = null;
						} else {
								break;
						}
				}

				int effectsCount = 0;
				for(int i = 0; i < this.Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								List<FeatureMaster.FEATURE_DATA> featureDatas = this.Shimobes[i].GetFeatureDatas();
								for(int dataCount = 0; dataCount < featureDatas.Count; ++dataCount)
								{
										if(featureDatas[dataCount] != null)
										{
												if(iShimobePosIndex == -1
												   || i == iShimobePosIndex || featureDatas[dataCount].target == 0)	// 0の時は全しもべ対象
												{
														for(int effectCount = 0; effectCount < featureDatas[dataCount].effects.Length; ++effectCount)
														{
																// 効果タイプが一致しているか
																if(featureDatas[dataCount].effects[effectCount].type == iType
																   && featureDatas[dataCount].effects[effectCount].terms == iSubType)
																{
																		// 指定しているなら乱数を判定する
																		if(!iIsRandamInvoke || RandomManager.Value < featureDatas[dataCount].effects[effectCount].value)
																		{
																				this.EffectsForResult[effectsCount++] = featureDatas[dataCount].effects[effectCount];
																		}
																}
														}
												}
										}
								}
						}
				}
				return this.EffectsForResult;
		}
		/// <summary>
		/// 状態異常を取得
		/// </summary>
		public List<Health.Sick> GetSicks()
		{
				// Reuses one list cleared on each call. Only entries whose Has is set are
				// collected, from slots only.
				this.SicksForContinue.Clear ();
				for(int i = 0; i < Shimobes.Length; ++i)
				{
						if(!this.Shimobes[i].GetIsBlank())
						{
								List<Health.Sick> sickDatas = this.Shimobes[i].GetSicks();
								for(int j = 0; j < sickDatas.Count; ++j)
								{
										if(sickDatas[j].Has)
										{
												this.SicksForContinue.Add(sickDatas[j]);
										}
								}
						}
				}
				return SicksForContinue;
		}

		/// <summary>
		/// 現在起動中のしもべのインデックスを返します
		/// </summary>
		public int GetCurrentShimobeIndex()
		{
				return CurrentShimobeIndex;
		}
		public int GetCurrentUseSpShimobeIndex() {
				return CurrentUseSpShimobeIndex;
		}

		// 現在のしもべの顔付き
		public int GetCurrentShimobeType()
		{
				// Returns -1 when no slot is current.
				if(CurrentShimobeIndex != -1)
				{
						return this.Shimobes[CurrentShimobeIndex].ShimobeData.ShimobeType;
				}
				return -1;
		}
		#endregion

		#region Animations
		/// <summary>
		/// しもべの「おお！」マークを表示
		/// </summary>
		public void ShowOooMarkAnimation()
		{
				for(int i = 0; i < Shimobes.Length; ++i)
				{
						// Checks each member against the area of the selected dungeon.
						if(!Shimobes[i].GetIsBlank() 
						   && ShimobeMaster.GetIsExistOoo((int)Shimobes[i].ShimobeData.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId))
						{
								Shimobes[i].ShowOooMarkAnimation();
						}
				}
		}
		#endregion

		#region Damages
		/// <summary>
		/// 今誰のターンかをセットする必要がある
		/// </summary>
		public void ShowMyTurnDamage(int iDamage)
		{
				// Attributes the damage to CurrentShimobeIndex, which must already be set.
				MyTurnDamage.ShowDamage(CurrentShimobeIndex, iDamage);
		}
		/// <summary>
		/// 消す
		/// </summary>
		public void HideAllTurnDamageAndHeal()
		{
				MyTurnDamage.Hide();
		}
		#endregion

		#region Shimobes
		void OnCloseSPConfirmDialog(bool iPositive)
		{
			// A positive answer runs SP on the last tapped member.
			if(iPositive)
			{
				DoSP();
			}
		}

		void DoSP()
		{
			// Uses TappedShimobe as last set by a press or tap.
			TappedShimobe.DoSP();
		}
		#endregion

		/// <summary>
		/// The neutral result is SumPerValue 1 and SumValue 0, which leaves a base value unchanged.
		/// </summary>
		public struct EFFECTED_VALUE
		{
				public float SumPerValue;
				public float SumValue;
		}
}

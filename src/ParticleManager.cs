/*
 * Keeps a pool of reusable particle instances for each effect type, loaded from Resources prefabs
 * named after the TYPE_ constants. The initialization coroutine registers each type with a count
 * created up front and a capacity. Play takes an inactive instance, or creates one in an empty
 * slot, and returns null when the type's pool is full or unregistered. SetGameSpeed stores the
 * speed for later plays and pushes it to instances already playing. When registration ends, the
 * coroutine hands control to GameManager's next initialization step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// パーティクル管理
/// </summary>
public class ParticleManager : MonoBehaviour
{
	#region Consts
		/// <summary>
		/// Prefabs are loaded from this Resources folder plus the type name, so each TYPE_ value
		/// must match a prefab file name.
		/// </summary>
		private const string PARTICLE_PATH = "Prefabs/Game/Particles/";

		public const string TYPE_NORMAL_DELETE  = "NormalDelete";
		public const string TYPE_SELECT_BLOCK	= "BlockSelect_RippleW";
		public const string TYPE_SPAWNSKILLBLOCK = "SpawnSkillBlockEffect";
		public const string TYPE_DOSKILL = "DoSkill";
		public const string TYPE_HIT			= "HitEffect_Explosion";
		public const string TYPE_HIT_WP			= "HitEffect_WP_Explosion";
		public const string TYPE_HIT_ME			= "HitEffect_Me_Explosion";
		public const string TYPE_BIGEXPLOSION	= "BigExplosion";
		public const string TYPE_DARKEXPLOSION	= "DarkExplosion";
		public const string TYPE_MYLASER_CROSS	= "MyLaserCross";
		public const string TYPE_METEO			= "Meteo";
		public const string TYPE_METEOEXPLOSION	= "MeteoExplosion";
		public const string TYPE_ARROWEXPLOSION	= "ArrowExplosion";
		public const string TYPE_SINGLEATTACK	= "SingleAttack";
		public const string TYPE_LARGEMETEO		= "LargeMeteo";
		public const string TYPE_HEAL			= "HealEffect";
		public const string TYPE_HEAL_BOSS		= "HealEffectBoss";
		public const string TYPE_DEATHSTAR		= "DeathStar";
		public const string TYPE_DEATHSTAR_BOSS	= "DeathStarBoss";
		public const string TYPE_BARRIERREFRECT_SMALL = "BarrierRefrect_Ring_small";
		public const string TYPE_BARRIERREFRECT_LARGE = "BarrierRefrect_Ring_large";
		public const string TYPE_CLEARFIRE		= "ClearFire";
		public const string TYPE_OPENCHEST		= "OpenChest";
		public const string TYPE_BOMBEXPLOSION	= "BombExplosion";
		public const string TYPE_COLORBLOCKSICK_BROKEN_FROZEN = "ColorBlockSickBrokenFrozen";
		public const string TYPE_COLORBLOCKSICK_BROKEN_SPLIT  = "ColorBlockSickBrokenSplit";
		public const string TYPE_COLORBLOCKSICK_BROKEN_TREE   = "ColorBlockSickBrokenTree";
		public const string TYPE_COLORBLOCKSICK_BROKEN_CHAIN  = "ColorBlockSickBrokenChain";
		public const string TYPE_BROKEN_SKILL = "BrokenSkill";
		public const string TYPE_SCREAM_WAVE  = "ScreamWave";
		public const string TYPE_WHISTLESCREAM_WAVE = "WhistleScreamWave";
		public const string TYPE_MYSCREAM_WAVE = "MyScreamWave";
		public const string TYPE_PAINTBLOCK = "PaintBlock";
		public const string TYPE_SUPERGAS = "SuperGas";
		public const string TYPE_BREAKSKILLBLOCK = "BreakSickBlock";
		public const string TYPE_GOT_FEVER		= "GotFever";
		public const string TYPE_GOTITEM		= "GotItemKirakira";
		public const string TYPE_COLLECT_FEVER	= "CollectFever";
		public const string TYPE_FEVER_FIREWORKS = "FeverFireworks";
		public const string TYPE_COMBOBONUS		= "ComboBonus";
		public const string TYPE_HEALSICKBLOCK  = "HealSickBlock";
		public const string TYPE_AROUNDGAS		= "AroundGas";
		public const string TYPE_COMBOFIRE_A	= "ComboFireA";
		public const string TYPE_COMBOFIRE_B	= "ComboFireB";
		public const string TYPE_GETUPANDDOWN	= "GetUpAndDown";
		public const string TYPE_BOSSDAPPI		= "BossDappi";

		/// <summary>
		/// MAX_TYPES caps how many types can be registered, and later registrations are ignored.
		/// MAX_PARTICLES only lets GetFreeParticle create new instances at slot indexes below 100.
		/// </summary>
		private const int MAX_TYPES = 50;
		private const int MAX_PARTICLES = 100;
	#endregion

	#region Static
		public static ParticleManager Instance;
	#endregion

	#region Values
		/// <summary>
		/// Types and Particles are parallel: Types[k] names the pool Particles[k], and TypeCount is
		/// the next free index.
		/// </summary>
		private string [] Types;
		private Particle [][] Particles;
		private int TypeCount;
		/// <summary>
		/// Current playback speed, passed to each particle when it starts playing.
		/// </summary>
		private float GameSpeed;
	#endregion

	#region Monobehaviour functions
		void Awake()
		{
			Instance = this;
		}
	#endregion

	#region Public functions
		/// <summary>
		/// プレハブ作成
		/// </summary>
		public void InitializeParticles()
		{
			NetLog.Log.d("ParticleManager.InitializeParticles");
			StartCoroutine( InitializeParticlesCo() );
		}
		private IEnumerator InitializeParticlesCo()
		{
			NetLog.Log.d("ParticleManager.InitializeParticlesCo");

			// The arrays are recreated on every call, so a second call drops the references to
			// earlier pools while their instances remain children of this object.
			Types = new string[MAX_TYPES];
			Particles = new Particle[MAX_TYPES][];
			TypeCount = 0;
			GameSpeed = 1.0f;

			// Yielding the int return value waits one frame in a Unity coroutine, so these yields
			// spread instantiation across several frames.
			yield return InitializeParticles(TYPE_NORMAL_DELETE, 0, 20, 100);
			InitializeParticles(TYPE_SELECT_BLOCK, 0, 6, 20);
			InitializeParticles(TYPE_SPAWNSKILLBLOCK, 0, 4, 10);
			InitializeParticles(TYPE_DOSKILL, 0, 1, 2);
			yield return InitializeParticles(TYPE_HIT, 0, 8, 100);
			InitializeParticles(TYPE_HIT_WP, 0, 8, 100);
			// The initial count is MAX_SHIMOBE_COUNT, and the pool allows twice that.
			InitializeParticles(TYPE_HIT_ME, 0, GameSettings.MAX_SHIMOBE_COUNT, GameSettings.MAX_SHIMOBE_COUNT*2);
			InitializeParticles(TYPE_BIGEXPLOSION, 0, 2, 4);
			InitializeParticles(TYPE_SINGLEATTACK, 0, 1, 2);
			InitializeParticles(TYPE_LARGEMETEO, 0, 1, 2);
			InitializeParticles(TYPE_DARKEXPLOSION, 0, 2, 4);
			InitializeParticles(TYPE_MYLASER_CROSS, 0, 2, 4);
			yield return InitializeParticles(TYPE_METEO, 0, 5, 20);
			InitializeParticles(TYPE_METEOEXPLOSION, 0, 5, 20);
			// An initial count of 0 creates nothing now; each instance of this type is created on
			// first demand in GetFreeParticle.
			InitializeParticles(TYPE_ARROWEXPLOSION, 0, 0, 20);
			InitializeParticles(TYPE_HEAL, 0, 1, 6);
			InitializeParticles(TYPE_HEAL_BOSS, 0, 1, 6);
			InitializeParticles(TYPE_DEATHSTAR, 0, GameSettings.MAX_ENEMY_COUNT, GameSettings.MAX_ENEMY_COUNT);
			InitializeParticles(TYPE_DEATHSTAR_BOSS, 0, 1, 3);
			InitializeParticles(TYPE_BARRIERREFRECT_SMALL, 0, 2, 10);
			InitializeParticles(TYPE_BARRIERREFRECT_LARGE, 0, 2, 10);
			InitializeParticles(TYPE_CLEARFIRE, 0, 5, 5);
			InitializeParticles(TYPE_OPENCHEST, 0, 6, 6);
			yield return InitializeParticles(TYPE_BOMBEXPLOSION, 0, 5, 5);
			InitializeParticles(TYPE_COLORBLOCKSICK_BROKEN_FROZEN, 0, 0, 18);
			yield return InitializeParticles(TYPE_COLORBLOCKSICK_BROKEN_SPLIT, 0, 0, 18);
			InitializeParticles(TYPE_COLORBLOCKSICK_BROKEN_TREE, 0, 0, 18);
			InitializeParticles(TYPE_COLORBLOCKSICK_BROKEN_CHAIN, 0, 0, 18);
			InitializeParticles(TYPE_BROKEN_SKILL, 0, 0, 10);
			InitializeParticles(TYPE_SCREAM_WAVE, 0, 1, 2);
			InitializeParticles(TYPE_WHISTLESCREAM_WAVE, 0, 1, 2);
			InitializeParticles(TYPE_MYSCREAM_WAVE, 0, 1, 2);
			InitializeParticles(TYPE_PAINTBLOCK, 0, 1, 2);
			InitializeParticles(TYPE_SUPERGAS, 0, 1, 2);
			InitializeParticles(TYPE_BREAKSKILLBLOCK, 0, 1, 2);
			yield return InitializeParticles(TYPE_GOT_FEVER, 0, 4, 10);
			InitializeParticles(TYPE_GOTITEM, 0, 2, 5);
			InitializeParticles(TYPE_COLLECT_FEVER, 0, 2, 5);
			InitializeParticles(TYPE_FEVER_FIREWORKS, 0, 1, 1);
			InitializeParticles(TYPE_COMBOBONUS, 0, 3, 12);
			InitializeParticles(TYPE_HEALSICKBLOCK, 0, 0, 8);
			InitializeParticles(TYPE_AROUNDGAS, 0, 1, 3);
			InitializeParticles(TYPE_COMBOFIRE_A, 0, 1, 1);
			InitializeParticles(TYPE_COMBOFIRE_B, 0, 2, 5);
			InitializeParticles(TYPE_GETUPANDDOWN, 0, 4, 8);
			InitializeParticles(TYPE_BOSSDAPPI, 0, 1, 4);

			// Runs only after every type above is registered, so the next startup step can rely on
			// Play finding its pools.
			GameManager.Instance.DoNextInitializeStep();
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public void FinalizeManager()
		{
		}

		/// <summary>
		/// パーティクルを再生する
		/// </summary>
		/// <param name='iType'>パーティクルのタイプ</param>
		/// <param name='iPosition'>パーティクルを再生する位置</param>
		public Particle Play(string iType, Vector3 iPosition, Particle.OnStop iOnStop=null, int iOptNum=0, string iOptStr="")
		{
			Particle particle = GetFreeParticle(iType);
			if(particle != null)
			{
				// The current GameSpeed is passed so that a new play matches the latest
				// SetGameSpeed value.
				particle.Play(iType, iPosition, GameSpeed, iOnStop, true, iOptNum, iOptStr);
				return particle;
			}
			
			return null;
		}

		public void SetGameSpeed(float iSpeed)
		{
			GameSpeed = iSpeed;
			// Walks every pool and skips empty type rows, unfilled slots and idle instances; an
			// idle instance gets the speed when it next plays.
			for(int i = 0; i < Particles.Length; i++)
			{
				if(Particles[i] != null)
				{
					for(int j= 0; j < Particles[i].Length; j++)
					{
						if(Particles[i][j] != null)
						{
							if(Particles[i][j].GetIsPlaying())
							{
								Particles[i][j].SetParticleSpeed(iSpeed);
							}
						}
					}
				}
			}
		}
		private void SetParticleSpeed(ParticleSystem iParticleSystem, float iSpeed)
		{
			ParticleSystem [] children = iParticleSystem.transform.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem child in children)
			{
				child.playbackSpeed = iSpeed;
			}
		}



	#endregion

	#region Private functions
		private int InitializeParticles(string iType, int iStartIndex, int iInitialCount, int iMaxCount)
		{
			// Registration is refused once MAX_TYPES is reached or the row is already filled. The
			// return value is always 0 and carries no result.
			if(TypeCount >= MAX_TYPES || Particles[TypeCount] != null)
			{
				return 0;
			}
			
			// The array is sized to the capacity, but only the first iInitialCount slots from
			// iStartIndex are filled now. For example, (0, 6, 20) creates slots 0–5 and leaves
			// 6–19 null.
			Particle [] particles = new Particle[iMaxCount];
			Types[TypeCount] = iType;
			Particles[TypeCount] = particles;
			for(int j = iStartIndex; j < iStartIndex+iInitialCount; j++)
			{
				InitializeParticle(iType, TypeCount, j);
			}
			
			TypeCount++;
			return 0;
		}
		private Particle InitializeParticle(string iType, int iTypeIndex, int iIndex)
		{
			GameObject newObj = Instantiate(Resources.Load(PARTICLE_PATH+iType)) as GameObject;
			newObj.transform.parent = gameObject.transform;

			Particle particle = newObj.GetComponent<Particle>();
			if(particle != null)
			{
				// A fresh instance is stopped so that it starts idle. A prefab without a Particle
				// component only logs a warning, and its slot stays null.
				particle.Stop();
			}
			else
			{
				NetLog.Log.w("Particle をアタッチしてください。[", newObj.name, "]");
			}

			Particles[iTypeIndex][iIndex] = particle;
			// Left inactive, because inactivity is what marks an instance as idle.
			newObj.SetActive(false);
			
			return particle;
		}

		private Particle GetFreeParticle(string iType)
		{
			// Array.IndexOf compares type names by value, and an unregistered type gives -1 and so
			// null.
			int typeIndex = Array.IndexOf(Types, iType);
			if(typeIndex != -1)
			{
				// Scans slots in order, and the first inactive instance wins. A null slot below
				// MAX_PARTICLES gets a new instance on the spot. With (0, 6, 20) and six busy
				// instances, the seventh request creates slot 6.
				for(int i = 0; i < Particles[typeIndex].Length; i++)
				{
					if(Particles[typeIndex][i] != null)
					{
						// An instance is idle once Particle.Update has reported its stop and put it
						// away (Play always asks for that), not when its effect has merely ended: a
						// stop callback still to come must not be replaced.
						if(!Particles[typeIndex][i].gameObject.activeSelf)
						{
							return Particles[typeIndex][i];
						}
					}
					else if(i < MAX_PARTICLES)
					{
						return InitializeParticle(iType, typeIndex, i);
					}
				}
			}
			
			return null;
		}
	#endregion
}

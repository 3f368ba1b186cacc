/*
 * Moves a pooled particle projectile from a start point to a target with accelerating speed,
 * tinting it with per-type colours. It calls OnHit on arrival, then stays active until its trail
 * has had time to fade, and after that deactivates and calls OnDelete. ShowMagic sets up one
 * flight and can pick a random type when given -1. UpdateGameManager, called each frame by
 * MagicManager, counts down the start delay, moves the object and handles the hit and the release.
 * Initialize must run first, because it caches the three particle systems and the trail time.
 */
using UnityEngine;

public class Magic : MonoBehaviour {

	public delegate void OnHitDelegate(Magic iMagic);
	public delegate void OnDeleteDelegate();
	private OnHitDelegate OnHit;
	private OnDeleteDelegate OnDelete;

	public const int MAGICTYPE_NORMAL		= 0;
	public const int MAGICTYPE_POISON		= 1;
	public const int MAGICTYPE_PARALYZE		= 2;
	public const int MAGICTYPE_SLEEP		= 3;
	public const int MAGICTYPE_FORGET		= 4;
	public const int MAGICTYPE_FROZEN		= 5;
	public const int MAGICTYPE_SPLIT		= 6;
	public const int MAGICTYPE_TREE			= 7;
	public const int MAGICTYPE_KILLSKILL	= 8;
	public const int MAGICTYPE_HEAL			= 9;
	public const int MAGICTYPE_CHAIN		= 10;
	public const int MAGICTYPE_BABBLE		= 11;
	public const int MAGICTYPE_SINGLE		= 12;

	/// <summary>
	/// Candidate types for a random pick, chosen by what kind of target was given.
	/// </summary>
	private static int[] TO_BLOCK_MAGICS = { MAGICTYPE_NORMAL, MAGICTYPE_POISON, MAGICTYPE_PARALYZE, MAGICTYPE_SLEEP,
		MAGICTYPE_FORGET, MAGICTYPE_FROZEN, MAGICTYPE_SPLIT, MAGICTYPE_TREE, MAGICTYPE_KILLSKILL, MAGICTYPE_CHAIN };
	private static int[] TO_SHIMOBE_MAGICS = { MAGICTYPE_NORMAL, MAGICTYPE_POISON, MAGICTYPE_PARALYZE, MAGICTYPE_SLEEP,
		MAGICTYPE_FORGET };
	private static int[] TO_ENEMY_MAGICS = { MAGICTYPE_HEAL, MAGICTYPE_BABBLE };

	public ParticleSystem Tail;
	public ParticleSystem MyMagic;

	private float CurTime;
	private float DestDist;
	private Vector2 From;
	private Vector2 NormalDir;
	private bool IsHit;

	private ParticleSystem[] ParticleSystems;
	private bool IsInitialized;
	private int InitializeWait;

	public bool IsActive {
		get;
		private set;
	}
	public bool IsBuffable {
		get;
		private set;
	}
	public int MagicType {
		get;
		private set;
	}
	public int MagicValue {
		get;
		private set;
	}
	public string MagicOpt {
		get;
		private set;
	}
	public Shimobe TargetShimobe {
		get;
		private set;
	}
	public ColorBlock TargetColorBlock {
		get;
		private set;
	}
	public LayerObject TargetEnemy {
		get;
		private set;
	}
	private float TrailRendererTime;

	private float Delay;
	public int FromType {
		get;
		private set;
	}
	float SpeedRate;

	void Start () {
		
	}
	
	public void Initialize() {
		IsActive = false;
		IsInitialized = false;

		// The array order (root, Core, Flash) is the second index into GameSettings.MAGIC_COLORS,
		// and ShowMagic colours the systems in this order.
		ParticleSystems = new ParticleSystem[3];
		ParticleSystems[0] = GetComponent<ParticleSystem>();
		ParticleSystems[1] = transform.FindChild("Core").GetComponent<ParticleSystem>();
		ParticleSystems[2] = transform.FindChild("Flash").GetComponent<ParticleSystem>();

		ParticleSystems[0].Stop();
		// Cached because, after a hit, the object stays alive exactly this long so the trail can
		// finish fading.
		TrailRendererTime = GetComponent<TrailRenderer>().time;
		gameObject.SetActive(false);
	}

	public void FinalizeManager() {
		IsActive = false;
		OnHit = null;
		OnDelete = null;
		gameObject.SetActive(false);
	}

	public bool ShowMagic(int iMagicType, float iDelay, int iValue, Shimobe iTargetShimobe, ColorBlock iTargetColorBlock, LayerObject iTargetEnemy,  int iFromType, Vector2 iFrom, Vector2 iTo, OnHitDelegate iOnHit, OnDeleteDelegate iOnDelete, bool iIsBuffable, float iSpeedRate = 1f, string iOpt = "") {
		NetLog.Log.d("Magic.ShowMagic", IsActive, iMagicType, iTargetShimobe, iTargetColorBlock, iTargetEnemy, iFrom, iTo, iOnHit, iOnDelete,  iOpt);
		MagicValue = iValue;
		MagicOpt = iOpt;
		SpeedRate = iSpeedRate;
		Delay = iDelay;
		FromType = iFromType;
		// At the normal speed rate of 1 the trail renderer is shown; any other rate hides the
		// trail and shows MyMagic instead.
		GetComponent<TrailRenderer>().enabled = (iSpeedRate == 1f);
		MyMagic.gameObject.SetActive(iSpeedRate != 1f);

		if (iMagicType == -1) {
			if (iTargetShimobe != null) {
				// Unlike the block and enemy branches, this range starts at 1 rather than 0.
				int aMagicIndex = RandomManager.Range(1, TO_SHIMOBE_MAGICS.Length);
				iMagicType = TO_SHIMOBE_MAGICS[aMagicIndex];
			} else if (iTargetColorBlock != null) {
				int aMagicIndex = RandomManager.Range(0, TO_BLOCK_MAGICS.Length);
				iMagicType = TO_BLOCK_MAGICS[aMagicIndex];
				// A KILLSKILL pick retargets to a random skill block; if there is none it returns
				// false before any targeting or activation, so the magic stays inactive.
				if (iMagicType == MAGICTYPE_KILLSKILL) {
					LayerObject aTargetBlock = LayerObjectManager.Instance.GetRandomSkillBlock();
					if (aTargetBlock != null) {
						iTargetColorBlock = ColorBlockManager.Instance.GetBlockByID(aTargetBlock.IdX, aTargetBlock.IdY);
						iTo = iTargetColorBlock.GetPos();
					} else {
						return false;
					}
				}
			} else if (iTargetEnemy != null) {
				int aMagicIndex = RandomManager.Range(0, TO_ENEMY_MAGICS.Length);
				iMagicType = TO_ENEMY_MAGICS[aMagicIndex];
			}
		}

		if (!IsActive) {
			IsActive = true;
			gameObject.SetActive(true);
			
			transform.localPosition = iFrom;
			TargetShimobe = iTargetShimobe;
			TargetColorBlock = iTargetColorBlock;
			TargetEnemy = iTargetEnemy;
			MagicType = iMagicType;

			IsInitialized = false;
			IsBuffable = iIsBuffable;
			InitializeWait = 2;
			for (int i = 0; i < ParticleSystems.Length; i++) {
				ParticleSystems[i].startColor = GameSettings.MAGIC_COLORS[iMagicType][i];
			}
			GetComponent<TrailRenderer>().material.SetColor("_TintColor", GameSettings.MAGIC_COLORS[iMagicType][0]);
			DestDist = Vector2.Distance(iFrom, iTo);
			CurTime = 0f;
			From = iFrom;
			// This is the unit direction; SetDist multiplies it by the travelled distance.
			NormalDir = (iTo - iFrom) / DestDist;
			IsHit = false;
			GetComponent<ParticleSystem>().Play();

			OnHit = iOnHit;
			OnDelete = iOnDelete;

			return true;
		}
		return false;
	}

	public void UpdateGameManager(float iDeltaTime) {
		if (IsActive) {
			if (!IsInitialized) {

				InitializeWait--;
				// The flight waits until Delay runs out, then the Flash system emits one particle
				// and movement begins.
				Delay -= iDeltaTime;
				if (Delay <= 0f) {
					IsInitialized = true;
					ParticleSystems[2].Emit(1);
				}
			}
			if (IsInitialized && !IsHit) {
				CurTime += iDeltaTime;
				// The distance grows with the square of the elapsed time, so doubling the time
				// quadruples the distance, and a SpeedRate of 4 reaches the same point in half the
				// time.
				float aDist = CurTime * CurTime * GameSettings.MAGIC_SPEED * SpeedRate;
				if (aDist >= DestDist) {
					aDist = DestDist;
					if (!IsHit) {
						IsHit = true;
						// CurTime is reset here so that from now on it measures the time since the
						// hit for the trail-fade wait.
						CurTime = 0f;
						GetComponent<ParticleSystem>().Stop();
						if (OnHit != null) {
							OnHit(this);
						}
					}
				}
				SetDist(aDist);
			} else if (IsHit) {
				CurTime += iDeltaTime;
				if (CurTime > TrailRendererTime) {
					IsActive = false;
					gameObject.SetActive(false);
					if (OnDelete != null) {
						OnDelete();
					}
				}
			}
		}
	}

	private void SetDist(float iDist) {
		transform.localPosition = new Vector3(From.x + NormalDir.x * iDist, From.y + NormalDir.y * iDist, 0f);
	}


}

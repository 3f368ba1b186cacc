/*
 * Holds the game's sprite tables: arrays assigned in the Inspector, plus dictionaries filled at
 * runtime. Start publishes the component as Instance and, through a coroutine, takes the barrier
 * marks from a Resources sprite sheet. InitializeResources needs Instance to be set. It queues one
 * download request per unique shimobe, supporter, enemy and character image, pre-creating each
 * dictionary key with a null value. It then works through the queue one request at a time:
 * LoadOneSprite starts the head, and OnLoadedSprite stores the result, removes the head and calls
 * LoadOneSprite again, until the empty queue triggers the stored callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteResourceManager : MonoBehaviour
{
	public delegate void OnInitialized();
	public static SpriteResourceManager Instance
	{
		get;
		private set;
	}

	public Sprite[] BlockFSprites;
	public Sprite[] BlockBSprites;
	public Sprite[] SelectedMarkDot;
	public Sprite[] ChestSprites;
	public Sprite[] ResultChestSprites;
	public Sprite[] SkillMarks;
	public Sprite[] SkillMarkLights;
	public Sprite[] TypeSprites;
	public Sprite[] AttackPtns;

	/// <summary>
	/// Wraps one sprite array, so that RareSprites can hold one array per entry as a serializable
	/// field.
	/// </summary>
	[System.Serializable]
	public struct SpriteList
	{
		public Sprite[] Sprites;
	}

	public SpriteList[] RareSprites;

	public Material[] CrashBlockMiniMaterials;

	/// <summary>
	/// Keyed by resource name; a value stays null until its download succeeds.
	/// </summary>
	public Dictionary<string, Sprite> ShimobeSmallSprites;              // 下部(たねステータス画面)
	public Dictionary<string, Sprite> ShimobeMiddleSpritesPivotFoot;    // 中部(ゲーム画面)
	public Dictionary<string, Sprite> ShimobeLargeSprites;              // 大(シモベ一覧、モンスター図鑑、育成　等)
	public Dictionary<string, Sprite> BarrierMarkImages;

	/// <summary>
	/// Holds one dictionary per character index below MAX_SHIMOBE_COUNT, with keys h0 to h3 and,
	/// once loaded, sp plus the index.
	/// </summary>
	public List<Dictionary<string, Sprite>> CharacterSprites;           // タテの画像一覧
	public Sprite[] BombSprites;
	public Sprite[] BombFireSprites;

	public Sprite[] ColorBlockFeverSprites;
	public Sprite[] ColorBlockSickSprites;
	public Sprite[] ColorBlockSickFrozenSprites;
	public Sprite[] ColorBlockSickChainSprites;
	public Sprite[] ColorBlockSickTreeSprites;
	public Sprite ColorBlockSickSplitSprite;

	/// <summary>
	/// Set by InitializeResources and invoked once the download queue is empty.
	/// </summary>
	private static OnInitialized OnInitializedDelegate;

	public Sprite[] NumbersSpriteGP0BR;
	public Sprite[] NumbersSpriteGP0BW;
	public Sprite[] NumbersSpriteGP0BWMini;
	public Sprite[] NumbersSpriteGP0Heal;
	public Sprite[] NumbersSpriteGP0OW;
	public Sprite[] NumbersSpriteGP3BR;
	public Sprite[] NumbersSpriteGP3BWMini;
	public Sprite[] NumbersSpriteGP3Heal;
	public Sprite[] NumbersSpriteGP3OW;
	public Sprite[] NumbersSpriteGP3UI;
	public Sprite[] NumbersSpriteTotalDamage;
	public Sprite[] NumbersSpriteResultW;
	public Sprite[] NumbersSpriteResultWBB;
	public Sprite[] NumbersSpriteResultWM;
	public Sprite[] NumbersSpriteResultRS;
	public Sprite[] NumbersSpriteShimobeSakabaRS;
	public Sprite[] NumbersSpriteShimobeDeckW;
	public Sprite[] NumbersSpriteShimobeDeckBY;
	public Sprite[] NumbersSpriteShimobeDeckBW;
	public Sprite[] NumbersSpriteShimobeListW;
	public Sprite[] NumbersSpriteShimobeListBY;
	public Sprite[] NumbersSpriteShimobeListBW;
	public Sprite[] NumbersSpriteRankingRS;
	public Sprite[] NumbersSpriteDappiStarGetRS;

	private void Start()
	{
		Instance = this;

		InitializeCommonResources();
	}

	public void InitializeCommonResources()
	{
		StartCoroutine(InitializeCommonResourcesCo());
	}

	private IEnumerator InitializeCommonResourcesCo()
	{
		NetLog.Log.d("SpriteResourceManager.InitializeCommonResources");

		yield return 0;

		Sprite[] iSprites = GetSpritesByFileName("Sprites/Game/gameparts0");
		BarrierMarkImages = new Dictionary<string, Sprite>();
		// GetSprite returns null when no sprite has that name, so a missing name leaves a null
		// mark.
		BarrierMarkImages.Add("darkexplosion", GetSprite(iSprites, "shield_skill0"));
		BarrierMarkImages.Add("meteo", GetSprite(iSprites, "shield_skill1"));
		BarrierMarkImages.Add("bigexplosion", GetSprite(iSprites, "shield_skill2"));
		BarrierMarkImages.Add("laser", GetSprite(iSprites, "shield_skill3"));

		yield return 0;
	}

	/// <summary>
	/// Initializes the resources.
	/// </summary>
	/// <param name="iOnInitialized">On initialized.</param>
	public static void InitializeResources(OnInitialized iOnInitialized)
	{
		NetLog.Log.d("SpriteResourceManager.InitializeResources");

		// Creating a new list discards any requests still queued from an earlier call.
		LoadDatas = new List<LOAD_DATA>();
		OnInitializedDelegate = iOnInitialized;

		// 使用可能なシーモベ、現在のステージの敵として出てくる敵を取得
		List<ShimobeData> iShimobeDataList = SGUtils.GetUseableShimobeList();
		List<Wave.OneWaveData> iEnemyDataList = WaveManager.Instance.GetEnenyAndCallEnemyList();
		ShimobeData iShimobeData = MyStatus.status.DungeonManager.SelectedSupporterShimoeData;

		{
			// シモベの画像を一意に登録
			Instance.ShimobeSmallSprites = new Dictionary<string, Sprite>();

			for (int nI = 0; nI < iShimobeDataList.Count; nI++)
			{
				// Null entries are skipped, and the ContainsKey check keeps one request per
				// resource name even when several entries share it.
				if(iShimobeDataList[nI] != null && (!Instance.ShimobeSmallSprites.ContainsKey(iShimobeDataList[nI].ResourceName)))
				{
					Instance.ShimobeSmallSprites.Add(iShimobeDataList[nI].ResourceName, null);
					AddLoadSprite(nI, Instance.gameObject, URLs.GetShimobeTextureURL(iShimobeDataList[nI].ResourceName, URLs.TEXTURE_SIZE.small),
						null, Instance.ShimobeSmallSprites, iShimobeDataList[nI].ResourceName, new Vector2(0.5f, 0.5f), 100);
				}
			}

			// The selected supporter is added only if its name is not already among the usable
			// list.
			if(iShimobeData != null && !Instance.ShimobeSmallSprites.ContainsKey(iShimobeData.ResourceName))
			{
				Instance.ShimobeSmallSprites.Add(iShimobeData.ResourceName, null);
				AddLoadSprite(0, Instance.gameObject, URLs.GetShimobeTextureURL(iShimobeData.ResourceName, URLs.TEXTURE_SIZE.small),
					null, Instance.ShimobeSmallSprites, iShimobeData.ResourceName, new Vector2(0.5f, 0.5f), 100);
			}
		}


		{
			// 敵の画像のDicionaryの枠を生成
			Instance.ShimobeMiddleSpritesPivotFoot = new Dictionary<string, Sprite>();

			for (int nI = 0; nI < iEnemyDataList.Count; nI++)
			{
				if (iEnemyDataList[nI] != null && iEnemyDataList[nI].MyEnemyData != null 
					&& iEnemyDataList[nI].MyEnemyData.weveEnemyWaveData != null)
				{
					for (int nJ = 0; nJ < iEnemyDataList[nI].MyEnemyData.weveEnemyWaveData.Length; nJ++)
					{
						if (!Instance.ShimobeMiddleSpritesPivotFoot.ContainsKey(iEnemyDataList[nI].MyEnemyData.weveEnemyWaveData[nJ].resourceName))
						{
							Instance.ShimobeMiddleSpritesPivotFoot.Add(iEnemyDataList[nI].MyEnemyData.weveEnemyWaveData[nJ].resourceName, null);
							// Enemy sprites use a bottom-centre pivot (0.5, 0), unlike the centred
							// pivot of the shimobe images.
							AddLoadSprite(nI, Instance.gameObject, URLs.GetShimobeTextureURL(iEnemyDataList[nI].MyEnemyData.weveEnemyWaveData[nJ].resourceName, URLs.TEXTURE_SIZE.middle),
								null, Instance.ShimobeMiddleSpritesPivotFoot, iEnemyDataList[nI].MyEnemyData.weveEnemyWaveData[nJ].resourceName, new Vector2(0.5f, 0.0f), 100);
						}
					}
				}
			}
		}


		{
			// シモベの画像を一意に登録
			Instance.ShimobeLargeSprites = new Dictionary<string, Sprite>();

			for (int nI = 0; nI < iShimobeDataList.Count; nI++)
			{
				if(iShimobeDataList[nI] != null && !Instance.ShimobeLargeSprites.ContainsKey(iShimobeDataList[nI].ResourceName))
				{
					Instance.ShimobeLargeSprites.Add(iShimobeDataList[nI].ResourceName, null);
					AddLoadSprite(nI, Instance.gameObject, URLs.GetShimobeTextureURL(iShimobeDataList[nI].ResourceName, URLs.TEXTURE_SIZE.large),
						null, Instance.ShimobeLargeSprites, iShimobeDataList[nI].ResourceName, new Vector2(0.5f, 0.5f), 100);
				}
			}

			if(iShimobeData != null && !Instance.ShimobeLargeSprites.ContainsKey(iShimobeData.ResourceName))
			{
				Instance.ShimobeLargeSprites.Add(iShimobeData.ResourceName, null);
				AddLoadSprite(0, Instance.gameObject, URLs.GetShimobeTextureURL(iShimobeData.ResourceName, URLs.TEXTURE_SIZE.large),
					null, Instance.ShimobeLargeSprites, iShimobeData.ResourceName, new Vector2(0.5f, 0.5f), 100);
			}
		}

		int nDressCode = UserFreeData.freeData.dressCode;

		{
			// キャラクターのタテ画像を一意に登録
			Instance.CharacterSprites = new List<Dictionary<string, Sprite>>();

			for (int nI = 0; nI < GameSettings.MAX_SHIMOBE_COUNT; nI++)
			{
				Instance.CharacterSprites.Add(new Dictionary<string, Sprite>());
				for (int nJ = 0; nJ < 4; nJ++)
				{
					Instance.CharacterSprites[nI].Add("h" + nJ, null);
					// Character images are built at 1 pixel per unit instead of 100.
					AddLoadSprite(0, Instance.gameObject, URLs.GetCharacterURL(nDressCode, nI, nJ), null, Instance.CharacterSprites[nI], "h" + nJ, new Vector2(0.5f, 0.5f), 1);
				}
				// The sp key is not pre-created, so it appears in the dictionary only when
				// OnLoadedSprite writes it through the indexer after a successful load.
				AddLoadSprite(0, Instance.gameObject, URLs.GetCharacterSPURL(nDressCode, nI), null, Instance.CharacterSprites[nI], "sp" + nI, new Vector2(0.5f, 0.5f), 1);
			}
		}

		// Starts the load chain; if nothing was queued, it finishes immediately.
		LoadOneSprite();
	}

	/// <summary>
	/// Drops the enemy and large dictionaries and the queue; the small, character and barrier
	/// tables remain.
	/// </summary>
	public static void FinalizeManager()
	{
		Instance.ShimobeMiddleSpritesPivotFoot = null;
		Instance.ShimobeLargeSprites = null;
		LoadDatas = null;
	}

	private static Sprite[] GetSpritesByFileName(string iFileName)
	{
		return Resources.LoadAll<Sprite>(iFileName);
	}

	private static Sprite GetSprite(Sprite[] iSprites, string iSpriteName)
	{
		return System.Array.Find(iSprites, (Sprite sprite) =>
			{
				return sprite.name.Equals(iSpriteName);
			});
	}

	/// <summary>
	/// One queued download. It records where the result goes: Index into TargetSprites when that
	/// array is set, otherwise the DictionaryName key of TargetDictionary. It also records how to
	/// build the sprite: Pivot and PPU.
	/// </summary>
	private struct LOAD_DATA
	{
		public GameObject Target;
		public string URL;
		public Sprite[] TargetSprites;
		public Dictionary<string, Sprite> TargetDictionary;
		public string DictionaryName;
		public int Index;
		public Vector2 Pivot;
		public int PPU;

		public LOAD_DATA(int iIndex, GameObject iTarget, string iURL, Sprite[] iTargetSprites, Dictionary<string, Sprite> iTargetDictionary, string iDictionaryName, Vector2 iPivot, int iPPU)
		{
			Target = iTarget;
			URL = iURL;
			TargetSprites = iTargetSprites;
			TargetDictionary = iTargetDictionary;
			DictionaryName = iDictionaryName;
			Index = iIndex;
			Pivot = iPivot;
			PPU = iPPU;
		}
	}

	/// <summary>
	/// FIFO of pending downloads; entry 0 is the one in flight and is removed only after its
	/// callback.
	/// </summary>
	private static List<LOAD_DATA> LoadDatas;

	private static void AddLoadSprite(int iIndex, GameObject iTarget, string iURL, Sprite[] iTargetSprites, Dictionary<string, Sprite> iTargetDictionary, string iDictionaryName, Vector2 iPivot, int iPPU = 100)
	{
		// A request with the same URL and pivot as a queued one is dropped, even if it names
		// another dictionary or key, so that slot is not filled by this queue. The same URL with a
		// different pivot is queued again.
		bool bAlreadyAdded = false;

		for (int nI = 0; nI < LoadDatas.Count; nI++)
		{
			LOAD_DATA iData = LoadDatas[nI];
			if(iData.URL == iURL)
			{
				if (LoadDatas[nI].Pivot == iPivot)
				{
					bAlreadyAdded = true;
					break;
				}
			}
		}

		if (!bAlreadyAdded)
		{
			LoadDatas.Add(new LOAD_DATA(iIndex, iTarget, iURL, iTargetSprites, iTargetDictionary, iDictionaryName, iPivot, iPPU));
		}
	}

	private static void LoadSprite(GameObject iTarget, string iURL, Vector2 iPivot, int iPPU)
	{
		NetLog.Log.d("SpriteResourceManager.LoadSprite...",iURL);

		SGTextureLoader.LoadSprite(iTarget, iURL, iPivot, OnLoadedSprite, iPPU, false);
	}

	private static void LoadOneSprite()
	{
		NetLog.Log.d("SpriteResourceManager.LoadOneSprite [",LoadDatas.Count,"]");

		// The head stays in the list so that OnLoadedSprite can read its destination.
		if (LoadDatas.Count > 0)
		{
			LOAD_DATA iData = LoadDatas[0];
			LoadSprite(iData.Target, LoadDatas[0].URL, LoadDatas[0].Pivot, LoadDatas[0].PPU);
		}
		else if (OnInitializedDelegate != null)
		{
			// Once the queue is empty, the manager's child objects are destroyed before the
			// callback runs; with no callback stored, an empty queue does nothing.
			SGUtils.DestroyChildren(Instance.gameObject);

			OnInitializedDelegate();
		}
	}

	private static void OnLoadedSprite(bool iSuccess, UnityEngine.Object iObj)
	{
		// A failed load skips the write and leaves the pre-created null, but still advances the
		// queue. Example: with queue A, B, where A loads and B fails, A is stored, both are
		// removed, and then the callback fires.
		if (iSuccess)
		{
			LOAD_DATA iData = LoadDatas[0];

			if (iData.TargetSprites != null)
			{
				// The loaded object is taken as a GameObject carrying a SpriteRenderer, and its
				// sprite is what gets stored.
				iData.TargetSprites[LoadDatas[0].Index] = ((iObj as GameObject).GetComponent<SpriteRenderer>().sprite);
			}
			else
			{
				iData.TargetDictionary[LoadDatas[0].DictionaryName] = ((iObj as GameObject).GetComponent<SpriteRenderer>().sprite);
			}
		}

		if (LoadDatas.Count > 0)
		{
			LoadDatas.RemoveAt(0);
		}

		LoadOneSprite();
	}
}

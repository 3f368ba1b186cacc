/*
 * Keeps a pool of SubLayerObject instances per block type in a [type][slot] jagged array. Each row
 * is MAX_BLOCK_COUNT long and is filled from slot 0 without gaps. InitializeCo must finish before
 * the lookups run, because they index that array. It also holds the list of bombs queued through
 * StandbyExplosion until ExplosionAllStandbyBombs sets them off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SubLayerObjectManager : MonoBehaviour
{
	public static SubLayerObjectManager Instance { get; private set; }
	SubLayerObject[][] SubLayerObjects;
	List<Bomb> StandbyExplisionBombs;

	void Awake()
	{
		Instance = this;

		StandbyExplisionBombs = new List<Bomb>();
	}

	public void Initialize()
	{
		StartCoroutine(InitializeCo());
	}

	/// <summary>
	/// Yields one frame after each type so the preloading is spread out, then clears the bomb queue
	/// and signals GameManager to continue.
	/// </summary>
	IEnumerator InitializeCo()
	{
		// 必要数字だけ前もっていくつか生成しておく、ブロックの生成時にはここのオブジェクトを持ってきて初期化して対応する
	
		SubLayerObjects = new SubLayerObject[LayerObject.MAX_TYPE][];
		for(int i = 0; i < LayerObject.MAX_TYPE; i++)
		{
			SubLayerObjects[i] = new SubLayerObject[GameSettings.MAX_BLOCK_COUNT];
			for(int j = 0; j < GameSettings.DEFAULT_LAYEROBJECT_COUNTS[i]; j++)
			{
				InitializeSubLayerObject(i, j);
			}
			yield return 0;
		}

		ClearStandbyExplosionBombs();

		GameManager.Instance.DoNextInitializeStep();
	}

	public void FinalizeManager()
	{

	}

	/// <summary>
	/// Returns the first inactive pooled object, or creates one in the first empty slot. It returns
	/// null only when all MAX_BLOCK_COUNT slots of that type are active. The object stays inactive
	/// until one of its Initialize methods runs, so two calls without one in between return the
	/// same object.
	/// </summary>
	public SubLayerObject GetFreeSubLayerObject(int iType)
	{
		for(int i = 0; i < GameSettings.MAX_BLOCK_COUNT; i++)
		{
			if(SubLayerObjects[iType][i] != null)
			{
				if(!SubLayerObjects[iType][i].IsActive)
				{
					return SubLayerObjects[iType][i];
				}
			}
			else
			{
				InitializeSubLayerObject(iType, i);
				return SubLayerObjects[iType][i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Stops at the first empty slot, because slots are only ever filled in order from 0.
	/// </summary>
	public SubLayerObject GetFirstFindedObjectWithType(int iType, SubLayerObject iIgnoreObject)
	{
		for(int i = 0; i < GameSettings.MAX_BLOCK_COUNT; i++)
		{
			if(SubLayerObjects[iType][i] != null)
			{
				if(SubLayerObjects[iType][i] != iIgnoreObject && SubLayerObjects[iType][i].IsActive)
				{
					return SubLayerObjects[iType][i];
				}
			}
			else
			{
				break;
			}
		}

		return null;
	}

	public SubLayerObject GetFirstFindedObjectWithTypeAndCurrentAnimation(int iType, SubLayerObject iIgnoreObject, string iAnimationName)
	{
		for(int i = 0; i < GameSettings.MAX_BLOCK_COUNT; i++)
		{
			if(SubLayerObjects[iType][i] != null)
			{
				if(SubLayerObjects[iType][i] != iIgnoreObject && SubLayerObjects[iType][i].IsActive)
				{
					if(SubLayerObjects[iType][i].GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(iAnimationName))
					{
						return SubLayerObjects[iType][i];
					}
				}
			}
			else
			{
				break;
			}
		}
		
		return null;
	}

	/// <summary>
	/// The prefab path ends in the type number, for example "Prefabs/Game/SubLayerObjectType2" for
	/// type 2.
	/// </summary>
	void InitializeSubLayerObject(int iType, int iIndex)
	{
		GameObject _object = Instantiate(Resources.Load("Prefabs/Game/SubLayerObjectType" + iType)) as GameObject;
		SubLayerObjects[iType][iIndex] = _object.GetComponent<SubLayerObject>();
		SubLayerObjects[iType][iIndex].Initialize(iType);
		_object.transform.parent = gameObject.transform;
	}

	public void AddStandbyExplosionBomb(Bomb iBomb)
	{
		StandbyExplisionBombs.Add(iBomb);
	}
	public List<Bomb> GetStandbyExplosionBombs()
	{
		return StandbyExplisionBombs;
	}
	public void ClearStandbyExplosionBombs()
	{
		StandbyExplisionBombs.Clear();
	}
	/// <summary>
	/// Sets off every queued bomb with StartDeath(true), then empties the queue.
	/// </summary>
	public void ExplosionAllStandbyBombs()
	{
		for(int i = 0; i < StandbyExplisionBombs.Count; i++)
		{
			StandbyExplisionBombs[i].StartDeath(true);
		}

		ClearStandbyExplosionBombs();
	}

	/// <summary>
	/// Gives every active enemy and boss an icon from AttackManager.GetHitType, comparing
	/// ShimobeManager's current type with that enemy's EnemyType.
	/// </summary>
	public void SetMatchTypes(int iShimobeType)
	{
		int CurrentShimobeType = ShimobeManager.Instance.GetCurrentShimobeType();
		for(int i = 0; i < GameSettings.MAX_BLOCK_COUNT; i++)
		{
			if(SubLayerObjects[LayerObject.TYPE_ENEMY][i] != null && SubLayerObjects[LayerObject.TYPE_ENEMY][i].IsActive)
			{
				LayerObject _layerObject = SubLayerObjects[LayerObject.TYPE_ENEMY][i].GetLayerObject();
				if(_layerObject != null)
				{
					Enemy _enemy = _layerObject.GetEnemy();
					if(_enemy != null)
					{
						int TargetType = _enemy.EnemyType;
						AttackManager.HIT_TYPE ResultType = AttackManager.GetHitType(CurrentShimobeType, TargetType);

						SubLayerObjects[LayerObject.TYPE_ENEMY][i].SetMatchType(ResultType);
					}
				}
			}
			
			if(SubLayerObjects[LayerObject.TYPE_BOSS][i] != null && SubLayerObjects[LayerObject.TYPE_BOSS][i].IsActive)
			{
				LayerObject _layerObject = SubLayerObjects[LayerObject.TYPE_BOSS][i].GetLayerObject();
				if(_layerObject != null)
				{
					Enemy _enemy = _layerObject.GetEnemy();
					if(_enemy != null)
					{
						int TargetType = _enemy.EnemyType;
						AttackManager.HIT_TYPE ResultType = AttackManager.GetHitType(CurrentShimobeType, TargetType);
						
						SubLayerObjects[LayerObject.TYPE_BOSS][i].SetMatchType(ResultType);
					}
				}
			}
		}
	}
}

/*
 * Loads the dungeon background and the two wall sprites one after another, with each load started
 * from the previous load's callback, then calls the caller's delegate. InitializeMap clears the
 * three targets, resets the step index and starts the chain. OnGotMapImage advances the index
 * whether or not the load succeeded, so a failed image still lets initialization reach the
 * delegate.
 */
using UnityEngine;

public class BGandWall : MonoBehaviour 
{
	public delegate void OnInitialized();
	public OnInitialized OnInitializedDelegate { get; private set; }

	public static BGandWall Instance;

	public GameObject BGTarget;
	public GameObject WallLTarget;
	public GameObject WallRTarget;

	int InitializeIndex;

	void Start() 
	{
		Instance = this;

	}

	void Update()
	{

	}

	public void InitializeMap(OnInitialized iOnInitialized)
	{
		OnInitializedDelegate = iOnInitialized;
		InitializeIndex = 0;

		SGUtils.DestroyChildren(BGTarget);
		SGUtils.DestroyChildren(WallLTarget);
		SGUtils.DestroyChildren(WallRTarget);

		LoadOneTexture();
	}
	
	void LoadOneTexture()
	{
		// A mapId of 0 falls back to the areaId, so for example an areaId of 3 requests "map3" for
		// the background and "map3w" for both walls.
		int mapId = MyStatus.status.DungeonManager.GetSelectedDungeonData().mapId;
		if( mapId == 0 )
		{
			mapId = MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId;
		}

		switch(InitializeIndex)
		{
			case 0: SGTextureLoader.LoadSprite(BGTarget  , URLs.GetDungeonMapTextureURL("map" + mapId),  SGTextureLoader.PIVOTTYPE_CC, OnGotMapImage); break;
			case 1: SGTextureLoader.LoadSprite(WallLTarget, URLs.GetDungeonMapTextureURL("map" + mapId + "w"), SGTextureLoader.PIVOTTYPE_LC, OnGotMapImage); break;
			case 2: SGTextureLoader.LoadSprite(WallRTarget, URLs.GetDungeonMapTextureURL("map" + mapId + "w"), SGTextureLoader.PIVOTTYPE_LC, OnGotMapImage); break;
		}
	}

	void OnGotMapImage(bool success, UnityEngine.Object obj)
	{
		if(success)
		{
			switch(InitializeIndex)
			{
				// Only the wall sprites (steps 1 and 2) are moved to the Blocks layer with order
				// 10000, so they draw above lower-ordered renderers on that layer.
				case 1:
				case 2: 
					(obj as GameObject).GetComponent<SpriteRenderer>().sortingLayerName = "Blocks";
					(obj as GameObject).GetComponent<SpriteRenderer>().sortingOrder = 10000;
					break;
			}
		}

		InitializeIndex++;

		if(InitializeIndex < 3)
		{
			// まだ読み込むものがある
			LoadOneTexture();
		}
		else
		{
			if(OnInitializedDelegate != null)
			{
				OnInitializedDelegate();
			}
		}
	}

}

/*
 * Creates a small shimobe icon from a Resources prefab, parents it to the given transform and
 * loads the enemy's icon into it. The caller's callback runs after the image load, or at once when
 * the enemy id is not found.
 */
using UnityEngine;

public class ShimobeUnitSimpleForDungeonUnit : MonoBehaviour {

	private static Vector3 OFFSET = new Vector3(130.0f, 00.0f, 0.0f);

	public delegate void OnInitialized();
	public OnInitialized OnInitializedDelegate {get; private set;}

	[SerializeField] private TextureLoader iconObj;
	[SerializeField] private Sprite[] raritySp;	//レアリティボード、ランク0-3、強化値0-4

	private ShimobeData shimobeData;

	public static void Initialize(Transform itarget, int iEnemyId, int iIndex, OnInitialized iOnInitialized) {
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Shimobe/ShimobeUnitSimpleForDungeonUnit")) as GameObject;

		ShimobeUnitSimpleForDungeonUnit unit = obj.GetComponent<ShimobeUnitSimpleForDungeonUnit>();
		unit.OnInitializedDelegate = iOnInitialized;
		obj.transform.SetParent(itarget);
		// Icons step 130 along x per index, so index 3 sits at x = 390.
		obj.transform.localPosition = OFFSET * (float)iIndex;
		obj.transform.localScale = Vector3.one;

		EnemyData.ENEMY_DATA data = EnemyData.GetEnmyDataByEnemyId(iEnemyId);
		if (data != null) {
			string resName = data.enemyWaveData[0].resourceName;
			unit.iconObj.LoadImage(URLs.GetShimobeTextureURL(resName, URLs.TEXTURE_SIZE.small), unit.OnLoadedImage);			
		}
		else if (unit.OnInitializedDelegate != null) {
			unit.OnInitializedDelegate();
		}

	}

	void OnLoadedImage(bool success, Object obj) {
		if (OnInitializedDelegate != null) {
			OnInitializedDelegate();
		}
	}
}

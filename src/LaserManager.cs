/*
 * Pools Laser objects in an array of GameSettings.MAX_LASER_COUNT slots, filling slots in order
 * from index 0 and instantiating the Prefabs/Game/Laser resource when needed. Initialize
 * pre-creates DEFAULT_LASER_COUNT lasers, waits one frame, then lets GameManager continue to its
 * next initialization step. ShowLaser and UpdateGameManager both depend on Lasers existing, so
 * they need Initialize to have run first.
 */
using UnityEngine;
using System.Collections;

public class LaserManager : MonoBehaviour {

	private Laser[] Lasers;
	public static LaserManager Instance {
		get;
		private set;
	}

	void Awake() {
		Instance = this;
	}

	public void UpdateGameManager(float iDeltaTime) {
		// Slots are only ever filled in order, so the first null slot marks the end of the created
		// lasers and the loop stops there.
		for (int i = 0; i < GameSettings.MAX_LASER_COUNT; i++) {
			if (Lasers[i] != null) {
				Lasers[i].UpdateGameManager(iDeltaTime);
			} else {
				break;
			}
		}
	}

	public void Initialize() {
		StartCoroutine(InitializeCo());
	}
	IEnumerator InitializeCo() {
		Lasers = new Laser[GameSettings.MAX_LASER_COUNT];
		for (int i = 0; i < GameSettings.DEFAULT_LASER_COUNT; i++) {
			InitializeLaser(i);
		}
		yield return 0;
		GameManager.Instance.DoNextInitializeStep();
	}

	public void FinalizeManager() {

	}
	
	public void StartGame() {
		NetLog.Log.d("LaserManager.StartGame");
	}

	/// <summary>
	/// Reuses the first inactive laser, otherwise creates one in the first empty slot; it returns
	/// false only when every slot holds an active laser.
	/// </summary>
	public bool ShowLaser(int iLaserType, bool iIsShowCharge, int iDamage, Shimobe iTargetShimobe, Vector2 iFrom, Vector2 iTo, float iWidthRate, float iTime, bool iIsThrough, Laser.OnHitDelegate iOnHit, Laser.OnDeleteDelegate iOnDelete, bool iIsUpLayer) {
		for (int i = 0; i < GameSettings.MAX_LASER_COUNT; i++) {
			if (Lasers[i] != null) {
				if (!Lasers[i].IsActive) {
					Lasers[i].ShowLaser(iLaserType, iIsShowCharge, iDamage, iTargetShimobe, iFrom, iTo, iWidthRate, iTime, iIsThrough, iOnHit, iOnDelete, iIsUpLayer);
					return true;
				}
			} else {
				InitializeLaser(i);
				Lasers[i].ShowLaser(iLaserType, iIsShowCharge, iDamage, iTargetShimobe, iFrom, iTo, iWidthRate, iTime, iIsThrough, iOnHit, iOnDelete, iIsUpLayer);
				return true;
			}
		}
		return false;
	}

	private void InitializeLaser(int iIndex) {
		// Each new laser is parented to this manager at its local origin and initialized straight
		// away, so it starts hidden.
		GameObject aGameObject = Instantiate(Resources.Load("Prefabs/Game/Laser")) as GameObject;
		aGameObject.transform.SetParent(gameObject.transform);
		aGameObject.transform.localPosition = Vector2.zero;
		Lasers[iIndex] = aGameObject.GetComponent<Laser>();
		Lasers[iIndex].Initialize();
	}
}

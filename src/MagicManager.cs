/*
 * Pools Magic projectiles in an array of GameSettings.MAX_MAGIC_COUNT slots, filling slots in
 * order from index 0 and instantiating the Prefabs/Game/Magic resource when needed. Initialize
 * pre-creates DEFAULT_MAGIC_COUNT projectiles, waits one frame, then lets GameManager move on.
 * UpdateGameManager forwards the frame time to every created projectile, which advances each
 * flight.
 */
using UnityEngine;
using System.Collections;

public class MagicManager : MonoBehaviour {

	private Magic[] Magics;

	public static MagicManager Instance {
		get;
		private set;
	}
	
	void Awake() {
		Instance = this;
	}

	public void UpdateGameManager(float iDeltaTime) {
		// Slots fill contiguously, so the first null slot ends the loop.
		for (int i = 0; i < GameSettings.MAX_MAGIC_COUNT; i++) {
			if (Magics[i] != null) {
				Magics[i].UpdateGameManager(iDeltaTime);
			} else {
				break;
			}
		}
	}

	// Use this for initialization
	public void Initialize () {
		StartCoroutine(InitializeCo());
	}
	IEnumerator InitializeCo() {
		Magics = new Magic[GameSettings.MAX_MAGIC_COUNT];
		for (int i = 0; i < GameSettings.DEFAULT_MAGIC_COUNT; i++) {
			InitializeMagic(i);
		}
		yield return 0;
		GameManager.Instance.DoNextInitializeStep();
	}

	public void FinalizeManager() {
		if (Magics != null) {
			// Only the first DEFAULT_MAGIC_COUNT slots are visited, and null ones are skipped.
			for (int i = 0; i < GameSettings.DEFAULT_MAGIC_COUNT; i++) {
				if (Magics[i] != null) {
					Magics[i].FinalizeManager();
				}
			}
		}
	}
	
	public void StartGame() {
		NetLog.Log.d("MagicManager.StartGame");
	}

	/// <summary>
	/// Picks the first inactive or not-yet-created slot and returns that projectile's own result,
	/// so it also returns false when a random KILLSKILL finds no skill block; no other slot is
	/// tried in that case.
	/// </summary>
	public bool ShowMagic(int iMagicType, float iDelay, int iValue, Shimobe iTargetShimobe, ColorBlock iTargetColorBlock, LayerObject iTargetEnemy, int iFromType, Vector2 iFrom, Vector2 iTo, Magic.OnHitDelegate iOnHit, Magic.OnDeleteDelegate iOnDelete, bool iIsBuffable = false, float iSpeedRate = 1f, string iOpt = "") {
		for (int i = 0; i < GameSettings.MAX_MAGIC_COUNT; i++) {
			if (Magics[i] != null) {
				if (!Magics[i].IsActive) {
					return Magics[i].ShowMagic(iMagicType, iDelay, iValue, iTargetShimobe, iTargetColorBlock, iTargetEnemy, iFromType, iFrom, iTo, iOnHit, iOnDelete, iIsBuffable, iSpeedRate, iOpt);
				}
			} else {
				InitializeMagic(i);
				return Magics[i].ShowMagic(iMagicType, iDelay, iValue, iTargetShimobe, iTargetColorBlock, iTargetEnemy, iFromType, iFrom, iTo, iOnHit, iOnDelete, iIsBuffable, iSpeedRate, iOpt);
			}
		}
		return false;
	}
	
	private void InitializeMagic(int iIndex) {
		// New projectiles sit under this manager at its local origin and start hidden after
		// Initialize.
		GameObject aGameObject = Instantiate(Resources.Load("Prefabs/Game/Magic")) as GameObject;
		aGameObject.transform.SetParent(gameObject.transform);
		aGameObject.transform.localPosition = Vector2.zero;
		Magics[iIndex] = aGameObject.GetComponent<Magic>();
		Magics[iIndex].Initialize();
	}
}

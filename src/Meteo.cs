/*
 * Flies a meteor in a straight line from a start point to a target at GameSettings.METEO_SPEED,
 * adding an upward arc that peaks halfway, while a child shadow stays on the straight path. Show
 * registers it with GameManager as an updater and delays launch by 0.1 seconds per index. On
 * arrival it hides the body, stops its particles, unregisters itself and passes the stored
 * EffectActionData to the hit callback.
 */
using UnityEngine;

public class Meteo : Updater {

	public delegate void OnHit(Meteo iMeteo, EffectActionData iEffectActionData);

	private float DestDistance;
	private float Distance;
	private Vector3 StartPos;
	private OnHit OnHitDelegate;
	private EffectActionData EffectActionData;

	/// <summary>
	/// Starts true so that an update before Show does nothing.
	/// </summary>
	private bool IsHit = true;
	private Vector3 Dir;
	private float TopY;
	private float WaitedTime;
	private float WaitTime;

	private GameObject MeteoBase;
	private GameObject Shadow;

	void Awake() {
		MeteoBase = transform.FindChild("MeteoBase").gameObject;
		Shadow = transform.FindChild("shadow").gameObject;
		Shadow.SetActive(false);
	}

	float Speed;
	public override void UpdateGameManager (float iDeltaTime)
	{
		if (!IsHit) {
			WaitedTime += iDeltaTime;
			if (WaitedTime >= WaitTime) {
				Distance += Speed * iDeltaTime;
				if (Distance >= DestDistance) {
					Distance = DestDistance;
					IsHit = true;
					MeteoBase.SetActive(false);
					GetComponent<ParticleSystem>().Stop();
					GameManager.Instance.RemoveApdater(this);
					if (OnHitDelegate != null) {
						OnHitDelegate(this, EffectActionData);
					}
					Shadow.SetActive(false);
				}
				Vector3 aLocalPos = Dir * Distance;
				float aY = 0f;
	
				// The height is TopY * (1 - 4 * (0.5 - rate)^2): it is 0 at the start and the end
				// and TopY at the midpoint. Because TopY is half the distance, a 400-unit flight
				// rises 200 units halfway.
				float aRate = Distance / DestDistance;
				float aT = 0.5f -aRate;
				aY = TopY - TopY * (aT*aT*4);
				// This catches the 0/0 rate that occurs when the start and target coincide.
				if (float.IsNaN(aY)) {
					aY = 0f;
				}
				// The shadow is offset by the opposite of the lift, so it stays on the straight
				// line under the meteor.
				Shadow.transform.localPosition = new Vector2(0f, -aY);
				aLocalPos.y += aY;
				transform.localPosition = StartPos + aLocalPos;
			}
		}
	}

	public void Show(bool iIsNormalMeteo, Vector3 iStartPos, Vector3 iTargetPos, int iIndex, OnHit iOnHit, EffectActionData iEffectActionData) {
		gameObject.SetActive(true);
		MeteoBase.SetActive(true);

		Distance = 0f;
		DestDistance = Vector3.Distance(iStartPos, iTargetPos);
		StartPos = iStartPos;
		transform.localPosition = StartPos;
		IsHit = false;
		OnHitDelegate = iOnHit;
		EffectActionData = iEffectActionData;
		Dir = iTargetPos - iStartPos;
		Dir.Normalize();
		TopY = DestDistance * 0.5f;
		Speed = GameSettings.METEO_SPEED;
		WaitedTime = 0f;
		// Staggers a batch: index 3 waits 0.3 seconds before moving.
		WaitTime = iIndex * 0.1f;

		Shadow.SetActive(true);
		GameManager.Instance.AddUpdater(this);
	}
}

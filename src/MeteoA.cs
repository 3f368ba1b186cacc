/*
 * Flies an arrow in a straight line at GameSettings.ARROW_SPEED into a target, starting from a
 * point it computes up and to the right of that target. Show registers it with GameManager and
 * delays launch by 0.1 seconds per index. On arrival it hides the arrow, stops its particles,
 * unregisters and calls the hit callback with the stored EffectActionData.
 */
using UnityEngine;

public class MeteoA : Updater {

	public delegate void OnHit(MeteoA iMeteo, EffectActionData iEffectActionData);

	private float DestDistance;
	private float Distance;
	private Vector3 StartPos;
	private OnHit OnHitDelegate;
	private EffectActionData EffectActionData;
	
	/// <summary>
	/// Starts true so that updates before Show have no effect.
	/// </summary>
	private bool IsHit = true;
	private Vector3 Dir;
	private float WaitedTime;
	private float WaitTime;
	
	private GameObject Arrow;
	
	void Awake() {
		Arrow = transform.FindChild("arrow").gameObject;
	}

	float Speed;
	public override void UpdateGameManager (float iDeltaTime)
	{
		if (!IsHit) {
			WaitedTime += iDeltaTime;
			if (WaitedTime >= WaitTime) {
				
				// Distance grows linearly and is clamped at the target on the hit frame, so the
				// final position is exactly the target.
				Distance += Speed * iDeltaTime;
				if (Distance >= DestDistance) {
					Distance = DestDistance;
					IsHit = true;
					Arrow.SetActive(false);
					GetComponent<ParticleSystem>().Stop();
					GameManager.Instance.RemoveApdater(this);
					if (OnHitDelegate != null) {
						OnHitDelegate(this, EffectActionData);
					}
				}
				Vector3 aLocalPos = Dir * Distance;
				transform.localPosition = StartPos + aLocalPos;
			}
		}
	}
	
	public void Show(bool iIsNormalMeteo, Vector3 iTargetPos, int iIndex, OnHit iOnHit, EffectActionData iEffectActionData) {
		gameObject.SetActive(true);
		
		Distance = 0f;

		Vector3 aStartPos = iTargetPos;
		// Shifting x and y by the same amount gives a 45-degree approach, and the start y always
		// works out to 790 - BLOCK_POS.y. For example, with BLOCK_POS.y at 0 and a target at (100,
		// 200), aXY is 590 and the start is (690, 790).
		float aLeft = 640f - GameManager.BLOCK_POS.y;
		float aXY = aLeft - aStartPos.y + 150f;
		aStartPos.x += aXY;
		aStartPos.y += aXY;
		DestDistance = Vector3.Distance(aStartPos, iTargetPos);
		StartPos = aStartPos;
		transform.localPosition = StartPos;
		IsHit = false;
		OnHitDelegate = iOnHit;
		EffectActionData = iEffectActionData;
		Dir = iTargetPos - aStartPos;
		Dir.Normalize();
		Speed = GameSettings.ARROW_SPEED;
		
		WaitedTime = 0f;
		// Index 2, for example, waits 0.2 seconds before moving.
		WaitTime = iIndex * 0.1f;
		
		Arrow.SetActive(true);
		GameManager.Instance.AddUpdater(this);
	}
}

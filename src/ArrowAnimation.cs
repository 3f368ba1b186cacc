using UnityEngine;

/// <summary>
/// Swings the arrow out from its start position and snaps back, repeating roughly every 0.63
/// seconds.
/// </summary>
public class ArrowAnimation : MonoBehaviour {
	private float angle_;
	public bool isLeft = true;
	private Transform trans_;
	private Vector3 pos_;

	private float radius_ = 16;

	// Use this for initialization
	void Start () {
		trans_ = transform;
		pos_ = trans_.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		// Time*5 wrapped to [0, π) makes sin run 0 → 1 → 0, so the offset never goes below zero
		// and jumps back at each wrap.
		angle_ = (Time.time*5)%(Mathf.PI);
		float x = radius_ * Mathf.Sin (angle_);
		// Right-facing arrows mirror the offset, moving up to 16 units left instead of right.
		x = pos_.x + (!isLeft ? -x : x);
		trans_.localPosition = new Vector3(x, pos_.y, pos_.z);
	}
}

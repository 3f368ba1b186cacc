/*
 * Draws a pooled laser beam as a scaled sprite that grows from a start point toward a target. It
 * calls the hit callback once when the beam reaches the target, then shrinks the width to zero and
 * calls the delete callback. ShowLaser arms the beam and can play a charge particle first; in that
 * case UpdateGameManager only starts growing the beam once the charge's stop callback sets
 * IsLaserAnimation. Initialize must run before ShowLaser, because it looks up the child objects
 * that ShowLaser and SetLength use.
 */
using UnityEngine;

public class Laser : MonoBehaviour {

	private const float MIN_LENGTH = 100f;
	private const float MAX_LENGTH = 1200f;
	/// <summary>
	/// The fade rate is 1 - HIDE_RATE times the seconds since fading began, so with 20 the width
	/// reaches zero 0.05 seconds after the fade starts.
	/// </summary>
	private const float HIDE_RATE = 20f;
	/// <summary>
	/// Added to the growth time, so the beam holds at full length for this long before it begins to
	/// fade.
	/// </summary>
	private const float SHOWTIME = 0.2f;

	public delegate void OnHitDelegate(Laser iLaser);
	public delegate void OnDeleteDelegate();
	private OnHitDelegate OnHit;
	private OnDeleteDelegate OnDelete;
	private bool IsLaserAnimation;
	private float CurTime;
	private float CurLength;
	private float DestLength;
	private float WidthRate;
	private Vector2 From;
	private Vector2 NormalDir;
	private bool IsThrough;
	private bool IsHit;
	private float Time;

	public int LaserType {
		get;
		private set;
	}
	public Shimobe TargetShimobe {
		get;
		private set;
	}
	
	private GameObject Image;
	private GameObject LaserImage;
	private GameObject FireLaser;
	public bool IsActive {
		get;
		private set;
	}
	private Particle Charge;

	public const int LASERTYPE_NORMAL		= 0;
	public const int LASERTYPE_POISON		= 1;
	public const int LASERTYPE_PARALYZE		= 2;
	public const int LASERTYPE_SLEEP		= 3;
	public const int LASERTYPE_FORGET		= 4;
	public const int LASERTYPE_FROZEN		= 5;
	public const int LASERTYPE_SPLIT		= 6;
	public const int LASERTYPE_TREE			= 7;
	public const int LASERTYPECOUNT			= 8;

	void Start () {
		
	}

	private float AddLengthRate;
	public void Initialize() {
		IsActive = false;

		Image = transform.FindChild("Image").gameObject;
		LaserImage = Image.transform.FindChild("LaserImage").gameObject;
		FireLaser = Image.transform.FindChild("FireLaser").gameObject;
		Charge = transform.FindChild("Charge").GetComponent<Particle>();

		gameObject.SetActive(false);
		Image.SetActive(false);
	}

	public void FinalizeManager() {
		IsActive = false;
		OnHit = null;
		OnDelete = null;
		Charge = null;
	}

	public void ShowLaser(int iLaserType, bool iIsShowCharge, int iDamage, Shimobe iTargetShimobe, Vector2 iFrom, Vector2 iTo, float iWidthRate, float iTime, bool iIsThrough, OnHitDelegate iOnHit, OnDeleteDelegate iOnDelete, bool iIsUpLayer) {
		if (!IsActive) {
			IsActive = true;
			Damage = iDamage;
			gameObject.SetActive(true);
			TargetShimobe = iTargetShimobe;
			Image.SetActive(true);
			LaserType = iLaserType;
			
			DestLength = Vector2.Distance(iFrom, iTo);
			// The beam starts at MIN_LENGTH but is capped at the target distance, so a target
			// closer than 100 units is never overshot.
			CurLength = MIN_LENGTH;
			if (CurLength > DestLength) {
				CurLength = DestLength;
			}
			// With a charge, growth waits for OnActionChargeEffect; without one, it starts on the
			// next update.
			IsLaserAnimation = !iIsShowCharge;

			if (iIsShowCharge) {
				LaserImage.SetActive(false);
				Charge.transform.localPosition = iFrom;
				Charge.Play(OnActionChargeEffect, true);
			}
			CurTime = 0f;
			From = iFrom;
			WidthRate = iWidthRate;
			NormalDir = (iTo - iFrom) / DestLength;
			IsThrough = iIsThrough;
			Time = iTime;
			IsHit = false;
			// The remaining length is spread over iTime. For example, a distance of 600 with a
			// start length of 100 and iTime 0.5 gives 1000 units per second; Time then becomes 0.7
			// to include the hold.
			AddLengthRate = (DestLength - CurLength) / Time;
			Time += SHOWTIME;
		
			FireLaser.transform.localPosition = iFrom;
			LaserImage.transform.eulerAngles = new Vector3(0f, 0f, SGUtils.GetAim(iFrom, iTo));
			SetLength(CurLength);
			OnHit = iOnHit;
			OnDelete = iOnDelete;
			LaserImage.GetComponent<SpriteRenderer>().sortingLayerName = iIsUpLayer ? "Effect2" : "Effect";
		}
	}
	
	public void UpdateGameManager(float iDeltaTime) {
		if (IsActive && IsLaserAnimation) {
			CurTime += iDeltaTime;
			CurLength += AddLengthRate * iDeltaTime;
			// A beam that passes through keeps growing past the target up to MAX_LENGTH, while a
			// normal beam stops at the target; both report the hit only once, guarded by IsHit.
			if (CurLength >= DestLength) {
				if (!IsThrough) {
					CurLength = DestLength;
				} else {
					if (CurLength > MAX_LENGTH) {
						CurLength = MAX_LENGTH;	
					}
				}
				if (!IsHit) {
					IsHit = true;
					if (OnHit != null) {
						OnHit(this);
					}
				}
			}
			SetLength(CurLength);
			
			// Fade width is WidthRate * (1 - 20 * overtime); for example, 0.025 seconds past Time
			// gives half width, and once the rate goes negative the laser is released and OnDelete
			// runs.
			if (CurTime > Time) {
				float aTime = CurTime - Time;
				float aRate = 1f - HIDE_RATE * aTime;

				if (aRate < 0f) {
					IsActive = false;
					gameObject.SetActive(false);
					Image.SetActive(false);
					if (OnDelete != null) {
						OnDelete();
					}
				} else {
					// The x scale uses the same length divided by 1020 as SetLength, so the fade
					// only narrows the beam.
					LaserImage.transform.localScale = new Vector2(CurLength / 1020f, WidthRate * aRate);
				}
			}
		}
	}

	/// <summary>
	/// The scale comes from the CurLength field rather than iLength, so callers pass CurLength to
	/// keep them matching; the sprite is centred halfway along the given length from From.
	/// </summary>
	private void SetLength(float iLength) {
		LaserImage.transform.localScale = new Vector2(CurLength / 1020f, WidthRate);
		LaserImage.transform.localPosition = From + NormalDir * iLength * 0.5f;
	}

	public int Damage {
		get;
		private set;
	}

	/// <summary>
	/// Passed to Particle.Play as the stop callback, so the beam appears and starts growing only
	/// when the charge effect ends.
	/// </summary>
	private void OnActionChargeEffect() {
		LaserImage.SetActive(true);
		IsLaserAnimation = true;
	}
}

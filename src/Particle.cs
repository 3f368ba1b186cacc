/*
 * Wraps either a ParticleSystem or, when there is none, an Animator behind one Play/Stop
 * interface, and detects when playback ends. Play activates the object and stores a stop callback.
 * Update polls GetIsPlaying each frame, and when playback has ended while the game is not paused
 * it calls the callback once and can deactivate the object. Awake leaves the object inactive until
 * Play is called.
 */
using UnityEngine;

public class Particle : MonoBehaviour {

	private const string TRIGGER_PLAY = "Play";

	public delegate void OnStop();
	private ParticleSystem MyParticleSystem;
	private ParticleSystem[] MyChildren;
	private Animator MyAnimator;
	private Renderer MyRenderer;
	private OnStop OnStopDelegate;
	private bool IsParticle;
	private bool IsPlaying;
	private bool IsAutoDeactive;

	void Awake () {
		MyParticleSystem = GetComponent<ParticleSystem>();
		// Every later branch depends on this flag; an object with neither component only logs a
		// warning and never reports playing.
		IsParticle = (MyParticleSystem != null);
		IsPlaying = false;

		MyRenderer = GetComponent<Renderer>();
		gameObject.SetActive(false);

		if (IsParticle) {
			MyParticleSystem.Stop();
			// Inactive children are included, and so is the root, so SetParticleSpeed reaches
			// every system.
			MyChildren = MyParticleSystem.transform.GetComponentsInChildren<ParticleSystem>(true);
		} else {
			MyAnimator = GetComponent<Animator>();
			if (MyAnimator == null) {
				NetLog.Log.w("Particle.Start Error [ParticleSystem または Animatorが必要です]");
				return;
			}
		}
	}

	void Update() {
		// While GameManager reports a pause the end is not checked, so stop callbacks wait until
		// the game resumes; clearing IsPlaying first makes the callback run once per Play.
		if (IsPlaying && !GameManager.Instance.GetIsPause() && !GetIsPlaying()) {
			IsPlaying = false;
			if (OnStopDelegate != null) {
				OnStopDelegate();
			}
			if (IsAutoDeactive) {
				gameObject.SetActive(false);
			}
		}
	}

	public void Play(OnStop iOnStop = null, bool iIsAutoDeactive = true) {
		IsPlaying = true;
		gameObject.SetActive(true);
		IsAutoDeactive = iIsAutoDeactive;
		OnStopDelegate = iOnStop;
		if (IsParticle) {
			SetParticleSpeed(GameManager.Instance.GetGameSpeed());
			MyParticleSystem.Play();
		} else {
			MyAnimator.SetTrigger(TRIGGER_PLAY);
			// Restarts layer 0 from normalized time 0 after setting the trigger.
			MyAnimator.Play(0, 0, 0);
		}
	}
	public void Play(string iType, Vector3 iPosition, float iGameSpeed, OnStop iOnStop = null, bool iIsAutoDeactive = true, int iOptNum = 0, string iOptStr = "") {
		IsPlaying = true;
		gameObject.SetActive(true);
		IsAutoDeactive = iIsAutoDeactive;
		OnStopDelegate = iOnStop;
		if (IsParticle) {
			SetParticleSpeed(iGameSpeed);
			switch (iType)
            {
                case "NormalDelete":
					// iOptNum selects the material from CrashBlockMiniMaterials.
					MyRenderer.material = SpriteResourceManager.Instance.CrashBlockMiniMaterials[iOptNum];
                    
					break;
				case "PaintBlock": //ペイント
					// iOptStr is a comma-separated list of PAINT_COLORS indices whose RGB values
					// are averaged; for example, "1,3" gives the midpoint of those two colours,
					// with alpha left at 1.
					string[] aStrs = iOptStr.Split(',');
					float aR = 0f, aB = 0f, aG = 0f;
					for (int i = 0; i < aStrs.Length; i++) {
						Color aC = GameSettings.PAINT_COLORS[int.Parse(aStrs[i])];
						aR += aC.r;
						aG += aC.g;
						aB += aC.b;
					}
					aR /= aStrs.Length;
					aG /= aStrs.Length;
					aB /= aStrs.Length;
					Color aColor = new Color(aR, aG, aB);
					transform.FindChild("PaintBlockLines").GetComponent<ParticleSystem>().startColor = aColor;
					break;
				case "SuperGas":
					transform.FindChild("SuperGasSmoke").GetComponent<ParticleSystem>().startColor = GameSettings.SUPERGASSMOKE_COLORS[iOptNum];
					break;
            }
			MyParticleSystem.Play();
		} else {
			MyAnimator.Play(0, 0, 0f);
		}
		// The position is applied after playback starts, in both the particle and the animator
		// branches.
		transform.localPosition = iPosition;
	}

	public void Stop() {
		if (IsParticle) {
			MyParticleSystem.Stop();
		}
	}

	public bool GetIsPlaying() {
		if (IsParticle) {
			return MyParticleSystem != null && MyParticleSystem.isPlaying;
		} else {
			if (MyAnimator != null) {
				// An Animator counts as playing only while the object is active and layer 0's
				// normalized time is in the range 0 to below 1, so a looping state reads as
				// finished after its first cycle.
				return (gameObject.activeSelf)
					? MyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0 && MyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1
					: false;
			}
		}
		return false;
	}

	public void SetParticleSpeed(float iSpeed) {
		if (IsParticle) {
			// Sets playbackSpeed on the root and every child system.
			foreach (ParticleSystem aParticleSystem in MyChildren) {
				aParticleSystem.playbackSpeed = iSpeed;
			}
		}
	}
}

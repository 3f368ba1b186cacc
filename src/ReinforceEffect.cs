/*
 * Plays a reinforcement effect. ShowEffect parks the object off screen at x = -2000, loads the
 * base icon plus an icon for each material that has data, and counts the pending loads. Each load
 * callback decrements the count, and at zero StartAnimation moves the object on screen and starts
 * the tweens, particle and sound. Update then spirals the icons inward over ROT_TIME and stops at
 * END_TIME. StopAnimation is also reached by skipping; it cancels the tweens, hides the object and
 * calls the caller's delegate.
 */
using UnityEngine;

/// <summary>
/// Reinforce effect.一角獣づくり用エフェクト
/// </summary>
public class ReinforceEffect : MonoBehaviour {

	public delegate void OnShownEffect();

    /// <summary>
    /// MAT_R is the starting spiral radius, ROT_TIME is the seconds the icons take to reach the
    /// center, and END_TIME is when the effect ends on its own.
    /// </summary>
    const float MAT_R = 340;
    const float ROT_TIME = 2.5f;
    const float END_TIME = 5.5f;

	public static ReinforceEffect Instance;

	[SerializeField]
	TextureLoader BaseAccessory;

	[SerializeField]
	TextureLoader[] Materials;

	[SerializeField]
	ParticleSystem ReinforceParticle;

    [SerializeField]
    UnityEngine.UI.Image Dark;

    [SerializeField] Animator ReinforceAnimator;

	[SerializeField]
	ImageSwitcher SuccessWord;

	int InitializeWaitCount;
    float OffsetRot = 0;
    int MatCount = 0;
    bool IsAnimation = false;
    float StartTime = 0;
	OnShownEffect OnShownEffectDelegate;
	int GreatSuccess;

	//======================================================================
	// Initialize
	//======================================================================


	void Start()
	{
		Instance = this;
		IsAnimation = false;
	}
	//======================================================================
	// Update
	//======================================================================

	void Update()
	{
		if(IsAnimation)
		{
			// Unscaled real time is used, so Time.timeScale does not slow this effect.
			float etime = Time.realtimeSinceStartup- StartTime;
			float rate = etime/ROT_TIME;
			if(rate>1.0f)
			{
				rate = 1.0f;
			}
			SetPosByTimeRate(rate);

			if(etime>= END_TIME)
			{
				StopAnimation();
			}
		}
	}

	/// <summary>
	/// Shows the effect.
	/// </summary>
	/// <param name="iBaseAccessory">Base accessory.</param>
	/// <param name="iMaterialAccessories">Material accessories.</param>
	/// <param name="iGreatSuccess">Great success.</param>
	/// <param name="iOnShownEffect">On shown effect delegate.</param>
    public void ShowEffect(AccessoryUnit iBaseAccessory, AccessoryUnit[] iMaterialAccessories, int iGreatSuccess, OnShownEffect iOnShownEffect)
	{
		gameObject.SetActive(true);
		transform.localPosition = new Vector3(-2000, 0, 0);
        IsAnimation = false;
		this.OnShownEffectDelegate = iOnShownEffect;
		GreatSuccess = iGreatSuccess;

		
		// 画像初期化
		InitializeWaitCount = 1;
		string url = SGUtils.GetIconResourceURL(10, iBaseAccessory.GetAccessoryId(), 0);
		this.BaseAccessory.LoadImage(url, OnLoadedIcon);

        MatCount = 0;

		for ( int i=0; i<iMaterialAccessories.Length; i++ ) {
			if(iMaterialAccessories[i].GetAccessoryData()!=null)
			{
				InitializeWaitCount++;
				url = SGUtils.GetIconResourceURL(10, iMaterialAccessories[i].GetAccessoryId(), 0);
				Materials[i].gameObject.SetActive(true);
				Materials[i].LoadImage(url, OnLoadedIcon);
                MatCount++;

			}else{
				Materials[i].gameObject.SetActive(false);
			}
		}
		SuccessWord.ChangeImage(iGreatSuccess);
        // Integer division spaces the base and the materials around the circle: 3 materials give
        // 360/4 = 90 degrees, 2 give 120, and 6 truncate to 51.
        OffsetRot = 360 / ( MatCount+1 );

        // Places the icons at the start of the spiral before any load finishes.
        SetPosByTimeRate(0);
    }

	public void PlaySuccessVoice()
	{
		switch(GreatSuccess)
		{
			case 0: SoundManager.Instance.PlayTopCharacterVoice("voice-reinforce0"); break;
			case 1: SoundManager.Instance.PlayTopCharacterVoice("voice-reinforce1"); break;
			case 2: SoundManager.Instance.PlayTopCharacterVoice("voice-reinforce2"); break;
		}
	}

	public void OnPressSkipEffect()
	{
		StopAnimation();
	}

	void OnLoadedIcon(bool success, UnityEngine.Object obj)
	{
		InitializeWaitCount--;
		
		if(InitializeWaitCount <= 0)
		{
			StartAnimation();
		}
		
	}


	/// <summary>
	/// Starts the animation.
	/// </summary>
    void StartAnimation()
	{
        IsAnimation = true;
        // StartTime is taken here, not in ShowEffect, so loading time does not eat into the
        // spiral.
        StartTime = Time.realtimeSinceStartup;
        transform.localPosition = new Vector3(0, 0, 0);

        ReinforceAnimator.SetTrigger("Show");

        BaseAccessory.gameObject.transform.localScale = Vector3.zero;
        // Base icon timeline in seconds: it pops in over 0–0.2, shrinks away over 0.2–2.4,
        // reappears over 2.9–3.2, and shrinks again from 5.3, just before END_TIME.
        LeanTween.scale(BaseAccessory.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(BaseAccessory.gameObject, Vector3.zero, 2.2f).setDelay(0.2f).setEase(LeanTweenType.easeInQuad);
        LeanTween.scale(BaseAccessory.gameObject, Vector3.one, 0.3f).setDelay(2.9f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(BaseAccessory.gameObject, Vector3.zero, 0.2f).setDelay(5.3f).setEase(LeanTweenType.easeOutBack);

        for (int i = 0; i < MatCount; i++)
        {
            // Materials pop in staggered over 0.4 seconds; with 4 materials the delays are 0.1,
            // 0.2, 0.3 and 0.4.
            float mDelay = (0.4f / MatCount) * (i + 1);
            Materials[i].gameObject.transform.localScale = Vector3.zero;
            LeanTween.scale(Materials[i].gameObject, Vector3.one, 0.2f).setDelay(mDelay).setEase(LeanTweenType.easeOutBack);
            LeanTween.scale(Materials[i].gameObject, Vector3.zero, 2.2f).setDelay(mDelay + 0.2f).setEase(LeanTweenType.easeInQuad);
        }

		ReinforceParticle.gameObject.SetActive(true);
        // Stop before Play restarts the particle from its beginning if it was still running.
        ReinforceParticle.Stop();
		ReinforceParticle.Play();

		SoundManager.Instance.PlaySe("SE_REINFORCE");
	}

	/// <summary>
	/// Stops the animation.
	/// </summary>
    void StopAnimation()
    {
        LeanTween.cancel(BaseAccessory.gameObject);
        for (int i = 0; i < MatCount; i++)
        {
            LeanTween.cancel(Materials[i].gameObject);
        }
        
		IsAnimation = false;
		gameObject.SetActive(false);

		if(OnShownEffectDelegate!=null)
		{
			OnShownEffectDelegate();
		}
    }

    void SetPosByTimeRate(float rate)
    {
		BaseAccessory.transform.localPosition = GetPosByIndex(0, rate);
        for (int i = 0; i < MatCount; i++)
        {
			Materials[i].transform.localPosition = GetPosByIndex(i+1, rate);
        }
    }
    /// <summary>
    /// 位置情報をインデックスと時間から取得
    /// </summary>
    /// <returns>The position by index.</returns>
    /// <param name="index">Index.</param>
    /// <param name="rate">Time rate.</param>
    Vector3 GetPosByIndex(int index, float rate)
    {
        // The radius shrinks linearly to 0 as rate goes from 0 to 1. The angle starts at 90
        // degrees plus this icon's offset and adds 720·rate², two extra turns that speed up toward
        // the end. At rate 0.5 the radius is 170 and the angle has gained 180 degrees.
        float len = MAT_R * (1f-rate);
        float t = 90 + OffsetRot * index;
        t += rate * rate * 720; //二乗して総回転数を乗算する
        float x = Mathf.Cos(t * Mathf.Deg2Rad) * len;
        float y = Mathf.Sin(t * Mathf.Deg2Rad) * len;
        return new Vector3(x, y, 0);
    }
}

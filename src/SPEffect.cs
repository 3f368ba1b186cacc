/*
 * Shows a special effect for one Shimobe at a time. ShowSPEffect is ignored while an effect is
 * active. Otherwise it stores the target and callback, picks the base sprite by shimobe type and
 * the two character sprites, and shows the dark overlay. Update advances a timer by
 * GameManager.UpdateDeltaTime; after MOVE_DELAY it hides the target's icon once, and it stops
 * moving 0.15 seconds later. OnShown ends the effect, hides the overlay and runs the callback.
 */
using UnityEngine;

public class SPEffect : MonoBehaviour
{
	private const float MOVE_DELAY = 0.35f;
	private const float MOVE_TIME  = 0.50f;

	public delegate void OnShownEffect();

	Shimobe TargetShimobe;

	public static SPEffect Instance { get; private set; }
	public bool IsActive { get; private set; }

	[SerializeField] GameObject CharacterFront;
	[SerializeField] GameObject CharacterFrontR;
	[SerializeField] Sprite [] BaseSprites;
	[SerializeField] SpriteRenderer BaseSprite;

	OnShownEffect OnShownEffectDelegate;

	Vector3 MoveStartPos;
	Vector3 MoveDir;
	float MoveTime;
	bool IsStartWait;
	
	
	// 移動用
	bool IsMove;
	float MoveSpeed;
	

	
	void Awake()
	{
		Initialize();
	}
	
	//======================================================================
	// 準備関数
	//======================================================================
	public void Initialize()
	{
		Instance = this;
		IsActive = false;
		IsMove = false;
		gameObject.SetActive(false);
	}
	
	
	//======================================================================
	// 動作関数
	//======================================================================
	void Update()
	{

		if(IsActive)
		{
			if(IsMove)
			{
				MoveTime += GameManager.UpdateDeltaTime;

				float etime = MoveTime - MOVE_DELAY;
				if(etime>0)
				{
					// IsStartWait makes the icon hide run only once, on the first frame past
					// MOVE_DELAY (0.35 s).
					if(IsStartWait)
					{
						IsStartWait = false;
						TargetShimobe.HideForIconForSpEffect();
					}
					
					// Movement ends 0.15 s after the delay, at a MoveTime of 0.50.
					if(etime >= 0.15f)
					{
						IsMove = false;
						etime = 0.15f;
					}
				}
			}
		}
	}

	/// <summary>
	/// エフェクトを表示する
	/// </summary>
	/// <param name='iTargetShimobe'>対象のしもべ</param>
	/// <param name='iShimobeData'>しもべのデータ</param>
	/// <param name='iCharacterIndex'>キャラクターのインデックス</param>
	/// <param name='iOnShownEffect'>表示が終わった時のコールバック</param>
	public void ShowSPEffect(Shimobe iTargetShimobe, ShimobeData iShimobeData, int iCharacterIndex, OnShownEffect iOnShownEffect)
	{
		if(!IsActive)
		{
			TargetShimobe = iTargetShimobe;
			OnShownEffectDelegate = iOnShownEffect;

			IsActive = true;
			IsMove = true;
			IsStartWait = true;

			gameObject.SetActive(true);
			BaseSprite.sprite = BaseSprites[TargetShimobe.ShimobeData.ShimobeType];

			Sprite sprite;
			// TryGetValue leaves sprite null when the name is missing, so the renderer is cleared
			// instead of keeping the previous sprite.
			SpriteResourceManager.Instance.ShimobeLargeSprites.TryGetValue(iShimobeData.ResourceName, out sprite);
			CharacterFront.GetComponent<SpriteRenderer>().sprite = sprite;
		
			Sprite characterSprite;
			SpriteResourceManager.Instance.CharacterSprites[iCharacterIndex].TryGetValue("sp" + iCharacterIndex, out characterSprite);
			CharacterFrontR.GetComponent<SpriteRenderer>().sprite = characterSprite;

			MoveTime = 0f;

			DarkEffectBase.Instance.ShowDark();
		}
	}

	/// <summary>
	/// エフェクトの表示が終わった時
	/// </summary>
	public void OnShown()
	{
		IsActive = false;
		IsMove = false;
		gameObject.SetActive(false);
		DarkEffectBase.Instance.HideDark();

		if(OnShownEffectDelegate != null)
		{
			OnShownEffectDelegate();
		}
	}
}

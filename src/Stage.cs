/*
 * Builds a scenario scene's background and character images and fades the background in or out.
 * LoadImages starts one texture load for a changed background and one per character image,
 * counting them in WaitCount. It calls OnInitializedDelegate once the count drops to zero, or
 * right away when nothing needs loading. StartBGFade tweens the loaded background's alpha while
 * Disabler is shown, then hides it and calls the end callback. Free removes the character images
 * and can also unload unused assets.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Stage : MonoBehaviour
{
    public delegate void OnInitialized();
    private const float DEFAULT_OFFSET_Y = 0;
    private const float DEFAULT_SCALE = 1.0f;
	[SerializeField] private GameObject			StageObj;
	[SerializeField] private GameObject			AttachBG;
	[SerializeField] private GameObject			AttachImages;
	private OnInitialized						OnInitializedDelegate;
    public delegate void OnEndFadeAnimation();
	private OnEndFadeAnimation					OnEndFadeAnimationDelegate;
	/// <summary>
	/// Outstanding texture loads; raised before each load starts and lowered in OnLoadedTexture.
	/// </summary>
	private int									WaitCount;
	private Image								LoadedBg;
	private bool								IsFade;
	/// <summary>
	/// Name of the background last requested, so an unchanged name is neither reloaded nor cleared.
	/// </summary>
	private string								LastBg;
	
	
    private void Awake()
    {
    }
	
	public void LoadImages(string iBGName, Scenario.IMAGE_OBJ[] iImages, OnInitialized iOnInitialized, bool iIsFade)
	{
		OnInitializedDelegate = iOnInitialized;
		IsFade = iIsFade;
		
		// With the same name as last time the current background stays; an empty name removes it.
		if(iBGName != LastBg)
		{
			LastBg = iBGName;
			
			if(string.IsNullOrEmpty(iBGName))
			{
				SGUtils.DestroyChildren(AttachBG);
			}
			else
			{
				string path = URLs.GetScenarioImagesURL(iBGName);
				WaitCount ++;
				SGTextureLoader.LoadImage(AttachBG, path, OnLoadedBGTexture);
			}
		}
		
		// Character images are added under AttachImages without removing earlier ones; Free is
		// what clears them.
		if(iImages != null && iImages.Length > 0)
		{
			for(int i = 0; i < iImages.Length; i ++)
			{
				GameObject obj           = new GameObject();
				obj.transform.SetParent(AttachImages.transform);
                // Scale applies to x and y only; z stays 1.
                obj.transform.localScale = new Vector3(iImages[i].scale * DEFAULT_SCALE, iImages[i].scale * DEFAULT_SCALE, 1f);
				obj.transform.localPosition = new Vector3(iImages[i].pos.x, iImages[i].pos.y, 0f);
				
				string path = URLs.GetScenarioCharacterURL(iImages[i].name);
				WaitCount ++;
				SGTextureLoader.LoadImage(obj, path, OnLoadedTexture);
			}
		}
		
		// With an unchanged background and no images, completion is signalled at once. With a new
		// background and two images, WaitCount reaches 3, and the callback waits for the third
		// load.
		if(WaitCount == 0 && OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
		}
	}
	
	public void StartBGFade(bool iIsShow, OnEndFadeAnimation iOnEndFadeAnimation)
	{
		OnEndFadeAnimationDelegate = iOnEndFadeAnimation;
		
		// Only a fading stage called with iIsShow fades in, from 0 to 1 over 1.2 seconds. Every
		// other call fades out from 1 to 0 over 1 second.
		if(IsFade == true && iIsShow == true)
		{
			Disabler.Instance.Show();
			LeanTween.value(0f, 1f, 1.2f).setOnUpdate(OnUpdateBGColor).setOnComplete(OnCompleteAnimation);
		}
		else
		{
			Disabler.Instance.Show();
			LeanTween.value(1f, 0f, 1f).setOnUpdate(OnUpdateBGColor).setOnComplete(OnCompleteAnimation);
		}
	}
	
	public GameObject GetAttachImages()
	{
		return AttachImages;
	}
	
	private void OnCompleteAnimation()
	{
		// Hides the Disabler that StartBGFade showed before the tween began.
		Disabler.Instance.Hide();
		
		if(OnEndFadeAnimationDelegate != null)
		{
			OnEndFadeAnimationDelegate();
		}
	}
	
	private void OnUpdateBGColor(float obj)
	{
		// Only alpha follows the tween value; the colour stays white. LoadedBg comes from
		// OnLoadedBGTexture.
		LoadedBg.color = new Color(1f, 1f, 1f, obj);
	}
	
	private void OnLoadedBGTexture(bool 				success,
								   UnityEngine.Object 	obj)
	{
		if(success == true)
		{
			GameObject cont = obj as GameObject;
			LoadedBg = cont.GetComponent<Image>();
			// Stretches the background to a fixed 1280 by 1280. A fading stage starts it
			// transparent, so the fade-in begins from nothing.
			cont.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 1280);
			if(IsFade == true)
			{
				LoadedBg.color = Color.clear;
			}
		}
		
		// A failed background load counts down as well, as a failed character load does.
		OnLoadedTexture(success, obj);
	}
	
	private void OnLoadedTexture(bool 				success,
								 UnityEngine.Object obj)
	{
		WaitCount --;
		
		// Fires when the last outstanding load finishes.
		if(WaitCount <= 0 && OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
		}
	}
	
	public void Free(bool iIsUnloadUnusedAssets)
	{
		// Runs only while Scenario reports its scenario object active.
		if(Scenario.Instance.GetIsActiveScenarioObj() == true)
		{
			StartCoroutine(FreeCo(iIsUnloadUnusedAssets));
		}
	}
	
	private IEnumerator FreeCo(bool iIsUnloadUnusedAssets)
	{
		SGUtils.DestroyChildren(AttachImages);
		if(iIsUnloadUnusedAssets == true)
		{
			// Waits for Resources.UnloadUnusedAssets after the images are destroyed, so their
			// textures can be released.
			yield return Resources.UnloadUnusedAssets();
		}
	}
}

/*
 * Downloads an image from a URL, caches it as a local file, and shows it on a GameObject as a UI
 * Image or as a SpriteRenderer sprite. A static Load call first clears earlier loaders under the
 * parent. It then adds this component to a new child or to the parent itself and stores the type,
 * URL, callback and pivot settings, after which Unity's Start reads the cache or downloads.
 * WWWUtils.LoadingUrlList is shared by all loaders, so only one download per URL runs at a time.
 * Failed downloads and unreadable files are retried on a UITimerController timer until a count
 * limit opens a retry dialog.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class SGTextureLoader : MonoBehaviour
{
	/// <summary>
	/// Receives true and the loader's GameObject once the image is shown. Receives false from
	/// OnDestroy if the loader is destroyed before that happens.
	/// </summary>
	public delegate void OnTextrueLoadedDelegate(bool success, UnityEngine.Object obj);

	/// <summary>
	/// Selects whether the loaded texture goes into a UI Image or a SpriteRenderer.
	/// </summary>
	private const int TYPE_IMAGE = 0;
	private const int TYPE_SPRITE = 1;

	/// <summary>
	/// Names a 3x3 pivot grid: the first letter is Left/Centre/Right and the second is
	/// Top/Centre/Bottom. NONE falls back to pivot_.
	/// </summary>
	public const int PIVOTTYPE_NONE = 0;
	public const int PIVOTTYPE_LT = 1;
	public const int PIVOTTYPE_CT = 2;
	public const int PIVOTTYPE_RT = 3;
	public const int PIVOTTYPE_LC = 4;
	public const int PIVOTTYPE_CC = 5;
	public const int PIVOTTYPE_RC = 6;
	public const int PIVOTTYPE_LB = 7;
	public const int PIVOTTYPE_CB = 8;
	public const int PIVOTTYPE_RB = 9;

	private int type_;
	private GameObject parent_;
	private string url_;
	private OnTextrueLoadedDelegate onLoaded_;
	private bool attachParent_;

	private Texture2D texture_ = null;
	private Sprite sprite_ = null;
	private Vector2 pivot_ = new Vector2(0.0f, 0.0f);
	private int pivotType_ = PIVOTTYPE_NONE;
	private float ppu_;
	public	bool isSuccess = false;
	/// <summary>
	/// Holds the seconds between retry checks; Start replaces this default with the system setting
	/// when one exists.
	/// </summary>
	private float retryInterval = 10.0f;
	/// <summary>
	/// Counts timer-driven retries; reaching RESOURCE_TIME_OUT_COUNT opens the retry dialog, and
	/// answering yes resets it to zero.
	/// </summary>
	public int retryCount;
	private int timerId;
	private int opt;

	
	public static SGTextureLoader LoadImage(GameObject parent, string url, OnTextrueLoadedDelegate onLoaded = null, bool attachParent = false)
	{		
		// Clears any loader already on this parent, so a new load replaces an older one.
		DeleteAttach(parent,url);

		return LoadTexture(TYPE_IMAGE, parent, url, onLoaded, attachParent);
	}

	public static void LoadImage(GameObject parent, string url, Vector2 iPivot, OnTextrueLoadedDelegate onLoaded = null, bool attachParent = false)
	{		
		DeleteAttach(parent,url);

		var loader = LoadTexture(TYPE_IMAGE, parent, url, onLoaded, attachParent);
		if(loader != null)
		{
			// Setting the pivot after the call still takes effect, because Unity runs Start on a
			// later frame, not inside AddComponent.
			loader.pivot_ = iPivot;
		}
	}

	public static SGTextureLoader LoadSprite(GameObject parent, string url, OnTextrueLoadedDelegate onLoaded = null, float iPPU=100.0f, bool attachParent = false)
	{
		DeleteAttach(parent,url);

		var loader = LoadTexture(TYPE_SPRITE, parent, url, onLoaded, attachParent);
		if(loader != null)
		{
			loader.ppu_ = iPPU;
		}
		return loader;
	}

	public static SGTextureLoader LoadSprite(GameObject parent, string url, Vector2 iPivot, OnTextrueLoadedDelegate onLoaded = null, float iPPU=100.0f, bool attachParent = false)
	{	
		DeleteAttach(parent,url);

		var loader = LoadTexture(TYPE_SPRITE, parent, url, onLoaded, attachParent);
		if(loader != null)
		{
			loader.pivot_ = iPivot;
			loader.ppu_ = iPPU;
		}
		return loader;
	}

	public static SGTextureLoader LoadSprite(GameObject parent, string url, int iPivotType, OnTextrueLoadedDelegate onLoaded = null, float iPPU=100.0f, bool attachParent = false)
	{
		DeleteAttach(parent,url);

		var loader = LoadTexture(TYPE_SPRITE, parent, url, onLoaded, attachParent);
		if(loader != null)
		{
			loader.pivotType_ = iPivotType;
			loader.ppu_ = iPPU;
		}
		return loader;
	}

	/// <summary>
	/// Returns null for an empty URL. Otherwise it only configures the component; the actual
	/// loading starts in Start.
	/// </summary>
	static SGTextureLoader LoadTexture(int iType, GameObject parent, string url, OnTextrueLoadedDelegate onLoaded = null, bool attachParent = false)
	{		
		if(string.IsNullOrEmpty(url))
		{
			NetLog.Log.w("LoadTexture url is empty");
			return null;
		}


		Transform parentTrans = parent.transform;
		// Without attachParent, a child named "Texture" is made at local position zero and scale
		// one, so deleting it later leaves the parent's own components intact.
		if(attachParent == false)
		{
			GameObject obj = null;
			obj = new GameObject("Texture");
			
			
			parentTrans = obj.transform;
			parentTrans.parent = parent.transform;
			parentTrans.localPosition = Vector3.zero;
			parentTrans.localScale = Vector3.one;


			var loader = obj.AddComponent< SGTextureLoader > ();
			loader.type_ = iType;
			loader.url_ = url;
			loader.parent_ = parent;
			loader.onLoaded_ = onLoaded;

			return loader;
		}
		else
		{
			var loader = parent.AddComponent< SGTextureLoader > ();
			loader.type_ = iType;
			loader.url_ = url;
			loader.parent_ = parent;
			loader.onLoaded_ = onLoaded;
			loader.attachParent_ = attachParent;
			return loader;
		}
	}

	static void LoadTexture(int iType, Component component, string url, OnTextrueLoadedDelegate onLoaded = null, bool attachParent = false)
	{
		LoadTexture (iType, component.gameObject, url, onLoaded, attachParent);
	}

	struct LoaderInfo
	{
		public GameObject parent;
		public GameObject indicator;
	}


	/// <summary>
	/// Uses the cached file when it exists. Otherwise it prunes older cached versions, arms the
	/// retry timer, waits for any other download of the same URL, downloads, and writes the bytes
	/// to the cache before loading them.
	/// </summary>
	IEnumerator Start()
	{	
		// A value of -1 marks that no timer is active, so OnDestroy and LoadTexture skip deleting
		// one.
		timerId = -1;
		if(SystemSettings.Parameters != null)
		{
			retryInterval = SystemSettings.Parameters.RESOURCE_TIME_OUT_SEC;
		}
		if(string.IsNullOrEmpty(url_) == false)
		{
			string filename = WWWUtils.UrlToFilename(url_);
			if(File.Exists(filename) == true)
			{
				StartCoroutine(LoadTexture(filename));
			}
			else
			{
				// Reads the number between the third-last and second-last underscore as a version.
				// For example, with "icon_5_b_c.png", strF is "icon_" and strB is "_b_c.png", so
				// icon_1_b_c.png through icon_4_b_c.png are deleted if present.
				int p1 = filename.LastIndexOf('_');
				int p2 = filename.LastIndexOf('_', p1 - 1);
				int p3 = filename.LastIndexOf('_', p2 - 1);
				if(p3 != -1 && p2 > p3)
				{
					int prevVer = int.Parse(filename.Substring(p3+1,p2-p3-1));
					string strF = filename.Substring(0, p3+1);
					string strB = filename.Substring(p2);
					int verIndex = 1;
					while(verIndex < prevVer)
					{
						string prevFileName = strF + verIndex.ToString() + strB;
						if(File.Exists(prevFileName))
						{
							File.Delete(prevFileName);
						}
						++verIndex;
					}
				}
				// This timer fires OnRetry if the download has not succeeded within retryInterval.
				// A later call overwrites timerId.
				timerId = UITimerController.Instance.AddTimer(retryInterval, OnRetry, gameObject);

				// Polls once per frame while another loader holds this URL, then claims it by
				// adding the URL to the list.
				while(WWWUtils.LoadingUrlList.Contains(url_) == true)
				{
					yield return null;
				}
				NetLog.Log.w("CreateFile:" + url_);
				WWWUtils.LoadingUrlList.Add(url_);
				WWW www = new WWW(url_);
				yield return www;
				// A texture with a width or height of 8 counts as a failure, so it is neither
				// cached nor loaded, and the timer will retry.
				if(string.IsNullOrEmpty(www.error) && www.isDone &&
					www.texture.width != 8 && www.texture.height != 8)
				{
					isSuccess = true;
					File.WriteAllBytes(filename, www.bytes);
				}
				www.Dispose();

				if(isSuccess)
				{
					StartCoroutine(LoadTexture(filename));
				}
			}
		}
	}

	/// <summary>
	/// With a limit of 3, the first two calls drop the stale URL claim and rerun Start. The third
	/// call opens the dialog, and later calls do nothing until retryCount is reset.
	/// </summary>
	private void OnRetry(UITimerController.TIMER iTimer)
	{
		if(!isSuccess && retryCount < SystemSettings.Parameters.RESOURCE_TIME_OUT_COUNT)
		{
			++retryCount;
			if(retryCount == SystemSettings.Parameters.RESOURCE_TIME_OUT_COUNT)
			{
				ShowRetryDialog();
			}
			else
			{
				//古いリクエストを削除
				if(WWWUtils.LoadingUrlList.Contains(url_) == true)
				{
					WWWUtils.LoadingUrlList.Remove(url_);
				}
				StartCoroutine(Start());
			}
		}
	}

	public void ShowRetryDialog()
	{
		// Shows only the last path segment up to its first dot; for example, "a/b/icon_5.png"
		// displays as "icon_5".
		var uriSplits = url_.Split('/');
		var url = uriSplits[uriSplits.Length-1].Split('.')[0];
		QueryDialog.Show("通信に失敗しました。\nしばらく時間を置いてアクセスしてください。\n\nリトライしますか？\n(" + url + ")", (bool iOK) => {
			if(iOK)
			{
				retryCount = 0;
				//古いリクエストを削除
				if(WWWUtils.LoadingUrlList.Contains(url_) == true)
				{
					WWWUtils.LoadingUrlList.Remove(url_);
				}
				StartCoroutine(Start());
			}
			else
			{
				// Declining the retry asks whether to return to title; OnReturnTitle handles that
				// answer.
				QueryDialog.Show(SystemSettings.Words.Descriptions.RETURN_TITLE_MESSAGE, OnReturnTitle, true, true, true, false, false, string.Empty, string.Empty);
			}
		}, true, true, true, false, true, string.Empty, string.Empty);
	}

	/// <summary>
	/// A positive answer leaves to the title, through the game manager when in game or by scene
	/// load otherwise. A negative answer loops back to the retry dialog.
	/// </summary>
	private void OnReturnTitle(bool iPositive)
	{
		if(iPositive)
		{
			if(Loader.Instance.IsGame)
			{
				GameManager.Instance.ForceReturnToTitle();
			}
			else
			{
				Loader.Instance.SceneLoad("Title", 0.5f, 0.5f);
			}
		}
		else
		{
			ShowRetryDialog();
		}
	}

	void OnDestroy()
	{
		if(timerId >= 0)
		{
			UITimerController.Instance.DelateTimer(timerId);
		}
		if(sprite_ != null)
		{
			sprite_ = null;
		}
		
		if(texture_ != null)
		{
			texture_ = null;
			
		}
		// onLoaded_ is cleared after a successful load, so this failure callback fires only when
		// no image was delivered.
		if(onLoaded_ != null)
		{
			onLoaded_(false, gameObject);
		}
		//リクエストリストから削除
		if(WWWUtils.LoadingUrlList.Contains(url_) == true)
		{
			WWWUtils.LoadingUrlList.Remove(url_);
		}
	}

	public string Url
	{
		get { return this.url_; }
	}

	/// <summary>
	/// On any read error this returns null.
	/// </summary>
	private byte[] ReadPngFile(string path) 
	{
		byte[] b = null;
		try
		{
			b = System.IO.File.ReadAllBytes(path);
		}catch(System.Exception)
		{
			b = null;
		}
		return b;
	}	
	
	/// <summary>
	/// Stops the retry timer, reads the cached bytes, works out the pivot, waits one frame, then
	/// builds the sprite and calls the callback once.
	/// </summary>
	IEnumerator LoadTexture(string filename)
	{
		if(timerId >= 0)
		{
			UITimerController.Instance.DelateTimer(timerId);
		}
		isSuccess = true;
		byte[] readBinary = ReadPngFile(filename);
		if(readBinary == null)
		{
			// An unreadable file is retried by the timer, as a failed download is.
			isSuccess = false;
			// The URL claim is released, so the rerun of Start triggered by OnRetry does not wait
			// on itself.
			timerId = UITimerController.Instance.AddTimer(retryInterval, OnRetry, gameObject);
			if(WWWUtils.LoadingUrlList.Contains(url_) == true)
			{
				WWWUtils.LoadingUrlList.Remove(url_);
			}
			yield break;
		}
		
		// LoadImage resizes the 0x0 texture to the decoded image. Apply(true, true) updates
		// mipmaps and makes the pixels no longer readable from script.
		texture_ = new Texture2D(0, 0);
		texture_.LoadImage(readBinary);
		texture_.Apply(true, true);
		
		Vector2 pivot = Vector2.zero;
		// Pivot types are read as a 3x3 grid: L/C/R set x to 0, 0.5 or 1, and T/C/B set y to 1,
		// 0.5 or 0 (the engine's y 0 is the bottom). An explicitly passed pivot_ applies only when
		// pivotType_ is NONE.
		if(pivotType_ != PIVOTTYPE_NONE) {
			switch(pivotType_) {
			case PIVOTTYPE_LT:
			case PIVOTTYPE_LC:
			case PIVOTTYPE_LB:
				pivot.x = 0.0f;
				break;
			case PIVOTTYPE_CT:
			case PIVOTTYPE_CC:
			case PIVOTTYPE_CB:
				pivot.x = 0.5f;
				break;
			case PIVOTTYPE_RT:
			case PIVOTTYPE_RC:
			case PIVOTTYPE_RB:
				pivot.x = 1.0f;
				break;
			}
			switch(pivotType_) {
			case PIVOTTYPE_LT:
			case PIVOTTYPE_CT:
			case PIVOTTYPE_RT:
				pivot.y = 1.0f;
				break;
			case PIVOTTYPE_LC:
			case PIVOTTYPE_CC:
			case PIVOTTYPE_RC:
				pivot.y = 0.5f;
				break;
			case PIVOTTYPE_LB:
			case PIVOTTYPE_CB:
			case PIVOTTYPE_RB:
				pivot.y = 0.0f;
				break;
			}
		} else {
			pivot = pivot_;
		}
		
		yield return null;
		
		if(this.type_ == TYPE_IMAGE)
		{
			UnityEngine.UI.Image image;
			if(this.gameObject.GetComponent<UnityEngine.UI.Image>() == null)
			{
				image = this.gameObject.AddComponent<UnityEngine.UI.Image>();
			}
			else
			{
				image = this.gameObject.GetComponent<UnityEngine.UI.Image>();
			}
			
			sprite_ = Sprite.Create(texture_, new Rect(0.0f, 0.0f, (float)texture_.width, (float)texture_.height), pivot);

			image.sprite = sprite_;
            // Sizes the UI element to the texture's pixel dimensions; for example, a 256x128 PNG
            // gives a sizeDelta of (256, 128).
            this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2((float)texture_.width, (float)texture_.height);

			if(onLoaded_ != null) {
				onLoaded_(true, this.gameObject);
				onLoaded_ = null;
			}

		}
		else if(type_== TYPE_SPRITE)
		{
			SpriteRenderer spriteRenderer;
			if(this.gameObject.GetComponent<SpriteRenderer>() == null)
			{
				spriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
			}
			else
			{
				spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
			}
			
			// For image loaders, ppu_ stays at 0 and only this sprite path uses it; the LoadSprite
			// overloads default it to 100.
			sprite_ = Sprite.Create(texture_, new Rect(0.0f, 0.0f, (float) texture_.width, (float)texture_.height), pivot, ppu_);
			
			spriteRenderer.sprite = sprite_;
			
			texture_.filterMode = FilterMode.Bilinear;
			texture_.wrapMode = TextureWrapMode.Clamp;
			
			
			if(onLoaded_ != null) {
				onLoaded_(true, this.gameObject);
				onLoaded_ = null;
			}
		}

		//リクエストリストから削除
		if(WWWUtils.LoadingUrlList.Contains(url_) == true)
		{
			WWWUtils.LoadingUrlList.Remove(url_);
		}
	}
	
		
	/// <summary>
	/// Walks the children from last to first and destroys each one that carries a loader, then
	/// removes a loader attached to the parent itself. Destroy takes effect at the end of the
	/// frame.
	/// </summary>
	public static void DeleteAttach(GameObject parent,string url)
	{
		SGTextureLoader loader = null;

		Transform parentTrans = parent.transform;
		for(int i=parentTrans.childCount-1;i >= 0;--i)
		{
			Transform ct = parentTrans.GetChild(i);
			if(ct != null)
			{
				loader = ct.GetComponent<SGTextureLoader>();
				if(loader != null)
				{
					GameObject.Destroy(ct.gameObject);
				}
			}
		}
		if(parentTrans.GetComponent<SGTextureLoader>() != null)
		{
			GameObject.Destroy(parentTrans.GetComponent<SGTextureLoader>());
		}
	}

	/// <summary>
	/// Stores a caller-chosen integer; nothing in this class reads it except GetOpt.
	/// </summary>
	public void SetOpt(int iOpt)
	{
		opt = iOpt;
	}

	/// <returns>The opt.</returns>
	public int GetOpt()
	{
		return opt;
	}
}

/*
 * Loads a remote image into a UI Image or a SpriteRenderer on the same object and keeps a local
 * copy of the file. A public Load call stores the URL, the target kind and the callbacks.
 * StartLoad then either reads the cached file or downloads it, deletes cache files with older
 * version numbers, writes the new bytes and hands off to LoadTextureCash. LoadTextureCash builds
 * the texture and sprite, applies the pivot and fires the callbacks. While a download runs, a
 * timer calls OnRetry, and Free and OnDestroy release the timer, the created objects, the target
 * components and the shared loading-URL entry.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextureLoader : MonoBehaviour
{
	/// <summary>
	/// Receives the outcome and the loader's GameObject; the Ex form also receives the loader
	/// itself.
	/// </summary>
	public delegate void OnTextrueLoadedDelegate( bool success, UnityEngine.Object obj );
	public delegate void OnTextrueLoadedExDelegate(bool success, UnityEngine.Object obj, TextureLoader iTextureLoader);

	private OnTextrueLoadedDelegate onLoaded_;
	private OnTextrueLoadedExDelegate onLoadedEx_;
	
	[SerializeField]
	private Image targetImage;
	[SerializeField]
	private SpriteRenderer targetSprite;

	/// <summary>
	/// Picks where LoadTextureCash puts the sprite: TYPE_IMAGE uses targetImage and TYPE_SPRITE
	/// uses targetSprite.
	/// </summary>
	private int type_;
	
	private const int TYPE_IMAGE = 0;
	private const int TYPE_SPRITE = 1;
	
	/// <summary>
	/// Grid positions for a sprite pivot: L, C and R pick the column, and T, C and B pick the row.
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

	private string url_;
	private bool attachParent_;

	private Texture2D texture_;
	private Sprite sprite_;
	/// <summary>
	/// pivot_ is used only when pivotType_ is PIVOTTYPE_NONE. Both start at zero, so a loader never
	/// given either gets pivot (0, 0), the bottom-left corner.
	/// </summary>
	private Vector2 pivot_;
	private int pivotType_;
	private Vector2 tPivot = Vector2.zero;
	/// <summary>
	/// Pixels per unit, used only on the sprite path; the image path uses Sprite.Create's default.
	/// </summary>
	private float ppu_;
	/// <summary>
	/// Set true once a download succeeds or a cached file is read; OnRetry checks it so that it
	/// stops retrying.
	/// </summary>
	private bool isSuccess;
	/// <summary>
	/// Counts retries driven by the timer; it is reset only when the player accepts the retry
	/// dialog.
	/// </summary>
	private int retryCount;

	private int opt;
	/// <summary>
	/// Id of the retry timer, or -1 when the current attempt added none.
	/// </summary>
	private int timerId;
	/// <summary>
	/// Seconds before the retry timer fires; StartLoad replaces it with the resource time-out
	/// setting whenever that setting is available.
	/// </summary>
	private float retryInterval = 10f;
	
	public void LoadImage( string iUrl, OnTextrueLoadedDelegate iOnLoaded = null, OnTextrueLoadedExDelegate iOnLoadedEx=null)
	{
		LoadTexture( TYPE_IMAGE, iUrl, iOnLoaded, iOnLoadedEx);
	}

	/// <summary>
	/// Each overload writes only the fields it takes, so a pivot set by an earlier call stays in
	/// effect for later calls.
	/// </summary>
	public void LoadImage( string iUrl, Vector2 iPivot, OnTextrueLoadedDelegate iOnLoaded = null, OnTextrueLoadedExDelegate iOnLoadedEx=null)
	{
		pivot_ = iPivot;
		LoadTexture( TYPE_IMAGE, iUrl, iOnLoaded, iOnLoadedEx);
	}
	
	/// <summary>
	/// Sprite loads take no Ex callback, so they report success or failure only through iOnLoaded.
	/// </summary>
	public void LoadSprite( string iUrl, OnTextrueLoadedDelegate iOnLoaded = null, float iPPU = 100)
	{
		ppu_ = iPPU;
		LoadTexture( TYPE_SPRITE, iUrl, iOnLoaded );
	}
	
	public void LoadSprite( string iUrl, Vector2 iPivot, OnTextrueLoadedDelegate iOnLoaded = null, float iPPU = 100)
	{
		pivot_ = iPivot;
		ppu_ = iPPU;
		LoadTexture( TYPE_SPRITE, iUrl, iOnLoaded );
	}
	
	public void LoadSprite( string iUrl, int iPivotType, OnTextrueLoadedDelegate iOnLoaded = null, float iPPU = 100)
	{
		pivotType_ = iPivotType;
		ppu_ = iPPU;
		LoadTexture( TYPE_SPRITE, iUrl, iOnLoaded );
	}

	/// <summary>
	/// A null or empty URL logs a warning and leaves all earlier state, callbacks included, in
	/// place.
	/// </summary>
	private void LoadTexture(int iType, string iUrl, OnTextrueLoadedDelegate iOnLoaded=null, OnTextrueLoadedExDelegate iOnLoadedEx=null)
	{
		if( string.IsNullOrEmpty( iUrl ) )
		{
			NetLog.Log.w( "LoadTexture url is empty" );
			return;
		}

		type_ = iType;
		url_ = iUrl;
		onLoaded_ = iOnLoaded;
		onLoadedEx_ = iOnLoadedEx;
		// Unity cannot start a coroutine on an inactive object, so an inactive loader only stores
		// the request.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(StartLoad());
		}
	}

	IEnumerator StartLoad()
	{
		// Reset first so a cache hit does not delete a timer id left from an earlier attempt, and
		// a loader reused for a new URL does not take an earlier load's success for this one.
		timerId = -1;
		isSuccess = false;
		
		if(SystemSettings.Parameters != null)
		{
			retryInterval = SystemSettings.Parameters.RESOURCE_TIME_OUT_SEC;
		}
		
		// An existing cache file skips both the download and the retry timer.
		string filename = WWWUtils.UrlToFilename(url_);
		if(System.IO.File.Exists(filename))
		{
			yield return StartCoroutine(LoadTextureCash(filename));
		}
		else{
			
			// 古いバージョンのファイルを削除
			int verIndex=1;
			// Reads the number between the third-last and second-last underscores as the version.
			// For a name like x_3_y_z, prevVer is 3, strF is x_ and strB is _y_z, so x_1_y_z and
			// x_2_y_z are deleted if they exist. If that part is not a number, int.Parse throws
			// and this coroutine ends.
			int p1=filename.LastIndexOf('_');
			if(p1>0)
			{
				int p2=filename.LastIndexOf('_', p1-1);
				if(p2>0)
				{
					
					int p3=filename.LastIndexOf('_', p2-1);
					if(p3!=-1 && p2>p3)
					{
						int prevVer = int.Parse(filename.Substring(p3+1, p2-p3-1));
						string strF = filename.Substring(0, p3+1);
						string strB = filename.Substring(p2);
						
						while(verIndex < prevVer)
						{
							var prevFileName = strF+verIndex.ToString()+strB;
							if(System.IO.File.Exists(prevFileName))
							{
								NetLog.Log.w("DeletedCacheFile...", prevFileName);
								System.IO.File.Delete(prevFileName);
							}
							verIndex++;
						}
					}
				}
			}
			// The timer starts before the request, so a download that runs longer than
			// retryInterval triggers OnRetry; LoadTextureCash deletes the timer on success.
			timerId = UITimerController.Instance.AddTimer(retryInterval, new UITimerController.TIMER.OnTimer(OnRetry), this.gameObject);
			
			// Marks the URL as in flight; the retry paths, LoadTextureCash and Free remove it
			// again.
			WWWUtils.LoadingUrlList.Add(url_);
			
			WWW www = new WWW(url_);
            yield return www;
			// The load counts as a success only with no error and a texture whose width and height
			// both differ from 8. On success the raw bytes overwrite the cache file.
			if(string.IsNullOrEmpty(www.error) && www.isDone && www.texture.width != 8 && www.texture.height != 8)
			{
				isSuccess = true;
				System.IO.File.WriteAllBytes(filename, www.bytes);
			}
            www.Dispose();
			www = null;
			if(isSuccess)
			{
				// With an Ex callback, no texture is built here, and the timer and the
				// loading-list entry are left in place; isSuccess still keeps OnRetry from acting.
				if(onLoadedEx_ == null)
				{
					yield return StartCoroutine(LoadTextureCash(filename));
				}
				else
				{
					onLoadedEx_( true, gameObject, this );
					onLoadedEx_ = null;
				}
			}
			else
			{
				// On failure nothing is cleared, so a retry timer that is still running leads to
				// OnRetry.
				if(onLoadedEx_ != null)
				{
					onLoadedEx_( false, gameObject, this );
				}
			}
		}
	}

	/// <summary>
	/// With retryCount starting at 0, the first two calls restart StartLoad and the third shows the
	/// dialog. Calls after that do nothing until the dialog resets the count.
	/// </summary>
	void OnRetry(UITimerController.TIMER iTimer)
	{
		if(!isSuccess)
		{
			if(retryCount < 3)
			{
				retryCount ++;
				if(retryCount == 3)
				{
					ShowRetryDialog();
				}
				else
				{
					// The URL is removed first because StartLoad adds it again.
					if(WWWUtils.LoadingUrlList.Contains(url_))
					{
						WWWUtils.LoadingUrlList.Remove(url_);
					}
					StartCoroutine(StartLoad());
				}
			}
		}
	}

	public void ShowRetryDialog()
	{
		// resource is the last path segment up to its first dot, so .../icons/pic.v2.png gives
		// pic; it is shown at the end of the failure message.
		string[] path = url_.Split(new char[]{'/'});
		string resource = path[path.Length-1].Split(new char[]{'.'})[0];

		// Loads with an Ex callback get no dialog.
		if(onLoadedEx_ != null)
		{
			return;
		}
		QueryDialog.Show(
			"通信に失敗しました。\nしばらく時間を置いてアクセスしてください。\n\nリトライしますか？\n(" + resource + ")",
			(iOK) =>
			{
				// Accepting resets the counter, so OnRetry can again restart the load twice before
				// the next dialog.
				if(iOK)
				{
					retryCount = 0;
					if(WWWUtils.LoadingUrlList.Contains(url_))
					{
						WWWUtils.LoadingUrlList.Remove(url_);
					}
					StartCoroutine(StartLoad());
				}
				else
				{
					// Declining asks whether to return to the title; answering no there brings
					// this dialog back through OnReturnTitle.
					QueryDialog.Show(SystemSettings.Words.Descriptions.RETURN_TITLE_MESSAGE,
						OnReturnTitle, true, true, true, false, false);
				}
			}, true, true, true, false, true);
	}
	void OnReturnTitle(bool iPositive)
	{
		if(iPositive)
		{
			// During a game, GameManager handles the return; otherwise the Title scene is loaded
			// directly.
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

	/// <summary>
	/// Destroying targetImage and targetSprite removes those components themselves, not only their
	/// sprites, so the loader cannot display anything after Free.
	/// </summary>
	public void Free()
	{
		if(timerId >= 0)
		{
			UITimerController.Instance.DelateTimer(timerId);
		}
		if(sprite_ != null)
		{
			Destroy(sprite_);
			sprite_ = null;
		}
		if(texture_ != null)
		{
			Destroy(texture_);
			texture_ = null;
		}
		if(targetImage != null)
		{
			Destroy(targetImage);
			targetImage = null;
		}
		if(targetSprite != null)
		{
			Destroy(targetSprite);
			targetSprite = null;
		}
		if(WWWUtils.LoadingUrlList.Contains(url_))
		{
			WWWUtils.LoadingUrlList.Remove(url_);
		}
	}
	
	/// <summary>
	/// Callbacks still pending at destroy are told the load failed; both are cleared after
	/// success, so each runs at most once more.
	/// </summary>
	void OnDestroy()
	{
		if( onLoaded_ != null )
		{
			onLoaded_( false, this.gameObject );
		}
		if( onLoadedEx_ != null )
		{
			onLoadedEx_( false, this.gameObject, this );
		}
		Free();
	}

	public string Url
	{
		get { return url_; }
	}
	
	private byte[] ReadPngFile(string path)
	{
		try{
			return System.IO.File.ReadAllBytes(path);
		}catch {
			return ReadPngFile(path);
		}
	}
	
	/// <summary>
	/// It also deletes the current attempt's retry timer.
	/// </summary>
	IEnumerator LoadTextureCash(string filename)
	{
		if(timerId >= 0)
		{
			UITimerController.Instance.DelateTimer(timerId);
		}
	
		// Set before the first yield, so a retry timer that fires during this coroutine finds the
		// load already done.
		isSuccess = true;
		byte[] readBinary = System.IO.File.ReadAllBytes(filename);
		yield return null;
		Destroy(texture_);
		// LoadImage resizes the texture to the decoded image, so the 0 by 0 size is only a
		// starting value. Apply(true, true) uploads the texture and makes it no longer readable
		// from script.
		texture_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
		texture_.LoadImage(readBinary);
		texture_.Apply(true, true);
		// PIVOTTYPE_NONE uses the Vector2 pivot as given; other types map the grid to 0, 0.5 or 1
		// on each axis, with the T row at y 1 and the B row at y 0 (the engine's y 0 is the bottom).
		if(pivotType_ == PIVOTTYPE_NONE)
		{
			tPivot = pivot_;
		}
		else{
			// Values outside 1 to 9 match no case, so tPivot keeps whatever the previous load left
			// in it.
			switch(pivotType_)
			{
			case PIVOTTYPE_LT:
			case PIVOTTYPE_LC:
			case PIVOTTYPE_LB:
				tPivot.x = 0.0f;
				break;
			case PIVOTTYPE_CT:
			case PIVOTTYPE_CC:
			case PIVOTTYPE_CB:
				tPivot.x = 0.5f;
				break;
			case PIVOTTYPE_RT:
			case PIVOTTYPE_RC:
			case PIVOTTYPE_RB:
				tPivot.x = 1.0f;
				break;
			}

			switch(pivotType_)
			{
			case PIVOTTYPE_LT:
			case PIVOTTYPE_CT:
			case PIVOTTYPE_RT:
				tPivot.y = 1.0f;
				break;
			case PIVOTTYPE_LC:
			case PIVOTTYPE_CC:
			case PIVOTTYPE_RC:
				tPivot.y = 0.5f;
				break;
			case PIVOTTYPE_LB:
			case PIVOTTYPE_CB:
			case PIVOTTYPE_RB:
				tPivot.y = 0.0f;
				break;
			}
		}
		
		if(WWWUtils.LoadingUrlList.Contains(url_))
		{
			WWWUtils.LoadingUrlList.Remove(url_);
		}
		
		// Sizes the RectTransform to the texture in pixels, so a 256 by 128 file gives sizeDelta
		// (256, 128); this requires a RectTransform on the object.
		if(type_ == TYPE_IMAGE)
		{
			if(targetImage.sprite != null)
			{
				targetImage.sprite = null;
			}
			sprite_ = Sprite.Create(texture_, new Rect(0, 0, texture_.width, texture_.height), tPivot );
			targetImage.sprite = sprite_;
			gameObject.GetComponent<RectTransform >().sizeDelta = new Vector2( texture_.width, texture_.height );
			// Each callback is cleared after it fires, so OnDestroy does not later report a
			// failure.
			if( onLoaded_ != null )
			{
				onLoaded_( true, this.gameObject );
				onLoaded_ = null;
			}
			if( onLoadedEx_ != null )
			{
				onLoadedEx_( true, this.gameObject, this);
				onLoadedEx_ = null;
			}
		}
		else if(type_ == TYPE_SPRITE)
		{
			// The sprite's size in world units is pixels divided by ppu_, so 200 pixels at 100
			// gives 2 units.
			sprite_ = Sprite.Create(texture_, new Rect(0, 0, texture_.width, texture_.height), tPivot, ppu_ );
			targetSprite.sprite = sprite_;
			texture_.filterMode = FilterMode.Bilinear;
			texture_.wrapMode = TextureWrapMode.Clamp;
			if( onLoaded_ != null )
			{
				onLoaded_( true, gameObject );
				onLoaded_ = null;
			}
			if( onLoadedEx_ != null )
			{
				onLoadedEx_( true, gameObject, this );
				onLoadedEx_ = null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Only affects the UI Image target; a SpriteRenderer is left unchanged.
	/// </summary>
	public void SetColor(Color iColor)
	{
		if(targetImage != null)
		{
			targetImage.color = iColor;
		}
	}
	/// <summary>
	/// Stores an integer chosen by the caller; GetOpt returns it unchanged.
	/// </summary>
	public void SetOpt(int iOpt)
	{
		opt = iOpt;
	}
	public int GetOpt()
	{
		return opt;
	}
}

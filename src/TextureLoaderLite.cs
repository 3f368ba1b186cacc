/*
 * Downloads a URL and stores its bytes in a local cache file, then reports success or failure
 * through one callback that receives the loader. It always downloads, even when the cache file
 * already exists, and it builds no texture or sprite. Before each download it deletes cache files
 * with lower version numbers.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.IO;


/// <summary>
/// TextureLoaderのlite版
/// </summary>
public class TextureLoaderLite : MonoBehaviour
{
	public delegate void OnTextrueLoadedExDelegate(bool success, TextureLoaderLite iTextureLoader);
	private OnTextrueLoadedExDelegate onLoadedEx_;
	private string url_;
	private bool isSuccess;

	private int opt;

	public void LoadImage(string iUrl, OnTextrueLoadedExDelegate iOnLoadedEx = null)
	{
		LoadTexture(iUrl, iOnLoadedEx);
	}


	private void LoadTexture(string iUrl, OnTextrueLoadedExDelegate iOnLoadedEx = null)
	{
		if (string.IsNullOrEmpty(iUrl))
		{
			NetLog.Log.w("LoadTexture url is empty");
			return;
		}


		url_ = iUrl;
		onLoadedEx_ = iOnLoadedEx;
		// Only an active object starts the download; an inactive one just stores the URL and the
		// callback.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(StartLoad());
		}
	}

	IEnumerator StartLoad()
	{
		string filename = WWWUtils.UrlToFilename(url_);

		// 古いバージョンのファイルを削除
		int verIndex = 1;
		// Reads the version between the third-last and second-last underscores and deletes every
		// lower-numbered file of the same pattern; if that part is not a number, int.Parse throws.
		int p1 = filename.LastIndexOf('_');
		if (p1 > 0)
		{
			int p2 = filename.LastIndexOf('_', p1 - 1);
			if (p2 > 0)
			{

				int p3 = filename.LastIndexOf('_', p2 - 1);
				if (p3 != -1 && p2 > p3)
				{
					int prevVer = int.Parse(filename.Substring(p3 + 1, p2 - p3 - 1));
					string strF = filename.Substring(0, p3 + 1);
					string strB = filename.Substring(p2);

					while (verIndex < prevVer)
					{
						var prevFileName = strF + verIndex.ToString() + strB;
						if (File.Exists(prevFileName))
						{
							File.Delete(prevFileName);
						}
						verIndex++;
					}
				}
			}
		}

		WWW www = new WWW(url_);
		yield return www;
		isSuccess = false;
		// The bytes are written, overwriting any cache file, only when there is no error and
		// neither side of the texture equals 8.
		if (string.IsNullOrEmpty(www.error) && www.isDone && www.texture.width != 8 && www.texture.height != 8)
		{
			isSuccess = true;
			File.WriteAllBytes(filename, www.bytes);
		}
		www.Dispose();
		www = null;
		// The callback is not cleared, so each StartLoad calls it exactly once.
		if (isSuccess)
		{
			if (onLoadedEx_ != null)
			{
				onLoadedEx_(true, this);
			}
		}
		else
		{
			if (onLoadedEx_ != null)
			{
				onLoadedEx_(false, this);
			}
		}
	}

	public void Free()
	{
	}

	void OnDestroy()
	{
		Free();
	}

	public void SetOpt(int iOpt)
	{
		opt = iOpt;
	}
	public int GetOpt()
	{
		return opt;
	}
}

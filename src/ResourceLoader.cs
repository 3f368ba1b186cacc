/*
 * Shows a full-screen download view that fetches every listed resource not yet stored locally,
 * rotating character art and text every few seconds meanwhile. StartLoad builds a URL queue from
 * ResourceJsonData. LoadNext sends non-.wav entries to a free TextureLoaderLite slot and .wav
 * entries to a voice coroutine, and each completion calls LoadNext again, so the queue drains
 * through the slots. Once the queue is empty and nothing is in flight, the exit button appears.
 * Hide resumes the JsonLoader paused during Initialize and saves the loaded resource version.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using LitJson;

public class ResourceLoader : MonoBehaviour {
	/// <summary>
	/// Seconds between automatic character changes, timed with realtimeSinceStartup so
	/// Time.timeScale has no effect on it.
	/// </summary>
	private const float CHANGE_INTERVAL = 8.0f;

	/// <summary>
	/// Assigned in Awake, so it only holds this component after it has awoken.
	/// </summary>
	public static ResourceLoader Instance;

	[SerializeField]
	private ImageSwitcher Character;
	[SerializeField]
	private ImageSwitcher Shadow;
	[SerializeField]
	private Text CharacterName;
	[SerializeField]
	private Text CharacterDescription;
	[SerializeField]
	private GameObject ViewObject;
	[SerializeField]
	private NumberGauge LoadingGauge;
	[SerializeField]
	private TextureLoaderLite[] TextureLoader;
	[SerializeField]
	private SGButtonEx ForceExitButton;
	[SerializeField]
	private SGButtonEx ExitButton;
	[SerializeField]
	private Text WorningMessage;
	[SerializeField]
	private Text CompleteMessage;
	[SerializeField]
	private Text CVText;
	
	/// <summary>
	/// NAMES, DESCRIPTIONS and CVS are indexed by CurCharacterIndex, which wraps on
	/// Character.Sprites.Length, so each array needs at least as many entries as there are sprites.
	/// </summary>
	private static string[] NAMES = new string[] {
		"エマ・シンリー・アーク",
			"クレア・ヘイル",
			"エレン・マーキュリー",
			"ミル・ファング",
	};

	private static string[] DESCRIPTIONS = new string[] {
		"メーティス第2宇宙学校に通う元気いっぱいな乙女。\nいつも超ポジティブで悪事が見逃せない。\n学科はちょっと苦手だけど実技は一流の腕前。\nいつか白馬に乗った王子様に巡り会うことを夢見ている。",
			"メーティス第2宇宙学校に通う元気でボーイッシュな乙女。\nハキハキした性格のムードメーカー。\n学科はかなり苦手だけど実技は超一流の腕前！\nエマの暴走についつい悪乗りしてしまう暴走コンビ。",
			"メーティス第2宇宙学校に通うほんわか乙女。\nいつもモジモジしてしまうので、活発なエマとクレアのことが\nうらやましい。\n実技はちょっと苦手だけど学科は優秀。\n何でも相談に乗り何も断れないところがある。",
			"メーティス第2宇宙学校に通う大人な乙女。\n4人の中で唯一の大人な存在で皆に慕われている。\nあまり多くは語らないがいつも的確なアドバイスをする。\n実は4人の中にいることをとても心地よく思っている。",
	};

	private static string[] CVS = new string[] {
		"cv:山野花子",
			"cv:川辺桃子",
			"cv:森下春菜",
			"cv:海原空子",
	};

	/// <summary>
	/// Set once to the queue size; progress is TotalLoadCount minus what remains in FileNames.
	/// </summary>
	private int TotalLoadCount;
	private List<string> FileNames;
	/// <summary>
	/// One flag per TextureLoader entry, true meaning idle; the index matches the number given to
	/// SetOpt.
	/// </summary>
	private List<bool> FreeTextureLoaders;
	private int CurCharacterIndex = 0;
	private float NextChangeTime;
	/// <summary>
	/// Counts voice downloads in flight; these are not limited by the number of slots.
	/// </summary>
	private int ActiveVoiceLoads = 0;

	private bool IsShow = false;
	
	public void Awake()
	{
		Instance = this;
		IsShow = false;
	}

	public void Show()
	{
		IsShow = true;
		ViewObject.SetActive(true);
		
		ForceExitButton.SetEnabled(false);
		
		LoadingGauge.InitializeByPer(0.0f, "リソース一覧を取得しています…");
		
		StartCoroutine(Initialize());
		
		// Set to -1 so the increment in ShowNextCharacter lands on 0.
		CurCharacterIndex = -1;
		ShowNextCharacter();

		WorningMessage.gameObject.SetActive(true);
		ForceExitButton.gameObject.SetActive(true);
		ExitButton.gameObject.SetActive(false);
		CompleteMessage.gameObject.SetActive(false);
		LoadingGauge.gameObject.SetActive(true);

		// Keeps the screen awake during the download; Hide restores the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private void ShowNextCharacter()
	{
		CurCharacterIndex ++;
		// With four sprites the index goes 3 to 4, then wraps to 0.
		if (CurCharacterIndex >= Character.Sprites.Length)
		{
			CurCharacterIndex = 0;
		}

		ResetCharacter();
	}

	private void ShowPrevCharacter()
	{
		CurCharacterIndex --;
		if (CurCharacterIndex < 0)
		{
			// With four sprites the index goes 0 to -1, then wraps to 3.
			CurCharacterIndex = Character.Sprites.Length - 1;
		}
		
		ResetCharacter();
	}

	private void ResetCharacter()
	{
		CharacterName.text = NAMES[CurCharacterIndex];
		CharacterDescription.text = DESCRIPTIONS[CurCharacterIndex];
		CVText.text = CVS[CurCharacterIndex];

		Character.ChangeImage(CurCharacterIndex);
		Character.GetComponent<Image>().SetNativeSize();
		Shadow.ChangeImage(CurCharacterIndex);
		Shadow.GetComponent<Image>().SetNativeSize();

		// Every change resets the timer, so a tap also puts off the next automatic change.
		NextChangeTime = Time.realtimeSinceStartup + CHANGE_INTERVAL;
	}

	private void Update()
	{
		if (IsShow && Time.realtimeSinceStartup > NextChangeTime)
		{
			ShowNextCharacter();
		}
	}
	
	private void Hide()
	{
		IsShow = false;
		// Frees assets and memory left over from the bulk download before control returns to the
		// JsonLoader.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		// Both exit buttons lead here, so a forced exit also resumes the JsonLoader and saves the
		// resource version.
		Loader.Instance.jsonLoader.GetComponent<JsonLoader>().Resume();
		ResourceJsonData.SaveLoadedResourceVersion();
		
		ViewObject.SetActive(false);
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	
	IEnumerator Initialize()
	{
		yield return null;
		Loader.Instance.jsonLoader.GetComponent<JsonLoader>().Pause();
		yield return null;
		FreeTextureLoaders = new List<bool>();
		for (int i=0; i<TextureLoader.Length; i++)
		{
			FreeTextureLoaders.Add(true);
			// Tags each loader with its index; OnLoaded reads it back through GetOpt to free the
			// matching flag.
			TextureLoader[i].SetOpt(i);
		}
		
		StartLoad();
	}

	private void StartLoad()
	{
		JsonData resourceJsonData = ResourceJsonData.LitJsonDic;
		
		TotalLoadCount = 0;
		FileNames = new List<string> ();

		// Treats the JSON object as a dictionary; every entry must have a "path" field.
		foreach ( System.Collections.DictionaryEntry item in (System.Collections.IDictionary) resourceJsonData) {
			string resourceurl = URLs.GetResourceURL(resourceJsonData [item.Key.ToString ()] ["path"].ToString ());
			string filename = WWWUtils.UrlToFilename (resourceurl);

			// An entry is queued only if its local file is missing, the filename does not contain
			// "json", and the URL has no underscore and no character followed by "zip". For
			// example, a URL ending in "a_b.png" is skipped.
			if(!File.Exists(filename) && Regex.IsMatch(filename, @"^(?!.*(json)).*$") && Regex.IsMatch(resourceurl,@"^(?!.*(_|.zip)).*$"))
			{
				FileNames.Add(resourceurl);
			}
		}
		
		TotalLoadCount = FileNames.Count;

		if (FileNames.Count > 0)
		{
			// Calls LoadNext once per slot, so up to TextureLoader.Length texture loads start
			// together.
			for (int i=0; i<TextureLoader.Length; i++)
			{
				// Each call may take an entry, so the queue can run out before the loop ends.
				if (FileNames.Count > 0)
				{
					LoadNext();
				}
			}
		}
		else
		{
			ShowExitButton();
		}
	}

	private int GetFreeTextureLoaderIndex()
	{
		// Returns the lowest idle slot, or -1 when all slots are busy.
		for (int i=0; i<FreeTextureLoaders.Count; i++)
		{
			if (FreeTextureLoaders[i])
			{
				return i;
			}
		}
		
		return -1;
	}

	private void LoadNext()
	{
		// With 40 files in total and 30 left, this gives 10, so per is 0.25 and the gauge reads
		// 25% [10/40].
		int curLoadCount = TotalLoadCount - FileNames.Count;

		float per = (float)curLoadCount / (float)TotalLoadCount;
		int integerPart = (int)(per * 100);
		
		LoadingGauge.InitializeByPer(per,
		                             integerPart,
		                             "% [" + curLoadCount + "/" + TotalLoadCount + "]");

		// Show disabled this button; it becomes usable once the first progress update has run.
		ForceExitButton.SetEnabled(true);

		if(FileNames.Count > 0)
		{	
			if (!FileNames[0].Contains(".wav"))
			{
				int id = GetFreeTextureLoaderIndex();
				// With no free slot the entry stays at the front of the queue, and the next
				// OnLoaded call picks it up.
				if (id != -1)
				{
					TextureLoader[id].LoadImage(FileNames[0], OnLoaded);
					FileNames.RemoveAt(0);
					FreeTextureLoaders[id] = false;
				}
			}
			else
			{
				LoadVoice(FileNames[0]);
				FileNames.RemoveAt(0);
			}

		}
		else if (!FreeTextureLoaders.Contains(false) && ActiveVoiceLoads <= 0)
		{
			// Reached only when the queue is empty. The exit button appears only once every slot
			// is idle and no voice load is running, so the last load to finish is the one that
			// shows it.
			ShowExitButton();
		}
	}

	public void LoadVoice(string iURL)
	{
		StartCoroutine(this.LoadVoiceFile(iURL));
	}

	public IEnumerator LoadVoiceFile(string url)
	{
		var isSuccece = true;
		// The counter rises before the first yield, so a LoadNext from another load's completion
		// already counts this voice load as in flight.
		ActiveVoiceLoads++;
		for(var i = 0; i < 2; i++)
		{
			var waitId = WWWUtils.GetWaitId();
			WWW www = null;

			// First waits for WWWUtils to fetch the URL under a fresh wait id, then waits on the
			// WWW from GetFiledWWW before disposing it.
			yield return StartCoroutine(WWWUtils.WaitLoad(url, waitId));
			var success = WWWUtils.GetSuccess (waitId, true);
			
			www = WWWUtils.GetFiledWWW (url);

			yield return www;
			if(!www.isDone) yield return www;

			
			www.Dispose ();

			if ( isSuccece )
			{
				break;
			}
		}

		// The counter drops before LoadNext, so LoadNext's completion check sees the final count.
		ActiveVoiceLoads--;
		LoadNext();
	}

	private void OnLoaded(bool success, TextureLoaderLite iTextureLoader)
	{
		// The slot is freed before LoadNext, so LoadNext can reuse this same slot for the next
		// queued file.
		FreeTextureLoaders[iTextureLoader.GetOpt()] = true;
		
		LoadNext();
	}

	/// <summary>
	/// Only swaps the visible controls; the view stays open until the user presses the exit button.
	/// </summary>
	private void ShowExitButton()
	{
		WorningMessage.gameObject.SetActive(false);
		ForceExitButton.gameObject.SetActive(false);
		ExitButton.gameObject.SetActive(true);
		LoadingGauge.gameObject.SetActive(false);
		CompleteMessage.gameObject.SetActive(true);
	}

	public void OnPressForceExitButton()
	{
		Hide();
	}

	public void OnPressExitButton()
	{
		Hide();
	}

	public void OnPressCharacter()
	{
		ShowNextCharacter();
	}

	public void OnPressCharacterLeft()
	{
		ShowPrevCharacter();
	}

	public void OnPressCharacterRight()
	{
		ShowNextCharacter();
	}
}

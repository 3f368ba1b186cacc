/*
 * Downloads voice clips by ID through URLs and WWWUtils, either queued for preloading or played at
 * once as BGM. ResorceLoad fills two parallel queues, and Update starts one Load at a time from
 * them. Play calls Load directly and hands the clip to SoundManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BGMManager : MonoBehaviour {
	public static BGMManager Instance;
	public delegate void LoadComplete();
	LoadComplete LoadCompleteDelegate;
	bool isBusy_ = false;
	string extension = ".wav";
	List<string> urlList = new List<string>();
	List<string> idList = new List<string>();

	public BGMManager() {
	}

	void Start() {
		Instance = this;
	}
	
	void Update() {
		// isBusy_ keeps queued downloads one at a time, and Load clears it after its download so
		// the next entry can start.
		if (!isBusy_ && urlList.Count > 0) {
			StartCoroutine(Load(urlList[0] , idList[0] , false));
			urlList.RemoveAt (0);
			idList.RemoveAt (0);
			isBusy_ = true;

			// The callback fires when the last entry leaves the queue, which is when its load
			// starts, not when it finishes.
			if (urlList.Count == 0 && LoadCompleteDelegate != null) {
				LoadCompleteDelegate ();
			}
		}
	}
	
	/// <summary>
	/// Adds to the queues without clearing them, and replaces any earlier callback; urlList and
	/// idList stay index-aligned.
	/// </summary>
	public void ResorceLoad(List<string> iIDs , LoadComplete iLoadComplete) {
		LoadCompleteDelegate = iLoadComplete;
		for (int i = 0; i < iIDs.Count; i++) {
			urlList.Add (URLs.GetVoiceURL(iIDs[i]));
			idList.Add (iIDs[i]);
		}
	}

	public void Play(string iBGMId) {
		// Nothing is reloaded when this ID is already the current BGM.
		if (SoundManager.Instance.GetCurrentBGM () == iBGMId) {
			return;
		}

		string url = string.Empty;
		url = URLs.GetVoiceURL(iBGMId);

		if(url != string.Empty) {
			StartCoroutine(Load(url , iBGMId , true));
		}
	}
	
	public IEnumerator Load(string url , string iId , bool isPlay) {
		bool done = true;

		// done starts true, so the body runs once.
		for (int i = 0; i < 2; i++) {
			string id = WWWUtils.GetWaitId ();
			WWW www = null;

			yield return StartCoroutine (WWWUtils.WaitLoad (url, id));
			bool success = WWWUtils.GetSuccess (id, true);
			www = WWWUtils.GetFiledWWW (url);

			yield return www;
			if (!www.isDone) {
				yield return www;
			}
			// Only plays when asked and when the download has no error; queued preloads are just
			// downloaded and disposed.
			if (isPlay && www.error == null) {
				SoundManager.Instance.StopBgm ();
				SoundManager.Instance.PlayBgm (www.GetAudioClip (false, true, AudioType.WAV), iId ,false);
			}
			www.Dispose ();
			isBusy_ = false;
			if (done) {
				break;
			}
		}
	}
}

/*
 * Plays voice clips fetched by id. Play looks up the URL and runs Load, which waits on WWWUtils'
 * loader, takes the finished WWW and plays it through audioSource as a streamed WAV. Instance is
 * set in Start, so it stays null until this component has started.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class VoiceManager : MonoBehaviour
{
	public delegate void LoadComplete();
	private LoadComplete LoadCompleteDelegate;

	[SerializeField]
	private AudioSource audioSource;

	public static VoiceManager Instance;
	private string extension = ".wav";

	List<string> urlList = new List<string>();
	private bool isBusy_;
	
	// Use this for initialization
	void Start () {
		Instance = this;
	}
	
	public void Play(string iVoiceId)
	{
		string voiceURLURL = string.Empty;
		voiceURLURL = URLs.GetVoiceURL(iVoiceId);

		// An empty URL means there is no voice to play.
		if(voiceURLURL != string.Empty)
		{
			StartCoroutine(Load(voiceURLURL, true));
		}
	}
	
	public IEnumerator Load( string url, bool isPlay )
	{
		// done starts true and never changes, so the loop body runs once.
		bool done = true;

		for (int i = 0; i < 2; i++)
		{
			string id = WWWUtils.GetWaitId();
			WWW www = null;
			yield return StartCoroutine( WWWUtils.WaitLoad(url, id)  );
			bool success = WWWUtils.GetSuccess(id, true);
			www = WWWUtils.GetFiledWWW(url);

			yield return www;


			// Waits again if the request is still in progress.
			if (!www.isDone)
			{
				yield return www;
			}

			// Plays only when asked to and when the request has no error; the download is disposed
			// in either case.
			if (isPlay && www.error == null)
			{
				audioSource.clip = www.GetAudioClip(false, true, AudioType.WAV);
				audioSource.Play();
			}
			www.Dispose();
			isBusy_ = false;
			if (done)
			{
				break;
			}
		}
	}
}

/*
 * Relays sound requests to the SoundManager singleton. Most methods pass a name straight through.
 * Two pick their own character: a weighted random title voice, and a success voice for the first
 * deck character.
 */
using UnityEngine;

public class PlaySounds : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	public void PlayBGM( string BGMName )
	{
		SoundManager.Instance.PlayBgm( BGMName );
	}

	public void PlaySe(string SeName)
	{
		SoundManager.Instance.PlaySe( SeName );
	}

	public void PlayVoice( string VoiceName )
	{
		SoundManager.Instance.PlayVoice( VoiceName );
	}

	public void PlayTitleVoice()
	{
		SoundManager.CHARACTER character = SoundManager.CHARACTER.em;
		float voiceRand = Random.value;
		// 高い確立でヒロイン達の声が再生される。
		if (voiceRand < 0.95f)
		{
			// Random.Range with int bounds excludes 4, so this picks one of the first four enum
			// values: em, cr, er or mr.
			character = (SoundManager.CHARACTER)Random.Range(0, 4);
		}
		// 低い確立で他の主人公達のボイスが再生される。
		else
		{
			float rvoiceRand = Random.value;
			// Within the remaining 5%, rl and fi get 40% each, yz 10%, rv 8% and al 2%. Overall rl
			// is 2% and al is 0.1%.
			if (rvoiceRand < 0.4f)
			{
				character = SoundManager.CHARACTER.rl;
			}
			else if (rvoiceRand < 0.8f)
			{
				character = SoundManager.CHARACTER.fi;
			}
			else if (rvoiceRand < 0.9f)
			{
				character = SoundManager.CHARACTER.yz;  
			}
			else if (rvoiceRand < 0.98f)
			{
				character = SoundManager.CHARACTER.rv;  
			}
			else
			{
				character = SoundManager.CHARACTER.al;  
			}
		}
		SoundManager.Instance.PlayVoice(SoundManager.VOICE4_TITLE, character);
	}

	public void PlayDappiSuccessVoice(){
		// The voice plays only while a DappiAnimationDialog instance exists.
		if( DappiAnimationDialog.Instance != null ){
            SoundManager.Instance.PlayTopCharacterVoice(SoundManager.VOICE4_DAPPI);
		}
	}
}

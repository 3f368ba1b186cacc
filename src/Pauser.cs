/*
 * Freezes and restores the behaviours under every live Pauser's hierarchy. Each Pauser joins a
 * static list in Start and leaves it in OnDestroy, and the static Pause and Resume walk that list.
 * OnPause stores the behaviours that were enabled and stops them; OnResume restores exactly that
 * set and clears it, so a second Pause before Resume does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pauser : MonoBehaviour {
	
	Behaviour[] pauseBehavs;
    
	static List<Pauser> targets = new List<Pauser>();
	
	private void Start(){
		targets.Add( this );
	}
	
	private void OnDestroy()
	{
		targets.Remove( this );
	}
	
	private void OnPause(){
		if( this.pauseBehavs != null ) return;

		this.pauseBehavs = System.Array.FindAll( 
			GetComponentsInChildren<Behaviour>(true), (Behaviour obj)=>{
				return obj.enabled;
                });

		foreach( var behav in pauseBehavs ){
			bool onlyTimeControll = false;
			if(behav != null ){
				// Behaviours on any GameObject holding a GameManager or a Pauser, including the
				// Pauser's own object, are left running.
				if( behav.GetComponent<GameManager>() != null
				   || behav.GetComponent<Pauser>() != null)continue;

				//アニメーターはスピード0にすればＯＫ
				if( behav is Animator ){
					behav.GetComponent<Animator>().speed = 0;
					onlyTimeControll = true;
				}
				//エミッタはポーズ
				if( behav.GetComponent<ParticleSystem>() != null){
					if(behav.GetComponent<ParticleSystem>().isPlaying){
						behav.GetComponent<ParticleSystem>().Pause();
						behav.GetComponent<ParticleSystem>().playbackSpeed = 0;
					}
					onlyTimeControll = true;
				}

				if (!onlyTimeControll) {
					behav.enabled = false;
				}
			}
       	}
	}
	private void OnResume ()
	{
		if (this.pauseBehavs == null)
			return;
		
		foreach (var behav in pauseBehavs) {
			bool onlyTimeControll = false;
			if (behav != null) {
				if (behav.GetComponent<GameManager> () != null
					|| behav.GetComponent<Pauser> () != null)
					continue;

				//アニメーターはスピードを戻す
				if (behav is Animator) {
					// Animators resume at GameManager's current game speed, which may differ from
					// the speed they had before the pause.
					behav.GetComponent<Animator> ().speed = GameManager.Instance.GetGameSpeed ();
					onlyTimeControll = true;
				}
				//エミッタは再生
				if (behav.GetComponent<ParticleSystem> () != null) {
					if (behav.GetComponent<ParticleSystem> ().playbackSpeed == 0) {
						behav.GetComponent<ParticleSystem> ().playbackSpeed = 1f;
						behav.GetComponent<ParticleSystem> ().Play ();
					}

					onlyTimeControll = true;
				}
					
				if (!onlyTimeControll) {
					behav.enabled = true;
				}
			}
		}

		this.pauseBehavs = null;
	}
	
	public static void Pause ()
	{
		foreach( var obj in targets ){
			obj.OnPause();
		}
	}
	
	public static void Resume ()
	{
		foreach( var obj in targets ){
			obj.OnResume();
		}
	}    
}

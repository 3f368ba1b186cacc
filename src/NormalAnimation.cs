/*
 * Drives every Animator under this object as one unit. Awake freezes and hides it, and Play shows
 * it and resumes the Animators. Pause only zeroes their speed, while Stop also disables them and
 * hides the object. OnStop fires both from Stop and from the OnStopAnimation animation event, and
 * OnPause fires from Pause.
 */
using UnityEngine;
using System;


/// <summary>
/// アニメを再生して、終わったらオブジェクトを消します
/// 
/// パーティクルのような扱いです
/// </summary>
public class NormalAnimation : MonoBehaviour 
{
	//======================================================================
	// Delegate
	//======================================================================
	public delegate void OnStopDelegate();
	public delegate void OnPauseDelegate();
	
	//======================================================================
	// Delegate Factory
	//======================================================================
	public OnStopDelegate OnStop { get; set; }
	public OnPauseDelegate OnPause { get; set; }
	
	
	//======================================================================
	// Unity's functions
	//======================================================================

	public void Awake()
	{
	   // Animators start disabled and the object inactive, so nothing animates until Play is
	   // called.
	   StopImage();
	   gameObject.SetActive(false);
	}
	
	public void OnDestroy()
	{
		FinalizeManager();
	}
	
	//======================================================================
	// public functions
	//======================================================================
	public void FinalizeManager()
	{
	   // The callbacks are cleared before Stop, so finalizing or destroying does not raise OnStop.
	   OnStop = null;
	   OnPause = null;
	   Stop();
	}

	public void Play(string iTrigger)
	{
		Play();
		// The object is activated and its Animators re-enabled before the trigger is set.
		GetComponent<Animator>().SetTrigger(iTrigger);
	}

	public void Play()
	{
		gameObject.SetActive(true);
		Resume();
	}

	/// <summary>
	/// アニメ終了処理(Animation Event)
	/// </summary>
	public void OnStopAnimation()
	{
		if(OnStop != null)
		{
			OnStop();
		}
	}

	public void Stop()
	{
        StopImage();
		gameObject.SetActive(false);
		if(OnStop != null)
		{
			OnStop();
		}
	}
	
	public void Pause()
	{
		PauseImage();
		if(OnPause != null)
		{
			OnPause();
		}
	}
	public void Resume()
	{
		ResumeImage();
	}
	
	private void StopImage()
	{
		Animator[] animators = GetComponentsInChildren<Animator>();
		foreach(Animator animator in animators)
		{
			animator.speed = 0f;
			// Disabling the Animator, not just zeroing its speed, is what separates a stop from a
			// pause; ResumeImage re-enables it.
			animator.enabled = false;
		}
	}
	private void PauseImage()
	{
		Animator[] animators = GetComponentsInChildren<Animator>();
		foreach(Animator animator in animators)
		{
			animator.speed = 0f;
		}
	}
	private void ResumeImage()
	{
		Animator[] animators = GetComponentsInChildren<Animator>();
		foreach(Animator animator in animators)
		{
			animator.enabled = true;
			animator.speed = 1f;
		}
	}
}

/*
 * Scene change with a full-screen fade. LoadLevel starts a coroutine that raises fadeImage alpha
 * from 0 to 1 over interval1 and loads the scene. It waits each frame until that scene is the
 * loaded level, then lowers alpha to 0 over interval2 and hides the image. The one-argument
 * overload uses 0.1 s for both halves.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class FadeManager : MonoBehaviour
{
	private static FadeManager instance_;
	public UnityEngine.UI.Image fadeImage;
	
	private float time = 0.1f;
	
	static FadeManager()
	{
	}
	
	void Awake()
	{
		instance_ = this;
	}
	
	public static FadeManager Instance
	{
		get { return instance_; }
	}
	
	/// <summary>
	/// フェードしながらシーンを遷移
	/// </summary>
	/// <param name="scene"> シーン名 </param>
	/// <param name="interval">シーン遷移までと遷移後にかかるフェード間隔</param>
	public void LoadLevel( string scene, float interval1, float interval2)
	{
		StartCoroutine( TransScene( scene, interval1, interval2 ) );
	}
	
	/// <summary>
	/// フェードしながらシーンを遷移
	/// </summary>
	/// <param name="scene">シーン名</param>
	public void LoadLevel( string scene )
	{
		StartCoroutine( TransScene(scene, time, time) );
	}
	
	private IEnumerator TransScene( string scene, float interval1, float interval2 )
	{
		fadeImage.gameObject.SetActive( true );
		float time = 0f;

		// An interval of zero skips the fade-in and leaves the image transparent for one frame
		// before loading.
		if( interval1 != 0 )
		{
			while( time <= interval1 )
			{
				fadeImage.color = new Color( 255,255,255,Mathf.Lerp( 0f, 1f, time / interval1 ) );

				// Time grows by the frame delta, so at 60 fps a 0.1 s fade runs about six or seven
				// frames.
				time += Time.deltaTime;

				yield return 0;
			}
		}
		else
		{
			fadeImage.color = new Color( 255,255,255,0f );
			yield return 0;
		}
		
		Application.LoadLevel( scene );
		
		// Waits until the engine reports the requested scene as loaded before fading back in.
		while( Application.loadedLevelName != scene )
		{
			yield return 0;
		}
		
		time = 0f;
		
		if( interval2 != 0 )
		{
			
			while( time <= interval2 )
			{
				fadeImage.color = new Color( 255,255,255,Mathf.Lerp( 1, 0f, time / interval2 ) );
				
				time += Time.deltaTime;

				yield return 0;
			}
		}
		
		// Forced to clear because the last alpha from the loop may be slightly above zero.
		fadeImage.color = Color.clear;
		fadeImage.gameObject.SetActive( false );
	}
}

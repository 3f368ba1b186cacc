// Stand-in for the TypefaceAnimator text effect (types a Text out letter by letter): plain, nothing
// is drawn. It keeps its progress, 0 (nothing shown) to 1 (all shown); Play runs the progress from
// 0 to 1 over duration seconds, after delay, stepped by the player loop. Setting progress while it
// plays moves it there, and 1 ends the play.
using UnityEngine;

public class TypefaceAnimator : MonoBehaviour
{
	[SerializeField] private float duration = 1f;
	[SerializeField] private float delay = 0f;

	private float progressValue = 1f;
	private bool isPlaying;
	private float waited;

	public float progress
	{
		get { return progressValue; }
		set
		{
			progressValue = Mathf.Clamp01(value);
			if (progressValue >= 1f)
			{
				isPlaying = false;
			}
		}
	}

	public void Play()
	{
		progressValue = 0f;
		waited = 0f;
		isPlaying = true;
	}

	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}
		if (waited < delay)
		{
			waited += Time.deltaTime;
			return;
		}
		progress = duration <= 0f ? 1f : progressValue + Time.deltaTime / duration;
	}
}

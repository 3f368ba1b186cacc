// Stand-in for the LeanTween tweening library: the calls that the game makes, written from its
// callers. Tweens are stepped each frame by the engine's player loop (a hidden object, kept across
// scene loads and made with the first tween, whose Update advances them by Time.deltaTime). They
// set the object's local position, scale, sprite colour or canvas-group alpha, call their update
// callbacks, and at the end their completion callbacks. cancel drops tweens without calling them.
using System.Collections.Generic;
using UnityEngine;

public class LeanTween
{
	private static readonly List<LTDescr> tweens = new List<LTDescr>();
	private static LeanTweenRunner runner;

	public static bool IsInitialized()
	{
		return runner != null;
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.MoveLocal, gameObject, time);
		tween.to = to;
		return tween;
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.MoveLocalX, gameObject, time);
		tween.to = new Vector3(to, 0f, 0f);
		return tween;
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.MoveLocalY, gameObject, time);
		tween.to = new Vector3(0f, to, 0f);
		return tween;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.Scale, gameObject, time);
		tween.to = to;
		return tween;
	}

	/// <summary>
	/// Fades the object's SpriteRenderer to the alpha given.
	/// </summary>
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.Alpha, gameObject, time);
		tween.to = new Vector3(to, 0f, 0f);
		return tween;
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.AlphaCanvas, canvasGroup.gameObject, time);
		tween.canvasGroup = canvasGroup;
		tween.to = new Vector3(to, 0f, 0f);
		return tween;
	}

	/// <summary>
	/// Turns the object's SpriteRenderer to the colour given; setOnUpdate(Action&lt;Color&gt;) gets
	/// each step's colour.
	/// </summary>
	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.Color, gameObject, time);
		tween.toColor = to;
		return tween;
	}

	/// <summary>
	/// Runs a number from one value to another; setOnUpdate(Action&lt;float&gt;) gets it each step.
	/// </summary>
	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.Value, gameObject, time);
		tween.from = new Vector3(from, 0f, 0f);
		tween.to = new Vector3(to, 0f, 0f);
		return tween;
	}

	public static LTDescr value(float from, float to, float time)
	{
		return value(null, from, to, time);
	}

	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(t => t.hasTarget && ReferenceEquals(t.target, gameObject));
	}

	public static void cancelAll()
	{
		tweens.Clear();
	}

	/// <summary>
	/// Holds every tween now running until resumeAll; tweens made meanwhile run.
	/// </summary>
	public static void pauseAll()
	{
		foreach (LTDescr tween in tweens)
		{
			tween.paused = true;
		}
	}

	public static void resumeAll()
	{
		foreach (LTDescr tween in tweens)
		{
			tween.paused = false;
		}
	}

	private static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, float time)
	{
		if (runner == null)
		{
			// Tweens left from before the engine was reset belong to objects that are gone.
			tweens.Clear();
			GameObject holder = new GameObject("~LeanTween");
			Object.DontDestroyOnLoad(holder);
			runner = holder.AddComponent<LeanTweenRunner>();
		}
		LTDescr tween = new LTDescr();
		tween.kind = kind;
		tween.target = gameObject;
		tween.hasTarget = !ReferenceEquals(gameObject, null);
		tween.time = time;
		tweens.Add(tween);
		return tween;
	}

	internal static void Step(float deltaTime)
	{
		foreach (LTDescr tween in tweens.ToArray())
		{
			// A callback run earlier in this step may have cancelled it.
			if (!tweens.Contains(tween) || tween.paused)
			{
				continue;
			}
			if (tween.TargetLost)
			{
				tweens.Remove(tween);
				continue;
			}
			float dt = deltaTime;
			if (!tween.started)
			{
				tween.delay -= dt;
				if (tween.delay > 0f)
				{
					continue;
				}
				dt = -tween.delay;
				tween.delay = 0f;
				tween.Begin();
			}
			tween.passed += dt;
			float ratio = tween.time <= 0f ? 1f : Mathf.Clamp01(tween.passed / tween.time);
			tween.Apply(ratio);
			if (ratio < 1f)
			{
				continue;
			}
			if (tween.loopCount < 0 || tween.loopCount > 1)
			{
				if (tween.loopCount > 1)
				{
					tween.loopCount--;
				}
				tween.passed = 0f;
				continue;
			}
			tweens.Remove(tween);
			tween.Complete();
		}
	}
}

/// <summary>
/// The hidden component whose Update steps LeanTween's tweens each frame.
/// </summary>
internal class LeanTweenRunner : MonoBehaviour
{
	private void Update()
	{
		LeanTween.Step(Time.deltaTime);
	}
}

// Stand-in for LeanTween's LTDescr: one tween (what it moves, from where to where, how long, its
// easing, delay, loops and callbacks). LeanTween steps it each frame; the set* calls chain.
using System;
using UnityEngine;

public class LTDescr
{
	internal enum Kind
	{
		Value,
		MoveLocal,
		MoveLocalX,
		MoveLocalY,
		Scale,
		Alpha,
		AlphaCanvas,
		Color
	}

	internal Kind kind;
	// The object tweened; a tween whose object is destroyed ends silently.
	internal GameObject target;
	internal bool hasTarget;
	internal CanvasGroup canvasGroup;
	internal SpriteRenderer spriteRenderer;

	internal Vector3 from;
	internal Vector3 to;
	internal Color fromColor;
	internal Color toColor;

	internal float time;
	internal float delay;
	internal float passed;
	internal bool started;
	internal bool paused;
	internal int loopCount = 1;
	internal LeanTweenType ease = LeanTweenType.linear;

	private Action onStart;
	private Action<float> onUpdateFloat;
	private Action<Color> onUpdateColor;
	private Action onComplete;
	private Action<object> onCompleteObject;
	private object onCompleteParam;

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	/// <summary>
	/// How many times the tween runs; -1 repeats it until it is cancelled.
	/// </summary>
	public LTDescr setLoopCount(int loopCount)
	{
		this.loopCount = loopCount;
		return this;
	}

	public LTDescr setOnStart(Action onStart)
	{
		this.onStart = onStart;
		return this;
	}

	/// <summary>
	/// Called each step with the current value (value tweens) or the eased progress, 0 to 1.
	/// </summary>
	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		onUpdateFloat = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Color> onUpdate)
	{
		onUpdateColor = onUpdate;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
	{
		onCompleteObject = onComplete;
		this.onCompleteParam = onCompleteParam;
		return this;
	}

	internal bool TargetLost
	{
		get { return hasTarget && target == null; }
	}

	// Takes the start values from the object when the delay is over, as they stand then.
	internal void Begin()
	{
		started = true;
		switch (kind)
		{
		case Kind.MoveLocal:
		case Kind.MoveLocalX:
		case Kind.MoveLocalY:
			from = target.transform.localPosition;
			break;
		case Kind.Scale:
			from = target.transform.localScale;
			break;
		case Kind.Alpha:
			spriteRenderer = target.GetComponent<SpriteRenderer>();
			from.x = spriteRenderer != null ? spriteRenderer.color.a : 1f;
			break;
		case Kind.AlphaCanvas:
			from.x = canvasGroup.alpha;
			break;
		case Kind.Color:
			spriteRenderer = target.GetComponent<SpriteRenderer>();
			fromColor = spriteRenderer != null ? spriteRenderer.color : new Color(1f, 1f, 1f, 1f);
			break;
		}
		if (onStart != null)
		{
			onStart();
		}
	}

	internal void Apply(float ratio)
	{
		float e = Easing.Evaluate(ease, ratio);
		switch (kind)
		{
		case Kind.Value:
			if (onUpdateFloat != null)
			{
				onUpdateFloat(Lerp(from.x, to.x, e));
			}
			return;
		case Kind.MoveLocal:
			target.transform.localPosition = Lerp(from, to, e);
			break;
		case Kind.MoveLocalX:
			Vector3 x = target.transform.localPosition;
			x.x = Lerp(from.x, to.x, e);
			target.transform.localPosition = x;
			break;
		case Kind.MoveLocalY:
			Vector3 y = target.transform.localPosition;
			y.y = Lerp(from.y, to.y, e);
			target.transform.localPosition = y;
			break;
		case Kind.Scale:
			target.transform.localScale = Lerp(from, to, e);
			break;
		case Kind.Alpha:
			if (spriteRenderer != null)
			{
				Color c = spriteRenderer.color;
				c.a = Lerp(from.x, to.x, e);
				spriteRenderer.color = c;
			}
			break;
		case Kind.AlphaCanvas:
			canvasGroup.alpha = Lerp(from.x, to.x, e);
			break;
		case Kind.Color:
			Color color = new Color(Lerp(fromColor.r, toColor.r, e), Lerp(fromColor.g, toColor.g, e),
				Lerp(fromColor.b, toColor.b, e), Lerp(fromColor.a, toColor.a, e));
			if (spriteRenderer != null)
			{
				spriteRenderer.color = color;
			}
			if (onUpdateColor != null)
			{
				onUpdateColor(color);
			}
			break;
		}
		if (onUpdateFloat != null)
		{
			onUpdateFloat(e);
		}
	}

	internal void Complete()
	{
		if (onComplete != null)
		{
			onComplete();
		}
		if (onCompleteObject != null)
		{
			onCompleteObject(onCompleteParam);
		}
	}

	private static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
	}
}

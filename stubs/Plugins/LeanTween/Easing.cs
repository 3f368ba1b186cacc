// Part of the LeanTween stand-in: the easing curves, each mapping progress 0..1 to 0..1
// (easeOutBack overshoots on the way).
using System;

/// <summary>
/// Eases tween progress; types not named here stay linear, unlike LeanTween's own curves.
/// </summary>
internal static class Easing
{
	internal static float Evaluate(LeanTweenType type, float t)
	{
		float u = 1f - t;
		switch (type)
		{
		case LeanTweenType.easeInQuad:
			return t * t;
		case LeanTweenType.easeOutQuad:
			return 1f - u * u;
		case LeanTweenType.easeInCubic:
			return t * t * t;
		case LeanTweenType.easeOutCubic:
			return 1f - u * u * u;
		case LeanTweenType.easeOutQuart:
			return 1f - u * u * u * u;
		case LeanTweenType.easeOutQuint:
			return 1f - u * u * u * u * u;
		case LeanTweenType.easeOutSine:
			return (float)Math.Sin(t * Math.PI / 2.0);
		case LeanTweenType.easeInOutSine:
			return (float)(0.5 - Math.Cos(t * Math.PI) / 2.0);
		case LeanTweenType.easeOutBack:
			const float s = 1.70158f;
			float v = t - 1f;
			return v * v * ((s + 1f) * v + s) + 1f;
		default:
			return t;
		}
	}
}

// Replacement for Holoville.HOTween's eases (the Unity tween library is not available on .NET): Penner equations.
using System;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine, EaseOutSine, EaseInOutSine,
		EaseInQuad, EaseOutQuad, EaseInOutQuad,
		EaseInCubic, EaseOutCubic, EaseInOutCubic,
		EaseInQuart, EaseOutQuart, EaseInOutQuart,
		EaseInQuint, EaseOutQuint, EaseInOutQuint,
		EaseInExpo, EaseOutExpo, EaseInOutExpo,
		EaseInCirc, EaseOutCirc, EaseInOutCirc,
		EaseInElastic, EaseOutElastic, EaseInOutElastic,
		EaseInBack, EaseOutBack, EaseInOutBack,
		EaseInBounce, EaseOutBounce, EaseInOutBounce,
		AnimationCurve
	}

	/// <summary>
	/// HOTween's own ease equations take elapsed time, start value, change and duration, and its
	/// TweenParms can set Back's overshoot and Elastic's amplitude and period. Here only a clamped
	/// normalized time comes in, and those values are fixed: Back uses an overshoot of 1.70158
	/// (times 1.525 for in-out), and Elastic uses a period of 0.3 (0.45 for in-out) with no
	/// amplitude.
	/// </summary>
	internal static class Easing
	{
		const float Pi = MathF.PI;
		const float BackOvershoot = 1.70158f;

		// t is the normalized time of one loop (0..1); the result is the normalized change (0 at 0, 1 at 1).
		public static float Evaluate(EaseType type, AnimationCurve curve, float t)
		{
			if (t <= 0f) t = 0f;
			if (t >= 1f) t = 1f;
			switch (type)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseInSine: return 1f - MathF.Cos(t * Pi / 2f);
				case EaseType.EaseOutSine: return MathF.Sin(t * Pi / 2f);
				case EaseType.EaseInOutSine: return -0.5f * (MathF.Cos(Pi * t) - 1f);
				case EaseType.EaseInQuad: return PowIn(t, 2);
				case EaseType.EaseOutQuad: return PowOut(t, 2);
				case EaseType.EaseInOutQuad: return PowInOut(t, 2);
				case EaseType.EaseInCubic: return PowIn(t, 3);
				case EaseType.EaseOutCubic: return PowOut(t, 3);
				case EaseType.EaseInOutCubic: return PowInOut(t, 3);
				case EaseType.EaseInQuart: return PowIn(t, 4);
				case EaseType.EaseOutQuart: return PowOut(t, 4);
				case EaseType.EaseInOutQuart: return PowInOut(t, 4);
				case EaseType.EaseInQuint: return PowIn(t, 5);
				case EaseType.EaseOutQuint: return PowOut(t, 5);
				case EaseType.EaseInOutQuint: return PowInOut(t, 5);
				case EaseType.EaseInExpo: return t == 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
				case EaseType.EaseOutExpo: return t == 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
				case EaseType.EaseInOutExpo:
					if (t == 0f || t == 1f) return t;
					return t < 0.5f ? 0.5f * MathF.Pow(2f, 20f * t - 10f) : 1f - 0.5f * MathF.Pow(2f, -20f * t + 10f);
				case EaseType.EaseInCirc: return 1f - MathF.Sqrt(1f - t * t);
				case EaseType.EaseOutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
				case EaseType.EaseInOutCirc:
					return t < 0.5f ? 0.5f * (1f - MathF.Sqrt(1f - 4f * t * t)) : 0.5f * (MathF.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
				case EaseType.EaseInElastic: return ElasticIn(t, 0.3f);
				case EaseType.EaseOutElastic: return 1f - ElasticIn(1f - t, 0.3f);
				case EaseType.EaseInOutElastic:
					return t < 0.5f ? 0.5f * ElasticIn(2f * t, 0.45f) : 1f - 0.5f * ElasticIn(2f - 2f * t, 0.45f);
				case EaseType.EaseInBack: return BackIn(t, BackOvershoot);
				case EaseType.EaseOutBack: return 1f - BackIn(1f - t, BackOvershoot);
				case EaseType.EaseInOutBack:
					return t < 0.5f ? 0.5f * BackIn(2f * t, BackOvershoot * 1.525f) : 1f - 0.5f * BackIn(2f - 2f * t, BackOvershoot * 1.525f);
				case EaseType.EaseInBounce: return 1f - BounceOut(1f - t);
				case EaseType.EaseOutBounce: return BounceOut(t);
				case EaseType.EaseInOutBounce: return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * BounceOut(2f * t - 1f) + 0.5f;
				case EaseType.AnimationCurve: return curve != null ? curve.Evaluate(t) : t;
				default: return t;
			}
		}

		static float PowIn(float t, int n) { return MathF.Pow(t, n); }
		static float PowOut(float t, int n) { return 1f - MathF.Pow(1f - t, n); }
		static float PowInOut(float t, int n)
		{
			return t < 0.5f ? 0.5f * MathF.Pow(2f * t, n) : 1f - 0.5f * MathF.Pow(2f - 2f * t, n);
		}

		static float ElasticIn(float t, float period)
		{
			if (t == 0f || t == 1f) return t;
			float s = period / 4f;
			return -MathF.Pow(2f, 10f * (t - 1f)) * MathF.Sin((t - 1f - s) * 2f * Pi / period);
		}

		static float BackIn(float t, float s) { return t * t * ((s + 1f) * t - s); }

		static float BounceOut(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}

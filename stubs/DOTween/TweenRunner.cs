// Stand-in tween engine shared by the DOTween and HOTween stand-ins: tweens advance with game time from a hidden persistent object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	internal sealed class TweenCore
	{
		internal object target;
		internal float duration, delay, elapsed;
		internal string ease = "Linear";
		internal Func<object> getter;
		internal Action<object> setter;
		internal object start, end;
		bool started;

		// Advances by dt; true when the tween is over (done, or its target destroyed).
		internal bool Step(float dt)
		{
			if (target is UnityEngine.Object o && o == null) return true;
			elapsed += dt;
			if (elapsed < delay) return false;
			if (!started) { start = getter(); started = true; }
			float p = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
			setter(p >= 1f ? end : Lerp(start, end, Ease(ease, p)));
			return p >= 1f;
		}

		static object Lerp(object a, object b, float t)
		{
			switch (a)
			{
				case float f: return f + ((float)b - f) * t;
				case Vector2 v: { Vector2 e = (Vector2)b; return new Vector2(v.x + (e.x - v.x) * t, v.y + (e.y - v.y) * t); }
				case Vector3 v: { Vector3 e = (Vector3)b; return new Vector3(v.x + (e.x - v.x) * t, v.y + (e.y - v.y) * t, v.z + (e.z - v.z) * t); }
				case Color c: { Color e = (Color)b; return new Color(c.r + (e.r - c.r) * t, c.g + (e.g - c.g) * t, c.b + (e.b - c.b) * t, c.a + (e.a - c.a) * t); }
				// Only float, Vector2, Vector3 and Color can be tweened in this stub; anything
				// else, such as an int, throws here, while HOTween and DOTween tween more types.
				default: throw new NotSupportedException("tween of " + a.GetType().Name);
			}
		}

		// Easing by name (DOTween's Ease or HOTween's EaseType without its "Ease" prefix).
		static float Ease(string name, float t)
		{
			const float c1 = 1.70158f;
			switch (name)
			{
				case "InSine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case "OutSine": return Mathf.Sin(t * Mathf.PI / 2f);
				case "InOutSine": return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
				case "InQuad": return t * t;
				case "OutQuad": return 1f - (1f - t) * (1f - t);
				case "OutExpo": return 1f - Mathf.Pow(2f, -10f * t);
				case "OutBack": return 1f + (c1 + 1f) * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
				case "OutElastic": return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
				case "OutBounce":
					if (t < 1f / 2.75f) return 7.5625f * t * t;
					if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
				default: return t;
			}
		}
	}

	internal sealed class TweenRunner : MonoBehaviour
	{
		static TweenRunner instance;
		readonly List<TweenCore> tweens = new List<TweenCore>();

		internal static void Add(TweenCore tween)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("[Tweens]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<TweenRunner>();
			}
			instance.tweens.Add(tween);
		}

		internal static void Kill(object target)
		{
			if (instance != null) instance.tweens.RemoveAll(t => Equals(t.target, target));
		}

		void Update()
		{
			foreach (TweenCore tween in tweens.ToArray())
				if (tweens.Contains(tween) && tween.Step(Time.deltaTime)) tweens.Remove(tween);
		}
	}
}

// Stand-in for DOTween (DG.Tweening): transform moves and scales over game time with easing, ending exactly at the target.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, OutExpo, OutBack, OutElastic }

	public abstract class Tween
	{
		internal TweenCore core;
	}

	public sealed class Tweener : Tween
	{
		internal static Tweener Start(object target, float duration, Func<object> getter, Action<object> setter, object end)
		{
			var tweener = new Tweener { core = new TweenCore { target = target, duration = duration, getter = getter, setter = setter, end = end, ease = "OutQuad" } };
			TweenRunner.Add(tweener.core);
			return tweener;
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored in this stub, whereas DOTween rounds the values to whole numbers
		/// when it is true.
		/// </summary>
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> Tweener.Start(target, duration, () => target.localPosition, v => target.localPosition = (Vector3)v, endValue);

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
			=> Tweener.Start(target, duration, () => target.position.y, v => { Vector3 p = target.position; target.position = new Vector3(p.x, (float)v, p.z); }, endValue);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
			=> Tweener.Start(target, duration, () => target.localScale, v => target.localScale = (Vector3)v, endValue);
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.core.ease = ease.ToString();
			return t;
		}
	}
}

// Stand-in for HOTween (Holoville.HOTween): tweens a named property or field (colour, position, rotation, scale) over game time; Kill stops a target's tweens.
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseOutQuad, EaseOutBounce }

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal float delay;

		public TweenParms Prop(string propName, object endVal)
		{
			props.Add(new KeyValuePair<string, object>(propName, endVal));
			return this;
		}
	}

	public class Tweener { }

	public static class HOTween
	{
		/// <summary>
		/// isRelative is ignored in this stub; HOTween treats the end value as an offset from the
		/// start when it is true.
		/// </summary>
		public static Tweener To(object target, float duration, string propName, object endVal, bool isRelative, EaseType easeType, float delay)
			=> To(target, duration, new TweenParms { easeType = easeType, delay = delay }.Prop(propName, endVal));

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			foreach (KeyValuePair<string, object> prop in parms.props)
			{
				var core = new TweenCore { target = target, duration = duration, delay = parms.delay, ease = parms.easeType.ToString().Replace("Ease", ""), end = prop.Value };
				PropertyInfo p = target.GetType().GetProperty(prop.Key, BindingFlags.Public | BindingFlags.Instance);
				if (p != null) { core.getter = () => p.GetValue(target, null); core.setter = v => p.SetValue(target, v, null); }
				else
				{
					FieldInfo f = target.GetType().GetField(prop.Key, BindingFlags.Public | BindingFlags.Instance);
					core.getter = () => f.GetValue(target);
					core.setter = v => f.SetValue(target, v);
				}
				// a Quaternion property tweened to a Vector3 goes through Euler angles, as HOTween does
				if ((p?.PropertyType) == typeof(Quaternion) && prop.Value is Vector3)
				{
					var get = core.getter;
					var set = core.setter;
					core.getter = () => ((Quaternion)get()).eulerAngles;
					core.setter = v => set(Quaternion.Euler((Vector3)v));
				}
				TweenRunner.Add(core);
			}
			return new Tweener();
		}

		public static int Kill(object target)
		{
			TweenRunner.Kill(target);
			// Always 0 in this stub, whereas HOTween returns the number of tweens it killed.
			return 0;
		}
	}
}

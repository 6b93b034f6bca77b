/*
 * Plays the exit animation of the title screen as a set of HOTween tweens that all start at once.
 * Both sliders move to x 0 over 2 seconds, turn back to zero rotation and fade to full alpha over
 * 1 second, while enyo drops 250 units and the logo and middle monsters rise 150 over 3 seconds.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class StartAnimationController : MonoBehaviour
{
	public tk2dSlicedSprite sliderRight;
	public tk2dSlicedSprite sliderLeft;
	public tk2dSprite enyo;
	public tk2dSprite logo;
	public tk2dSprite middleMonsters;

	public IEnumerator CoDisplayOutro()
	{
		// Only x is changed; y and z are read back so the sliders keep their height and depth.
		HOTween.To(sliderRight.transform, 2f, "localPosition", new Vector3(0, sliderRight.transform.localPosition.y, sliderRight.transform.localPosition.z), false, EaseType.EaseInOutSine, 0);
		HOTween.To(sliderRight.transform, 1f, "localRotation", Vector3.zero, false, EaseType.EaseInOutSine, 0);

		HOTween.To(sliderLeft.transform, 2f, "localPosition", new Vector3(0, sliderLeft.transform.localPosition.y, sliderLeft.transform.localPosition.z), false, EaseType.EaseInOutSine, 0);
		HOTween.To(sliderLeft.transform, 2f, "localRotation", Vector3.zero, false, EaseType.EaseInOutSine, 0);

		HOTween.To(sliderRight, 1f, "color", new Color(sliderRight.color.r, sliderRight.color.g, sliderRight.color.b, 1), false, EaseType.EaseOutSine, 0);
		HOTween.To(sliderLeft, 1f, "color", new Color(sliderLeft.color.r, sliderLeft.color.g, sliderLeft.color.b, 1), false, EaseType.EaseOutSine, 0);

		HOTween.To(enyo.transform, 3f, "localPosition", new Vector3(enyo.transform.localPosition.x, enyo.transform.localPosition.y - 250, enyo.transform.localPosition.z), false, EaseType.EaseOutSine, 0);
		HOTween.To(logo.transform, 3f, "localPosition", new Vector3(logo.transform.localPosition.x, logo.transform.localPosition.y + 150, logo.transform.localPosition.z), false, EaseType.EaseOutSine, 0);
		HOTween.To(middleMonsters.transform, 3f, "localPosition", new Vector3(middleMonsters.transform.localPosition.x, middleMonsters.transform.localPosition.y + 150, middleMonsters.transform.localPosition.z), false, EaseType.EaseOutSine, 0);

		// The coroutine ends after one frame, so callers that need the animation finished must
		// wait on their own.
		yield return null;
	}
}

/*
 * Pooled text popup that its caller runs as a coroutine. It sets the text and jumps 100 units up,
 * then pops to 1.2× scale while rising 20 units. After that it rises 100 more, settles to normal
 * scale and fades out, returning to the pool about 1.2 s after it starts.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Holoville.HOTween;

public class Floater : MonoBehaviour {

    public tk2dTextMesh text;

    public IEnumerator CoDisplay(string floaterText)
    {
        text.SetText(floaterText);
        text.color = new Color(1f, 1f, 1f, 1f);
        text.SortingOrder = 99;

        // The 100-unit jump happens immediately in local space, and the following DOMoveY then
        // tweens in world space from that raised position.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 100f, transform.localPosition.z);

        transform.localScale = Vector3.zero;

        transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f).SetEase(Ease.OutBack);
        transform.DOMoveY(transform.position.y + 20f, 0.3f).SetEase(Ease.InSine);

        yield return new WaitForSeconds(0.6f);

        transform.DOMoveY(transform.position.y + 100f, 0.5f).SetEase(Ease.InSine);
        transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.InSine);

        HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(text.color.r, text.color.g, text.color.b, 0f)));

        // The despawn waits until the 0.3 s fade has finished.
        yield return new WaitForSeconds(0.6f);

        PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform, PathologicalGames.PoolManager.Pools["Pool"].transform);
    }
}

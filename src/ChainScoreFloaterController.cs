/*
 * Pooled score popup. Display sets the text, then runs a pop-in, rise, fade and despawn sequence
 * that holds 1.2 s before fading. The fade covers both the text and its background sprite.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Holoville.HOTween;

public class ChainScoreFloaterController : MonoBehaviour {

    public tk2dTextMesh text;
    public tk2dSprite sprite;

    public void Display(string t)
    {
        text.SetText(t);

        StartCoroutine(CoRemove());
    }

    IEnumerator CoRemove()
    {
        sprite.SortingOrder = 99;
        text.SortingOrder = 99;

        sprite.color = new Color(1f, 1f, 1f, 1f);
        // For the text only alpha is reset, which keeps its configured RGB colour, while the
        // sprite goes back to plain opaque white.
        text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);

        transform.localScale = Vector3.zero;

        transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack);
        transform.DOMoveY(transform.position.y + 100f, 0.3f).SetEase(Ease.InSine);

        yield return new WaitForSeconds(1.2f);

        transform.DOMoveY(transform.position.y + 100f, 0.5f).SetEase(Ease.InSine);

        HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f)));
        HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(text.color.r, text.color.g, text.color.b, 0f)));

        // This 0.6 s wait outlasts the 0.3 s fades, so the popup is fully invisible before it is
        // despawned, about 1.8 s after Display.
        yield return new WaitForSeconds(0.6f);

        PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform, PathologicalGames.PoolManager.Pools["Pool"].transform);
    }
}

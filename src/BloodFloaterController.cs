/*
 * Pooled effect that pops from zero to full scale while rising 100 units, holds, then rises
 * another 100 units while its sprite fades to transparent. It returns itself to the "Pool" pool
 * about 1.2 seconds after Display is called.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using DG.Tweening;

public class BloodFloaterController : MonoBehaviour {

    public tk2dSprite sprite;

    public void Display()
    {
        StartCoroutine(CoRemove());
    }

    IEnumerator CoRemove()
    {
        sprite.SortingOrder = 99;
        // Alpha is reset to 1 because a reused pooled instance still carries the transparent
        // colour from its previous fade.
        sprite.color = new Color(1f, 1f, 1f, 1f);

        transform.localScale = Vector3.zero;

        transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack);
        transform.DOMoveY(transform.position.y + 100f, 0.3f).SetEase(Ease.InSine);

        // The 0.6 s wait covers the 0.3 s pop-in plus a 0.3 s hold.
        yield return new WaitForSeconds(0.6f);

        transform.DOMoveY(transform.position.y + 100f, 0.5f).SetEase(Ease.InSine);

        HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f)));

        yield return new WaitForSeconds(0.6f);

        PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform, PathologicalGames.PoolManager.Pools["Pool"].transform);
    }
}

using UnityEngine;
using System.Collections;
using PathologicalGames;
using Holoville.HOTween;

public class TextBubble : MonoBehaviour 
{
	public tk2dSlicedSprite bg;
	public tk2dSlicedSprite shadow;
	public tk2dTextMesh text;

	public void CreateTextBubble(string bubbleText, Color32 bubbleColor, Vector3 bubblePos)
	{
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0);
		shadow.color = new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0);
		text.color = new Color(text.color.r, text.color.g, text.color.b, 0);

		// Bounds are taken before assignment and sized from the string, so the background fits the
		// new text.
		Bounds bounds = text.GetEstimatedMeshBoundsForString(bubbleText);
		text.text = bubbleText;
		text.Commit();
		// Text is one above the background and the shadow one below, so the three parts stack
		// correctly above other bubbles.
		int nextSortingLayer = GameController.Instance.layerManager.GetNextHighestSortingLayer();
		text.SortingOrder = nextSortingLayer + 1;
		bg.SortingOrder = nextSortingLayer;
		shadow.SortingOrder = nextSortingLayer - 1;
		// The padding of 120 by 200 makes, for example, a 300 by 40 text give a 420 by 240 bubble.
		bg.dimensions = new Vector2((bounds.extents.x * 2f) + 120, (bounds.extents.y * 2f) + 200);
		shadow.dimensions = new Vector2((bounds.extents.x * 2f) + 120, (bounds.extents.y * 2f) + 200);
		text.transform.localPosition = new Vector3(-bounds.extents.x, 30f, text.transform.localPosition.z);
		this.gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

		this.gameObject.transform.position = bubblePos;

		// Grows from a tenth of full size with a bounce while the parts fade from zero alpha.
		HOTween.To(transform, 0.5f, "localScale", Vector3.one, false, EaseType.EaseOutBounce, 0);
		HOTween.To(text, 0.3f, new TweenParms().Prop("color", 
			new Color(text.color.r, text.color.g, text.color.b, 1f)));
		HOTween.To(bg, 0.3f, new TweenParms().Prop("color", 
			new Color(bg.color.r, bg.color.g, bg.color.b, 1f)));
		// The shadow fades in only to half alpha.
		HOTween.To(shadow, 0.3f, new TweenParms().Prop("color", 
			new Color(shadow.color.r, shadow.color.g, shadow.color.b, .5f)));
	}

	public IEnumerator CoRemove()
	{
		HOTween.To(text, 0.3f, new TweenParms().Prop("color", 
			new Color(text.color.r, text.color.g, text.color.b, 0f)));
		HOTween.To(bg, 0.3f, new TweenParms().Prop("color", 
			new Color(bg.color.r, bg.color.g, bg.color.b, 0f)));
		HOTween.To(shadow, 0.3f, new TweenParms().Prop("color", 
			new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0f)));
		
		HOTween.To(transform, 0.5f, "localPosition", new Vector3(transform.localPosition.x, transform.localPosition.y + 25, 
			transform.localPosition.z), false, EaseType.EaseOutBounce, 0);
		// Waits just past the longest tween, 0.5 seconds, so the fade and rise end before the
		// bubble goes back to the pool.
		yield return new WaitForSeconds(0.6f);
		PoolManager.Pools["Pool"].Despawn(this.transform, PoolManager.Pools["Pool"].transform);
	}
}

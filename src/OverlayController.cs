/*
 * Creates full-screen colour overlays from a prefab at z -3 on a given sorting order.
 * DisplayOverlay fades a new one in over 0.3 s and leaves it in place; CoHideOverlay fades a new
 * one out over 2 s and then destroys it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class OverlayController : MonoBehaviour {

	public GameObject OverlayPrefab;

	public void DisplayOverlay(int layer, Color32 overlayColor)
	{
		tk2dSlicedSprite overlay = Instantiate(OverlayPrefab).GetComponent<tk2dSlicedSprite>();
		overlay.transform.position = new Vector3(0, 0, -3);
		overlay.color = overlayColor;
		// The requested colour's alpha is replaced with 0 so the tween starts fully transparent.
		overlay.color = new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0);

		overlay.SortingOrder = layer;

		HOTween.To(overlay, 0.3f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 1), false, EaseType.EaseInSine, 0);
	}
	
	public IEnumerator CoHideOverlay(int layer, Color32 overlayColor)
	{
		tk2dSlicedSprite overlay = Instantiate(OverlayPrefab).GetComponent<tk2dSlicedSprite>();
		overlay.transform.position = new Vector3(0, 0, -3);
		overlay.color = overlayColor;
		overlay.SortingOrder = layer;

		HOTween.To(overlay, 2f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0), false, EaseType.EaseOutSine, 0);

		yield return new WaitForSeconds(2);
		
		Destroy(overlay.gameObject);
	}
}

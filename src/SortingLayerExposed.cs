/*
 * Applies the order field to the renderer's sorting order on Awake, in edit mode too. UpdateOrder
 * ignores 0 and reapplies the stored order.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerExposed : MonoBehaviour {
	
	public int order = 0;
	
	void Awake() {
		Renderer renderer = gameObject.GetComponent<Renderer>();
		renderer.sortingOrder = order;
	}
	
	public void UpdateOrder(int layer = 0) {
		if (layer != 0) {
			order = layer;
		}
		Renderer renderer = gameObject.GetComponent<Renderer>();
		renderer.sortingOrder = order;
	}
}

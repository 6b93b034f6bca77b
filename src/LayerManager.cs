using UnityEngine;

/// <summary>
/// Hands out a sorting order above the board, for particles and pop-ups that must draw over every
/// tile and unit.
/// </summary>
public class LayerManager : MonoBehaviour {

	public int highestSortingLayer;

	/// <summary>
	/// One above the highest order that tiles (with their markers) and units use now. The value
	/// only grows until ResetSortingLayers.
	/// </summary>
	public int GetNextHighestSortingLayer() {
		GameController GC = GameController.Instance;

		foreach (Tile tile in GC.grid) {
			if (tile.selectionSprite.SortingOrder > highestSortingLayer) {
				highestSortingLayer = tile.selectionSprite.SortingOrder;
			}
		}
		foreach (Unit unit in GC.units) {
			if (unit.sprite.SortingOrder > highestSortingLayer) {
				highestSortingLayer = unit.sprite.SortingOrder;
			}
		}

		return highestSortingLayer + 1;
	}

	/// <summary>
	/// Called when the board is cleared for a new or retried level.
	/// </summary>
	public void ResetSortingLayers() {
		highestSortingLayer = 0;
	}
}

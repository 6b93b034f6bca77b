using UnityEngine;

/// <summary>
/// Spikes on the sides of a wall tile. A unit driven into a side with spikes dies (see MoveUnit
/// and PushUnit); the other sides stop it like a plain wall.
/// </summary>
public class SpikeWall : MonoBehaviour {

	public Tile tile;
	public bool hasSpikesTop;
	public bool hasSpikesBottom;
	public bool hasSpikesLeft;
	public bool hasSpikesRight;
	public bool setupDone;

	void OnDespawned() {
		// The pool reuses the tile, which may come back as something else.
		tile.isSpikeWall = false;
		tile.spikeSpriteTop.gameObject.SetActive(false);
		tile.spikeSpriteBottom.gameObject.SetActive(false);
		tile.spikeSpriteLeft.gameObject.SetActive(false);
		tile.spikeSpriteRight.gameObject.SetActive(false);
		Destroy(gameObject.GetComponent<SpikeWall>());
	}
}

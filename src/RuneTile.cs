using UnityEngine;
using System.Collections;

/// <summary>
/// A rune on a floor tile. A walking unit that steps on it is sent on in the rune's direction (see
/// MoveUnit), and the rune then turns a quarter clockwise.
/// </summary>
public class RuneTile : MonoBehaviour {

	public Tile tile;

	void OnDespawned() {
		// The pool reuses the tile, which may come back without a rune.
		tile.hasRune = false;
		tile.runeSprite.gameObject.SetActive(false);
		Destroy(gameObject.GetComponent<RuneTile>());
	}

	/// <summary>
	/// With randomDirection false the direction is left to SetRuneDirection.
	/// </summary>
	public void Setup(bool randomDirection) {
		tile.hasRune = true;
		tile.runeSprite.gameObject.SetActive(true);

		if (randomDirection) {
			SetRuneDirection((Tile.RuneDir)GameController.Instance.levelController.RandomRange(0, 4));
		}
	}

	public void SetRuneDirection(Tile.RuneDir dir) {
		tile.runeDir = dir;

		switch (dir) {
			case Tile.RuneDir.up:
				tile.runeSprite.SetSprite("runeUp");
				break;
			case Tile.RuneDir.down:
				tile.runeSprite.SetSprite("runeDown");
				break;
			case Tile.RuneDir.left:
				tile.runeSprite.SetSprite("runeLeft");
				break;
			case Tile.RuneDir.right:
				tile.runeSprite.SetSprite("runeRight");
				break;
		}
	}

	/// <summary>
	/// Started as a unit enters the tile. MoveUnit reads the direction 0.2 s later, so the turn
	/// waits a little longer and the unit still goes the old way.
	/// </summary>
	public IEnumerator CoSwitch() {
		yield return new WaitForSeconds(0.25f);

		switch (tile.runeDir) {
			case Tile.RuneDir.up:
				SetRuneDirection(Tile.RuneDir.right);
				break;
			case Tile.RuneDir.right:
				SetRuneDirection(Tile.RuneDir.down);
				break;
			case Tile.RuneDir.down:
				SetRuneDirection(Tile.RuneDir.left);
				break;
			case Tile.RuneDir.left:
				SetRuneDirection(Tile.RuneDir.up);
				break;
		}
	}
}

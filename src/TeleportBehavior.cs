using UnityEngine;
using System.Collections;

public class TeleportBehavior : MonoBehaviour {
	private Unit unit;
	private GameController gc;

	// Use this for initialization
	void Awake () {
		unit = GetComponent<Unit>();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	void OnDespawned() {
		Destroy(gameObject.GetComponent<TeleportBehavior>());
	}

	/// <summary>
	/// Scans the four straight lines out from the unit, up to 10 tiles each, as the move preview
	/// shows a flyer's reach: a wall or the grid edge ends a direction, lava and units do not.
	/// </summary>
	public bool CheckIfCanTeleportPlayer() {
		bool canTeleportPlayer = false;
		bool isNotBlocked = true;

		// Check right of unit
		for(int i = 1; i < 11; i ++) {
			if(unit.x + i < gc.gridWidth && isNotBlocked) {
				if(gc.grid[unit.x + i, unit.y].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x + i, unit.y].unit == gc.player) {
					canTeleportPlayer = true;
				}
			} else {
				isNotBlocked = false;
			}
		}

		isNotBlocked = true;
		// Check left of unit
		for(int i = 1; i < 11; i ++) {
			if(unit.x - i >= 0 && isNotBlocked) {
				if(gc.grid[unit.x - i, unit.y].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x - i, unit.y].unit == gc.player) {
					canTeleportPlayer = true;
				}
			} else {
				isNotBlocked = false;
			}
		}

		isNotBlocked = true;
		// Check top of unit
		for(int i = 1; i < 11; i ++) {
			if(unit.y - i >= 0 && isNotBlocked) {
				if(gc.grid[unit.x, unit.y - i].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x, unit.y - i].unit == gc.player) {
					canTeleportPlayer = true;
				}
			} else {
				isNotBlocked = false;
			}
		}

		isNotBlocked = true;
		// Check bottom of unit
		for(int i = 1; i < 11; i ++) {
			if(unit.y + i < gc.gridHeight && isNotBlocked) {
				if(gc.grid[unit.x, unit.y + i].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x, unit.y + i].unit == gc.player) {
					canTeleportPlayer = true;
				}
			} else {
				isNotBlocked = false;
			}
		}

		return canTeleportPlayer;
	}

	public void Attack() {
		StartCoroutine(CoTeleport());
	}

	/// <summary>
	/// Trades places with the player: grid cells, coordinates, positions and sorting are updated
	/// the way MoveUnit swaps two units. A player left on lava dies there.
	/// </summary>
	private IEnumerator CoTeleport() {
		Unit player = gc.player;

		if(player.x > unit.x) {
			unit.Turn("right");
		} else if(player.x < unit.x) {
			unit.Turn("left");
		}

		// As with the ram, a mimic plays no attack animation for this ability.
		if(unit.unitType != Unit.UnitType.enemyMimic) {
			StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
		}
		yield return new WaitForSeconds(0.3f);

		AudioController.Play("passby");

		int oldX = unit.x;
		int oldY = unit.y;
		int newX = player.x;
		int newY = player.y;

		gc.StartCoroutine(gc.CoMoveTo(unit, newX, newY));
		gc.StartCoroutine(gc.CoMoveTo(player, oldX, oldY));

		gc.grid[oldX, oldY].unit = player;
		gc.grid[newX, newY].unit = unit;

		player.x = oldX;
		player.y = oldY;

		unit.x = newX;
		unit.y = newY;

		yield return new WaitForSeconds(0.2f);

		if(gc.grid[player.x, player.y].type == Tile.Type.lava) {
			yield return gc.StartCoroutine(gc.CoKillUnit(player, Unit.DeathType.lava));
		}

		// The player's old tile turns to lava when it was cracked, which only a flyer survives.
		if(gc.grid[unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying) {
			gc.StartCoroutine(gc.CoKillUnit(unit, Unit.DeathType.lava));
		} else {
			if(unit.unitType != Unit.UnitType.enemyMimic) {
				StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
			}
			unit.isBusy = false;
		}
	}
}

/*
 * Lets a grid enemy shoot the player along a straight row or column. Attack scans the four
 * directions from the unit's tile, up to ten tiles each. If the player is not in a clear line, it
 * starts the AI's move toward the player. Otherwise it runs CoShootProjectile, which marks the
 * path, plays the attack, flies a pooled projectile tile by tile and removes one health.
 * CheckIfCanShootPlayer runs the same scan without acting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using GAF.Core;
using PathologicalGames;

public class ShootBehavior : MonoBehaviour {
	private Unit unit;
	private AI ai;
	private GameController gc;

	// Use this for initialization
	void Awake () {
		unit = GetComponent<Unit>();
		ai = GetComponent<AI>();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	/// <summary>
	/// Removes this component when the pool despawns the object, so a reused pooled object does not
	/// keep this behavior.
	/// </summary>
	void OnDespawned() {
		Destroy(gameObject.GetComponent<ShootBehavior>());
	}

	/// <summary>
	/// Each direction walks the tiles 1 to 10 away. A wall, an obstacle unit or the grid edge ends
	/// that direction, while empty tiles and non-obstacle units let the line through. Finding the
	/// player does not stop the walk. Example: with the unit at x=2, a wall at x=4 and the player
	/// at x=6, the right side gives false.
	/// </summary>
	public bool CheckIfCanShootPlayer() {
		bool canShootPlayer = false;
		bool isNotBlocked = true;

		// Check right of unit
		for(int i = 1; i < 11; i ++) {
			if(unit.x + i < gc.gridWidth && isNotBlocked) {
				if(gc.grid[unit.x + i, unit.y].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x + i, unit.y].unit == null) {
				} else if(gc.grid[unit.x + i, unit.y].unit == gc.player) {
					canShootPlayer = true;
				} else if(gc.grid[unit.x + i, unit.y].unit.isObstacle) {
					isNotBlocked = false;
				}
			} else {
				isNotBlocked = false;
			}
		}

		// Reset so a block on the right does not cut off the left scan; each later direction
		// resets the same way.
		isNotBlocked = true;
		// Check left of unit
		for(int i = 1; i < 11; i ++) {
			if(unit.x - i >= 0 && isNotBlocked) {
				if(gc.grid[unit.x - i, unit.y].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x - i, unit.y].unit == null) {
				} else if(gc.grid[unit.x - i, unit.y].unit == gc.player) {
					canShootPlayer = true;
				} else if(gc.grid[unit.x - i, unit.y].unit.isObstacle) {
					isNotBlocked = false;
				}
			} else {
				isNotBlocked = false;
			}
		}

		isNotBlocked = true;
		// Check top of unit
		for(int i = 1; i < 11; i ++) {
			if (unit.y - i >= 0 && isNotBlocked) {
				if(gc.grid[unit.x, unit.y - i].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x, unit.y - i].unit == null) {
				} else if(gc.grid[unit.x, unit.y - i].unit == gc.player) {
					canShootPlayer = true;
				} else if(gc.grid[unit.x, unit.y - i].unit.isObstacle) {
					isNotBlocked = false;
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
				} else if(gc.grid[unit.x, unit.y + i].unit == null) {
				} else if(gc.grid[unit.x, unit.y + i].unit == gc.player) {
					canShootPlayer = true;
				} else if(gc.grid[unit.x, unit.y + i].unit.isObstacle) {
					isNotBlocked = false;
				}
			} else {
				isNotBlocked = false;
			}
		}

		return canShootPlayer;
	}

	/// <summary>
	/// Same scan as CheckIfCanShootPlayer, but it also records the direction that saw the player.
	/// The checks run right, left, up, down, and a later hit overwrites shootDir. shootDir is only
	/// read when the player was found, so its default of down matters only if the bottom scan set
	/// it anyway.
	/// </summary>
	public void Attack() {
		bool canShootPlayer = false;
		bool isNotBlocked = true;

		Unit.MoveDir shootDir = Unit.MoveDir.down;

		// Check right of unit
		for(int i = 1; i < 11; i ++) {
			if(unit.x + i < gc.gridWidth && isNotBlocked) {
				if(gc.grid[unit.x + i, unit.y].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x + i, unit.y].unit == null) {
				} else if(gc.grid[unit.x + i, unit.y].unit == gc.player) {
					canShootPlayer = true;
					shootDir = Unit.MoveDir.right;
				} else if(gc.grid[unit.x + i, unit.y].unit.isObstacle) {
					isNotBlocked = false;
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
				} else if(gc.grid[unit.x - i, unit.y].unit == null) {
				} else if(gc.grid[unit.x - i, unit.y].unit == gc.player) {
					canShootPlayer = true;
					shootDir = Unit.MoveDir.left;
				} else if(gc.grid[unit.x - i, unit.y].unit.isObstacle) {
					isNotBlocked = false;
				}
			} else {
				isNotBlocked = false;
			}
		}

		isNotBlocked = true;
		// Check top of unit
		for(int i = 1; i < 11; i ++) {
			if (unit.y - i >= 0 && isNotBlocked) {
				if(gc.grid[unit.x, unit.y - i].type == Tile.Type.wall) {
					isNotBlocked = false;
				} else if(gc.grid[unit.x, unit.y - i].unit == null) {
				} else if(gc.grid[unit.x, unit.y - i].unit == gc.player) {
					canShootPlayer = true;
					shootDir = Unit.MoveDir.up;
				} else if(gc.grid[unit.x, unit.y - i].unit.isObstacle) {
					isNotBlocked = false;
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
				} else if(gc.grid[unit.x, unit.y + i].unit == null) {
				} else if(gc.grid[unit.x, unit.y + i].unit == gc.player) {
					canShootPlayer = true;
					shootDir = Unit.MoveDir.down;
				} else if(gc.grid[unit.x, unit.y + i].unit.isObstacle) {
					isNotBlocked = false;
				}
			} else {
				isNotBlocked = false;
			}
		}

		// With no clear line within ten tiles, the AI coroutine moves the unit toward the player
		// instead of firing.
		if(!canShootPlayer) {
			StartCoroutine(ai.CoMoveTo(gc.player));
		} else {
			StartCoroutine(CoShootProjectile(shootDir));
		}
	}

	/// <summary>
	/// Facing only changes for a horizontal offset; a shot straight up or down keeps the current
	/// facing.
	/// </summary>
	private IEnumerator CoShootProjectile(Unit.MoveDir shootDir) {
		if(gc.player.x > unit.x) {
			unit.Turn("right");
		} else if(gc.player.x < unit.x) {
			unit.Turn("left");
		}

		bool canAddPower = true;
		int x = 0;
		int y = 0;
		int power = 1;
		// Marks tiles outward, with power as the distance, until it reaches the player's tile,
		// which is marked too and ends the loop after 0.5 s. Example: unit at (3,5), player at
		// (3,8), shooting down: power 1 and 2 mark (3,6) and (3,7), and power 3 reaches the
		// player. Walls are not checked here; Attack only fires along a line its scan found
		// unblocked.
		while(canAddPower) {
			switch(shootDir) {
			case Unit.MoveDir.up:
				y = -1;
				break;
			case Unit.MoveDir.down:
				y = 1;
				break;
			case Unit.MoveDir.left:
				x = -1;
				break;
			case Unit.MoveDir.right:
				x = 1;
				break;
			}

			if(unit.x + (x * power) < gc.gridWidth && unit.x + (x * power ) >= 0 && unit.y + (y * power) < gc.gridHeight && unit.y + (y * power ) >= 0 && gc.grid[unit.x + (x * power), unit.y + (y * power)].unit != gc.player) {
				gc.grid[unit.x + (x * power), unit.y + (y * power)].ToggleSelectionSprite(true, true, Tile.SelectionType.arrow);
				power ++;
			} else {
				gc.grid[unit.x + (x * power), unit.y + (y * power)].ToggleSelectionSprite(true, true, Tile.SelectionType.arrow);
				yield return new WaitForSeconds(0.5f);
				canAddPower = false;
			}
		}

		StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
		AudioController.Play("arrowShoot");
		
		// Pause lets the attack animation play before the shake and the projectile.
		yield return new WaitForSeconds(0.65f);

		gc.Shake(10, 0.2f);

		// Clears every highlighted tile on the grid, not only those marked by this shot.
		foreach (Tile tile in gc.grid) {
			if(tile.isHighlighted) {
				tile.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
			}
		}

		bool canFly = true;
		x = 0;
		y = 0;
		int dist = 1;

		// The projectile is a pooled Unit with its sprite swapped. It is drawn 25 above the next
		// highest sorting layer so it shows over the units it passes.
		Unit projectile = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
		projectile.transform.parent = gc.unitAnchor;
		projectile.sprite.SortingOrder = (gc.layerManager.GetNextHighestSortingLayer()) + 25;
		projectile.sprite.SetSprite("projectile");
		projectile.sprite.color = new Color(1, 1, 1, 1);
		projectile.transform.localScale = Vector3.one;

		bool isSpawned = false;
		while(canFly) {
			switch(shootDir) {
			case Unit.MoveDir.up:
				projectile.sprite.SetSprite("projectileUp");
				projectile.sprite.FlipY = false;
				y = -1;
				break;
			case Unit.MoveDir.down:
				projectile.sprite.SetSprite("projectileUp");
				projectile.sprite.FlipY = true;
				y = 1;
				break;
			case Unit.MoveDir.left:
				projectile.sprite.FlipX = false;
				x = -1;
				break;
			case Unit.MoveDir.right:
				projectile.sprite.FlipX = true;
				x = 1;
				break;
			}
			// The first step places the projectile on the tile next to the shooter; its tween in
			// that same step targets the same tile.
			if(!isSpawned) {
				isSpawned = true;
				projectile.transform.localPosition = new Vector3(gc.gridXPos[unit.x + (x * dist)], gc.gridYPos[unit.y + (y * dist)] + gc.unitTileOffset, 0);
			}
			// Each step tweens one tile in 0.2 s and waits 0.2 s. At the player's tile the
			// projectile despawns one tile short, the player loses one health and isBusy is
			// released. Example: with the player three tiles away, dist 1 and 2 move and dist 3
			// hits, for about 0.4 s of flight.
			if(unit.x + (x * dist) < gc.gridWidth && unit.x + (x * dist ) >= 0 && unit.y + (y * dist) < gc.gridHeight && unit.y + (y * dist ) >= 0 && gc.grid[unit.x + (x * dist), unit.y + (y * dist)].unit != gc.player) {
				AudioController.Play("flyingMove");
				AudioController.Play("debris");
				projectile.transform.DOLocalMove(new Vector3(gc.gridXPos[unit.x + (x * dist)], gc.gridYPos[unit.y + (y * dist)] + gc.unitTileOffset, 0), 0.2f).SetEase(Ease.InOutSine);
				dist ++;
				yield return new WaitForSeconds(0.2f);
			} else {
				PoolManager.Pools["Pool"].Despawn(projectile.transform, PoolManager.Pools["Pool"].transform);
				gc.player.GetComponent<Player>().RemoveHealth(1, this.unit);
				canFly = false;
				unit.isBusy = false;
				StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
			}
		}
	}
}

/*
 * Moves a grid unit one tile per 0.2-second step in a direction, for as many steps as its power,
 * and settles whatever the move runs into. CoMove drives the steps. Each step picks one handler:
 * CheckUnitForStun for the grid edge, CheckNextTileForUnit for an occupied cell, or
 * CheckNextTileForType for an empty tile. A handler that returns true takes over, and it may chain
 * further CoMove runs after a delay. If no handler stops the move, the end of CoMove runs the
 * landing logic. Every move must keep GC.grid[x, y].unit and the unit's own x and y in agreement.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class MoveUnit : MonoBehaviour {

	/// <summary>
	/// The unit this component moves; its x and y are read and rewritten as it crosses the grid.
	/// </summary>
	public Unit unit;
	private GameController GC;

	// Use this for initialization
	void Awake () {
		// Cached once so every step can read the grid, its bounds and the shared action state.
		GC = GameController.Instance.GetComponent<GameController> ();

	}
	
	/// <summary>
	/// Removes this component when the object receives OnDespawned, so a pooled object comes back
	/// without it.
	/// </summary>
	void OnDespawned(){
		Destroy (gameObject.GetComponent<MoveUnit> ());
	}

	/// <summary>
	/// Spawns the direction's particle from the "Pool" pool under the unit anchor, 70 units below
	/// the unit. It sorts 2 above the tile sprite, or 6 above when moving down.
	/// </summary>
	void CreateMoveParticle(Unit.MoveDir dir){
		SortingLayerExposed part = PoolManager.Pools ["Pool"].Spawn ("moveParticle" + dir).GetComponent<SortingLayerExposed>();
		part.transform.parent = GC.unitAnchor.transform;
		part.transform.localPosition = new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y - 70, unit.transform.localPosition.z);
		part.order = GC.grid[unit.x,unit.y].sprite.SortingOrder + 2;
		if (dir == Unit.MoveDir.down) {
			part.order = GC.grid [unit.x, unit.y].sprite.SortingOrder + 6;
		}
		part.UpdateOrder (0);
	}

	/// <summary>
	/// Fire-and-forget entry point; the caller is not told when the move finishes.
	/// </summary>
	public void Move(Unit.MoveDir dir, int power ,int sPower = 99){
		StartCoroutine (CoMove(dir, power, sPower));
	}

	/// <summary>
	/// startingPower is carried unchanged into pushes and pass-bys, while power counts the steps
	/// left.
	/// </summary>
	public IEnumerator CoMove(Unit.MoveDir dir, int power , int sPower = 99){

		bool hasHit = false;
		int startingPower = power;

		// 99 means no starting power was given, so Move(right, 3) gives startingPower 3 and three
		// steps.
		if (sPower != 99) {
			startingPower = sPower;
		}
		int loopCount = power;

		// The loop still waits out every remaining 0.2-second step after a hit, so a move always
		// lasts power × 0.2 seconds.
		while (loopCount > 0) {

			if (!hasHit) {
				switch (dir) {
				case Unit.MoveDir.up:
					// The target lies one row up: off the grid it is treated as a wall stun, an
					// occupied cell goes to the unit handler, and anything else goes to the tile
					// handler. The other three directions follow the same pattern.
					if (unit.y - 1 >= 0) {
						if (GC.grid [unit.x, unit.y - 1].unit != null) {
							hasHit = CheckNextTileForUnit(unit.x, unit.y - 1, dir, loopCount, startingPower);
						} else {
							hasHit = CheckNextTileForType(unit.x, unit.y - 1, dir, loopCount);
						}
					} else {
						hasHit = CheckUnitForStun (unit.x, unit.y - 1, dir, loopCount);
					}
					break;
				case Unit.MoveDir.down:
					if (unit.y + 1 < GC.gridHeight) {
						if (GC.grid [unit.x, unit.y + 1].unit != null) {
							hasHit = CheckNextTileForUnit(unit.x, unit.y + 1, dir, loopCount, startingPower);
						} else {
							hasHit = CheckNextTileForType(unit.x, unit.y + 1, dir, loopCount);
						}
					} else {
						hasHit = CheckUnitForStun (unit.x, unit.y + 1, dir, loopCount);
					}
					break;
				case Unit.MoveDir.left:
					if (unit.x - 1 >= 0) {
						if (GC.grid [unit.x - 1, unit.y].unit != null) {
							hasHit = CheckNextTileForUnit(unit.x - 1, unit.y, dir, loopCount, startingPower);
						} else {
							hasHit = CheckNextTileForType(unit.x - 1, unit.y, dir, loopCount);
						}
					} else {
						hasHit = CheckUnitForStun (unit.x - 1, unit.y, dir, loopCount);
					}
					break;
				case Unit.MoveDir.right:
					if (unit.x + 1 < GC.gridWidth) {
						if (GC.grid [unit.x + 1, unit.y].unit != null) {
							hasHit = CheckNextTileForUnit(unit.x + 1, unit.y, dir, loopCount, startingPower);
						} else {
							hasHit = CheckNextTileForType(unit.x + 1, unit.y, dir, loopCount);
						}
					} else {
						hasHit = CheckUnitForStun (unit.x + 1, unit.y, dir, loopCount);
					}
					break;
				}
			}
			yield return new WaitForSeconds (0.2f);
			loopCount--;
		}

		// Reached only when every step moved freely; a true hasHit means some handler already owns
		// the unit's end state, including isBusy.
		if (!hasHit) {
			
			// A thrown shield that runs out of power drops where it is, and it flips the rune if
			// it lands on a rune tile.
			if (unit.unitType == Unit.UnitType.shield) {
				unit.sprite.SetSprite ("shield");
				unit.isFlying = false;
				AudioController.Play ("shieldDrop");
				if (GC.grid [unit.x, unit.y].hasRune) {
					StartCoroutine( GC.grid[unit.x, unit.y].GetComponent<RuneTile>().CoSwitch());
				}
				GC.RemoveChainMeter (false);
			}

			// The player's animation returns to the one for the current active action; throwShield
			// leaves it as it is.
			if (GC.player == unit) {
				unit.isFlying = false;
				switch (GC.activeAction) {
				case GameController.ActiveAction.idle:
				case GameController.ActiveAction.dash:
					StartCoroutine (GC.player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.idle, 99));
					break;
				case GameController.ActiveAction.shield:
					StartCoroutine (GC.player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.shield, 21));
					break;
				case GameController.ActiveAction.hook:
					StartCoroutine (GC.player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.hook, 25));
					break;
				case GameController.ActiveAction.throwShield:
					break;
				}
				if (GC.grid [unit.x, unit.y].type == Tile.Type.lava) {
					StartCoroutine (GC.CoKillUnit (unit, Unit.DeathType.lava));
				} else {
					unit.isBusy = false;
					GC.RemoveChainMeter (false);
					// In the tutorial, step 4 always advances. Steps 5, 11, 19 and 26 advance only
					// if the player ended on the listed cell; otherwise tapping is re-enabled so
					// the player can retry.
					if (ObscuredPrefs.GetString ("gameMode") == "tutorial") {

						if (GC.tutorialController.tutorialStep == 4) {

							StartCoroutine (GC.tutorialController.CoNextTutorialStep ());
						}else if (GC.tutorialController.tutorialStep == 5) {

							if (GC.grid [1, 6].unit == GC.player) {
								StartCoroutine (GC.tutorialController.CoNextTutorialStep ());
							} else {
								GC.canTap = true;
							}
						} else if (GC.tutorialController.tutorialStep == 11) {

							if (GC.grid [3, 1].unit == GC.player) {
								GC.tutorialController.tutorialStep++;
								StartCoroutine (GC.tutorialController.CoNextTutorialStep ());
							} else {
								GC.canTap = true;
							}
						} else if (GC.tutorialController.tutorialStep == 19) {

							if (GC.grid [8, 4].unit == GC.player) {
								GC.tutorialController.tutorialStep++;
								StartCoroutine (GC.tutorialController.CoNextTutorialStep ());
							} else {
								GC.canTap = true;
							}
						} else if (GC.tutorialController.tutorialStep == 26) {

							if (GC.grid [2, 8].unit == GC.player) {
								GC.tutorialController.tutorialStep++;
								StartCoroutine (GC.tutorialController.CoNextTutorialStep ());
							} else {
								GC.canTap = true;
							}
						}
					}
				}
			} else {
				// A flying non-player survives ending on lava; only flying players are grounded by
				// the branch above.
				if (GC.grid [unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying) {
					StartCoroutine (GC.CoKillUnit (unit, Unit.DeathType.lava));
				} else {
					unit.isBusy = false;
					if (unit.SWF) {
						StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idle, 99));
					}
				}
			}
		}
	}

	/// <summary>
	/// Resolves a move into an occupied cell, where power is the number of steps left. Passable
	/// units are swapped with the mover, a shield and the player merge, and any other unit is
	/// pushed. Every branch returns true.
	/// </summary>
	bool CheckNextTileForUnit(int x, int y, Unit.MoveDir dir, int power, int startingPower){

		bool hasHit = false;
		Unit newUnit = GC.grid [x, y].unit;

		// The flag is cleared, so this unit cannot be passed through again by this branch.
		if (newUnit.isPassable) {
			newUnit.isPassable = false;

			if (newUnit.unitType == Unit.UnitType.player && unit.unitType == Unit.UnitType.shield) {
				hasHit = true;
				AudioController.Play ("shieldPickup");
				newUnit.hasShield = true;
				newUnit.isDashing = false;

				// The shield's own cell is emptied, and the shield is dropped from GC.units before
				// it is despawned, so no list keeps a reference to the pooled object.
				GC.grid [unit.x, unit.y].unit = null;
				GC.activeAction = GameController.ActiveAction.idle;
				StartCoroutine (GC.player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.idle, 99));
				GC.uiController.ToggleDashButton (false);
				GC.uiController.UpdateButtonUI ();
				GC.uiController.ToggleActiveButton ();
				GC.units.Remove (unit);
				PoolManager.Pools["Pool"].Despawn (unit.transform, PoolManager.Pools["Pool"].transform);

			} else {
				AudioController.Play ("passby");
				hasHit = true;
				if (GC.grid [x, y].unit.unitType == Unit.UnitType.player) {
					StartCoroutine (GC.player.GetComponent<AnimationController> ().CoChangePlayerAnimation (AnimationController.PlayerAnimation.hook, 25));
				}
				// Both positions are captured before either unit's coordinates change; both cells
				// and both coordinate pairs are then exchanged.
				int oldX = unit.x;
				int oldY = unit.y;
				int newX = newUnit.x;
				int newY = newUnit.y;

				GC.StartCoroutine (GC.CoMoveTo (unit, newX, newY));
				GC.StartCoroutine (GC.CoMoveTo (newUnit, oldX, oldY));

				GC.grid [oldX, oldY].unit = newUnit;
				GC.grid [newX, newY].unit = unit;

				newUnit.x = oldX;
				newUnit.y = oldY;

				unit.x = newX;
				unit.y = newY;

				// The mover continues after the swap with one step fewer. Example: swapping with 3
				// steps left starts a new CoMove with 2 steps and the same startingPower.
				StartCoroutine (CoDelayedPassBy(unit, dir, power - 1, startingPower, newUnit));
			}

		} else if ((newUnit.unitType == Unit.UnitType.player && unit.unitType == Unit.UnitType.shield) || 
			(newUnit.unitType == Unit.UnitType.shield && unit.unitType == Unit.UnitType.player)) {
			// Non-passable shield and player meet: the shield is always despawned and the player
			// keeps it.
			hasHit = true;

			AudioController.Play ("shieldPickup");

			if (newUnit.unitType == Unit.UnitType.player && unit.unitType == Unit.UnitType.shield) {
				newUnit.hasShield = true;
				newUnit.isDashing = false;

				GC.grid [unit.x, unit.y].unit = null;
				GC.activeAction = GameController.ActiveAction.idle;
				StartCoroutine (GC.player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.idle, 99));
				GC.uiController.ToggleDashButton (false);
				GC.uiController.UpdateButtonUI ();
				GC.uiController.ToggleActiveButton ();
				GC.units.Remove (unit);
				PoolManager.Pools["Pool"].Despawn (unit.transform, PoolManager.Pools["Pool"].transform);

			} else if (newUnit.unitType == Unit.UnitType.shield && unit.unitType == Unit.UnitType.player) {
				unit.hasShield = true;
				unit.isDashing = false;

				GC.activeAction = GameController.ActiveAction.idle;
				StartCoroutine (GC.player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.idle, 99));
				GC.uiController.ToggleDashButton (false);
				GC.uiController.UpdateButtonUI ();
				GC.uiController.ToggleActiveButton ();
				GC.units.Remove (newUnit);
				PoolManager.Pools["Pool"].Despawn (newUnit.transform, PoolManager.Pools["Pool"].transform);

				// Both cells are cleared before the player is written into the shield's cell, so
				// the old cell does not keep a stale reference.
				int newX = newUnit.x;
				int newY = newUnit.y;

				GC.grid [newUnit.x, newUnit.y].unit = null;
				GC.grid [unit.x, unit.y].unit = null;

				GC.StartCoroutine (GC.CoMoveTo (unit, newX, newY));

				GC.grid [newX, newY].unit = unit;

				unit.x = newX;
				unit.y = newY;

				// The player stays busy until the 0.2-second pickup delay ends.
				StartCoroutine (CoPickupShield (unit));
			}

		} else {
			// A blocking unit is handed to the push logic with the steps left, so the push can
			// carry the remaining power.
			hasHit = true;
			if (unit.unitType == Unit.UnitType.enemyRam) {
				StartCoroutine (unit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idle, 99));
			}
			StartCoroutine (unit.pushUnit.CoPushUnit (dir, unit, newUnit, power, startingPower));
		}
		return hasHit;
	}

	/// <summary>
	/// Waits one step, then continues the mover unless it sits on lava while not flying. The
	/// swapped unit is checked for lava separately, because it also ends on a new tile.
	/// </summary>
	IEnumerator CoDelayedPassBy(Unit unit, Unit.MoveDir dir, int power, int startingPower, Unit unitToCheck){
		yield return new WaitForSeconds (0.2f);
		if (GC.grid [unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying) {
			GC.StartCoroutine (GC.CoKillUnit (unit, Unit.DeathType.lava));
		} else {
			StartCoroutine (unit.moveUnit.CoMove (dir, power, startingPower));
		}
		if (GC.grid [unitToCheck.x, unitToCheck.y].type == Tile.Type.lava && !unitToCheck.isFlying) {
			GC.StartCoroutine (GC.CoKillUnit (unitToCheck, Unit.DeathType.lava));
		}
	}

	/// <summary>
	/// Frees the unit after one step so it cannot act again mid-pickup.
	/// </summary>
	IEnumerator CoPickupShield(Unit unitToDeactivate){
		yield return new WaitForSeconds (0.2f);
		unitToDeactivate.isBusy = false;
	}

	/// <summary>
	/// Resolves a move into an empty tile. Floor and flying-over-lava let the move continue by
	/// returning false; walls, spikes, runes and lava deaths stop it.
	/// </summary>
	bool CheckNextTileForType(int x, int y, Unit.MoveDir dir, int power){
		Tile tile = GC.grid [x, y];
		bool hasHit = false;

		switch (tile.type) {

		case Tile.Type.floor:

			// The old cell must be cleared while unit.x and unit.y still hold the old position, so
			// the coordinates are updated last.
			GC.StartCoroutine (GC.CoMoveTo(unit, x,y));
			GC.grid [unit.x, unit.y].unit = null;
			GC.grid [x, y].unit = unit;

			unit.x = x;
			unit.y = y;

			if (tile.hasRune && !unit.isFlying) {
				if (ObscuredPrefs.GetString ("gameMode") == "tutorial") {
					// At tutorial step 26, runes are ignored and the unit keeps sliding.
					if (GC.tutorialController.tutorialStep == 26) {
					} else {
						// The rune consumes one step, never going below 0. Example: 3 steps left
						// become 2 before the rune redirect.
						if (power > 0) {
							power--;
						}
						hasHit = true;
						StartCoroutine (CoMoveUnitByRune (tile, dir, power));
						StartCoroutine (tile.GetComponent<RuneTile> ().CoSwitch ());
					}
				} else {
					if (power > 0) {
						power--;
					}
					hasHit = true;
					StartCoroutine (CoMoveUnitByRune (tile, dir, power));
					StartCoroutine (tile.GetComponent<RuneTile> ().CoSwitch ());
				}

			} else {
				hasHit = false;
			}
			break;

		case Tile.Type.wall:

			// The spike that counts is on the wall face the unit meets, so moving up checks the
			// bottom spikes.
			bool hasSpikes = false;
			if (tile.isSpikeWall) {
				SpikeWall wall = tile.GetComponent<SpikeWall> ();
				switch (dir) {
				case Unit.MoveDir.up:
					if (wall.hasSpikesBottom) {
						hasSpikes = true;
					} 
					break;
				case Unit.MoveDir.down:
					if (wall.hasSpikesTop) {
						hasSpikes = true;
					} 
					break;
				case Unit.MoveDir.left:
					if (wall.hasSpikesRight) {
						hasSpikes = true;
					} 
					break;
				case Unit.MoveDir.right:
					if (wall.hasSpikesLeft) {
						hasSpikes = true;
					} 
					break;
				}
			}
			if (hasSpikes) {
				if (unit.unitType == Unit.UnitType.bomb) {
					hasHit = true;
					StartCoroutine (unit.GetComponent<Bomb> ().CoExplode ());
				} else {
					hasHit = true;
					StartCoroutine (GC.CoKillUnit (unit, Unit.DeathType.spike));
				}
			} else {
				// A plain wall stuns the unit unless it is a shield or already stunned, and the
				// unit stays on its current tile.
				if (unit.unitType != Unit.UnitType.shield && !unit.isStunned) {
					StartCoroutine (unit.stunUnit.CoToggleStun (unit, true));
				} 
				// The unit has not moved, so the lava check applies to the tile it already stands
				// on.
				if (GC.grid [unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying) {
					hasHit = true;
					StartCoroutine (GC.CoKillUnit (unit, Unit.DeathType.lava));
				} else {
					unit.isBusy = false;
					hasHit = true;
				}
			}
			break;
		// The unit always enters the lava tile; only non-flying units die there.
		case Tile.Type.lava:
			
			GC.StartCoroutine (GC.CoMoveTo (unit, x, y));
			GC.grid [unit.x, unit.y].unit = null;
			GC.grid [x, y].unit = unit;
			
			unit.x = x;
			unit.y = y;

			if (!unit.isFlying) {
				hasHit = true;
				StartCoroutine (GC.CoKillUnit (unit, Unit.DeathType.lava));
			} else {
				hasHit = false;
			}
			break;
		}
		// Tile types without a case return false without moving the unit, so the next step retries
		// the same tile.
		return hasHit;
	}

	/// <summary>
	/// Handles the grid edge like a plain wall: stun, lava check on the current tile, and always a
	/// stop.
	/// </summary>
	bool CheckUnitForStun(int x, int y, Unit.MoveDir dir, int power){

		bool hasHit = true;
		if (unit.unitType != Unit.UnitType.shield && !unit.isStunned) {
			StartCoroutine (unit.stunUnit.CoToggleStun (unit, true));
		} 
		if (GC.grid [unit.x, unit.y].type == Tile.Type.lava && !unit.isFlying) {
			hasHit = true;
			StartCoroutine (GC.CoKillUnit (unit, Unit.DeathType.lava));
		} else {
			unit.isBusy = false;
			hasHit = true;
		}
		return hasHit;
	}

	/// <summary>
	/// After one step, restarts CoMove in the rune's direction. CoMove is called without sPower
	/// here, so the redirected move's power becomes its new starting power. The cast maps RuneDir
	/// to MoveDir by their numeric values.
	/// </summary>
	IEnumerator CoMoveUnitByRune(Tile tile, Unit.MoveDir dir, int power){
		yield return new WaitForSeconds (0.2f);
		switch (dir) {
		case Unit.MoveDir.up:

			if (tile.runeDir == Tile.RuneDir.up) {
				// A rune that points the way the unit was already moving doubles the remaining
				// steps: 2 steps left become a 4-step move up, while any other rune direction
				// keeps 2.
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power * 2));
			} else {
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power));
			}

			break;
		case Unit.MoveDir.down:
			
			if (tile.runeDir == Tile.RuneDir.down) {
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power * 2));
			}else {
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power));
			}
			break;
		case Unit.MoveDir.left:

			if (tile.runeDir == Tile.RuneDir.left) {
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power * 2));
			}else {
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power));
			}
			break;
		case Unit.MoveDir.right:
			
			if (tile.runeDir == Tile.RuneDir.right) {
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power * 2));
			}else {
				StartCoroutine (CoMove ((Unit.MoveDir)tile.runeDir, power));
			}
			break;
		}

	}

	/// <summary>
	/// Applies the same cell update as the floor case: clear the old cell, fill the new one, then
	/// update the coordinates.
	/// </summary>
	void MoveUnitToTile(int x, int y){

		GC.StartCoroutine (GC.CoMoveTo(unit, x,y));
		GC.grid [unit.x, unit.y].unit = null;
		GC.grid [x, y].unit = unit;

		unit.x = x;
		unit.y = y;
	}
}

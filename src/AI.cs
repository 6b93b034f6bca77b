/*
 * Runs one enemy unit's turn on the tile grid that GameController holds: it picks a tile to step
 * to, checks whether an attack is possible and starts that attack. Move marks the unit busy and
 * starts CoMoveTo. CoMoveTo chooses a step in one of three ways: a path search toward the player
 * when the player is within hearing range, a random free neighbour when the player is farther
 * away, or, for bomb users that cannot throw, the neighbour farthest from their thrown bomb. It
 * then updates the grid and the unit's coordinates at once and clears isBusy after a short wait.
 * CheckIfUnitCanAttack and Attack hand off to a behaviour component chosen by unit type; a mimic
 * instead uses nextAbilityType, which UpdateMimicAbilityType changes every third call.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AI : MonoBehaviour
{
	/// <summary>
	/// Set in Awake from the same GameObject; supplies position, type, flags and ability list to
	/// every method here.
	/// </summary>
	public Unit unit;

	/// <summary>
	/// Holds the grid, its width and height, and the player reference used by every movement
	/// method.
	/// </summary>
	GameController gc;

	/// <summary>
	/// Ability a mimic will use next; it selects the inner branch in both CheckIfUnitCanAttack and
	/// Attack.
	/// </summary>
	public Unit.AbilityType nextAbilityType;

    /// <summary>
    /// Number of UpdateMimicAbilityType calls since the last ability switch; it is reset to 0 when
    /// it reaches 3.
    /// </summary>
    int abilityCounter;

    private void Awake()
	{
		unit = GetComponent<Unit>();
		gc = GameController.Instance.GetComponent<GameController>();

    }

	void OnDespawned()
	{
		// Removes only this AI component; the GameObject itself is not destroyed here.
		Destroy(gameObject.GetComponent<AI>());
    }

	/// <summary>
	/// Returns the signed difference, not an absolute distance: Distance(2, 5) gives -3.
	/// </summary>
	float Distance(float start, float end)
	{
		float tempTotal = start - end;
		return tempTotal;
	}

    /// <summary>
    /// Rebuilds a walkability grid on every call. A tile is open if it is floor, or lava for a
    /// flying unit, and it is either empty or holds the player, so the target's own tile stays
    /// reachable.
    /// </summary>
    public Location GetPathToUnit(Unit target)
	{
		MyPathNode[,] tempArray = new MyPathNode[gc.gridWidth, gc.gridHeight];
		for (int y = 0; y < gc.gridHeight; y++)
		{
			for (int x = 0; x < gc.gridWidth; x++)
			{
				bool isWall = true;
				// Because && binds tighter than ||, this reads as floor || (lava && isFlying). The
				// same rule appears in every neighbour check below.
				if (gc.grid[x, y].type == Tile.Type.floor || (gc.grid[x, y].type == Tile.Type.lava) && unit.isFlying)
				{
                    if (gc.grid[x, y].unit == null || gc.grid[x, y].unit != null && gc.grid[x, y].unit == gc.player) {
						isWall = false;
					}
				}

				tempArray[x, y] = new MyPathNode() { IsWall = isWall, X = x, Y = y };
			}
		}

		MySolver<MyPathNode, object> solver = new MySolver<MyPathNode, object>(tempArray);
		// Start and goal are passed as grid coordinates packed into Vector2; the null argument is
		// the solver's user context.
		LinkedList<MyPathNode> path = solver.Search(new Vector2(unit.x, unit.y), new Vector2(target.x, target.y), null);

		if (path != null)
		{
			List<MyPathNode> steps = new List<MyPathNode>();
			foreach (MyPathNode step in path)
			{			
				steps.Add(step);
			}
			// Index 0 is taken as the unit's own tile, so index 1 is the first step along the
			// path.
			Location nextTile = new Location() { x = steps[1].X, y = steps[1].Y };
            // Occupied tiles other than the player's were walls, so an occupied next tile means
            // the player is adjacent; stepping onto it is avoided by taking a random free
            // neighbour instead.
            if (gc.grid[nextTile.x, nextTile.y].unit != null)
            {
                return GetRandomDirection();
            } else {
                return nextTile;
            }
				
		} else
		{
			// With no path found, falls back to a greedy one-step move toward the target.
			return GetNextTileToMoveTo(target);
		}	
	}

    /// <summary>
    /// Mimics whose list includes shield never switch. Otherwise, with the counter at 2, the next
    /// call makes it 3, resets it to 0 and toggles between abilityTypes[0] and [1]. A value
    /// matching neither becomes [0]. The list needs at least two entries.
    /// </summary>
    public void UpdateMimicAbilityType() {
        if (!unit.abilityTypes.Contains(Unit.AbilityType.shield)) {
            abilityCounter++;
            if (abilityCounter >= 3) {
                abilityCounter = 0;

                if (nextAbilityType == unit.abilityTypes[0]) {
                    nextAbilityType = unit.abilityTypes[1];
                } else {
                    nextAbilityType = unit.abilityTypes[0];
                }

                GetComponent<AnimationController>().UpdateMimicAbility(nextAbilityType);
            }
        }
    }

    /// <summary>
    /// Collects the in-bounds orthogonal neighbours in the order right, left, down, up, keeping
    /// those that are walkable and empty. It then picks one uniformly; the integer Random.Range
    /// excludes its upper bound. If none qualify, the unit's current tile is returned, so the unit
    /// stays where it is.
    /// </summary>
    public Location GetRandomDirection() {
        Location nextTile = new Location();
        List<Tile> neighbours = new List<Tile>();

        if (unit.x + 1 < gc.gridWidth) {
            if (gc.grid[unit.x + 1, unit.y].type == Tile.Type.floor || (gc.grid[unit.x + 1, unit.y].type == Tile.Type.lava) && unit.isFlying) {
                if (gc.grid[unit.x + 1, unit.y].unit == null) {
                    neighbours.Add(gc.grid[unit.x + 1, unit.y]);
                }
            }
        }

        if (unit.x - 1 >= 0) {
            if (gc.grid[unit.x - 1, unit.y].type == Tile.Type.floor || (gc.grid[unit.x - 1, unit.y].type == Tile.Type.lava) && unit.isFlying) {
                if (gc.grid[unit.x - 1, unit.y].unit == null) {
                    neighbours.Add(gc.grid[unit.x - 1, unit.y]);
                }
            }
        }

        if (unit.y - 1 >= 0) {
            if (gc.grid[unit.x, unit.y - 1].type == Tile.Type.floor || (gc.grid[unit.x, unit.y - 1].type == Tile.Type.lava) && unit.isFlying) {
                if (gc.grid[unit.x, unit.y - 1].unit == null) {
                    neighbours.Add(gc.grid[unit.x, unit.y - 1]);
                }
            }
        }

        if (unit.y + 1 < gc.gridHeight) {
            if (gc.grid[unit.x, unit.y + 1].type == Tile.Type.floor || (gc.grid[unit.x, unit.y + 1].type == Tile.Type.lava) && unit.isFlying) {
                if (gc.grid[unit.x, unit.y + 1].unit == null) {
                    neighbours.Add(gc.grid[unit.x, unit.y + 1]);
                }
            }
        }

        if (neighbours.Count > 0) {
            Tile randomTile = neighbours[Random.Range(0, neighbours.Count)];
            nextTile.x = randomTile.x;
            nextTile.y = randomTile.y;
        } else {
            nextTile.x = unit.x;
            nextTile.y = unit.y;
        }

        return nextTile;
    }

    /// <summary>
    /// Uses the same neighbour collection as GetRandomDirection, then picks the tile whose
    /// local-space position is farthest from the target. If no neighbour is free, the current tile
    /// is returned.
    /// </summary>
    public Location MoveAwayFrom(Unit target)
    {
        Location nextTile = new Location();
		List<Tile> neighbours = new List<Tile>();

		if (unit.x + 1 < gc.gridWidth) {
			if (gc.grid[unit.x + 1, unit.y].type == Tile.Type.floor || (gc.grid[unit.x + 1, unit.y].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x + 1, unit.y].unit == null) {
					neighbours.Add(gc.grid[unit.x + 1, unit.y]);
				}
			}
		}

		if (unit.x - 1 >= 0) {
			if (gc.grid[unit.x - 1, unit.y].type == Tile.Type.floor || (gc.grid[unit.x - 1, unit.y].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x - 1, unit.y].unit == null) {
					neighbours.Add(gc.grid[unit.x - 1, unit.y]);
				}
			}
		}

		if (unit.y - 1 >= 0) {
			if (gc.grid[unit.x, unit.y - 1].type == Tile.Type.floor || (gc.grid[unit.x, unit.y - 1].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x, unit.y - 1].unit == null) {
					neighbours.Add(gc.grid[unit.x, unit.y - 1]);
				}
			}
		}

		if (unit.y + 1 < gc.gridHeight) {
			if (gc.grid[unit.x, unit.y + 1].type == Tile.Type.floor || (gc.grid[unit.x, unit.y + 1].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x, unit.y + 1].unit == null) {
					neighbours.Add(gc.grid[unit.x, unit.y + 1]);
				}
			}
		}

		if (neighbours.Count > 0) {
			Tile closestTile = null;
			float distance = 0;

			foreach (Tile tile in neighbours) {
				// A distance of 0 marks that no tile has been chosen yet, so the first neighbour
				// seeds the comparison.
				if (distance == 0) {
					distance = Vector3.Distance(tile.transform.localPosition, target.transform.localPosition);
					closestTile = tile;
				} else {
					// The strict > keeps the earlier tile on ties, so right wins over left, down
					// and up when distances are equal.
					if (Vector3.Distance(tile.transform.localPosition, target.transform.localPosition) > distance) {
						distance = Vector3.Distance(tile.transform.localPosition, target.transform.localPosition);
						closestTile = tile;
					}
				}
			}
			nextTile.x = closestTile.x;
			nextTile.y = closestTile.y;

		} else {
			nextTile.x = unit.x;
			nextTile.y = unit.y;
		}

		return nextTile;
    }

    /// <summary>
    /// Mirror of MoveAwayFrom using &lt; to pick the closest neighbour: with neighbours at
    /// distances 3, 1 and 2 in that order, the second one is chosen.
    /// </summary>
    public Location GetNextTileToMoveTo(Unit target)
	{
		Location nextTile = new Location();
		List<Tile> neighbours = new List<Tile>();

		if (unit.x + 1 < gc.gridWidth) {
			if (gc.grid[unit.x + 1, unit.y].type == Tile.Type.floor || (gc.grid[unit.x + 1, unit.y].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x + 1, unit.y].unit == null) {
					neighbours.Add(gc.grid[unit.x + 1, unit.y]);
				}
			}
		} 

		if (unit.x - 1 >= 0) {
			if (gc.grid[unit.x - 1, unit.y].type == Tile.Type.floor || (gc.grid[unit.x - 1, unit.y].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x - 1, unit.y].unit == null) {
					neighbours.Add(gc.grid[unit.x - 1, unit.y]);
				}
			}
		} 

		if (unit.y - 1 >= 0) {
			if (gc.grid[unit.x, unit.y - 1].type == Tile.Type.floor || (gc.grid[unit.x, unit.y - 1].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x, unit.y - 1].unit == null) {
					neighbours.Add(gc.grid[unit.x, unit.y - 1]);
				}
			}
		} 

		if (unit.y + 1 < gc.gridHeight) {
			if (gc.grid[unit.x, unit.y + 1].type == Tile.Type.floor || (gc.grid[unit.x, unit.y + 1].type == Tile.Type.lava) && unit.isFlying) {
				if (gc.grid[unit.x, unit.y + 1].unit == null) {
					neighbours.Add(gc.grid[unit.x, unit.y + 1]);
				}
			}
		}

		if (neighbours.Count > 0) {
			Tile closestTile = null;
			float distance = 0;

			foreach (Tile tile in neighbours) {
				if (distance == 0) {						
					distance = Vector3.Distance(tile.transform.localPosition, target.transform.localPosition);
					closestTile = tile;				
				} else {
					if (Vector3.Distance(tile.transform.localPosition, target.transform.localPosition) < distance) {
						distance = Vector3.Distance(tile.transform.localPosition, target.transform.localPosition);
						closestTile = tile;
					}
				}
			}
			nextTile.x = closestTile.x;
			nextTile.y = closestTile.y;

		} else {
			nextTile.x = unit.x;
			nextTile.y = unit.y;
		}

		return nextTile;
	}

	/// <summary>
	/// Returns false for unit types without a case here. It also returns false for a mimic whose
	/// nextAbilityType has no matching branch, for example shield.
	/// </summary>
	public bool CheckIfUnitCanAttack(bool canSetAbility = true) {
		bool result = false;

		switch (unit.unitType) {
			case Unit.UnitType.enemyMelee:
			case Unit.UnitType.enemyBlocker:
				// Melee and blocker units share the stab check.
				result = GetComponent<StabBehavior>().CheckIfCanStabPlayer();
				break;
			case Unit.UnitType.enemyArcher:
				result = GetComponent<ShootBehavior>().CheckIfCanShootPlayer();
				break;
			case Unit.UnitType.enemyBomb:
				result = GetComponent<ThrowBombBehavior>().CheckIfCanBombPlayer();
				break;
			case Unit.UnitType.enemyRam:
				result = GetComponent<RamBehavior>().CheckIfCanRamPlayer();
				break;
			case Unit.UnitType.enemyFlying:
				result = GetComponent<TeleportBehavior>().CheckIfCanTeleportPlayer();
				break;
			case Unit.UnitType.enemyHook:
				result = GetComponent<HookBehavior>().CheckIfCanHookPlayer();
				break;
			case Unit.UnitType.enemyMimic:
                switch (nextAbilityType) {
                    case Unit.AbilityType.meele:
                        result = GetComponent<StabBehavior>().CheckIfCanStabPlayer();
                        break;
                    case Unit.AbilityType.ranged:
                        result = GetComponent<ShootBehavior>().CheckIfCanShootPlayer();
                        break;
                    case Unit.AbilityType.bomb:
                        result = GetComponent<ThrowBombBehavior>().CheckIfCanBombPlayer();
                        break;
                    case Unit.AbilityType.push:
                        result = GetComponent<RamBehavior>().CheckIfCanRamPlayer();
                        break;
                    case Unit.AbilityType.hook:
                        result = GetComponent<HookBehavior>().CheckIfCanHookPlayer();
                        break;
					case Unit.AbilityType.teleport:
						result = GetComponent<TeleportBehavior>().CheckIfCanTeleportPlayer();
						break;
                    default:
                        break;
                }
				
				break;
			default:
				break;
		}

		return result;
	}

	/// <summary>
	/// isBusy is set before the behaviour runs and is not cleared in this method.
	/// </summary>
	public void Attack() {
		unit.isBusy = true;

		switch (unit.unitType) {
			case Unit.UnitType.enemyMelee:
			case Unit.UnitType.enemyBlocker:
				GetComponent<StabBehavior>().Attack();
				break;
			case Unit.UnitType.enemyArcher:
				GetComponent<ShootBehavior>().Attack();
				break;
			case Unit.UnitType.enemyBomb:
				GetComponent<ThrowBombBehavior>().Attack();
				break;
			case Unit.UnitType.enemyRam:
				GetComponent<RamBehavior>().Attack();
				break;
			case Unit.UnitType.enemyFlying:
				GetComponent<TeleportBehavior>().Attack();
				break;
			case Unit.UnitType.enemyHook:
				GetComponent<HookBehavior>().Attack();
				break;
			case Unit.UnitType.enemyMimic:
		        switch (nextAbilityType) {
	                case Unit.AbilityType.meele:
                        GetComponent<StabBehavior>().Attack();
                        break;
                    case Unit.AbilityType.ranged:
                        GetComponent<ShootBehavior>().Attack();
                        break;
                    case Unit.AbilityType.bomb:
                        GetComponent<ThrowBombBehavior>().Attack();
                        break;
                    case Unit.AbilityType.push:
                        GetComponent<RamBehavior>().Attack();
                        break;
                    case Unit.AbilityType.hook:
                        GetComponent<HookBehavior>().Attack();
                        break;
                    case Unit.AbilityType.teleport:
                        GetComponent<TeleportBehavior>().Attack();
                        break;
                    default:
                        break;
                }		
				break;
			default:
				break;
		}		
	}

	public IEnumerator CoMoveTo(Unit unitToMoveTo)
    {
        // Measured in local-position units between this unit and the player, not in grid steps.
        var hearingDistance = 650;
        var distanceToplayer = Vector2.Distance(new Vector2(transform.localPosition.x, transform.localPosition.y), new Vector2(GameController.Instance.player.transform.localPosition.x, GameController.Instance.player.transform.localPosition.y));
        Location moveTo = null;

        // Covers bomb units and mimics that carry a ThrowBombBehavior component. While
        // canThrowBomb is false, they step away from unit.bombThrown instead of chasing.
        if (unit.unitType == Unit.UnitType.enemyBomb || (unit.unitType == Unit.UnitType.enemyMimic && GetComponent<ThrowBombBehavior>())) {
            if (unit.canThrowBomb) {
                if (distanceToplayer <= hearingDistance) {
                    moveTo = GetPathToUnit(unitToMoveTo);
                } else {
                    moveTo = GetRandomDirection();
                }
            } else {
                moveTo = MoveAwayFrom(unit.bombThrown);
            }
        } else {
            if (distanceToplayer <= hearingDistance) {
                moveTo = GetPathToUnit(unitToMoveTo);
            } else {
                moveTo = GetRandomDirection();
            }
        }
        
		// The visual move runs as a coroutine on the GameController, while the grid bookkeeping
		// below happens right away. Units that decide after this one therefore see the new
		// occupancy.
		gc.StartCoroutine(gc.CoMoveTo(unit, moveTo.x, moveTo.y));

		// The old tile is cleared before the new one is set. When moveTo equals the current tile,
		// which happens when there is nowhere to go, the tile ends up occupied by the unit again.
		gc.grid[unit.x, unit.y].unit = null;
		gc.grid[moveTo.x, moveTo.y].unit = unit;
		unit.x = moveTo.x;
		unit.y = moveTo.y;

		// Only units that walk onto a rune tile trigger it; the switch coroutine runs on this
		// component.
		if (gc.grid[unit.x, unit.y].hasRune && !unit.isFlying)
		{
			StartCoroutine(gc.grid[unit.x, unit.y].GetComponent<RuneTile>().CoSwitch());
		}

		// Gives the move a fixed 0.21 seconds before the unit is marked free for its next action.
		yield return new WaitForSeconds(0.21f);
		unit.isBusy = false;
	}

	/// <summary>
	/// Sets isBusy before the coroutine starts, so callers see the unit busy at once. The target is
	/// always the player.
	/// </summary>
	public void Move()
    {
		unit.isBusy = true;
		StartCoroutine(CoMoveTo(gc.player));
    }
}

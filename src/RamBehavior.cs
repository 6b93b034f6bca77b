/*
 * Lets a ramming enemy spot the player along a straight line and charge toward them.
 * CheckIfCanRamPlayer and Attack scan the same four lines of up to 10 tiles; the first only
 * reports whether the player is in reach, and the second picks the direction. Attack repeats the
 * scan rather than reusing the earlier result. It then starts CoCheckWithHowMuchPowerUnitCanRam,
 * which counts free tiles that way, highlights them, plays the wind-up and passes the distance to
 * the unit's move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class RamBehavior : MonoBehaviour
{
    Unit unit;
    GameController gc;

    void Awake()
    {
        unit = GetComponent<Unit>();
        gc = GameController.Instance.GetComponent<GameController>();
    }

    /// <summary>
    /// Runs when the pooled object is despawned; the component removes itself from the object.
    /// </summary>
    void OnDespawned ()
    {
        Destroy (gameObject.GetComponent<RamBehavior> ());
    }

    /// <summary>
    /// Each line is scanned from distance 1 to 10 and stops at the grid edge, a wall, or lava
    /// unless the unit flies. Other units do not stop it, so the player counts as in reach even
    /// behind another unit. The loops never break; once hasFreePath is false the remaining steps do
    /// nothing. Example: a unit at (2,4) with the player at (6,4) and floor between returns true
    /// from the first loop.
    /// </summary>
    public bool CheckIfCanRamPlayer ()
    {
        bool playerIsInRange = false;
        bool hasFreePath = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x + i < gc.gridWidth && hasFreePath)
            {
                if (gc.grid[unit.x + i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x + i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x + i, unit.y].unit != null && gc.grid[unit.x + i, unit.y].unit == gc.player)
                    {
                        playerIsInRange = true;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }       

        // Reset for each direction so a blocked line does not hide the next one.
        hasFreePath = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0 && hasFreePath)
            {
                if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x - i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x - i, unit.y].unit != null && gc.grid[unit.x - i, unit.y].unit == gc.player)
                    {
                        playerIsInRange = true;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }

        hasFreePath = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0 && hasFreePath)
            {
                if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y - i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y - i].unit != null && gc.grid[unit.x, unit.y - i].unit == gc.player)
                    {
                        playerIsInRange = true;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }

        hasFreePath = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y + i < gc.gridHeight && hasFreePath)
            {
                if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y + i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y + i].unit != null && gc.grid[unit.x, unit.y + i].unit == gc.player)
                    {
                        playerIsInRange = true;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }

        return playerIsInRange;
    }

    /// <summary>
    /// Repeats the four scans but records where the player was seen. Lines are scanned right, left,
    /// up, then down, and a later match overwrites ramDir; if the player is on no line, ramDir
    /// stays down.
    /// </summary>
    public void Attack ()
    {
        bool hasFreePath = true;
        Unit.MoveDir ramDir = Unit.MoveDir.down;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x + i < gc.gridWidth && hasFreePath)
            {
                if (gc.grid[unit.x + i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x + i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x + i, unit.y].unit != null && gc.grid[unit.x + i, unit.y].unit == gc.player)
                    {
                        ramDir = Unit.MoveDir.right;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }

        hasFreePath = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0 && hasFreePath)
            {
                if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x - i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x - i, unit.y].unit != null && gc.grid[unit.x - i, unit.y].unit == gc.player)
                    {
                        ramDir = Unit.MoveDir.left;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }

        hasFreePath = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0 && hasFreePath)
            {
                if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y - i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y - i].unit != null && gc.grid[unit.x, unit.y - i].unit == gc.player)
                    {
                        ramDir = Unit.MoveDir.up;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }

        hasFreePath = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y + i < gc.gridHeight && hasFreePath)
            {
                if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y + i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y + i].unit != null && gc.grid[unit.x, unit.y + i].unit == gc.player)
                    {
                        ramDir = Unit.MoveDir.down;
                    }
                }
                else
                {
                    hasFreePath = false;
                }
            }
            else
            {
                hasFreePath = false;
            }
        }

        StartCoroutine(CoCheckWithHowMuchPowerUnitCanRam(ramDir));
    }

    /// <summary>
    /// Turns the unit to face a horizontal charge before counting reachable cells.
    /// </summary>
    IEnumerator CoCheckWithHowMuchPowerUnitCanRam (Unit.MoveDir ramDir)
    {
        if (ramDir == Unit.MoveDir.left || ramDir == Unit.MoveDir.right)
        {
            unit.Turn(ramDir.ToString());
        }

        bool canAddPower = true;

        int x = 0;
        int y = 0;
        int power = 1;

        // power starts at 1 and grows for each consecutive floor tile, or lava tile for a flying
        // unit, so the distance moved is power - 1. Occupants are not checked, and unlike the
        // scans there is no 10-tile cap. Example: ramming right from x = 3 with floor at 4 and 5
        // and a wall at 6 highlights two tiles and moves 2.
        while (canAddPower)
        {
            switch (ramDir)
            {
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
            // Bounds are checked before the grid is indexed; each free tile gets the push
            // highlight.
            if (unit.x + x * power < gc.gridWidth && unit.x + x * power >= 0 && unit.y + y * power < gc.gridHeight && unit.y + y * power >= 0 && (gc.grid[unit.x + x * power, unit.y + y * power].type == Tile.Type.floor || (gc.grid[unit.x + x * power, unit.y + y * power].type == Tile.Type.lava && unit.isFlying)))
            {
                gc.grid[unit.x + x * power, unit.y + y * power].ToggleSelectionSprite(true, true, Tile.SelectionType.push);
                power++;
            }
            else
            {
                // Once blocked, the highlights stay for 0.5 s. The unit is then marked busy and
                // plays its attack animation, which mimics skip.
                yield return new WaitForSeconds(0.5f);
                canAddPower = false;
                unit.isBusy = true;

                if (unit.unitType != Unit.UnitType.enemyMimic)
                {
                    StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
                }

                yield return new WaitForSeconds(0.2f);
                // The leap particle comes from the pool at the unit's tile, with a sorting order
                // 25 above the current highest layer so it draws over the other sprites.
                SortingLayerExposed leapP = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
                leapP.transform.parent = gc.tileAnchor.transform;
                leapP.transform.localPosition = gc.grid[unit.x, unit.y].transform.localPosition;
                leapP.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
                leapP.UpdateOrder(0);
                AudioController.Play("jumpImpact");

                yield return new WaitForSeconds(0.1f);
                // Clears every highlighted tile on the grid, not only those set here, before the
                // move begins.
                foreach (Tile tile in gc.grid)
                {
                    if (tile.isHighlighted)
                    {
                        tile.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
                    }
                }

                // The coroutine ends right after starting the move and does not wait for it to
                // finish.
                StartCoroutine(unit.moveUnit.CoMove(ramDir, power - 1, 99));
            }
        }
    }
}

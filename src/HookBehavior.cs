/*
 * Lets a hook-wielding unit find the player along its row or column and pull them in.
 * CheckIfCanHookPlayer and Attack scan the four straight lines from the unit, up to 10 tiles each.
 * A line ends at the grid edge, a wall, or any unit other than the player. Attack turns the scan
 * into a direction and starts CoHookTarget, which marks the tiles up to the player, waits, and
 * hands the direction and distance to the player's hookUnit.CoHook. With no player in line, Attack
 * falls back to the down direction.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class HookBehavior : MonoBehaviour
{
    Unit unit;
    GameController gc;

    void Awake()
    {
        unit = GetComponent<Unit>();
        gc = GameController.Instance.GetComponent<GameController>();
    }

    /// <summary>
    /// Removes this component when the object is despawned.
    /// </summary>
    void OnDespawned()
    {
        Destroy(gameObject.GetComponent<HookBehavior>());
    }


    /// <summary>
    /// Returns true when the player stands within 10 tiles in a straight line with no wall or other
    /// unit before them. Example: with the unit at (2,4), the player at (2,9) and empty floor
    /// between, the player is found at i = 5; at (2,15) it would take i = 11, which is out of
    /// range. The player's tile does not end a line, so scanning goes on past it without changing
    /// the result.
    /// </summary>
    public bool CheckIfCanHookPlayer()
    {
        bool canHook = false;

        bool shouldCheck = true;
     
        // x + i covers tiles to the right; the later loops cover left, y - i and y + i. An empty
        // tile lets the scan continue.
        for (int i = 1; i < 11; i++)
        {
            if(unit.x + i < gc.gridWidth && shouldCheck)
            {
                if(gc.grid[unit.x+i, unit.y].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x + i, unit.y].unit == null)
                    {

                    }
                    else if (gc.grid[unit.x + i, unit.y].unit == gc.player)
                    {
                        canHook = true;
                    }
                    else if (gc.grid[unit.x + i, unit.y].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }
        }

        shouldCheck = true;

        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0 && shouldCheck)
            {
                if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x - i, unit.y].unit == null)
                    {

                    }
                    else if (gc.grid[unit.x - i, unit.y].unit == gc.player)
                    {
                        canHook = true;
                    }
                    else if (gc.grid[unit.x - i, unit.y].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }
        }
        shouldCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0 && shouldCheck)
            {
                if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x, unit.y - i].unit == null)
                    {

                    }
                    else if (gc.grid[unit.x, unit.y - i].unit == gc.player)
                    {
                        canHook = true;
                    }
                    else if (gc.grid[unit.x, unit.y - i].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }
        }
        shouldCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y + i < gc.gridHeight && shouldCheck)
            {
                if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x, unit.y + i].unit == null)
                    {

                    }
                    else if (gc.grid[unit.x, unit.y + i].unit == gc.player)
                    {
                        canHook = true;
                    }

                    else if (gc.grid[unit.x, unit.y + i].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }
        }
        return canHook;
    }



    /// <summary>
    /// Uses the same four scans as CheckIfCanHookPlayer but records the player's direction. The
    /// scans run right, left, up (y - i) and down (y + i), and a later hit would overwrite hookDir.
    /// The player occupies one tile, so at most one line can see them. If none does, hookDir keeps
    /// down.
    /// </summary>
    public void Attack()
    {

        bool shouldCheck = true;
        Unit.MoveDir hookDir = Unit.MoveDir.down;

        for (int i = 1; i < 11; i++)
        {
            if (unit.x + i < gc.gridWidth && shouldCheck)
            {
                if (gc.grid[unit.x + i, unit.y].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x + i, unit.y].unit == null)
                    {
                        
                    }
                    else if (gc.grid[unit.x + i, unit.y].unit == gc.player)
                    {
                        hookDir = Unit.MoveDir.right;
                    }
                    else if (gc.grid[unit.x + i, unit.y].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }
        }
        shouldCheck = true;

        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0 && shouldCheck)
            {
                if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x - i, unit.y].unit == null)
                    {
                      
                    }
                    else if (gc.grid[unit.x - i, unit.y].unit == gc.player)
                    {
                        hookDir = Unit.MoveDir.left;
                    }
                    else if (gc.grid[unit.x - i, unit.y].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }
        }
        shouldCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0 && shouldCheck)
            {
                if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x, unit.y - i].unit == null)
                    {
                       
                    }
                    else if (gc.grid[unit.x, unit.y - i].unit == gc.player)
                    {
                        hookDir = Unit.MoveDir.up;
                    }
                    else if (gc.grid[unit.x, unit.y - i].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }
        }
        shouldCheck = true;
        for (int i = 1; i < 11; i++)
        {

            if (unit.y + i < gc.gridHeight && shouldCheck)
            {
                if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall)
                {
                    if (gc.grid[unit.x, unit.y + i].unit == null)
                    {

                    }
                    else if ( gc.grid[unit.x, unit.y + i].unit == gc.player)
                    {
                        hookDir = Unit.MoveDir.down;
                    }

                    else if (gc.grid[unit.x, unit.y + i].unit != null)
                    {
                        shouldCheck = false;
                    }
                }
                else
                {
                    shouldCheck = false;
                }
            }
            else
            {
                shouldCheck = false;
            }

        }


        StartCoroutine(CoHookTarget(hookDir));



    }

    /// <summary>
    /// Walks outwards from the unit one tile per step in hookDir, highlighting each tile as a hook
    /// target, until it reaches the player's tile. power ends as the distance to the player: with
    /// the unit at (3,5), the player at (3,2) and hookDir up, it marks (3,4) and (3,3), then finds
    /// the player at power 3. The whole path is marked in one frame; the only wait is the 0.5 s
    /// before clearing the highlights.
    /// </summary>
    private IEnumerator CoHookTarget(Unit.MoveDir hookDir)
    {
        // Only horizontal pulls change the unit's facing; Turn receives the direction's name.
        if (hookDir == Unit.MoveDir.left || hookDir == Unit.MoveDir.right)
        {
            unit.Turn(hookDir.ToString());
        }

        bool canAddPower = true;
        int x = 0;
        int y = 0;

        int power = 1;

        while (canAddPower)
        {
            // Only one of x and y is set; the other stays 0, so each step moves along one axis.
            switch (hookDir)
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

            if (unit.x + x * power < gc.gridWidth && unit.x + x * power >= 0 &&
                unit.y + y * power < gc.gridHeight && unit.y + y * power >= 0 && gc.grid[unit.x + x * power, unit.y + y * power].unit != gc.player)
            {
                gc.grid[unit.x + x * power, unit.y + y * power].ToggleSelectionSprite(true, true, Tile.SelectionType.hook);

                power++;
            }
            else
            {
                gc.grid[unit.x + x * power, unit.y + y * power].ToggleSelectionSprite(true, true, Tile.SelectionType.hook);
                yield return new WaitForSeconds(0.5f);

                // Clears every highlighted tile on the grid, not only the ones this hook marked.
                foreach (Tile t in gc.grid)
                {
                    if (t.isHighlighted)
                    {
                        t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
                    }
                }


                canAddPower = false;

                // Marks the hooking unit busy before the player's CoHook starts, which receives
                // the direction, the distance and this unit.
                unit.isBusy = true;

                StartCoroutine(gc.player.hookUnit.CoHook(hookDir, power, unit));
            }
        }

    }

}

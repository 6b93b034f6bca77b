/*
 * Makes a bomb unit count down once per UpdateTimer call and, on reaching zero, blast its own tile
 * and its four orthogonal neighbours. The blast harms units there, sets off adjacent bombs and
 * finally kills the bomb itself through the GameController.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class Bomb : MonoBehaviour
{
    public Unit unit;

    private GameController gc;
    public Unit thrownByUnit;
    /// <summary>
    /// Turns left before exploding; with the default of 2, the first UpdateTimer shows the lit
    /// sprite and the second explodes.
    /// </summary>
    public int bombTimer = 2;
    /// <summary>
    /// Units other than bombs or the player killed by this blast; 2 or more report the doubleBomb
    /// achievement.
    /// </summary>
    private int bombedUnitAmount;

    void Awake()
    {
        gc = GameController.Instance.GetComponent<GameController>();
    }

    void OnDespawned()
    {
        Destroy(gameObject.GetComponent<Bomb>());
    }

    public void UpdateTimer()
    {
        // The bomb unit never acts on its own; it is busy during each tick, and after the
        // explosion starts it stays busy.
        unit.canAct = false;
        unit.isBusy = true;

        bombTimer--;

        if (bombTimer == 1)
        {
            unit.sprite.SetSprite("bomb1");
            unit.isBusy = false;
            AudioController.Play("fuse");          
        }
        else if (bombTimer <= 0)
        {
            StartCoroutine(CoExplode());
        }
    }

    public IEnumerator CoExplode()
    {
        gc.Shake( 12f, 0.5f);
        AudioController.Play("bomb");

        bombedUnitAmount = 0;

        // Clearing the bomb's own tile before blasting neighbours means a bomb set off by this one
        // finds this tile empty and does not trigger it again.
        gc.grid[unit.x, unit.y].unit = null;
        if (gc.grid[unit.x, unit.y].type == Tile.Type.floor && gc.grid[unit.x,unit.y] != gc.levelController.exit)
        {
            gc.grid[unit.x, unit.y].Crack();
        }

        int xOffset = 0;
        int yOffset = 0;

        // Offsets in order: y-1, x+1, y+1, x-1; neighbours outside the grid are skipped.
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    xOffset = 0;
                    yOffset = -1;
                    break;
                case 1:
                    xOffset = 1;
                    yOffset = 0;
                    break;
                case 2:
                    xOffset = 0;
                    yOffset = 1;
                    break;
                case 3:
                    xOffset = -1;
                    yOffset = 0;
                    break;
            }
            if (unit.y + yOffset >= 0 && unit.y + yOffset < gc.gridHeight && unit.x + xOffset >= 0 && unit.x + xOffset < gc.gridWidth)
            {
                while (!BombTile(gc.grid[unit.x + xOffset, unit.y + yOffset]))
                {
                    yield return null;
                }
            }

        }

        // Lets the thrower throw another bomb.
        thrownByUnit.canThrowBomb = true;
        if(bombedUnitAmount >= 2)
        {
            HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.doubleBomb);
        }

        StartCoroutine(gc.CoKillUnit(unit, Unit.DeathType.bomb));

        yield return null;
    }

    private bool BombTile(Tile tile)
    {
        if (tile.type != Tile.Type.wall)
        {
            // Walls get no particle; the particle's sorting order is placed 25 above the current
            // highest layer so it draws over what is already there.
            SortingLayerExposed pgd = PoolManager.Pools["Pool"].Spawn("bombParticle").GetComponent<SortingLayerExposed>();
            pgd.transform.parent = tile.transform;
            pgd.transform.localPosition = Vector3.zero;

            pgd.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
            pgd.UpdateOrder(0);
        }

        Unit tileUnit = tile.unit;

        if (tileUnit != null)
        {
            if (tileUnit != gc.player)
            {         
                // A neighbouring bomb explodes at once as a chain reaction and is not counted in
                // bombedUnitAmount.
                if (tileUnit.unitType == Unit.UnitType.bomb)
                {
                    StartCoroutine(tileUnit.GetComponent<Bomb>().CoExplode());  
                    return true;
                }
                else
                {
                    bombedUnitAmount++;
                    StartCoroutine(gc.CoKillUnit(tileUnit, Unit.DeathType.bomb));
                    return true;
                }
            }
            else
            {
                // The player is not killed but loses 1 health, with this bomb unit passed as the
                // source.
                tileUnit.GetComponent<Player>().RemoveHealth(1, unit);
                return true;
            }
        }

        return true;
    }
}

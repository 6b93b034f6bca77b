/*
 * Resolves one push on the grid: a unit pushes the unit in front of it, with extra handling for
 * shield strikes, bombs pushed into spikes, lava deaths and a dashing unit picking up a shield.
 * CoPushUnit sets waitingFoResponse on the pusher and starts CoCheckIfUnitIsPushable on the
 * target. That check walks the line cell by cell, starting the same check on each next occupant.
 * It writes its answer back onto the original asker through canBePushed, waitingFoResponse and the
 * asker's lastUnitInPushChain. CoPushUnit then either moves the pusher into the target's cell
 * while the target slides, or handles the blocked outcome with stuns. Wherever the pusher's isBusy
 * is cleared, that happens only after the target's isBusy has dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class PushUnit : MonoBehaviour {

    GameController GC;
    /// <summary>
    /// The unit that could not move in the last blocked chain check. CoCheckIfUnitIsPushable writes
    /// it on the asker's component, and CoPushUnit reads it from this component to choose which
    /// unit is stunned.
    /// </summary>
    public Unit lastUnitInPushChain;
    Unit unit;

	/// <summary>
	/// Runs when the pooled object is despawned; the component removes itself from the object.
	/// </summary>
	void OnDespawned ()
	{
		Destroy (gameObject.GetComponent<PushUnit> ());
	}

    /// <summary>
    /// Caches the controller and this object's Unit; unit is passed on as the pushing unit in chain
    /// checks.
    /// </summary>
    void Awake()
    {
        GC = GameController.Instance.GetComponent<GameController>();
        unit = GetComponent<Unit>();
    }

    /// <summary>
    /// pushPower is the distance handed to the target's move. startingPower is only compared with
    /// pushPower, to decide whether a blocked push stuns anything.
    /// </summary>
    public IEnumerator CoPushUnit (Unit.MoveDir dir, Unit pushingUnit, Unit unitToPush, int pushPower, int startingPower)
    {
        // A striking shield stuns the target and feeds the chain meter before pushability is
        // checked, so this happens whether or not the target moves.
        if (pushingUnit.unitType == Unit.UnitType.shield)
        {
            AudioController.Play("shieldImpact");
            if (!unitToPush.isStunned)
            {
                unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
            }
            GC.AddChainMeter(false, unitToPush.transform.position);
        }

        // A shield pusher is not a player, so it falls to the else branch and plays pushImpact
        // after the shieldImpact above.
        if (pushingUnit.unitType == Unit.UnitType.player && pushingUnit.hasShield)
        {
            AudioController.Play("shieldImpact");
            GC.player.StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 21));
        }
        else
        {
            AudioController.Play("pushImpact");
        }
        GC.Shake(10f, 0.2f);

        // Clear the answer flags before asking. The check receives pushingUnit as unitWhoAsked,
        // and every link of a longer chain reports to it.
        pushingUnit.waitingFoResponse = true;
        pushingUnit.canBePushed = false;
        unitToPush.StartCoroutine(unitToPush.pushUnit.CoCheckIfUnitIsPushable(dir, unitToPush, unit, pushingUnit));
        // StartCoroutine runs the check up to its first yield at once, and each path in the check
        // sets waitingFoResponse before its only yield, so this loop is a guard rather than a real
        // wait.
        while (pushingUnit.waitingFoResponse)
        {
            yield return 0;
        }

        // A dashing pusher never moves the target; it goes to the else branch, where a shield in
        // front is picked up.
        if (pushingUnit.canBePushed && !pushingUnit.isDashing)
        {
            if (pushingUnit.unitType == Unit.UnitType.player)
            {
                GC.AddChainMeter(false, unitToPush.transform.position);
            }

            GC.StartCoroutine(GC.CoShake(8f, 0.2f));

            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                // Guarded because the shield block at the top may already have stunned the target.
                if (!unitToPush.isStunned)
                {
                    unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
                }
            }

            // Records whether the tile just beyond the target is a spike wall with spikes facing
            // the target. Grid y grows downward, so pushing up looks at y - 1 and its bottom
            // spikes. Each case checks bounds before indexing.
            bool nextTileIsSpikeWall = false;
            switch (dir)
            {
                case Unit.MoveDir.up:
                    if (unitToPush.y - 1 >= 0 && GC.grid[unitToPush.x, unitToPush.y - 1].isSpikeWall && GC.grid[unitToPush.x, unitToPush.y - 1].GetComponent<SpikeWall>().hasSpikesBottom)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
                case Unit.MoveDir.down:
                    if (unitToPush.y + 1 < GC.gridHeight && GC.grid[unitToPush.x, unitToPush.y + 1].isSpikeWall && GC.grid[unitToPush.x, unitToPush.y + 1].GetComponent<SpikeWall>().hasSpikesTop)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
                case Unit.MoveDir.left:
                    if (unitToPush.x - 1 >= 0 && GC.grid[unitToPush.x - 1, unitToPush.y].isSpikeWall && GC.grid[unitToPush.x - 1, unitToPush.y].GetComponent<SpikeWall>().hasSpikesRight)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
                case Unit.MoveDir.right:
                    if (unitToPush.x + 1 < GC.gridWidth && GC.grid[unitToPush.x + 1, unitToPush.y].isSpikeWall && GC.grid[unitToPush.x + 1, unitToPush.y].GetComponent<SpikeWall>().hasSpikesLeft)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
            }
            // Captured before the target starts moving, so the pusher lands in the cell the target
            // held when the push began.
            int newXForPushingUnit = unitToPush.x;
            int newYForPushingUnit = unitToPush.y;
            GC.StartCoroutine(GC.CoMoveTo(pushingUnit, newXForPushingUnit, newYForPushingUnit));

            // The waits below poll this flag to follow the target's move.
            unitToPush.isBusy = true;

            // A shield pusher calls Move directly; other pushers start CoMove as a coroutine on
            // the target.
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                unitToPush.moveUnit.Move(dir, pushPower, 99);
            }
            else
            {
                unitToPush.StartCoroutine(unitToPush.moveUnit.CoMove(dir, pushPower, 99));
            }

            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                pushingUnit.isFlying = false;
                pushingUnit.sprite.SetSprite("shield");
            }

            bool canContinue = true;

            // A bomb pushed into facing spikes may take the pusher with it. Wait for the target to
            // settle, then skip every grid update if the pusher's transform is no longer spawned
            // in the pool.
            if (unitToPush.unitType == Unit.UnitType.bomb && nextTileIsSpikeWall)
            {
                while (unitToPush.isBusy)
                {
                    yield return 0;
                }

                if (!PoolManager.Pools["Pool"].IsSpawned(pushingUnit.transform))
                {
                    canContinue = false;
                }
            }

            if (canContinue)
            {
                // Move the pusher's grid entry by hand: clear its old cell, then claim the
                // target's former cell.
                GC.grid[pushingUnit.x, pushingUnit.y].unit = null;
                GC.grid[newXForPushingUnit, newYForPushingUnit].unit = pushingUnit;
                pushingUnit.x = newXForPushingUnit;
                pushingUnit.y = newYForPushingUnit;

                // Landing on lava kills a non-flying pusher; that path leaves its isBusy set.
                if (GC.grid[pushingUnit.x, pushingUnit.y].type == Tile.Type.lava && !GC.grid[pushingUnit.x, pushingUnit.y].unit.isFlying)
                {
                    GC.StartCoroutine(GC.CoKillUnit(pushingUnit, Unit.DeathType.lava));
                }
                else
                {
                    while (unitToPush.isBusy)
                    {
                        yield return 0;
                    }

                    pushingUnit.isBusy = false;
                }
            }
        }
        else
        {
            // Reached when the chain is blocked or the pusher is dashing.
            bool shieldPickup = false;
            // A dashing unit that runs into a shield moves onto the shield's cell, takes its grid
            // slot, gains hasShield and ends the dash. The shield leaves GC.units and returns to
            // the pool, and the action, player animation and buttons reset to idle through
            // GC.player rather than pushingUnit.
            if (unitToPush.unitType == Unit.UnitType.shield && pushingUnit.isDashing)
            {
                AudioController.Play("shieldPickup");
                GC.StartCoroutine(GC.CoMoveTo(pushingUnit, unitToPush.x, unitToPush.y));
                // Lets the move animation run for 0.2 s before the grid changes.
                yield return new WaitForSeconds(0.2f);
                GC.grid[pushingUnit.x, pushingUnit.y].unit = null;
                GC.grid[unitToPush.x, unitToPush.y].unit = pushingUnit;
                pushingUnit.x = unitToPush.x;
                pushingUnit.y = unitToPush.y;

                shieldPickup = true;
                pushingUnit.hasShield = true;
                pushingUnit.isDashing = false;
                GC.units.Remove(unitToPush);
                PoolManager.Pools["Pool"].Despawn(unitToPush.transform, PoolManager.Pools["Pool"].transform);

                GC.activeAction = GameController.ActiveAction.idle;
                GC.player.StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
                GC.uiController.ToggleDashButton(false);
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
            }
            // A stopped shield stops flying, shows its resting sprite and stuns whatever it hit.
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                pushingUnit.isFlying = false;
                pushingUnit.sprite.SetSprite("shield");
                if (!unitToPush.isStunned)
                {
                    unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
                }
            }
            else if (!shieldPickup && !unitToPush.isStunned && pushPower != startingPower)
            {
                // Reached only when nothing was picked up, the target is not stunned and pushPower
                // differs from startingPower. A blocking target stuns the pusher. Otherwise the
                // stun lands on lastUnitInPushChain, except that a player without a shield stuns
                // nothing.
                if (unitToPush.canBlock && !unitToPush.isStunned)
                {
                    pushingUnit.StartCoroutine(pushingUnit.stunUnit.CoToggleStun(pushingUnit, true));
                }
                else
                {
                    if (pushingUnit.unitType == Unit.UnitType.player)
                    {
                        if (pushingUnit.hasShield)
                        {
                            lastUnitInPushChain.StartCoroutine(lastUnitInPushChain.stunUnit.CoToggleStun(lastUnitInPushChain, true));
                        }
                    }
                    else
                    {
                        lastUnitInPushChain.StartCoroutine(lastUnitInPushChain.stunUnit.CoToggleStun(lastUnitInPushChain, true));
                    }
                }
            }

            // Lava is checked at the target's cell first, then at the pusher's; only the first
            // match applies. If the target dies, the pusher is freed once the target stops being
            // busy; if the pusher dies, its isBusy stays set.
            if (GC.grid[unitToPush.x, unitToPush.y].type == Tile.Type.lava && !GC.grid[unitToPush.x, unitToPush.y].unit.isFlying)
            {
                GC.StartCoroutine(GC.CoKillUnit(unitToPush, Unit.DeathType.lava));

                while (unitToPush.isBusy)
                {
                    yield return 0;
                }

                pushingUnit.isBusy = false;
            }
            else if (GC.grid[pushingUnit.x, pushingUnit.y].type == Tile.Type.lava && !GC.grid[pushingUnit.x, pushingUnit.y].unit.isFlying)
            {
                GC.StartCoroutine(GC.CoKillUnit(pushingUnit, Unit.DeathType.lava));
            }
            else
            {
                while (unitToPush.isBusy)
                {
                    yield return 0;
                }

                pushingUnit.isBusy = false;
            }
        }
    }

    /// <summary>
    /// Decides whether unitWhoShouldBePushed can move one cell in pushDir and reports to
    /// unitWhoAsked, the unit that began the push. An occupied next cell passes the question to
    /// that occupant's own check. For example, pushing right on A at (3,5) with B at (4,5) and a
    /// plain wall at (5,5): A's check starts B's, and B sets the asker's lastUnitInPushChain to B
    /// and canBePushed to false.
    /// </summary>
    public IEnumerator CoCheckIfUnitIsPushable (Unit.MoveDir pushDir, Unit unitWhoShouldBePushed, Unit pushingUnit, Unit unitWhoAsked)
    {
        int xToCheck = 0;
        int yToCheck = 0;
        bool canBePushed = true;
        // Past the grid edge, the unit is pinned, so it becomes the last unit in the chain and the
        // asker is told no at once. xToCheck and yToCheck stay 0 and are not read on that path.
        switch (pushDir)
        {
            case Unit.MoveDir.up:
                if (unitWhoShouldBePushed.y - 1 >= 0)
                {
                    xToCheck = unitWhoShouldBePushed.x;
                    yToCheck = unitWhoShouldBePushed.y - 1;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }
                break;
            case Unit.MoveDir.down:
                if (unitWhoShouldBePushed.y + 1 < GC.gridHeight)
                {
                    xToCheck = unitWhoShouldBePushed.x;
                    yToCheck = unitWhoShouldBePushed.y + 1;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }
                break;
            case Unit.MoveDir.left:
                if (unitWhoShouldBePushed.x - 1 >= 0)
                {
                    xToCheck = unitWhoShouldBePushed.x - 1;
                    yToCheck = unitWhoShouldBePushed.y;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }
                break;
            case Unit.MoveDir.right:
                if (unitWhoShouldBePushed.x + 1 < GC.gridWidth)
                {
                    xToCheck = unitWhoShouldBePushed.x + 1;
                    yToCheck = unitWhoShouldBePushed.y;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }
                break;
        }

        // A blocking unit that is not stunned refuses the push even with room behind it; this can
        // repeat an edge answer with the same values.
        if (unitWhoShouldBePushed.canBlock && !unitWhoShouldBePushed.isStunned)
        {
            canBePushed = false;
            unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
            unitWhoAsked.canBePushed = false;
            unitWhoAsked.waitingFoResponse = false;
        }
	
        if (canBePushed)
        {
            // If the unit running this check is a shield and the player is next, the push is
            // allowed and the chain ends there. Any other occupant runs its own check with the
            // same asker, so only the final link answers.
            if (GC.grid[xToCheck, yToCheck].unit != null)
            {
                if (unit.unitType == Unit.UnitType.shield && GC.grid[xToCheck, yToCheck].unit == GC.player)
                {
                    unitWhoAsked.canBePushed = true;
                    unitWhoAsked.waitingFoResponse = false;
                }
                else
                {
                    GC.grid[xToCheck, yToCheck].unit.StartCoroutine(GC.grid[xToCheck, yToCheck].unit.pushUnit.CoCheckIfUnitIsPushable(pushDir, GC.grid[xToCheck, yToCheck].unit, unit, unitWhoAsked));
                }
            }
            else if (GC.grid[xToCheck, yToCheck].type == Tile.Type.wall)
            {
                // A spike wall accepts the push only if its spikes face the incoming unit, which
                // is then driven into them. A plain wall, or spikes facing away, stops the chain
                // at this unit.
                if (GC.grid[xToCheck, yToCheck].isSpikeWall)
                {
                    SpikeWall spikeWall = GC.grid[xToCheck, yToCheck].GetComponent<SpikeWall>();
                    switch (pushDir)
                    {
                        case Unit.MoveDir.up:
                            if (spikeWall.hasSpikesBottom)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                        case Unit.MoveDir.down:
                            if (spikeWall.hasSpikesTop)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                        case Unit.MoveDir.left:
                            if (spikeWall.hasSpikesRight)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                        case Unit.MoveDir.right:
                            if (spikeWall.hasSpikesLeft)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                    }
                    unitWhoAsked.waitingFoResponse = false;
                }
                else
                {
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }
            }
            else
            {
                // Any non-wall tile, lava included, counts as room to move.
                unitWhoAsked.canBePushed = true;
                unitWhoAsked.waitingFoResponse = false;
            }
        }
        else
        {
            // Only refusals from the edge or a blocker reach here; they clear isBusy on the
            // refused unit.
            unitWhoShouldBePushed.isBusy = false;
        }

        // The only yield comes last, so the answer is written in the same frame the check starts.
        yield return null;
    }
}

/*
 * Player is a Unity component for the player character on a tile grid: it flips the sprite to face
 * a direction, takes damage with effects and picks a death type from the attacker, throws its
 * shield as a new grid unit that either pushes a neighbour or flies on, and leaps to a tile with a
 * shockwave over the eight cells around it. All shared state is reached through the GameController
 * cached in Awake: the grid, the unit list, the UI, and flags such as canTap, canLeapStun and
 * activeAction. The coroutines wait on other units by polling their isBusy and waitingFoResponse
 * flags each frame, so they finish only once other code clears those flags.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using PathologicalGames;

public class Player : MonoBehaviour {

	/// <summary>
	/// Cached in Awake; every method below dereferences it, so none of them can run before Awake.
	/// </summary>
	GameController GC;
	/// <summary>
	/// The player's own Unit. Turn writes its facing, and the coroutines read and write its grid
	/// position and its isBusy, waitingFoResponse and canBePushed flags.
	/// </summary>
	public Unit unit;

	void Awake () {
		GC = GameController.Instance.GetComponent<GameController>();
	}
    void OnDespawned()
    {
        // Removes only this Player component when the pool despawns the object; the GameObject
        // itself stays in the pool.
        Destroy(gameObject.GetComponent<Player>());
    }
	public void Turn (string dir) {

		// Any value other than "right", including null, is treated as left.
		if (dir == "right")
		{
            // The sign of the x scale mirrors the sprite: 1 faces right and -1 faces left.
            transform.localScale = new Vector3(1f, 1f, 1f);
            unit.turnDir = "right";
		}
		else
		{
            transform.localScale = new Vector3(-1f, 1f, 1f);
            unit.turnDir = "left";
		}
	}

	/// <summary>
	/// The unit parameter hides the field of the same name. Here it is the attacker and is used
	/// only to choose the death type.
	/// </summary>
	public void RemoveHealth (int amount, Unit unit) {

        SortingLayerExposed particle = PoolManager.Pools["Pool"].Spawn("bloodParticle").GetComponent<SortingLayerExposed>();
        particle.transform.parent = GC.unitAnchor.transform;
        particle.transform.localPosition = GC.player.transform.localPosition;
        // Adding 25 to the next highest sorting layer draws the blood above everything currently
        // on screen.
        particle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
        particle.UpdateOrder(0);

        GC.Shake(8f, 0.2f);

        AudioController.Play("playerHit");

        // In tutorial mode health is left unchanged and a text bubble is shown instead. The chain
        // meter, the UI update and the death check below still run.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
        {
            GC.tutorialController.StartCoroutine(GC.tutorialController.CoCreateTimedTextBubble(LanguageManager.GetText("tutorial.step.8.1"), new Vector3(0f, 0f, 0f), 0f));
        }
        else
        {
            GC.playerHealth -= amount;
        }
		
        GC.RemoveChainMeter(true);

		GC.uiController.UpdateUI();

		// The death type is chosen from the attacker's type, with lava as the fallback when no
		// case matches.
		if (GC.playerHealth <= 0)
		{
            Unit.DeathType deathType = Unit.DeathType.lava;

            // The checks run in order and a later match overrides an earlier one. For example, a
            // mimic with both the meele and ranged abilities ends as ranged, and a shield attacker
            // counts as melee.
            if (unit.unitType == Unit.UnitType.enemyMelee ||
                unit.unitType == Unit.UnitType.enemyBlocker ||
                (unit.unitType == Unit.UnitType.enemyMimic && unit.abilityTypes.Contains(Unit.AbilityType.meele)))
            {
                deathType = Unit.DeathType.melee;
            }
            if (unit.unitType == Unit.UnitType.enemyArcher ||
                (unit.unitType == Unit.UnitType.enemyMimic && unit.abilityTypes.Contains(Unit.AbilityType.ranged)))
            {
                deathType = Unit.DeathType.ranged;
            }
            if (unit.unitType == Unit.UnitType.bomb)
            {
                deathType = Unit.DeathType.bomb;
            }

            if (unit.unitType == Unit.UnitType.shield)
            {
                deathType = Unit.DeathType.melee;
            }

            StartCoroutine(GC.CoKillUnit(GC.player, deathType));
		}
	}

    /// <summary>
    /// The shield is spawned invisible (alpha 0) and given its own move, stun, push and hook
    /// components. It is placed only once the outcome of the throw is known.
    /// </summary>
    public IEnumerator CoThrow (Unit.MoveDir dir, int power) {
        GC.uiController.ToggleDashButton(true);
        GC.uiController.UpdateButtonUI();
        GC.uiController.ToggleActiveButton();
        Unit shield = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
        shield.transform.parent = GC.unitAnchor;
        shield.sprite.SetSprite("shieldFlying");
        shield.sprite.color = new Color(1f,1f,1f,0f);
        shield.canBeStunned = false;
        shield.isObstacle = false;
        shield.moveUnit = shield.gameObject.AddComponent<MoveUnit>();
        shield.moveUnit.unit = shield;
        shield.stunUnit = shield.gameObject.AddComponent<StunUnit>();
        shield.pushUnit = shield.gameObject.AddComponent<PushUnit>();
        shield.hookUnit = shield.gameObject.AddComponent<HookUnit>();
        shield.hookUnit.unit = shield;

        // The target is the cell next to the player in the throw direction, and up lowers y. For
        // example, a player at (3,5) throwing up targets (3,4).
        int shieldX = GC.player.x;
        int shieldY = GC.player.y;

        switch (dir)
        {
            case Unit.MoveDir.up:
                shieldY = shieldY - 1;
                break;
            case Unit.MoveDir.down:
                shieldY = shieldY + 1;
                break;
            case Unit.MoveDir.left:
                shieldX = shieldX - 1;
                break;
            case Unit.MoveDir.right:
                shieldX = shieldX + 1;
                break;
            default:
                break;
        }

        // If the cell is occupied, the target is stunned and its pushUnit is asked whether it can
        // be pushed. The player's unit is passed as the last two arguments, and the answer comes
        // back through its waitingFoResponse and canBePushed flags.
        if (GC.grid[shieldX, shieldY].unit != null) //push target unit
        {
            Unit unitToCheck = GC.grid[shieldX, shieldY].unit;
            unit.waitingFoResponse = true;
            unit.canBePushed = false;
            if (!unitToCheck.isStunned)
            {
                StartCoroutine(unitToCheck.stunUnit.CoToggleStun(unitToCheck, true));
            }
            StartCoroutine(unitToCheck.pushUnit.CoCheckIfUnitIsPushable(dir, unitToCheck, unit, unit));

            // Polls once per frame until the push check clears waitingFoResponse.
            while (unit.waitingFoResponse)
            {
                yield return null;
            }

            // When the push succeeds, the target moves power cells, and after 0.1 s the shield
            // appears on the cell the target has left. It lands there as a grounded unit (isFlying
            // false) and is registered in the grid and the unit list.
            if (unit.canBePushed)
            {
                unitToCheck.isBusy = true;
                StartCoroutine(unitToCheck.moveUnit.CoMove(dir, power, 99));
                StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldThrow, 99));
                yield return new WaitForSeconds(0.1f);
                shield.transform.localPosition = new Vector3(GC.gridXPos[shieldX], GC.gridYPos[shieldY] + GC.unitTileOffset, 0f);
                shield.sprite.color = new Color(shield.sprite.color.r, shield.sprite.color.g, shield.sprite.color.b, 1f);
                GC.grid[shieldX, shieldY].unit = shield;
                shield.ID = GC.GetID();
                shield.x = shieldX;
                shield.y = shieldY;
                shield.unitType = Unit.UnitType.shield;
                shield.sprite.SetSprite("shield");
                shield.isFlying = false;
                // Sorting two above the tile keeps the shield drawn over its tile.
                shield.sprite.SortingOrder = GC.grid[shieldX, shieldY].sprite.SortingOrder + 2;
                shield.name = "shield / " + shield.ID;
                
                GC.player.hasShield = false;
                GC.activeAction = GameController.ActiveAction.idle;
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
                GC.units.Add(shield);

                // A shield that lands on lava is killed at once.
                if (GC.grid[shieldX, shieldY].type == Tile.Type.lava)
                {
                    StartCoroutine(GC.CoKillUnit(shield, Unit.DeathType.lava));
                }

                // The player stays busy until the pushed unit's move clears its isBusy.
                while (unitToCheck.isBusy)
                {
                    yield return null;
                }

                unit.isBusy = false;
                StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));                
            }
            else
            {                
                // When the push fails, the shield goes back to the pool, the dash and active
                // buttons revert and tapping is allowed again. hasShield is not changed here, so
                // the player keeps the shield.
                PoolManager.Pools["Pool"].Despawn(shield.transform, PoolManager.Pools["Pool"].transform);
                unit.isBusy = false;
                GC.uiController.ToggleDashButton(false);                
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
                GC.canTap = true;

                if (GC.grid[shieldX, shieldY].type == Tile.Type.lava)
                {
                    // A target that could not be pushed but stands on lava without flying is
                    // killed.
                    if (!GC.grid[shieldX, shieldY].unit.isFlying)
                    {
                        StartCoroutine(GC.CoKillUnit(GC.grid[shieldX, shieldY].unit, Unit.DeathType.lava));
                    }
                }
            }
        }
        else //No target unit
        {
            // When the cell is empty, the shield takes it at once as a flying unit. It then moves
            // power-1 further, since the first step is already made; for example, with power 3 it
            // starts on the adjacent cell and moves 2 more.
            shield.transform.localPosition = new Vector3(GC.gridXPos[shieldX], GC.gridYPos[shieldY] + GC.unitTileOffset, 0f);
            GC.grid[shieldX, shieldY].unit = shield;
            shield.ID = GC.GetID();
            shield.x = shieldX;
            shield.y = shieldY;
            shield.unitType = Unit.UnitType.shield;
            shield.isFlying = true;
            shield.sprite.SortingOrder = GC.grid[shieldX, shieldY].sprite.SortingOrder + 2;
            shield.name = "shield / " + shield.ID;

            GC.player.hasShield = false;
            GC.activeAction = GameController.ActiveAction.idle;
            StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldThrow, 99));
            GC.uiController.UpdateButtonUI();
            GC.units.Add(shield);

            // The shield fades in 0.1 s after the throw animation starts.
            yield return new WaitForSeconds(0.1f);

            shield.sprite.color = new Color(shield.sprite.color.r, shield.sprite.color.g, shield.sprite.color.b, 1f);
            
            shield.isBusy = true;
            StartCoroutine(shield.moveUnit.CoMove(dir, power-1, 99));

            // Waits until the shield's move clears its isBusy before the player is freed.
            while (shield.isBusy)
            {
                yield return null;
            }

            unit.isBusy = false;

            StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
            GC.uiController.ToggleActiveButton();
        }        
        yield return null;
    }

    /// <summary>
    /// Input is locked and the player is marked busy. The player rises 100 units in 0.2 s, snaps
    /// above the target cell still 100 units up, then drops for 0.1 s. The grid is updated only
    /// after the drop, so during the animation the player still occupies its old cell.
    /// </summary>
    public IEnumerator CoLeap(Tile tileToLeapOn) {

        GC.canTap = false;
        unit.isBusy = true;

        // When both x values are equal the player turns left.
        if (unit.x < tileToLeapOn.x) {
            GC.player.GetComponent<Player>().Turn("right");
        }
        else {
            GC.player.GetComponent<Player>().Turn("left");
        }

        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapUp, 99));

        yield return new WaitForSeconds(0.1f);

        // Tween player movement on variable y position (up)
		unit.transform.DOLocalMove(new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y + 100f, unit.transform.localPosition.z), 0.2f).SetEase(Ease.OutExpo);

        yield return new WaitForSeconds(0.2f);

        unit.MoveTolayer(tileToLeapOn.x, tileToLeapOn.y);
        transform.localPosition = new Vector3(GC.gridXPos[tileToLeapOn.x], GC.gridYPos[tileToLeapOn.y] + GC.unitTileOffset + 100, 0f);

        yield return new WaitForSeconds(0.05f);

        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapDown, 99));

		        // Tween player movement on variable y position (down)
		unit.transform.DOLocalMove(new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y - 100f, unit.transform.localPosition.z), 0.1f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(0.2f);

        AudioController.Play("jumpImpact");

        //Move ol layer
        GC.grid[unit.x, unit.y].unit = null;

        //Move new layer
        GC.grid[tileToLeapOn.x, tileToLeapOn.y].unit = unit;

        // Move player
        unit.x = tileToLeapOn.x;
        unit.y = tileToLeapOn.y;

        // Landing on a cracked tile or a rune tile triggers it; this happens only after the
        // player's x and y point at the new cell.
        if (tileToLeapOn.isCracked) {
            tileToLeapOn.Crack();
        }

        if (tileToLeapOn.hasRune) {
            StartCoroutine(tileToLeapOn.GetComponent<RuneTile>().CoSwitch());
        }

        GC.Shake(10f, 0.15f);

        int xOffset = 0;
        int yOffset = 0;
        System.Collections.Generic.List<Unit> affectedUnits = new System.Collections.Generic.List<Unit>();

        // i walks the eight neighbours clockwise, starting from the cell above (0,-1). For
        // example, i = 3 gives (+1,+1), the lower right cell.
        for (int i = 0; i < 8; i ++) {

            switch (i) {
                case 0:
                    xOffset = 0;
                    yOffset = -1;
                    break;
                case 1:
                    xOffset = 1;
                    yOffset = -1;
                    break;
                case 2:
                    xOffset = 1;
                    yOffset = 0;
                    break;
                case 3:
                    xOffset = 1;
                    yOffset = 1;
                    break;
                case 4:
                    xOffset = 0;
                    yOffset = 1;
                    break;
                case 5:
                    xOffset = -1;
                    yOffset = 1;
                    break;
                case 6:
                    xOffset = -1;
                    yOffset = 0;
                    break;
                case 7:
                    xOffset = -1;
                    yOffset = -1;
                    break;
            } 

            // Cells outside the grid are skipped, so a leap into a corner reaches only 3
            // neighbours.
            if (unit.y + yOffset >= 0 && unit.y + yOffset < GC.gridHeight &&
                unit.x + xOffset >= 0 && unit.x + xOffset < GC.gridWidth) {
                    
                    // Make tiles jump 
                    float mag = 25f;
                    // Only when leap stun is armed do neighbour tiles jump 25 units and settle
                    // back with an elastic ease over 1.5 s, and floor tiles get a dust particle.
                    if (GC.canLeapStun) {
                        GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition = new Vector3
                            (GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.x,
                            GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.y + mag, 0f);

                        GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.DOLocalMove(new Vector3
                            (GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.x,
                            GC.grid[unit.x + xOffset, unit.y + yOffset].sprite.transform.localPosition.y - mag, 0f), 1.5f).SetEase(Ease.OutElastic);
                    
                        if (GC.grid[unit.x + xOffset, unit.y + yOffset].type == Tile.Type.floor) {
                            SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
                            leapParticle.transform.parent = GC.tileAnchor.transform;
                            leapParticle.transform.localPosition = GC.grid[unit.x + xOffset, unit.y + yOffset].transform.localPosition;
                            leapParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
                            leapParticle.UpdateOrder(0);
                        }
                    }

                    // Each neighbouring unit is bumped, stunned if it is not already, and recorded
                    // so the leap can wait for it. A grounded unit on lava is killed, and it is
                    // marked busy first so the wait below covers its death.
                    if (GC.grid[unit.x + xOffset, unit.y + yOffset].unit != null && GC.canLeapStun) {
                        Unit leapedUnit = GC.grid[unit.x + xOffset, unit.y + yOffset].unit;

                        leapedUnit.transform.localPosition = new Vector3(leapedUnit.transform.localPosition.x, leapedUnit.transform.localPosition.y + mag, 0f);

                        leapedUnit.transform.DOLocalMove(new Vector3(leapedUnit.transform.localPosition.x, leapedUnit.transform.localPosition.y - mag, 0f), 1.5f).SetEase(Ease.OutElastic);

                        affectedUnits.Add(leapedUnit);

                        if (!leapedUnit.isStunned) {
                            StartCoroutine(leapedUnit.stunUnit.CoToggleStun(leapedUnit, true));
                        }

                        if (GC.grid[unit.x + xOffset, unit.y + yOffset].type == Tile.Type.lava && !leapedUnit.isFlying) {

                            // The achievement applies only to a flying-type enemy that is not
                            // currently flying and sits on lava.
                            if (leapedUnit.unitType == Unit.UnitType.enemyFlying) {
                                HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.flyingLeap);
                            }

                            leapedUnit.isBusy = true;
                            StartCoroutine(GC.CoKillUnit(leapedUnit, Unit.DeathType.lava));
                        }
                    }
                }                
            }
      
        GC.activeAction = GameController.ActiveAction.idle;
        GC.uiController.ToggleActiveButton();
        
        // canLeapStun flips on every leap, so stunning and plain leaps alternate. A plain leap
        // re-arms the stun and marks it with a single particle at the player.
        if (GC.canLeapStun) {
            GC.canLeapStun = false;
            GC.uiController.UpdateButtonUI();
        }
        else {
            GC.canLeapStun = true;
            GC.uiController.UpdateButtonUI();

            SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
            leapParticle.transform.parent = GC.tileAnchor.transform;
            leapParticle.transform.position = GC.player.transform.position;
            leapParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
            leapParticle.UpdateOrder(0);
        }

        // Checks each affected unit at every end of frame until none is busy, then grows the chain
        // meter. A leap that hit nothing, including every plain leap, shrinks it instead.
        if (affectedUnits.Count > 0) {
            bool allUnitsAreDone = false;

            while (!allUnitsAreDone) {
                
                allUnitsAreDone = true;

                foreach (Unit aunit in affectedUnits) {
                    if (aunit.isBusy) {
                        allUnitsAreDone = false;
                    }
                }
                
                yield return new WaitForEndOfFrame();
            }
            
            GC.AddChainMeter(false, GC.player.transform.position);

        }
        else {
            GC.RemoveChainMeter(false);
        }

        // Landing on lava kills the player; in that case isBusy is not cleared here.
        if (tileToLeapOn.type == Tile.Type.lava) {
            GC.StartCoroutine(GC.CoKillUnit(GC.player, Unit.DeathType.lava));
        }
        else {
            unit.isBusy = false;
            
            yield return new WaitForSeconds(0.5f);

            StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));

            // In tutorial step 26 the step advances only if the player is on cell (2,8); otherwise
            // tapping is turned back on. Outside this case the method does not set canTap back to
            // true.
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial" && GC.tutorialController.tutorialStep == 26)
            {
                if (GC.grid[2, 8].unit == GC.player)
                {
                    GC.tutorialController.tutorialStep++;
                    StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                }
                else
                {
                    GC.canTap = true;
                }
            }
        }
    }
}

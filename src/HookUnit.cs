/*
 * Runs a grid hook action in which CoHook finds the cell `power` steps from the hooking unit in
 * `dir` and picks an outcome from what that cell holds. A hook wall or a blocking unit makes
 * `unit` move toward it, a non-blocking unit is dragged back toward the hooker, and an empty cell
 * or a wall at distance 1 only sets `GC.canTap` back to true. CoHook starts CoMoveHookToTarget to
 * animate a pooled rope and polls the two done flags, which that coroutine sets, once per frame.
 * The component removes itself when its pooled object is despawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;


public class HookUnit : MonoBehaviour
{
	public Unit unit;
	GameController GC;

	/// <summary>
	/// Cleared when the rope starts its return leg and set again once it has come back and been
	/// despawned; CoHook waits on it only when dragging a unit.
	/// </summary>
	public bool moveHookToOwnerDone;
	/// <summary>
	/// Starts true and is cleared by CoMoveHookToTarget before its first yield, so CoHook's wait
	/// loop sees false right after starting it.
	/// </summary>
	public bool moveHookToTargetDone = true;



	void Awake()
	{
		GC = GameController.Instance.GetComponent<GameController> ();
	}

	/// <summary>
	/// Called by the pool on despawn; after this call the object no longer has a HookUnit.
	/// </summary>
	void OnDespawned () 
	{
		Destroy (gameObject.GetComponent<HookUnit> ());
	}


	public IEnumerator CoHook(Unit.MoveDir dir, int power, Unit hookingUnit)
	{
		int tx = 0;
		int ty = 0;
		// The down default only remains if `dir` is none of the four cases.
		Unit.MoveDir moveOppositeDir = Unit.MoveDir.down;

		switch ( dir ) {
		case Unit.MoveDir.up:
			tx = hookingUnit.x;
			// Up lowers y, so a hooker at (3,5) hooking up with power 2 targets (3,3).
			ty = hookingUnit.y - power;
			moveOppositeDir = Unit.MoveDir.down;
			break;
		case Unit.MoveDir.down:
			tx = hookingUnit.x;
			ty = hookingUnit.y + power;
			moveOppositeDir = Unit.MoveDir.up;
			break;
		case Unit.MoveDir.left:
			tx = hookingUnit.x - power;
			ty = hookingUnit.y;
			moveOppositeDir = Unit.MoveDir.right;
			break;
		case Unit.MoveDir.right:
			tx = hookingUnit.x + power;
			ty = hookingUnit.y;
			moveOppositeDir = Unit.MoveDir.left;
			break;
		}

		// Only the target cell is checked, not the cells the rope passes over.
		if (GC.grid [tx, ty].isHookWall) 
		{
			// With power 1 the move below would cover 0 cells, so nothing is thrown and tapping is
			// re-enabled.
			if (power > 1) 
			{
				if (hookingUnit.unitType == Unit.UnitType.player) 
				{
					StartCoroutine (GC.player.GetComponent<AnimationController> ().CoChangePlayerAnimation (AnimationController.PlayerAnimation.hookThrow));
				}
				StartCoroutine (CoMoveHookToTarget (dir, power, hookingUnit, true));
				while (!moveHookToTargetDone) 
				{
					yield return new WaitForSeconds (0);
				}

				if (hookingUnit.unitType == Unit.UnitType.player) 
				{
					GC.AddChainMeter (false, GC.grid [tx, ty].transform.position);
				}
				hookingUnit.isFlying = true;
				// Moves power - 1 cells, stopping one short of the target: power 3 moves 2 cells
				// and ends next to the wall.
				StartCoroutine (unit.moveUnit.CoMove (dir, power - 1));
				GC.uiController.UpdateUI ();
			}
			else 
			{
				GC.canTap = true;
			}
		} 
		else if (GC.grid [tx, ty].unit != null ) 
		{
			Unit hookedUnit = GC.grid [tx, ty].unit;
			if (hookedUnit.canBlock) 
			{
				if (hookingUnit.unitType == Unit.UnitType.player) 
				{
					StartCoroutine (GC.player.GetComponent<AnimationController> ().CoChangePlayerAnimation (AnimationController.PlayerAnimation.hookThrow));
				}
				// Passing true keeps the rope tip on the target during the return leg while `unit`
				// travels.
				StartCoroutine (CoMoveHookToTarget (dir, power, hookingUnit, true));
				while(!moveHookToTargetDone)
				{
					yield return new WaitForSeconds(0);
				}
				if (hookingUnit.unitType == Unit.UnitType.player) 
				{
					GC.AddChainMeter (false, hookedUnit.transform.position);
				}
				hookingUnit.isFlying = true;
				StartCoroutine (unit.moveUnit.CoMove (dir, power - 1));
			} 
			else 
			{
				if (hookingUnit.unitType == Unit.UnitType.player) 
				{
					StartCoroutine (GC.player.GetComponent<AnimationController> ().CoChangePlayerAnimation (AnimationController.PlayerAnimation.hookThrow));
				}
				// An SWF hook or mimic enemy plays its attack and sound first, delaying the throw
				// by about 0.41 seconds.
				if (hookingUnit.SWF) 
				{
					if (hookingUnit.unitType == Unit.UnitType.enemyHook || hookingUnit.unitType == Unit.UnitType.enemyMimic) 
					{
						StartCoroutine (hookingUnit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.attack));
						yield return new WaitForSeconds (0.2f);
						AudioController.Play ("hookThrow");
						yield return new WaitForSeconds (0.21f);
					}
				}

				StartCoroutine (CoMoveHookToTarget (dir, power, hookingUnit));
				while(!moveHookToTargetDone)
				{
					yield return new WaitForSeconds(0);
				}

				if (hookingUnit.unitType == Unit.UnitType.player) 
				{
					GC.AddChainMeter (false, hookedUnit.transform.position);
				}
				hookedUnit.isBusy = true;
				hookingUnit.isPassable = true;
				// The dragged unit is asked to move twice the hook distance back toward the
				// hooker, while the hooker is marked passable.
				StartCoroutine (hookedUnit.moveUnit.CoMove (moveOppositeDir, power * 2));
				// Waits for both the dragged unit to stop being busy and the rope to finish
				// returning before the hooker is released.
				while(hookedUnit.isBusy || !moveHookToOwnerDone)
				{
					yield return new WaitForSeconds(0);
				}
				hookingUnit.isPassable = false;
				hookingUnit.isBusy = false;

				if (hookingUnit.unitType == Unit.UnitType.player) 
				{
					if(GC.activeAction != GameController.ActiveAction.idle)
					{
						StartCoroutine (GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 99));
					}
				}

				if (hookingUnit.SWF) 
				{
					StartCoroutine (hookingUnit.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idle));
				}
			}
		} 
		else 
		{
			GC.canTap = true;
		}
		yield return null;
	}

	/// <summary>
	/// Spawns a rope from the "Pool" pool, steps its tip out to the target cell with 0.2 second
	/// tweens, and then steps it back toward the hooker before despawning it.
	/// </summary>
	IEnumerator CoMoveHookToTarget(Unit.MoveDir dir, int power, Unit hookingUnit, bool moveByHook = false)
	{
		moveHookToTargetDone = false; 
		DrawRope hook = PoolManager.Pools["Pool"].Spawn("Hook").GetComponent<DrawRope>();
		hook.transform.parent = GC.unitAnchor;
		// Draws the tip three sorting steps above the hooker's cell sprite.
		hook.hook.SortingOrder = GC.grid[hookingUnit.x, hookingUnit.y].sprite.SortingOrder + 3;
		hook.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));


		string hookType = "hookEnemy";
		if (hookingUnit.unitType == Unit.UnitType.player) 
		{
			hookType = "hook";
		}
		hook.hook.SetSprite (hookType);

		int hookX = hookingUnit.x;
		int hookY = hookingUnit.y;
		// The tip is placed one cell out before the loop, so power - 1 more steps land it on the
		// target: power 3 gives 1 + 2 = 3 cells.
		int hookPower = power - 1;
		DrawRope dr = hook.GetComponent<DrawRope> ();
		dr.dir = dir.ToString();
		dr.hookUnit = hookingUnit;
		dr.canDraw = true;

		switch (dir) 
		{
		case Unit.MoveDir.up:
			hookY--;
			hook.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -90));
			dr.rope.FlipX = true;
			break;
		case Unit.MoveDir.down:
			hookY++;
			hook.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 90));
			dr.rope.FlipX = false;
			break;
		case Unit.MoveDir.left:
			dr.rope.FlipX = false;
			hookX--;
			break;
		case Unit.MoveDir.right:
			hookX++;
			hook.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 180));
			dr.rope.FlipX = true;
			break;
		}

		hook.transform.localPosition = new Vector3 (GC.gridXPos [hookX], GC.gridYPos [hookY] + GC.unitTileOffset, 0);





		while(hookPower > 0)
		{
			switch (dir) 
			{
			case Unit.MoveDir.up:
				hookY--;
				break;
			case Unit.MoveDir.down:
				hookY++;
				break;
			case Unit.MoveDir.left:
				hookX--;
				break;
			case Unit.MoveDir.right:
				hookX++;
				break;
			}
			hook.transform.DOLocalMove (new Vector3 (GC.gridXPos [hookX], GC.gridYPos [hookY] + GC.unitTileOffset, 0), 0.2f).SetEase (Ease.InOutSine);
			AudioController.Play ("flyingMove");
			AudioController.Play ("debris");

			// Except when hooking down, the tip takes the sorting order of each cell it enters.
			if (dir != Unit.MoveDir.down) 
			{
				hook.hook.SortingOrder = GC.grid [hookX, hookY].sprite.SortingOrder + 3;
			}
			hookPower--;

			yield return new WaitForSeconds (0.2f);

			// When hooking down, after each step the tip and rope sort just above the hooker's
			// cell instead.
			if (dir == Unit.MoveDir.down) 
			{
				hook.hook.SortingOrder = GC.grid [hookingUnit.x, hookingUnit.y].sprite.SortingOrder + 1;
				hook.rope.SortingOrder = GC.grid [hookingUnit.x, hookingUnit.y].sprite.SortingOrder + 2;
			}
		}

		// Set before the return leg so CoHook can go on while the rope is still coming back.
		moveHookToTargetDone = true;
		moveHookToOwnerDone = false;
		AudioController.Play ("hookImpact");
		hookPower = power;
		while(hookPower > 0)
		{
			switch (dir) 
			{
			case Unit.MoveDir.up:
				hookY++;
				break;
			case Unit.MoveDir.down:
				hookY--;
				break;
			case Unit.MoveDir.left:
				hookX++;
				break;
			case Unit.MoveDir.right:
				hookX--;
				break;
			}

			// Compared with the hooker's current position, so the return ends as soon as the tip
			// reaches that cell, before power steps if the hooker has moved toward it.
			if (hookingUnit.x == hookX && hookingUnit.y == hookY) {
				break;
			}

			if (!moveByHook) {
				hook.transform.DOLocalMove (new Vector3 (GC.gridXPos [hookX], GC.gridYPos [hookY] + GC.unitTileOffset, 0), 0.2f).SetEase (Ease.InOutSine);
			}
			hookPower--;

			yield return new WaitForSeconds (0.2f);
		}

		dr.canDraw = false;
		moveHookToOwnerDone = true;

		PathologicalGames.PoolManager.Pools ["Pool"].Despawn (hook.transform, PoolManager.Pools["Pool"].transform);
		yield return null;
	}
}

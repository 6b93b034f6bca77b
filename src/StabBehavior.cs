/*
 * Gives an enemy a one-point melee hit on the player when the player stands on an orthogonally
 * adjacent floor tile. GetUnitsNextTo gathers the units on the four neighboring tiles, and
 * CheckIfCanStabPlayer asks whether the player is among them. Attack runs CoAttack, which faces
 * the player, times the attack animation and sound by unit type, deals the damage and clears
 * isBusy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using GAF.Core;
using PathologicalGames;

public class StabBehavior : MonoBehaviour {
	private Unit unit;
	private GameController gc;

	// Use this for initialization
	void Awake () {
		unit = GetComponent<Unit>();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	void OnDespawned() {
		Destroy(gameObject.GetComponent<StabBehavior>());
	}

	/// <summary>
	/// Neighbors are checked in the order right, left, up (y - 1), down (y + 1). A neighbor counts
	/// only if it is inside the grid and of floor type; a unit on any other tile type is left out.
	/// The list is empty when nothing is adjacent.
	/// </summary>
	private List<Unit> GetUnitsNextTo() {
		List<Unit> unitsNextTo = new List<Unit>();
		if(unit.x + 1 < gc.gridWidth) {
			if(gc.grid[unit.x + 1, unit.y].type == Tile.Type.floor) {
				if(gc.grid[unit.x + 1, unit.y].unit != null) {
					unitsNextTo.Add(gc.grid[unit.x + 1, unit.y].unit);
				}
			}
		}
		if(unit.x - 1 >= 0) {
			if(gc.grid[unit.x - 1, unit.y].type == Tile.Type.floor) {
				if(gc.grid[unit.x - 1, unit.y].unit != null) {
					unitsNextTo.Add(gc.grid[unit.x - 1, unit.y].unit);
				}
			}
		}
		if(unit.y - 1 >= 0) {
			if(gc.grid[unit.x, unit.y - 1].type == Tile.Type.floor) {
				if(gc.grid[unit.x, unit.y - 1].unit != null) {
					unitsNextTo.Add(gc.grid[unit.x, unit.y - 1].unit);
				}
			}
		}
		if(unit.y + 1 < gc.gridHeight) {
			if(gc.grid[unit.x, unit.y + 1].type == Tile.Type.floor) {
				if(gc.grid[unit.x, unit.y + 1].unit != null) {
					unitsNextTo.Add(gc.grid[unit.x, unit.y + 1].unit);
				}
			}
		}
		return unitsNextTo;
	}

	public bool CheckIfCanStabPlayer() {
		bool playerIsNextToUnit = false;

		List<Unit> unitsNextTo = GetUnitsNextTo();

		foreach (Unit unitNext in unitsNextTo) {
			if(unitNext == gc.player) {
				playerIsNextToUnit = true;
			} 
		}
		
		return playerIsNextToUnit;
	}
	public void Attack() {
		StartCoroutine(CoAttack());
	}
	/// <summary>
	/// Delays before the hit are 0.2 + 0.11 s for a blocker and 0.2 + 0.3 s for melee and mimic;
	/// other types hit at once. Afterwards a blocker waits 0.31 s and melee 0.6 s before going
	/// idle, while mimic gets no idle change here. So a melee attack lasts about 1.1 s.
	/// </summary>
	private IEnumerator CoAttack() {
		List<Unit> unitsNextTo = GetUnitsNextTo();

		foreach (Unit unitNext in unitsNextTo) {
			if(unitNext == gc.player) {
				if(gc.player.x > unit.x) {
					unit.Turn("right");
				} else if(gc.player.x < unit.x) {
					unit.Turn("left");
				}

				if(unit.unitType == Unit.UnitType.enemyBlocker) {
					StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
					yield return new WaitForSeconds(0.2f);
					AudioController.Play("flyingMove");
					yield return new WaitForSeconds(0.11f);
				}
				if(unit.unitType == Unit.UnitType.enemyMelee || unit.unitType == Unit.UnitType.enemyMimic) {
					StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
					yield return new WaitForSeconds(0.2f);
					AudioController.Play("flyingMove");
					yield return new WaitForSeconds(0.3f);
				}

				gc.player.GetComponent<Player>().RemoveHealth(1, unit);

				if(unit.unitType == Unit.UnitType.enemyBlocker) {
					yield return new WaitForSeconds(0.31f);
					StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
				}
				if(unit.unitType == Unit.UnitType.enemyMelee) {
					yield return new WaitForSeconds(0.6f);
					StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
				}
				unit.isBusy = false;
			}
		}
	}

}

using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using GAF.Core;

/// <summary>
/// A piece on the board: the player, an enemy, a thrown shield, a bomb or an arrow. All of them
/// come from the pool's "Unit", so every spawn starts again from the defaults below.
/// </summary>
public class Unit : MonoBehaviour {

	public tk2dSprite sprite;
	public GAFMovieClip SWF;
	public ParticleSystem bombBurnParticle;
	public MoveUnit moveUnit;
	public StunUnit stunUnit;
	public PushUnit pushUnit;
	public HookUnit hookUnit;
	public AnimationController animationController;
	public Unit bombThrown;
	public List<AbilityType> abilityTypes = new List<AbilityType>();

	public int x, y;
	public int ID;
	public UnitType unitType;
	public string turnDir = "right";

	public bool isBusy;
	public bool canAct;
	public bool isDead;
	public bool isEnemy;
	public bool isStunned;
	public bool canBeStunned = true;
	public bool isFlying;
	public bool canFly;
	public bool isObstacle = true;
	public bool isPassable;
	public bool canBlock;
	public bool hasShield;
	public bool isDashing;
	public bool canThrowBomb;
	public bool canThink;
	public bool canBePushed;
	public bool waitingFoResponse;

	// The names double as sprite names, e.g. SetSprite(unitType.ToString()).
	public enum UnitType {
		player,
		shield,
		bomb,
		enemyMelee,
		enemyArcher,
		enemyBomb,
		enemyRam,
		enemyHook,
		enemyFlying,
		enemyBlocker,
		enemyMimic
	}

	public enum AbilityType {
		none,
		meele,
		ranged,
		push,
		hook,
		bomb,
		teleport,
		shield
	}

	// lava comes first, as it is the default death.
	public enum DeathType {
		lava,
		spike,
		bomb,
		melee,
		ranged
	}

	// Same order as Tile.RuneDir, which is cast to this.
	public enum MoveDir {
		up,
		down,
		left,
		right
	}

	void OnSpawned() {
		SWF = null;
		bombBurnParticle = null;
		moveUnit = null;
		stunUnit = null;
		pushUnit = null;
		hookUnit = null;
		animationController = null;
		bombThrown = null;
		abilityTypes.Clear();

		unitType = UnitType.player;
		turnDir = "right";
		transform.localScale = Vector3.one;
		sprite.FlipX = false;
		sprite.FlipY = false;

		isBusy = false;
		canAct = false;
		isDead = false;
		isEnemy = false;
		isStunned = false;
		canBeStunned = true;
		isFlying = false;
		canFly = false;
		isObstacle = true;
		isPassable = false;
		canBlock = false;
		hasShield = false;
		isDashing = false;
		canThrowBomb = false;
		canThink = false;
		canBePushed = false;
		waitingFoResponse = false;
	}

	/// <summary>
	/// A despawned unit counts as dead, so the turn loop drops it from GC.units and waits on it no
	/// longer. The clip and particle it carries go back to the pool.
	/// </summary>
	void OnDespawned() {
		isDead = true;
		isBusy = false;
		canAct = false;

		if (SWF && SWF.transform.parent == transform) {
			PoolManager.Pools["Pool"].Despawn(SWF.transform, PoolManager.Pools["Pool"].transform);
		}
		SWF = null;

		if (bombBurnParticle && bombBurnParticle.transform.parent == transform) {
			PoolManager.Pools["Pool"].Despawn(bombBurnParticle.transform, PoolManager.Pools["Pool"].transform);
		}
		bombBurnParticle = null;
	}

	public void Turn(string dir) {
		if (dir == "right") {
			transform.localScale = new Vector3(1f, 1f, 1f);
			turnDir = "right";
		}
		else {
			transform.localScale = new Vector3(-1f, 1f, 1f);
			turnDir = "left";
		}
	}

	/// <summary>
	/// Sorts the unit two above the tile at x/y, as GameController.CoMoveTo does after a step.
	/// </summary>
	public void MoveTolayer(int x, int y) {
		GameController GC = GameController.Instance;

		if (SWF) {
			foreach (Renderer renderer in SWF.GetComponentsInChildren<Renderer>()) {
				renderer.sortingOrder = GC.grid[x, y].sprite.SortingOrder + 2;
			}
		}
		sprite.SortingOrder = GC.grid[x, y].sprite.SortingOrder + 2;
	}
}

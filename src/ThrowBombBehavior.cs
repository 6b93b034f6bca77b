using UnityEngine;
using System.Collections;
using DG.Tweening;
using PathologicalGames;

public class ThrowBombBehavior : MonoBehaviour {
	private Unit unit;
	private GameController gc;

	// Tiles from the thrower to the tile it throws onto, counted along x plus y.
	private int throwRange = 4;

	// Use this for initialization
	void Awake () {
		unit = GetComponent<Unit>();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	void OnDespawned() {
		Destroy(gameObject.GetComponent<ThrowBombBehavior>());
	}

	/// <summary>
	/// Picks the free floor tile next to the player that is nearest to the thrower and within
	/// throwRange, checking up, right, down, left; the first of equally near tiles wins. Returns
	/// null when there is none.
	/// </summary>
	private Tile GetTargetTile() {
		Tile targetTile = null;
		int targetDistance = throwRange + 1;
		int xOffset = 0;
		int yOffset = 0;

		for(int i = 0; i < 4; i++) {
			switch(i) {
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
			int x = gc.player.x + xOffset;
			int y = gc.player.y + yOffset;
			if(x >= 0 && x < gc.gridWidth && y >= 0 && y < gc.gridHeight) {
				if(gc.grid[x, y].type == Tile.Type.floor && gc.grid[x, y].unit == null) {
					int distance = Mathf.Abs(x - unit.x) + Mathf.Abs(y - unit.y);
					if(distance < targetDistance) {
						targetDistance = distance;
						targetTile = gc.grid[x, y];
					}
				}
			}
		}
		return targetTile;
	}

	/// <summary>
	/// A unit with a live bomb can't throw; canThrowBomb comes back when that bomb is gone.
	/// </summary>
	public bool CheckIfCanBombPlayer() {
		return unit.canThrowBomb && GetTargetTile() != null;
	}

	public void Attack() {
		StartCoroutine(CoThrowBomb(GetTargetTile()));
	}

	/// <summary>
	/// The bomb is put on its tile at once and flies there from the thrower. It joins the unit list
	/// through bombsAdded, so its timer first counts down on the next enemy turn.
	/// </summary>
	private IEnumerator CoThrowBomb(Tile targetTile) {
		if(targetTile.x > unit.x) {
			unit.Turn("right");
		} else if(targetTile.x < unit.x) {
			unit.Turn("left");
		}

		StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
		yield return new WaitForSeconds(0.3f);

		// Made like the bomb pass of GameStateCreator.
		Unit thrownBomb = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
		thrownBomb.transform.parent = gc.unitAnchor;
		thrownBomb.transform.localPosition = unit.transform.localPosition;

		thrownBomb.sprite.SetSprite("bomb0");
		thrownBomb.sprite.color = new Color(1, 1, 1, 1);
		thrownBomb.sprite.scale = new Vector3(1, 1, 1);
		thrownBomb.bombBurnParticle = PoolManager.Pools["Pool"].Spawn("bombBurnParticle").GetComponent<ParticleSystem>();
		thrownBomb.bombBurnParticle.transform.parent = thrownBomb.transform;
		thrownBomb.bombBurnParticle.transform.localPosition = Vector3.zero;

		gc.grid[targetTile.x, targetTile.y].unit = thrownBomb;
		thrownBomb.ID = gc.GetID();
		thrownBomb.x = targetTile.x;
		thrownBomb.y = targetTile.y;
		thrownBomb.canBeStunned = false;
		thrownBomb.isObstacle = false;
		thrownBomb.name = "Bomb / " + thrownBomb.ID;
		thrownBomb.sprite.SortingOrder = targetTile.sprite.SortingOrder + 2;
		thrownBomb.moveUnit = thrownBomb.gameObject.AddComponent<MoveUnit>();
		thrownBomb.moveUnit.unit = thrownBomb;
		thrownBomb.stunUnit = thrownBomb.gameObject.AddComponent<StunUnit>();
		thrownBomb.pushUnit = thrownBomb.gameObject.AddComponent<PushUnit>();
		thrownBomb.hookUnit = thrownBomb.gameObject.AddComponent<HookUnit>();
		thrownBomb.hookUnit.unit = thrownBomb;
		thrownBomb.unitType = Unit.UnitType.bomb;
		Bomb bomb = thrownBomb.gameObject.AddComponent<Bomb>();
		bomb.thrownByUnit = unit;
		bomb.unit = thrownBomb;
		bomb.bombTimer = 2;
		unit.bombThrown = thrownBomb;
		unit.canThrowBomb = false;
		gc.bombsAdded.Add(thrownBomb);

		AudioController.Play("jumpSwoosh");
		thrownBomb.transform.DOLocalMove(new Vector3(gc.gridXPos[targetTile.x], gc.gridYPos[targetTile.y] + gc.unitTileOffset, 0), 0.3f).SetEase(Ease.InOutSine);
		yield return new WaitForSeconds(0.3f);

		StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
		unit.isBusy = false;
	}
}

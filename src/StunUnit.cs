/*
 * Applies or removes a stun on any given Unit, whichever object runs the coroutine; units with
 * canBeStunned false are left unchanged.
 */
using System.Collections;
using UnityEngine;
using PathologicalGames;

public class StunUnit : MonoBehaviour {

	void OnDespawned() {
		Destroy(gameObject.GetComponent<StunUnit>());
	}

	/// <summary>
	/// All work happens before the single yield, so it takes effect as soon as the coroutine
	/// starts.
	/// </summary>
	public IEnumerator CoToggleStun(Unit unitToStun, bool stunned) {
		if(unitToStun.canBeStunned) {
			if(stunned) { 
				// Skipping an already stunned unit avoids a second shake, sound and particle.
				if (!unitToStun.isStunned) {
					GameController.Instance.Shake(8, 0.2f);
					AudioController.Play("stunImpact");
					SortingLayerExposed parti = PoolManager.Pools["Pool"].Spawn("stunParticle").GetComponent<SortingLayerExposed>();
					parti.transform.parent = GameController.Instance.unitAnchor.transform;
					parti.transform.localPosition = unitToStun.transform.localPosition;
					parti.order = (GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25);
					parti.UpdateOrder();
					unitToStun.isStunned = true;
					if(unitToStun.canFly) {
						unitToStun.isFlying = false;
					}
					// A stunned player also loses the chain meter, and the active action is reset
					// to idle.
					if(unitToStun.unitType == Unit.UnitType.player) {
						GameController.Instance.RemoveChainMeter(true);
						GameController.Instance.activeAction = GameController.ActiveAction.idle;
						GameController.Instance.uiController.ToggleActiveButton();
						StartCoroutine(unitToStun.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.stun, 99));
					}
					if(unitToStun.SWF) {
						StartCoroutine(unitToStun.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.stun, 99));
					}
				}
			} else {
				// Unstunning has no already-stunned check, and any unit with canFly is set flying
				// again.
				unitToStun.isStunned = false;
				if(unitToStun.canFly) {
					unitToStun.isFlying = true;
				}
				if(unitToStun.unitType == Unit.UnitType.player) {
					StartCoroutine(unitToStun.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
				}
				if(unitToStun.SWF) {
					StartCoroutine(unitToStun.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
				}
			}
		}
		yield return null;
	}
}

/*
 * On each pool spawn, plays the menu sound and returns itself to the pool after 1.2 seconds.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class MenuParticleController : MonoBehaviour {

	void OnSpawned(){
		StartCoroutine(CoRemove());
		AudioController.Play("menuAppear");
	}

	IEnumerator CoRemove() {

		yield return new WaitForSeconds(1.2f);
		PoolManager.Pools["Pool"].Despawn(transform, PoolManager.Pools["Pool"].transform);
	}

}

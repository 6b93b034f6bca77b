/*
 * When the pool spawns this object, it waits timeToDespawn seconds (1 by default), then returns
 * itself to the "Pool" pool. It then clears its particle system so leftover particles do not
 * reappear on the next spawn.
 */
using UnityEngine;
using System.Collections;

public class DespawnParticleAfterTime : MonoBehaviour {

    public ParticleSystem ps;
    public float timeToDespawn = 1.0f;

    void OnSpawned()
    {
        StartCoroutine(CoDespawn());
    }

    IEnumerator CoDespawn()
    {
        yield return new WaitForSeconds(timeToDespawn);
        PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform, PathologicalGames.PoolManager.Pools["Pool"].transform);
        ps.Clear();
    }

}

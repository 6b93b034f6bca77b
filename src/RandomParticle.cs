/*
 * Restarts the particle system with a random seed so each instance plays differently.
 */
using UnityEngine;

public class RandomParticle : MonoBehaviour {

	void Awake(){
		ParticleSystem ps = GetComponent<ParticleSystem>();
		ps.Stop();
		ps.randomSeed = (uint)Random.Range(0, 999999);
		ps.Play();
	}
}

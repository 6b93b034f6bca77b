/*
 * Resets the particle start colour on every pool spawn, using grey instead when the current depth
 * equals the maximum.
 */
using UnityEngine;

public class ParticleColor : MonoBehaviour {

	private ParticleSystem ps;

	void Awake(){
		ps = GetComponent<ParticleSystem>();
	}

	void OnSpawned(){
		ps.startColor = new Color32(248, 204, 149, 255);

		if(GameController.Instance.depth == GameController.Instance.maxDepth)
			ps.startColor = new Color32(125, 125, 125, 255);
	}

}

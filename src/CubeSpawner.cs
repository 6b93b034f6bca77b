/*
 * Spawns CubePrefab copies at this object's position with random rotation, one roughly every
 * Interval seconds.
 */
using System.Collections;

using UnityEngine;

[AddComponentMenu("")]
public class CubeSpawner : MonoBehaviour
{
	public Transform CubePrefab;
	public float Interval = 0.5f;

	private void Start()
	{
		if (CubePrefab == null) return;

		StartCoroutine(SpawnCube());
	}

	private IEnumerator SpawnCube()
	{
		float timer = 0;

		while (true)
		{
			timer += Time.deltaTime;
			if (timer > Interval)
			{
				// Zeroing drops the overshoot, so each gap is slightly longer than Interval.
				timer = 0;
				Instantiate(CubePrefab, this.transform.position, Random.rotationUniform);
			}

			yield return null;
		}
	}
}

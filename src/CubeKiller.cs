using UnityEngine;

/// <summary> Destroys cubes which hit our kill zone. </summary>
[AddComponentMenu("")]
public class CubeKiller : MonoBehaviour
{
	/// <summary>
	/// Destroys any object entering this trigger, not just cubes.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		Destroy(other.gameObject);
	}
}

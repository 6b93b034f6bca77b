/*
 * Destroys its own GameObject 1.2 seconds after it starts, with no pooling.
 */
using UnityEngine;
using System.Collections;

public class ButtonParticleController : MonoBehaviour {

	void Start () {
        StartCoroutine(CoRemove());
	}

    IEnumerator CoRemove()
    {
        yield return new WaitForSeconds(1.2f);
        Destroy(this.gameObject);
    }
}

using UnityEngine;

public class DebugController : MonoBehaviour {

    private float[] noiseValues;

	// Use this for initialization
	void Start () {
	
	}
}

using UnityEngine;
using System.Collections;

public class TutorialController : MonoBehaviour {
	public int tutorialStep;

	public IEnumerator CoNextTutorialStep() {
		yield break;
	}

	public IEnumerator CoCreateTimedTextBubble(string text, Vector3 position, float delay) {
		yield break;
	}

	public void RemoveAllTextBubbles() {
	}

	public void RemoveAllTutorialArrows() {
	}
}

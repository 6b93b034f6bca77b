using UnityEngine;

public class SettingsMenuController : MonoBehaviour {

	public void Display() {
	}
}

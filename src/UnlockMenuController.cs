using UnityEngine;

public class UnlockMenuController : MonoBehaviour {

	public enum UnlockType { expert, daily }

	public void Display(UnlockType type) {
	}
}

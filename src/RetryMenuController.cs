using UnityEngine;

public class RetryMenuController : MonoBehaviour {
}

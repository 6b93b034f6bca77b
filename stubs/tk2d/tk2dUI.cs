// Stand-in for 2D Toolkit's UI: a button item that sends its click message, a scrollable area that keeps its values, a text input, the camera.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// host-facing: a tap on the item; only an item active in the hierarchy whose BoxCollider is enabled reacts
	public bool Click()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (!gameObject.activeInHierarchy || box == null || !box.enabled) return false;
		if (sendMessageTarget != null && SendMessageOnClickMethodName.Length > 0)
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.RequireReceiver);
		return true;
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float VisibleAreaLength;
	public float ContentLength;

	// The content is not measured here; the values stay as set.
	public void CalculateContentLength(float padding = 0f) { }
}

public class tk2dUITextInput : MonoBehaviour
{
	[SerializeField] string text = "";
	public GameObject SendMessageTarget;
	public string SendMessageOnTextChangeMethodName = "";

	public string Text { get => text; set => text = value; }

	// host-facing: the player typed; sets the text and sends the change message
	public void EnterText(string value)
	{
		text = value;
		if (SendMessageTarget != null && SendMessageOnTextChangeMethodName.Length > 0)
			SendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName, this, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dCamera : MonoBehaviour { }

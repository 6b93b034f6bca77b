// Stand-in for FingerGestures: the tap and drag gesture data the host sends as OnTap / OnDrag, and swipe sectors.
using UnityEngine;

public class FingerGestures
{
	public enum SwipeDirection { None = 0, Right = 1, Left = 2, Up = 4, Down = 8 }

	// The dominant axis of the direction (horizontal on a tie).
	public static SwipeDirection GetSwipeSector(Vector2 direction)
	{
		if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y)) return direction.x >= 0 ? SwipeDirection.Right : SwipeDirection.Left;
		return direction.y >= 0 ? SwipeDirection.Up : SwipeDirection.Down;
	}
}

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public abstract class Gesture
{
	public Vector2 Position { get; set; }
	public GameObject Selection { get; set; }
}

public class TapGesture : Gesture { }

public class DragGesture : Gesture
{
	public ContinuousGesturePhase Phase { get; set; }
	public Vector2 TotalMove { get; set; }
}

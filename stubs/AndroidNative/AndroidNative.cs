// Stand-in for the Android Native plug-in's message box, rate pop-up and share intent; the message box and the share intent print what they would show, the rate pop-up only compiles.
using System;
using UnityEngine;

public enum AndroidDialogResult { YES, NO, RATED, REMIND, DECLINED, CLOSED }

public class AndroidMessage
{
	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidMessage Create(string title, string message)
	{
		Debug.Log("dialog: " + title + " | " + message);
		return new AndroidMessage();
	}
}

public class AndroidRateUsPopUp
{
	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no) => new AndroidRateUsPopUp();
}

public static class AndroidSocialGate
{
	public static event Action<bool, string> OnShareIntentCallback;

	public static void StartShareIntent(string caption, string message, string packageNamePattern = "") { Debug.Log("share " + caption + ": " + message + " (no image)"); }
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "") { Debug.Log("share " + caption + ": " + message + " (image " + texture.width + "x" + texture.height + ")"); }
}

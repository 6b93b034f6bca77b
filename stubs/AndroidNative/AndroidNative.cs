// Stand-in for the Android Native plug-in's message box, rate pop-up and share intent; each prints what it would show; the rate pop-up takes the player's choice from the host.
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

	// The pop-up on screen until the host gives the player's choice (RATED, REMIND or DECLINED).
	public static AndroidRateUsPopUp Shown { get; private set; }

	public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
	{
		Debug.Log("rate pop-up: " + title + " | " + message + " | rated: " + yes + ", remind: " + later + ", declined: " + no);
		return Shown = new AndroidRateUsPopUp();
	}

	public void Choose(AndroidDialogResult result)
	{
		Shown = null;
		ActionComplete?.Invoke(result);
	}
}

public static class AndroidSocialGate
{
	public static event Action<bool, string> OnShareIntentCallback;

	public static void StartShareIntent(string caption, string message, string packageNamePattern = "") { Debug.Log("share " + caption + ": " + message + " (no image)"); }
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "") { Debug.Log("share " + caption + ": " + message + " (image " + texture.width + "x" + texture.height + ")"); }
}

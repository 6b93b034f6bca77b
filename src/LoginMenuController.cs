/*
 * Drives the Google Play login menu. Display wires the buttons, makes the Google Play button log
 * in or out depending on connection state, and slides the menu in. Logout and a successful login
 * both store the auto-login flag and relabel the button. Close slides the menu away, re-enables
 * other buttons and destroys the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SA.Android.GMS.Common;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class LoginMenuController : MonoBehaviour {
	public tk2dUIItem closeButton;
	public tk2dUIItem GPButton;
	public tk2dTextMesh GPButtonText;
	public tk2dTextMesh descText;
	public GameObject MenuParticlePrefab;

	public void Display() {
		closeButton.sendMessageTarget 		= gameObject;
		closeButton.SendMessageOnClickMethodName= "Close";
		ToggleGPButton ();
		StartCoroutine (CoToggleMenu (true));
	}

	void ToggleGPButton() {
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			GPButton.sendMessageTarget 				= gameObject;
			GPButton.SendMessageOnClickMethodName	= "Logout";
			GPButtonText.SetText (LanguageManager.GetText("loginmenu.logout"));
			descText.SetText(LanguageManager.GetText("loginmenu.desc.logout"));
		} else {
			GPButton.sendMessageTarget 				= gameObject;
			GPButton.SendMessageOnClickMethodName	= "Login";
			GPButtonText.SetText (LanguageManager.GetText("loginmenu.login"));
			descText.SetText(LanguageManager.GetText("loginmenu.desc.login"));
		}
	}

	void Close() {
		StartCoroutine (CoToggleMenu (false));
	}

	void Logout() {
		GooglePlayConnection.Instance.Disconnect ();
		ToggleGPButton ();
		ObscuredPrefs.SetBool ("androidDisableAutoLogin", true);
		ObscuredPrefs.Save ();
	}

	public void Login() {
		// Subscribes before connecting so the result is not missed; the handler unsubscribes
		// itself, so each Login call is answered once.
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		GooglePlayConnection.Instance.Connect ();
	}

	void ActionConnectionResultReceived (GooglePlayConnectionResult result) {
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;

		// Results that arrive in any scene other than MainScene change nothing.
		if (LoadManager.GetCurrentScene() == "MainScene") {
			if (result.IsSuccess) {
				ObscuredPrefs.SetBool ("authBefore", true);
				ObscuredPrefs.SetBool ("androidDisableAutoLogin", false);
				ObscuredPrefs.Save ();
				ToggleGPButton ();
			} else {
				print ("ERROR: " + result.code);
				descText.SetText(LanguageManager.GetText("loginmenu.desc.error"));
			}
		}
	}

	IEnumerator CoToggleMenu (bool display) {
		if (display) {
			AudioController.Play ("menuAppear");
			// Slides to half the screen height below the parent origin, then after the 0.3s tween
			// adds a particle effect at the menu's center with sorting order 101.
			transform.DOLocalMove (new Vector3 (0, -(UIUtility.GetScreenHeight () / 2), 0), 0.3f).SetEase (Ease.InQuad);
			yield return new WaitForSeconds(0.3f);
			SortingLayerExposed newMP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			newMP.transform.parent = transform;
			newMP.transform.localPosition = Vector3.zero;
			newMP.UpdateOrder(101);
		} else {
			transform.DOLocalMove (new Vector3 (0, 2000, 0), 0.4f).SetEase (Ease.OutBack);
			// Waits past the 0.4s tween before restoring buttons and destroying the menu.
			yield return new WaitForSeconds (0.5f);
			UIUtility.ToggleButtons(true);
			Destroy (gameObject);
		}
	}
}

/*
 * Asks the player whether to submit the combined score. Display disables the colliders of every
 * object tagged resultMenuButton, stores the score, labels the buttons, sets sorting orders from
 * the layer manager's next highest layer plus 30, and slides the menu in. Yes submits the score
 * for the saved game mode, and No turns off auto-login. Both then slide the menu out, re-enable
 * those colliders and destroy it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SA.Android.GMS.Common;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class LoginRequestMenuController : MonoBehaviour {
	public tk2dUIItem GPButtonYes;
	public tk2dTextMesh GPButtonYesText;
	public tk2dUIItem GPButtonNo;
	public tk2dTextMesh GPButtonNoText;
	public tk2dTextMesh descText;
	public GameObject MenuParticlePrefab;
	public tk2dSlicedSprite bg;
	public tk2dSlicedSprite chain;
	public tk2dSprite chain1;
	public tk2dSlicedSprite GPButtonYesSprite;
	public tk2dSlicedSprite GPButtonNoSprite;

	public int combinedScore;
	
	public void Display(int cb) {
		// Each tagged object must carry a BoxCollider, or GetComponent returns null and this
		// throws.
		GameObject[] gos = GameObject.FindGameObjectsWithTag("resultMenuButton");
		foreach (GameObject go in gos) {
			go.GetComponent<BoxCollider>().enabled = false;
		}
		this.combinedScore = cb;
		GPButtonYes.sendMessageTarget 				= gameObject;
		GPButtonYes.SendMessageOnClickMethodName	= "Yes";
		GPButtonNo.sendMessageTarget 				= gameObject;
		GPButtonNo.SendMessageOnClickMethodName	= "No";
		GPButtonYesText.SetText (LanguageManager.GetText("loginrequest.yes"));
		GPButtonNoText.SetText (LanguageManager.GetText("loginrequest.no"));
		descText.SetText(LanguageManager.GetText("loginrequest.desc"));
		MoveToLayer(GameController.Instance.layerManager.GetNextHighestSortingLayer() + 30);
		StartCoroutine (CoToggleMenu (true));
	}

	void MoveToLayer(int layer) {
		// Background takes the base order, chains, description and button sprites one above, and
		// button labels two above, so labels draw over their sprites.
		bg.SortingOrder = layer;
		chain.SortingOrder = layer + 1;
		chain1.SortingOrder = layer + 1;
		descText.SortingOrder = layer + 1;
		GPButtonYesSprite.SortingOrder = layer + 1;
		GPButtonYesText.SortingOrder = layer + 2;
		GPButtonNoSprite.SortingOrder = layer + 1;
		GPButtonNoText.SortingOrder = layer + 2;
	}

	void Yes() {
		// A gameMode other than normal or expert submits nothing, but the menu still closes.
		if (ObscuredPrefs.GetString("gameMode") == "normal") {
			HighscoreAchievementManager.Instance.SubmitScore(combinedScore, HighscoreAchievementManager.ScoreType.normal);
		} 
		if (ObscuredPrefs.GetString("gameMode") == "expert") {
			HighscoreAchievementManager.Instance.SubmitScore(combinedScore, HighscoreAchievementManager.ScoreType.expert);
		}
		StartCoroutine (CoToggleMenu (false));
	}

	void No() {
		// Declining sets the same flag that Logout in the login menu sets.
		ObscuredPrefs.SetBool ("androidDisableAutoLogin", true);
		ObscuredPrefs.Save ();
		StartCoroutine (CoToggleMenu (false));
	}
	
	IEnumerator CoToggleMenu (bool display) {
		if (display) {
			AudioController.Play ("menuAppear");
			transform.DOLocalMove (new Vector3 (0, -(UIUtility.GetScreenHeight () / 2), 0), 0.3f).SetEase (Ease.InQuad);
			yield return new WaitForSeconds(0.3f);
			SortingLayerExposed newMP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			newMP.transform.parent = transform;
			newMP.transform.localPosition = Vector3.zero;
			newMP.UpdateOrder(101);
		} else {
			transform.DOLocalMove (new Vector3 (0, 2000, 0), 0.4f).SetEase (Ease.OutBack);
			yield return new WaitForSeconds (0.5f);
			// Colliders come back only after the slide-out wait, just before the menu is
			// destroyed.
			GameObject[] gos = GameObject.FindGameObjectsWithTag("resultMenuButton");
			foreach (GameObject go in gos) {
				go.GetComponent<BoxCollider>().enabled = true;
			}
			Destroy (gameObject);
		}
	}
}

/*
 * Lays out the help screen at start: fits the scroll area and its collider to the screen height,
 * raises the unit animations' sorting order, fills localized names and descriptions, and fades the
 * overlay out. Close fades the overlay back in and loads MainScene after one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using CodeStage.AntiCheat.ObscuredTypes;

public class HelpController : MonoBehaviour {
	public List<GAFMovieClip> units;
	public tk2dUIScrollableArea scrollUI;
	public tk2dUIItem closeButton;
	public OverlayController overlayController;
	public List<tk2dTextMesh> unitTexts;
	public List<tk2dTextMesh> unitDesc;
	
	void Start() {
		closeButton.sendMessageTarget 		= gameObject;
		closeButton.SendMessageOnClickMethodName= "Close";
		// Height 1920 gives 1920, heights 2048 or 1024 give 2048, and any other height keeps 2272.
		int visibleArea = 2272;
		if (UIUtility.GetScreenHeight() == 1920) {
			visibleArea = UIUtility.GetScreenHeight();
		} else if (UIUtility.GetScreenHeight() == 2048 || UIUtility.GetScreenHeight() == 1024) {
			visibleArea = 2048;
		}
		scrollUI.VisibleAreaLength = visibleArea;
		BoxCollider boxCollider = scrollUI.GetComponent<BoxCollider> ();
		boxCollider.size 	= new Vector3 (boxCollider.size.x, visibleArea, 0);
		// Uses the size just set, so for 1920 the center sits at y -960 and the collider hangs
		// down from the area's top edge.
		boxCollider.center 	= new Vector3 (boxCollider.size.x / 2, boxCollider.size.y / 2 * -1, 0);
		scrollUI.CalculateContentLength(40);
		foreach (GAFMovieClip unit in units) {
			Renderer[] renderers = unit.GetComponentsInChildren<Renderer>();
			foreach (Renderer childRenderer in renderers) {
				childRenderer.sortingOrder = 10;
			}
		}
		List<string> stringList = new List<string>();
		stringList.Add("wardog");stringList.Add("centaur");stringList.Add("minotaur");stringList.Add("gator");stringList.Add("satyr");stringList.Add("medusa");stringList.Add("cyclops");stringList.Add("mimic");
		// Entries are matched by position with stringList and unitDesc, so unitDesc needs at least
		// as many entries as unitTexts, and unitTexts can have at most eight.
		for (int i = 0; i < unitTexts.Count; i++) {
			unitTexts[i].text = LanguageManager.GetText("help." + stringList[i]);
			unitTexts[i].Commit();
			unitDesc[i].text = LanguageManager.GetText("help." + stringList[i] + ".desc");
			unitDesc[i].Commit();
		}
		StartCoroutine(overlayController.CoHideOverlay(99, new Color32(16, 10, 8, 255)));
	}

	void Close() {
		StartCoroutine(CoChangeScene());
	}

	IEnumerator CoChangeScene() {
		overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
		yield return new WaitForSeconds(1f);
		LoadManager.LoadScene ("MainScene");
	}
}

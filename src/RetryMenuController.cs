using UnityEngine;
using System.Collections;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Menu shown after the first death of a normal or expert game: retry the level from its first
/// turn (through a rewarded video while the game is locked), or decline and go to the result menu.
/// </summary>
public class RetryMenuController : MonoBehaviour {
	public tk2dUIItem yesButton;
	public tk2dSlicedSprite yesButtonSprite;
	public tk2dTextMesh yesButtonText;

	public tk2dUIItem noButton;
	public tk2dSlicedSprite noButtonSprite;
	public tk2dTextMesh noButtonText;

	public tk2dTextMesh descText;
	public tk2dSlicedSprite bg;
	public tk2dTiledSprite[] holderChains;
	public GameObject MenuParticlePrefab;

	// GameController has put the menu above the screen before this runs.
	void Start() {
		this.name = "RetryMenu";
		yesButton.sendMessageTarget = gameObject;
		yesButton.SendMessageOnClickMethodName = "Retry";
		noButton.sendMessageTarget = gameObject;
		noButton.SendMessageOnClickMethodName = "Decline";

		descText.SetText(LanguageManager.GetText("retry.desc"));
		if (ObscuredPrefs.GetBool("isUnlocked"))
			yesButtonText.SetText(LanguageManager.GetText("button.retry"));
		else
			yesButtonText.SetText(LanguageManager.GetText("retry.video"));
		noButtonText.SetText(LanguageManager.GetText("retry.decline"));

		MoveToLayer(GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25);
		StartCoroutine(CoToggleMenu(true));
	}

	/// <summary>
	/// Chains at layer-1, background at layer, text and button sprites at +1, button labels at +2.
	/// </summary>
	void MoveToLayer(int layer) {
		foreach (tk2dTiledSprite item in holderChains) {
			item.SortingOrder = layer - 1;
		}
		bg.SortingOrder = layer;
		descText.SortingOrder = layer + 1;
		yesButtonSprite.SortingOrder = layer + 1;
		yesButtonText.SortingOrder = layer + 2;
		noButtonSprite.SortingOrder = layer + 1;
		noButtonText.SortingOrder = layer + 2;
	}

	void Retry() {
		// A locked game has the ad manager show a rewarded video first; it retries on its own.
		if (ObscuredPrefs.GetBool("isUnlocked"))
			GameController.Instance.Retry();
		else
			AdMediationManager.Instance.ShowVideo(AdMediationManager.InterstitialType.retry);
		StartCoroutine(CoToggleMenu(false));
	}

	void Decline() {
		GameController.Instance.DisplayResultMenu(false);
		StartCoroutine(CoToggleMenu(false));
	}

	IEnumerator CoToggleMenu(bool display) {
		if (display) {
			AudioController.Play("menuAppear");
			transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() / 2), -3), 0.3f).SetEase(Ease.InQuad);
			yield return new WaitForSeconds(0.3f);
			GameController.Instance.Shake(12, 0.2f);
			SortingLayerExposed mP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			mP.transform.parent = transform;
			mP.transform.localPosition = Vector3.zero;
			mP.UpdateOrder(bg.SortingOrder + 10);
		} else {
			// The buttons stay off while the menu leaves, so an answer is given once.
			yesButton.GetComponent<BoxCollider>().enabled = false;
			noButton.GetComponent<BoxCollider>().enabled = false;
			transform.DOLocalMove(new Vector3(0, 2000, -3), 0.4f).SetEase(Ease.OutBack);
			yield return new WaitForSeconds(0.5f);
			Destroy(gameObject);
		}
	}
}

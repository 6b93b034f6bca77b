/*
 * Shows a purchase panel for one UnlockType. Display points the close and buy buttons at methods
 * here by name, picks the description from the type and a price or generic label from
 * PurchaseManager, then slides in. Buy and Close both slide the panel away and destroy it; Buy
 * also calls PurchaseManager.Instance.Unlock.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UnlockMenuController : MonoBehaviour {

	/// <summary>
	/// The member names become part of text keys, so renaming one needs a matching "unlock.desc."
	/// key.
	/// </summary>
	public enum UnlockType { expert, daily }

	public tk2dUIItem closeButton;
	public tk2dUIItem buyButton;
	public tk2dTextMesh buyButtonText;
	public tk2dTextMesh descText;
	public GameObject MenuParticlePrefab;

	public void Display(UnlockType type) {
		closeButton.sendMessageTarget 		= gameObject;
		closeButton.SendMessageOnClickMethodName= "Close";
		buyButton.sendMessageTarget 		= gameObject;
		buyButton.SendMessageOnClickMethodName	= "Buy";

		// The text key is built from the mode, e.g. "unlock.desc.expert".
		descText.SetText(LanguageManager.GetText("unlock.desc." + type.ToString()));
		// Until a localized store price is known, a generic buy label is shown.
		if (string.IsNullOrEmpty(PurchaseManager.Instance.localizedPrice))
			buyButtonText.SetText(LanguageManager.GetText("unlock.button.buy"));
		else
			buyButtonText.SetText(PurchaseManager.Instance.localizedPrice);

		StartCoroutine (CoToggleMenu (true));
	}

	void Buy() {
		// Unlock runs in the same frame; the slide-out keeps running beside it until the object is
		// destroyed.
		StartCoroutine (CoToggleMenu (false));
		PurchaseManager.Instance.Unlock ();
	}

	void Close() {
		StartCoroutine (CoToggleMenu (false));
	}

	IEnumerator CoToggleMenu (bool display) {
		if (display) {
			AudioController.Play ("menuAppear");
			// Same motion as the settings panel: down to half the screen height over 0.3 s, then
			// particles at order 101.
			transform.DOLocalMove (new Vector3 (0, -(UIUtility.GetScreenHeight () / 2), 0), 0.3f).SetEase (Ease.InQuad);
			yield return new WaitForSeconds(0.3f);
			SortingLayerExposed newMP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			newMP.transform.parent = transform;
			newMP.transform.localPosition = Vector3.zero;
			newMP.UpdateOrder(101);
		} else {
			transform.DOLocalMove (new Vector3 (0, 2000, 0), 0.4f).SetEase (Ease.OutBack);
			yield return new WaitForSeconds (0.5f);
			UIUtility.ToggleButtons(true);
			Destroy (gameObject);
		}
	}
}

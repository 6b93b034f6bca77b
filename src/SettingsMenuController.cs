/*
 * Drives a settings panel. Display points each tk2d button at a method of this object by name,
 * fills the localized labels and slides the panel in. The sound and music toggles each flip a flag
 * in ObscuredPrefs, set the matching AudioController category volume, relabel the buttons and
 * save. Help and Tutorial ask MainController's overlay controller for an overlay and load another
 * scene a second later; Tutorial first stores "tutorial" as the game mode. Close slides the panel
 * away, calls UIUtility.ToggleButtons(true) and destroys the panel's object, so a panel serves one
 * showing.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class SettingsMenuController : MonoBehaviour {
	public tk2dUIItem closeButton;
	public tk2dUIItem soundButton;
	public tk2dTextMesh soundButtonText;
	public tk2dUIItem musicButton;
	public tk2dTextMesh musicButtonText;
	public tk2dUIItem helpButton;
	public tk2dTextMesh helpButtonText;
	public tk2dUIItem tutorialButton;
	public tk2dTextMesh tutorialButtonText;
	/// <summary>
	/// Instantiated once the panel has arrived; the prefab needs a SortingLayerExposed component,
	/// or GetComponent gives null and the lines after it throw.
	/// </summary>
	public GameObject MenuParticlePrefab;

	/// <summary>
	/// Button clicks reach this object by method name, so each string here must match one of the
	/// methods below exactly; a misspelt or renamed method leaves its button with no handler.
	/// </summary>
	public void Display() {
		closeButton.sendMessageTarget 		= gameObject;
		closeButton.SendMessageOnClickMethodName= "Close";
		soundButton.sendMessageTarget 		= gameObject;
		soundButton.SendMessageOnClickMethodName= "ToggleSound";
		musicButton.sendMessageTarget 		= gameObject;
		musicButton.SendMessageOnClickMethodName= "ToggleMusic";
		helpButton.sendMessageTarget 		= gameObject;
		helpButton.SendMessageOnClickMethodName	= "Help";
		tutorialButton.sendMessageTarget 	= gameObject;
		tutorialButton.SendMessageOnClickMethodName= "Tutorial";

		helpButtonText.SetText(LanguageManager.GetText("settings.help"));
		tutorialButtonText.SetText(LanguageManager.GetText("settings.tutorial"));
		// Labels come from the stored flags, so the panel opens showing the saved settings.
		UpdateLabels();
		// Display returns at once; the slide-in and particles finish over the next 0.3 seconds.
		StartCoroutine (CoToggleMenu (true));
	}

	void UpdateLabels() {
		// The label key follows the stored flag; for example, sound stored as true gives
		// "button.sound.on".
		soundButtonText.SetText(LanguageManager.GetText(ObscuredPrefs.GetBool("sound") ? "button.sound.on" : "button.sound.off"));
		musicButtonText.SetText(LanguageManager.GetText(ObscuredPrefs.GetBool("music") ? "button.music.on" : "button.music.off"));
	}

	// Stored and applied as the pause menu does: "on" uses volume 0.5, "off" mutes the category.
	// The menu music keeps playing, so turning the music on again makes it heard.
	void ToggleSound() {
		// The flag is flipped and then read back, so the volume and label below follow the new
		// value; Save runs last to write it out.
		ObscuredPrefs.SetBool("sound", !ObscuredPrefs.GetBool("sound"));
		AudioController.SetCategoryVolume("Sound", ObscuredPrefs.GetBool("sound") ? 0.5f : 0.0f);
		UpdateLabels();
		ObscuredPrefs.Save();
	}

	void ToggleMusic() {
		ObscuredPrefs.SetBool("music", !ObscuredPrefs.GetBool("music"));
		AudioController.SetCategoryVolume("Music", ObscuredPrefs.GetBool("music") ? 0.5f : 0.0f);
		UpdateLabels();
		ObscuredPrefs.Save();
	}

	void Help() {
		StartCoroutine (CoChangeScene ("HelpScene"));
	}

	// The tutorial is played in GameScene under its own mode.
	void Tutorial() {
		// Saved before the scene change starts, so the stored mode is already written when
		// GameScene loads.
		ObscuredPrefs.SetString("gameMode", "tutorial");
		ObscuredPrefs.Save();
		StartCoroutine (CoChangeScene ("GameScene"));
	}

	void Close() {
		StartCoroutine (CoToggleMenu (false));
	}

	IEnumerator CoChangeScene (string scene) {
		// MainController is found by object name on every call; if no object has that name, Find
		// gives null and this line throws before any scene loads.
		GameObject.Find("MainController").GetComponent<MainController>().overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
		// The scene loads one second after the overlay is requested.
		yield return new WaitForSeconds(1f);
		LoadManager.LoadScene(scene);
	}

	IEnumerator CoToggleMenu (bool display) {
		if (display) {
			AudioController.Play ("menuAppear");
			// Moves to half the screen height below the parent's origin over 0.3 s; for example, a
			// height of 1136 gives y = -568.
			transform.DOLocalMove (new Vector3 (0, -(UIUtility.GetScreenHeight () / 2), 0), 0.3f).SetEase (Ease.InQuad);
			// This wait matches the 0.3 s tween, so the particles appear only after the move ends.
			yield return new WaitForSeconds(0.3f);
			SortingLayerExposed newMP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			// Parented to the panel, so the particles move with it and are destroyed with it.
			newMP.transform.parent = transform;
			newMP.transform.localPosition = Vector3.zero;
			newMP.UpdateOrder(101);
		} else {
			// Moves up to y 2000 with an overshooting ease; the 0.5 s wait outlasts the 0.4 s
			// tween, so the move has ended before Destroy also ends this coroutine.
			transform.DOLocalMove (new Vector3 (0, 2000, 0), 0.4f).SetEase (Ease.OutBack);
			yield return new WaitForSeconds (0.5f);
			UIUtility.ToggleButtons(true);
			Destroy (gameObject);
		}
	}
}

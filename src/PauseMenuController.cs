/*
 * Runs the in-game pause menu. Awake binds the four buttons to this object's methods by name and
 * sets localized labels from the saved sound and music flags. ToggleMenu(true), started by
 * Display, pauses the game, raises every menu part above the current top layer and drops the panel
 * in. ToggleMenu(false), started by Resume, fades the panel out, unpauses and despawns it into the
 * "Pool" pool. Quit deletes the saved game and loads "MainScene" behind an opaque overlay, while
 * the toggles flip, apply and save the audio flags.
 */
using UnityEngine;
using System.Collections;

using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;
using DG.Tweening;

public class PauseMenuController : MonoBehaviour
{
	public tk2dUIItem quitButton;
	public tk2dSlicedSprite quitButtonSprite;
	public tk2dTextMesh quitButtonText;

	public tk2dUIItem resumeButton;
	public tk2dSlicedSprite resumeButtonSprite;
	public tk2dTextMesh resumeButtonText;

	public tk2dUIItem soundButton;
	public tk2dSlicedSprite soundButtonSprite;
	public tk2dTextMesh soundButtonText;

	public tk2dUIItem musicButton;
	public tk2dSlicedSprite musicButtonSprite;
	public tk2dTextMesh musicButtonText;

	public tk2dSlicedSprite menu;
	public tk2dSprite deco0;
	public tk2dSprite deco1;
	public tk2dSprite deco2;

	public tk2dSlicedSprite overlay;
	public tk2dTiledSprite[] holderChains;

	void  Awake()
	{
		// Clicks reach the handlers by method-name string through tk2d's send-message hook, so
		// renaming Quit, Resume, ToggleSound or ToggleMusic breaks the buttons without a compile
		// error.
		quitButton.sendMessageTarget = this.gameObject;
		quitButton.SendMessageOnClickMethodName = "Quit";

		resumeButton.sendMessageTarget = this.gameObject;
		resumeButton.SendMessageOnClickMethodName = "Resume";

		soundButton.sendMessageTarget = this.gameObject;
		soundButton.SendMessageOnClickMethodName = "ToggleSound";

		musicButton.sendMessageTarget = this.gameObject;
		musicButton.SendMessageOnClickMethodName = "ToggleMusic";

		quitButtonText.SetText(LanguageManager.GetText("button.quit"));

		if (ObscuredPrefs.GetBool("sound"))
			soundButtonText.SetText(LanguageManager.GetText("button.sound.on"));
		else
			soundButtonText.SetText(LanguageManager.GetText("button.sound.off"));

		if (ObscuredPrefs.GetBool("music"))
			musicButtonText.SetText(LanguageManager.GetText("button.music.on"));
		else
			musicButtonText.SetText(LanguageManager.GetText("button.music.off"));
	}

	public void  Display()
	{
		this.name = "PauseMenu";
		StartCoroutine(ToggleMenu(true));
	}

	void Quit()
	{
		// The saved game is removed before the fade starts, so quitting discards the run.
		SaveStateManager.Instance.DeleteGameState();
		StartCoroutine(CoQuit());
	}

	IEnumerator CoQuit()
	{
		// The opaque overlay sits 25 above the highest layer in use, hiding the scene during the
		// one-second wait before the load.
		GameController.Instance.overlayController.DisplayOverlay(GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25, new Color32(16, 10, 8, 255));

		yield return new WaitForSeconds(1);

		LoadManager.LoadScene("MainScene");
	}

	void Resume()
	{
		StartCoroutine(ToggleMenu(false));
	}

	void UpdateSortOrder()
	{
		// Example: if the next highest layer is 100, the menu gets 125, the overlay 123, the
		// chains 124, the button sprites and decorations 126 and the button texts 127, so each
		// text draws over its sprite and the whole menu draws over the game.
		menu.SortingOrder = GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25;
		overlay.SortingOrder = menu.SortingOrder - 2;

		foreach (tk2dTiledSprite item in holderChains)
		{
			item.SortingOrder = menu.SortingOrder - 1;
		}

		quitButtonSprite.SortingOrder = menu.SortingOrder + 1;
		quitButtonText.SortingOrder = menu.SortingOrder + 2;

		resumeButtonSprite.SortingOrder = menu.SortingOrder + 1;
		resumeButtonText.SortingOrder = menu.SortingOrder + 2;

		soundButtonSprite.SortingOrder = menu.SortingOrder + 1;
		soundButtonText.SortingOrder = menu.SortingOrder + 2;

		musicButtonSprite.SortingOrder = menu.SortingOrder + 1;
		musicButtonText.SortingOrder = menu.SortingOrder + 2;

		deco0.SortingOrder = menu.SortingOrder + 1;
		deco1.SortingOrder = menu.SortingOrder + 1;
		deco2.SortingOrder = menu.SortingOrder + 1;
	}

	public IEnumerator ToggleMenu(bool display)
	{
		if (display)
		{
			GameController.Instance.isPause = true;
			UpdateSortOrder();

			gameObject.transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() / 2), -3), 0.3f).SetEase(Ease.InQuad);

			// Waits out the 0.3 s drop, so the shake and the particles, placed 10 above the menu,
			// fire as the panel lands.
			yield return new WaitForSeconds(0.3f);

			GameController.Instance.Shake(12, 0.2f);

			SortingLayerExposed mP = PoolManager.Pools["Pool"].Spawn("MenuParticles").GetComponent<SortingLayerExposed>();
			mP.transform.parent = transform;
			mP.transform.localPosition = Vector3.zero;
			mP.UpdateOrder(menu.SortingOrder + 10);

			HOTween.To(overlay, 1f, "color", new Color(overlay.color.r, overlay.color.g,  overlay.color.b,  0.5f), false, EaseType.EaseOutSine, 0);
		} else
		{
			// Closing runs in reverse: the overlay fades first, then the panel lifts to y 1600.
			// The 0.35 s wait outlasts the 0.3 s move, so the move ends before the game unpauses
			// and the object is despawned.
			HOTween.To(overlay, 0.2f, "color", new Color(overlay.color.r, overlay.color.g,  overlay.color.b,  0), false, EaseType.EaseOutSine, 0);

			yield return new WaitForSeconds(0.2f);

			gameObject.transform.DOLocalMove(new Vector3(0, 1600, -3), 0.3f).SetEase(Ease.InOutSine);
			yield return new WaitForSeconds(0.35f);

			GameController.Instance.isPause = false;
			PoolManager.Pools["Pool"].Despawn(transform, PoolManager.Pools["Pool"].transform);
		}


	}

	void ToggleSound()
	{
		// Writes the opposite of the stored flag and sets the category volume to 0 or 0.5. The
		// label is then chosen from the value just written, and Save persists it.
		if (ObscuredPrefs.GetBool("sound"))
		{
			ObscuredPrefs.SetBool("sound", false);
			AudioController.SetCategoryVolume("Sound", 0.0f);
		}
		else
		{
			ObscuredPrefs.SetBool("sound", true);
			AudioController.SetCategoryVolume("Sound", 0.5f);
		}

		if (ObscuredPrefs.GetBool("sound"))
			soundButtonText.SetText(LanguageManager.GetText("button.sound.on"));
		else
			soundButtonText.SetText(LanguageManager.GetText("button.sound.off"));
		
		ObscuredPrefs.Save();
	}

	void ToggleMusic()
	{
		if (ObscuredPrefs.GetBool("music"))
		{
			ObscuredPrefs.SetBool("music", false);
			AudioController.SetCategoryVolume("Music", 0.0f);
			// Besides muting the category, the two named tracks are stopped here and restarted in
			// the other branch.
			AudioController.Stop("desertAmbient");
			AudioController.Stop("gameMusic");
		}
		else
		{
			ObscuredPrefs.SetBool("music", true);
			AudioController.SetCategoryVolume("Music", 0.5f);
			AudioController.Play("desertAmbient");
			AudioController.Play("gameMusic");
		}

		if (ObscuredPrefs.GetBool("music"))
			musicButtonText.SetText(LanguageManager.GetText("button.music.on"));
		else
			musicButtonText.SetText(LanguageManager.GetText("button.music.off"));
		
		ObscuredPrefs.Save();
	}

}

/*
 * Runs the main menu: wires each button to a handler by method name, sets localized labels and the
 * unlock price, starts the menu music and fades out the scene overlay. Normal and Trophy load a
 * scene through CoChangeScene, while Expert and Daily go ahead only when the isUnlocked pref is
 * true and otherwise open an unlock menu. Settings, the login button and the locked modes
 * instantiate menu prefabs under dailyController.mainAnchor at y 1500, from where their Display
 * calls take over. Most handlers first turn all buttons off through
 * UIUtility.ToggleButtons(false), and nothing in this class turns them back on.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class MainController : MonoBehaviour
{
	public tk2dUIItem normalButton;
	public tk2dUIItem expertButton;
	public tk2dUIItem dailyButton;
	public tk2dUIItem trophyButton;
	public tk2dUIItem unlockButton;
	public tk2dUIItem restoreButton;
	public tk2dUIItem androidLogin;
	public tk2dUIItem settingsButton;
	public tk2dTextMesh normalButtonText;
	public tk2dTextMesh expertButtonText;
	public tk2dTextMesh dailyButtonText;
	public tk2dTextMesh trophyButtonText;
	public tk2dTextMesh unlockButtonText;
	public tk2dTextMesh restoreButtonText;
	public DailyController dailyController;
	public OverlayController overlayController;
	public StartAnimationController startAnimationController;
	public string sceneToLoad;
	public tk2dCamera cam;
	public GameObject UnlockMenuPrefab;
	public GameObject LoginMenuPrefab;
	public GameObject SettingsMenuPrefab;

	void Start()
	{
		// Handlers are found by the method names set here, so renaming a handler without updating
		// its string leaves the button doing nothing.
		normalButton.sendMessageTarget = gameObject;
		normalButton.SendMessageOnClickMethodName = "Normal";

		expertButton.sendMessageTarget = gameObject;
		expertButton.SendMessageOnClickMethodName = "Expert";

		dailyButton.sendMessageTarget = gameObject;
		dailyButton.SendMessageOnClickMethodName = "Daily";

		trophyButton.sendMessageTarget = gameObject;
		trophyButton.SendMessageOnClickMethodName = "Trophy";

		unlockButton.sendMessageTarget = gameObject;
		unlockButton.SendMessageOnClickMethodName = "Unlock";

		restoreButton.sendMessageTarget = gameObject;
		restoreButton.SendMessageOnClickMethodName = "Restore";

		settingsButton.sendMessageTarget = gameObject;
		settingsButton.SendMessageOnClickMethodName = "Settings";

		androidLogin.sendMessageTarget = gameObject;
		androidLogin.SendMessageOnClickMethodName = "OpenLoginMenu";

		normalButtonText.SetText(LanguageManager.GetText("button.normal"));
		expertButtonText.SetText(LanguageManager.GetText("button.expert"));
		dailyButtonText.SetText(LanguageManager.GetText("button.daily"));
		restoreButtonText.SetText(LanguageManager.GetText("button.restore"));

		// The restore button starts hidden in every case; neither branch below shows it.
		restoreButton.gameObject.SetActive(false);

		if (ObscuredPrefs.GetBool("isUnlocked"))
		{
			unlockButton.gameObject.SetActive(false);
			restoreButton.gameObject.SetActive(false);
		}
		else
		{
			// Without a localized price from the store the button falls back to a generic buy
			// label.
			if (string.IsNullOrEmpty(PurchaseManager.Instance.localizedPrice))
			{
				unlockButtonText.SetText(LanguageManager.GetText("unlock.button.buy"));
			}
			else
			{
				unlockButtonText.SetText(PurchaseManager.Instance.localizedPrice);
			}
		}

		// Checking first keeps music that is already playing from being started again.
		if (!AudioController.IsPlaying("menuMusic"))
		{
			AudioObject menuMusicObject = AudioController.Play("menuMusic");
			if (menuMusicObject != null)
			{
				menuMusicObject.FadeIn(1f);
			}
		}

		AudioController.Stop("desertAmbient");
		AudioController.Stop("gameMusic");
		AudioController.Stop("resultMusic");

		// The overlay colour matches the one CoChangeScene shows, so entering and leaving the menu
		// fade through the same colour.
		StartCoroutine(overlayController.CoHideOverlay(99, new Color32(16, 10, 8, 255)));
	}

	void Normal()
	{
		UIUtility.ToggleButtons(false);

		// Save writes the mode to storage before the scene switch begins.
		ObscuredPrefs.SetString("gameMode", "normal");
		ObscuredPrefs.Save();

		sceneToLoad = "GameScene";

		StartCoroutine(CoChangeScene());
	}

	void Settings()
	{
		UIUtility.ToggleButtons(false);

		SettingsMenuController settingsMenu = Instantiate(SettingsMenuPrefab).GetComponent<SettingsMenuController>();
		settingsMenu.transform.parent = dailyController.mainAnchor;
		settingsMenu.transform.localPosition = new Vector3(0, 1500, 0);

		settingsMenu.Display();
	}

	IEnumerator CoChangeScene()
	{
		if (sceneToLoad == "GameScene")
		{
			// The outro runs on the animation controller's own object; this coroutine waits 1
			// second here and 1 more below, 2 seconds in all, before loading.
			startAnimationController.StartCoroutine(startAnimationController.CoDisplayOutro());
			yield return new WaitForSeconds(1f);
		}
		else
		{
			// Other scenes get the colour overlay instead and load 1 second later.
			overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
		}

		yield return new WaitForSeconds(1f);

		LoadManager.LoadScene(sceneToLoad);
	}

	void Expert()
	{
		UIUtility.ToggleButtons(false);

		// The mode is stored even when the player is locked and sent to the unlock menu instead.
		ObscuredPrefs.SetString("gameMode", "expert");
		ObscuredPrefs.Save();

		if (ObscuredPrefs.GetBool("isUnlocked"))
		{
			sceneToLoad = "GameScene";

			StartCoroutine(CoChangeScene());
		}
		else
		{
			UnlockMenuController unlockMenu = Instantiate(UnlockMenuPrefab).GetComponent<UnlockMenuController>();
			unlockMenu.transform.parent = dailyController.mainAnchor;
			unlockMenu.transform.localPosition = new Vector3(0, 1500, 0);
			unlockMenu.Display(UnlockMenuController.UnlockType.expert);
		}
	}

	void Daily()
	{
		UIUtility.ToggleButtons(false);

		if (ObscuredPrefs.GetBool("isUnlocked"))
		{
			dailyController.Load();
		}
		else
		{
			UnlockMenuController unlockMenu = Instantiate(UnlockMenuPrefab).GetComponent<UnlockMenuController>();
			unlockMenu.transform.parent = dailyController.mainAnchor;
			unlockMenu.transform.localPosition = new Vector3(0, 1500, 0);
			unlockMenu.Display(UnlockMenuController.UnlockType.daily);
		}
	}

	void Trophy()
	{
		sceneToLoad = "TrophyScene";

		StartCoroutine(CoChangeScene());
	}

	void Unlock()
	{
		UIUtility.ToggleButtons(false);

		// Purchase and restore are handed to PurchaseManager; this class does nothing more with
		// the result.
		PurchaseManager.Instance.Unlock();
	}

	void Restore()
	{
		UIUtility.ToggleButtons(false);
		PurchaseManager.Instance.Restore();
	}

	void OpenLoginMenu()
	{
		UIUtility.ToggleButtons(false);

		LoginMenuController loginMenu = Instantiate(LoginMenuPrefab).GetComponent<LoginMenuController>();
		loginMenu.transform.parent = dailyController.mainAnchor;
		loginMenu.transform.localPosition = new Vector3(0, 1500, 0);

		loginMenu.Display();
	}
}

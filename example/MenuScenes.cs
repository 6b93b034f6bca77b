// MainScene, HelpScene and TrophyScene as the editor held them, and the menu prefabs their controllers instantiate.
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;

public static class MenuScenes
{
	/// <summary>
	/// Set once the first MainScene build has made the managers; Restart clears it.
	/// </summary>
	static bool managersMade;
	static GameObject overlayPrefab, menuParticlePrefab, resultItemPrefab, unlockMenuPrefab, loginMenuPrefab, settingsMenuPrefab,
		usernameMenuPrefab, dailyResultMenuPrefab, dailyErrorMenuPrefab;

	// The next MainScene is the program's first: it brings the managers a start scene held.
	public static void Restart() { managersMade = false; }

	// ---- prefabs (assets; made again after EngineHost.Reset destroyed them) ----

	static void MakePrefabs()
	{
		// Unity's == treats a destroyed object as null, so after EngineHost.Reset destroyed these
		// assets this check lets them be made again. Otherwise the existing set is reused.
		if (overlayPrefab != null) return;

		overlayPrefab = EngineHost.CreatePrefab("Overlay");
		tk2dSlicedSprite overlay = overlayPrefab.AddComponent<tk2dSlicedSprite>();
		overlay.SetSprite("overlay");
		// The overlay covers the whole screen at its current size.
		overlay.dimensions = new Vector2(UIUtility.GetScreenWidth(), UIUtility.GetScreenHeight());

		// The menus' particles are instantiated, not pooled: they remove themselves.
		menuParticlePrefab = EngineHost.CreatePrefab("MenuParticle");
		menuParticlePrefab.AddComponent<ParticleSystem>();
		menuParticlePrefab.AddComponent<SortingLayerExposed>();
		menuParticlePrefab.AddComponent<ButtonParticleController>();

		ResultItemController row = EngineHost.CreatePrefab("ResultItem").AddComponent<ResultItemController>();
		Transform r = row.transform;
		// The row layout runs left to right: rank at x -450, then name, depth icon and text, skull
		// icon, and score, all on a 1000 by 160 background.
		row.bg = Build.Sliced("bg", r, 1000, 160);
		row.rankText = Build.Text("rankText", r, -450);
		row.playerText = Build.Text("playerText", r, -350);
		row.depthIcon = Build.Sprite("depthIcon", r, 150);
		row.depthText = Build.Text("depthText", r, 200);
		row.skullicon = Build.Sprite("skullicon", r, 320);
		row.scoreText = Build.Text("scoreText", r, 370);
		resultItemPrefab = row.gameObject;

		// Every menu gets a top-right close button and the shared menuParticlePrefab. Order
		// matters only where one prefab uses another: the daily result menu needs resultItemPrefab
		// to exist first.
		UnlockMenuController unlock = Menu<UnlockMenuController>("UnlockMenu");
		unlock.closeButton = Close(unlock.transform);
		unlock.descText = Build.Text("descText", unlock.transform, 0, 200);
		unlock.buyButton = Build.Button("buyButton", unlock.transform, 0, -250, 600, 180);
		unlock.buyButtonText = Build.Label(unlock.buyButton);
		unlock.MenuParticlePrefab = menuParticlePrefab;
		unlockMenuPrefab = unlock.gameObject;

		SettingsMenuController settings = Menu<SettingsMenuController>("SettingsMenu");
		settings.closeButton = Close(settings.transform);
		settings.soundButton = Build.Button("soundButton", settings.transform, 0, 300, 600, 160);
		settings.soundButtonText = Build.Label(settings.soundButton);
		settings.musicButton = Build.Button("musicButton", settings.transform, 0, 100, 600, 160);
		settings.musicButtonText = Build.Label(settings.musicButton);
		settings.helpButton = Build.Button("helpButton", settings.transform, 0, -100, 600, 160);
		settings.helpButtonText = Build.Label(settings.helpButton);
		settings.tutorialButton = Build.Button("tutorialButton", settings.transform, 0, -300, 600, 160);
		settings.tutorialButtonText = Build.Label(settings.tutorialButton);
		settings.MenuParticlePrefab = menuParticlePrefab;
		settingsMenuPrefab = settings.gameObject;

		LoginMenuController login = Menu<LoginMenuController>("LoginMenu");
		login.closeButton = Close(login.transform);
		login.descText = Build.Text("descText", login.transform, 0, 200);
		login.GPButton = Build.Button("GPButton", login.transform, 0, -250, 600, 180);
		login.GPButtonText = Build.Label(login.GPButton);
		login.MenuParticlePrefab = menuParticlePrefab;
		loginMenuPrefab = login.gameObject;

		UsernameMenuController user = Menu<UsernameMenuController>("UsernameMenu");
		user.closeButton = Close(user.transform);
		user.descText = Build.Text("descText", user.transform, 0, 250);
		// The input's background is parented to the input itself, so it moves with it.
		user.textInput = Build.Add<tk2dUITextInput>("textInput", user.transform);
		Build.Sliced("textInputBg", user.textInput.transform, 700, 140);
		user.okButton = Build.Button("okButton", user.transform, 0, -300, 400, 180);
		user.MenuParticlePrefab = menuParticlePrefab;
		usernameMenuPrefab = user.gameObject;

		DailyResultMenuController result = Menu<DailyResultMenuController>("DailyResultMenu");
		result.closeButton = Close(result.transform);
		result.descText = Build.Text("descText", result.transform, 0, 400);
		result.errorText = Build.Text("errorText", result.transform, 0, 0);
		// Build.Scroll returns the area's content transform through result.content, which is where
		// rows made from resultItemPrefab go.
		result.scrollUI = Build.Scroll("scrollUI", result.transform, -500, 250, 1000, 700, out result.content);
		result.resultItemPrefab = resultItemPrefab;
		result.MenuParticlePrefab = menuParticlePrefab;
		dailyResultMenuPrefab = result.gameObject;

		DailyErrorController error = Menu<DailyErrorController>("DailyErrorMenu");
		error.closeButton = Close(error.transform);
		error.errorText = Build.Text("errorText", error.transform);
		error.MenuParticlePrefab = menuParticlePrefab;
		dailyErrorMenuPrefab = error.gameObject;
	}

	// A menu panel: its controller on the root, a background.
	static T Menu<T>(string name) where T : MonoBehaviour
	{
		// Every menu root gets a 1000 by 1100 background named menuBg, and callers add their
		// controls on top of it.
		T menu = EngineHost.CreatePrefab(name).AddComponent<T>();
		Build.Sliced("menuBg", menu.transform, 1000, 1100);
		return menu;
	}

	static tk2dUIItem Close(Transform menu)
	{
		// Shared by all menus: x 420, y 480 inside the 1000 by 1100 background places it near the
		// top right corner.
		return Build.Button("closeButton", menu, 420, 480, 140, 140);
	}

	static tk2dCamera MakeCamera()
	{
		GameObject cam = Build.Obj("Main Camera");
		// z -10 puts the camera in front of content at z 0.
		cam.transform.localPosition = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>();
		return cam.AddComponent<tk2dCamera>();
	}

	static OverlayController Overlay(GameObject go)
	{
		// Each scene and each manager gets its own OverlayController, all using the same overlay
		// prefab.
		OverlayController overlay = go.AddComponent<OverlayController>();
		overlay.OverlayPrefab = overlayPrefab;
		return overlay;
	}

	// The screen's top centre, where the menus hang.
	static Transform Anchor(string name)
	{
		// Half the screen height above the centre is the top edge, so menus hung here use negative
		// y to move down.
		return Build.Obj(name, null, 0, UIUtility.GetScreenHeight() / 2).transform;
	}

	// A fade is on the screen (the scene is about to change or has just come in), or the menu's
	// outro runs before the game scene loads.
	public static bool SceneChangePending()
	{
		// Needs MakePrefabs to have set overlayPrefab. A clone of the overlay on screen means a
		// fade is running.
		if (GameObject.Find(overlayPrefab.name + "(Clone)")) return true;
		GameObject main = GameObject.Find("MainController");
		// The sliders are created with alpha 0, so any alpha above 0 on sliderLeft means the outro
		// has started.
		return main && main.GetComponent<MainController>().startAnimationController.sliderLeft.color.a > 0;
	}

	// ---- MainScene ----

	public static void BuildMainScene()
	{
		MakePrefabs();
		int h = UIUtility.GetScreenHeight(), w = UIUtility.GetScreenWidth();
		tk2dCamera cam = MakeCamera();
		// The language is fixed to English.
		Build.Add<LanguageController>("LanguageController").currentLanguage = Language.english;
		OverlayController overlay = Overlay(Build.Obj("OverlayController"));
		Transform anchor = Anchor("MainAnchor");

		IntroController intro = Build.Add<IntroController>("IntroController");
		intro.logo = Build.Sprite("logo", anchor, 0, -280);
		intro.enyo = Build.Sprite("hero", anchor, -23, -554);
		intro.monstersMiddle = Build.Sprite("monstersMiddle", anchor, 49, -1545);
		intro.monstersFront = Build.Sprite("monstersFront", anchor, 0, -1728);
		intro.desktop = Build.Obj("desktop", anchor).transform;
		intro.monstersFrontDesktop = Build.Sprite("monstersFrontDesktop", intro.desktop);
		// The desktop art starts hidden.
		intro.desktop.gameObject.SetActive(false);
		intro.buttons = Build.Obj("buttons", anchor).transform;

		StartAnimationController outro = Build.Add<StartAnimationController>("StartAnimationController");
		// The two full-screen sliders start one screen width left and right of centre, at -h / 2,
		// the screen's middle. With w 1280 they sit at x -1280 and 1280.
		outro.sliderLeft = Build.Sliced("sliderLeft", anchor, w, h, -w, -h / 2);
		outro.sliderRight = Build.Sliced("sliderRight", anchor, w, h, w, -h / 2);
		outro.sliderLeft.color = outro.sliderRight.color = new Color(0.06f, 0.04f, 0.03f, 0);
		// The outro animates the same logo, hero and monster sprites that the intro made.
		outro.enyo = intro.enyo;
		outro.logo = intro.logo;
		outro.middleMonsters = intro.monstersMiddle;

		DailyController daily = Build.Add<DailyController>("DailyController");
		daily.mainAnchor = anchor;
		daily.overlayController = overlay;
		daily.UsernameMenuPrefab = usernameMenuPrefab;
		daily.dailyResultMenuPrefab = dailyResultMenuPrefab;
		daily.ErrorMenuPrefab = dailyErrorMenuPrefab;

		MainController main = Build.Add<MainController>("MainController");
		Transform b = intro.buttons;
		// The main buttons stack 200 units apart. Unlock and restore take the same spot at y
		// -1700, and the three small buttons share a row at y -1950.
		main.normalButton = Build.Button("normalButton", b, 0, -1100, 700, 180, "button");
		main.expertButton = Build.Button("expertButton", b, 0, -1300, 700, 180, "button");
		main.dailyButton = Build.Button("dailyButton", b, 0, -1500, 700, 180, "button");
		main.unlockButton = Build.Button("unlockButton", b, 0, -1700, 700, 180, "button");
		main.restoreButton = Build.Button("restoreButton", b, 0, -1700, 700, 180, "button");
		main.trophyButton = Build.Button("trophyButton", b, -400, -1950, 180, 180, "button");
		main.androidLogin = Build.Button("androidLogin", b, 0, -1950, 180, 180, "button");
		main.settingsButton = Build.Button("settingsButton", b, 400, -1950, 180, 180, "button");
		main.normalButtonText = Build.Label(main.normalButton);
		main.expertButtonText = Build.Label(main.expertButton);
		main.dailyButtonText = Build.Label(main.dailyButton);
		main.unlockButtonText = Build.Label(main.unlockButton);
		main.restoreButtonText = Build.Label(main.restoreButton);
		main.trophyButtonText = Build.Label(main.trophyButton);
		main.dailyController = daily;
		main.overlayController = overlay;
		main.startAnimationController = outro;
		main.cam = cam;
		main.UnlockMenuPrefab = unlockMenuPrefab;
		main.LoginMenuPrefab = loginMenuPrefab;
		main.SettingsMenuPrefab = settingsMenuPrefab;

		// Everything above is rebuilt on every MainScene; the managers below are made only on the
		// first, until Restart runs.
		if (managersMade) return;
		managersMade = true;
		GameObject purchase = Build.Obj("PurchaseManager");
		// The purchase and ad managers each get an OverlayController on their own object.
		purchase.AddComponent<PurchaseManager>().overlayController = Overlay(purchase);
		GameObject ads = Build.Obj("AdMediationManager");
		ads.AddComponent<AdMediationManager>().overlayController = Overlay(ads);
		Build.Add<HighscoreAchievementManager>("HighscoreAchievementManager");
		Build.Add<AndroidBackButtonController>("AndroidBackButtonController");
	}

	// ---- HelpScene ----

	public static void BuildHelpScene()
	{
		MakePrefabs();
		MakeCamera();
		OverlayController overlay = Overlay(Build.Obj("OverlayController"));
		Transform anchor = Anchor("UpperCenterAnchor");

		HelpController help = Build.Add<HelpController>("HelpController");
		help.overlayController = overlay;
		// Close sits at the top right, the same place as in the trophy scene.
		help.closeButton = Build.Button("closeButton", anchor, 540, -100, 140, 140, "button");
		Transform content;
		// The scroll area spans 1280 units from x -640 and covers the whole screen height.
		help.scrollUI = Build.Scroll("scrollUI", anchor, -640, 0, 1280, UIUtility.GetScreenHeight(), out content);
		help.units = new List<GAFMovieClip>();
		help.unitTexts = new List<tk2dTextMesh>();
		help.unitDesc = new List<tk2dTextMesh>();
		// The rows follow HelpController's order of creatures.
		string[] creatures = { "wardog", "centaur", "minotaur", "gator", "satyr", "medusa", "cyclops", "mimic" };
		for (int i = 0; i < creatures.Length; i++)
		{
			// Rows are 280 apart starting at y -250, so the third (i = 2) is at -810. Their x of
			// 640 is half the area's 1280 width.
			Transform row = Build.Obj(creatures[i], content, 640, -250 - i * 280).transform;
			// The animation sits at x -400, the name above the row's centre (y 60) and the
			// description below it (y -40).
			help.units.Add(Build.Add<GAFMovieClip>(creatures[i] + "Anim", row, -400));
			help.unitTexts.Add(Build.Text(creatures[i] + "Name", row, 0, 60));
			help.unitDesc.Add(Build.Text(creatures[i] + "Desc", row, 0, -40));
		}
	}

	// ---- TrophyScene ----

	public static void BuildTrophyScene()
	{
		MakePrefabs();
		MakeCamera();
		OverlayController overlay = Overlay(Build.Obj("OverlayController"));
		Transform anchor = Anchor("UpperCenterAnchor");

		TrophyController trophy = Build.Add<TrophyController>("TrophyController");
		trophy.overlayController = overlay;
		trophy.closeButton = Build.Button("closeButton", anchor, 540, -100, 140, 140, "button");
		// The achievement button mirrors the close button on the left.
		trophy.androidAchievementButton = Build.Button("androidAchievementButton", anchor, -540, -100, 140, 140, "button");
		// Four leaderboard tabs sit in a row 300 apart at x -450, -150, 150 and 450. Each is 280
		// wide, leaving 20-unit gaps.
		trophy.normalFriendsButton = Build.Button("normalFriendsButton", anchor, -450, -280, 280, 140, "button");
		trophy.normalWorldButton = Build.Button("normalWorldButton", anchor, -150, -280, 280, 140, "button");
		trophy.expertFriendsButton = Build.Button("expertFriendsButton", anchor, 150, -280, 280, 140, "button");
		trophy.expertWorldButton = Build.Button("expertWorldButton", anchor, 450, -280, 280, 140, "button");
		trophy.normalFriendsText = Build.Label(trophy.normalFriendsButton);
		trophy.normalWorldText = Build.Label(trophy.normalWorldButton);
		trophy.expertFriendsText = Build.Label(trophy.expertFriendsButton);
		trophy.expertWorldText = Build.Label(trophy.expertWorldButton);
		trophy.scrollUI = Build.Scroll("scrollUI", anchor, -640, -400, 1280, 1872, out trophy.content);
		trophy.errorText = Build.Text("errorText", anchor, 0, -600);
		trophy.highscoreItemPrefab = resultItemPrefab;
		// Both highscore managers get a back-reference, so the trophy controller and each manager
		// can reach each other.
		trophy.gcHighscoreManager = Build.Add<GCHighscoreManager>("GCHighscoreManager");
		trophy.gcHighscoreManager.trophyController = trophy;
		trophy.androidHighscoreManager = Build.Add<AndroidHighscoreManager>("AndroidHighscoreManager");
		trophy.androidHighscoreManager.trophyController = trophy;
	}
}

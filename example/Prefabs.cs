// The game's prefabs as the editor held them: the pool "Pool" with everything the code spawns, and the in-game menus the controllers instantiate.
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;
using PathologicalGames;

public static partial class GameSceneBuilder
{
	// Prefab assets of the game scene; made once (again after EngineHost.Reset destroyed them).
	static GameObject overlayPrefab, menuParticlePrefab, resultItemPrefab, loginRequestMenuPrefab, resultMenuPrefab, retryMenuPrefab;

	// ---- small makers (art is blank: a sprite is its name) ----

	static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		// Obj is the base of every maker below: it names, parents and places the object.
		GameObject go = new GameObject(name);
		// With worldPositionStays false the object keeps local values. With a null parent it stays
		// at the scene root, and its local position is its world position.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static tk2dSprite Sprite(string name, Transform parent, string spriteName, float x = 0, float y = 0, bool active = true)
	{
		// An inactive part is hidden only after its sprite is set, so it already holds the right
		// sprite when switched on.
		tk2dSprite s = Obj(name, parent, x, y).AddComponent<tk2dSprite>();
		s.SetSprite(spriteName);
		if (!active) s.gameObject.SetActive(false);
		return s;
	}

	static tk2dSlicedSprite Sliced(string name, Transform parent, string spriteName, float width, float height, float x = 0, float y = 0)
	{
		tk2dSlicedSprite s = Obj(name, parent, x, y).AddComponent<tk2dSlicedSprite>();
		s.SetSprite(spriteName);
		// The dimensions set the sliced sprite's size in units, taken from the caller.
		s.dimensions = new Vector2(width, height);
		return s;
	}

	static tk2dTiledSprite Tiled(string name, Transform parent, string spriteName, float width, float height, float x = 0, float y = 0)
	{
		tk2dTiledSprite s = Obj(name, parent, x, y).AddComponent<tk2dTiledSprite>();
		s.SetSprite(spriteName);
		s.dimensions = new Vector2(width, height);
		return s;
	}

	static tk2dTextMesh Text(string name, Transform parent, string text, float x = 0, float y = 0)
	{
		tk2dTextMesh t = Obj(name, parent, x, y).AddComponent<tk2dTextMesh>();
		t.text = text;
		return t;
	}

	// A tk2d UI button: the item with its collider and tag, a sliced sprite and a label.
	static tk2dUIItem Button(string name, Transform parent, string tag, float x, float y, float width, float height, out tk2dSlicedSprite sprite, out tk2dTextMesh text, string label = "")
	{
		GameObject go = Obj(name, parent, x, y);
		// Unity throws when assigning a tag the project does not define, so "button" and
		// "resultMenuButton" must exist in its tags.
		go.tag = tag;
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The collider takes the button's width and height with depth 1. GameScene's Raycast tests
		// touch points against this size.
		box.size = new Vector3(width, height, 1);
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		// The background always uses the "button" sprite at the collider's size, and the label
		// starts at the centre. Callers may move or resize both afterwards.
		sprite = Sliced(name + "Sprite", go.transform, "button", width, height);
		text = Text(name + "Text", go.transform, label);
		return item;
	}

	static ParticleSystem Particle(GameObject go)
	{
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		// Every particle object gets SortingLayerExposed; ResultMenuPrefab later fetches it with
		// GetComponent.
		go.AddComponent<SortingLayerExposed>();
		return ps;
	}

	static GAFMovieClip Clip(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<GAFMovieClip>();
	}

	// A full-screen sprite, e.g. the black overlay of the menus.
	static tk2dSlicedSprite ScreenSprite(string name, Transform parent, Color color)
	{
		// Uses the current screen width and height, centred on the parent.
		tk2dSlicedSprite s = Sliced(name, parent, "overlay", UIUtility.GetScreenWidth(), UIUtility.GetScreenHeight(), 0, 0);
		s.color = color;
		return s;
	}

	// ---- the pool ----

	public static void CreatePool()
	{
		// DontDestroyOnLoad keeps the pool alive across scene loads, so the game scene can spawn
		// from it after any scene change.
		GameObject go = new GameObject("Pool");
		Object.DontDestroyOnLoad(go);
		SpawnPool pool = go.AddComponent<SpawnPool>();

		var prefabs = new List<GameObject>();
		prefabs.Add(TilePrefab());
		prefabs.Add(UnitPrefab());
		prefabs.Add(PlayerClipPrefab());
		// One enemy clip per name, each with the same animation children.
		string[] enemyClips = { "meleeAnim", "rangedAnim", "pushAnim", "bombAnim", "flyingAnim", "hookAnim", "blockerAnim" };
		foreach (string name in enemyClips) prefabs.Add(EnemyClipPrefab(name));
		prefabs.Add(MimicClipPrefab());
		prefabs.Add(DrownPrefab());
		prefabs.Add(PlayerDeadPrefab());
		prefabs.Add(LavaPrefab());

		// Particles that return to the pool by themselves, and those their owner despawns.
		prefabs.Add(ParticlePrefab("bloodParticle", 1f, false));
		prefabs.Add(ParticlePrefab("bombParticle", 1f, false));
		prefabs.Add(ParticlePrefab("leapParticle", 1f, true));
		prefabs.Add(ParticlePrefab("stunParticle", 1f, false));
		// One move particle per direction, each lasting 0.6 seconds instead of 1.
		foreach (string dir in new[] { "up", "down", "left", "right" }) prefabs.Add(ParticlePrefab("moveParticle" + dir, 0.6f, true));
		// Owned particles have no timed despawn and return only when their owner despawns them.
		prefabs.Add(OwnedParticlePrefab("lavaParticle"));
		prefabs.Add(OwnedParticlePrefab("bombBurnParticle"));

		prefabs.Add(FloaterPrefab());
		prefabs.Add(BloodFloaterPrefab());
		prefabs.Add(ChainScoreFloaterPrefab());
		prefabs.Add(HookPrefab());
		prefabs.Add(ChestPrefab());
		prefabs.Add(PauseMenuPrefab());
		prefabs.Add(MenuParticlesPrefab());
		prefabs.Add(ButtonParticlesPrefab());
		prefabs.Add(AchievementUIPrefab());
		prefabs.Add(TextBubblePrefab());
		prefabs.Add(TutorialArrowPrefab());

		// Every prefab is registered with the pool by its transform, in list order.
		foreach (GameObject prefab in prefabs) pool.AddPrefab(prefab.transform);
	}

	// A board cell: floor sprite, rune, spikes on four sides, the enemy preview mark and the
	// selection mark, whose collider takes the leap taps (InteractionController reads the
	// selection's parent Tile).
	static GameObject TilePrefab()
	{
		GameObject root = EngineHost.CreatePrefab("Tile");
		Tile tile = root.AddComponent<Tile>();
		Transform t = root.transform;
		// tile.sprite starts as tileFloor0. GameScene's TileChar reads this sprite's name to spot
		// an open exit.
		tile.sprite = Sprite("sprite", t, "tileFloor0");
		tile.runeSprite = Sprite("runeSprite", t, "runeUp", 0, 0, false);
		// The spikes sit 64 units off the centre, half the 128-unit collider, one on each side.
		// All start hidden.
		tile.spikeSpriteTop = Sprite("spikeSpriteTop", t, "spikeTop", 0, 64, false);
		tile.spikeSpriteBottom = Sprite("spikeSpriteBottom", t, "spikeBottom", 0, -64, false);
		tile.spikeSpriteLeft = Sprite("spikeSpriteLeft", t, "spikeLeft", -64, 0, false);
		tile.spikeSpriteRight = Sprite("spikeSpriteRight", t, "spikeRight", 64, 0, false);
		// previewSprite starts hidden; DescribeBoard marks a cell '!' while it is active.
		tile.previewSprite = Sprite("previewSprite", t, "previewEnemy", 0, 0, false);
		tile.selectionSprite = Sprite("selectionSprite", t, "selectionIconShield", 0, 0, false);
		// The 128 by 128 tap collider lives on the selection sprite's object and starts disabled.
		// Raycast skips disabled colliders and inactive objects, so a cell takes taps only once
		// both are switched on.
		tile.boxCollider = tile.selectionSprite.gameObject.AddComponent<BoxCollider>();
		tile.boxCollider.size = new Vector3(128, 128, 1);
		tile.boxCollider.enabled = false;
		return root;
	}

	// Player, enemies, thrown shields, bombs and arrows all start from this.
	static GameObject UnitPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("Unit");
		Unit unit = root.AddComponent<Unit>();
		// Every unit starts with the player sprite, whatever it will become.
		unit.sprite = Sprite("sprite", root.transform, "player");
		return root;
	}

	/// <summary>
	/// Clip names come from the enum members, so a new PlayerAnimation or EnemyAnimation member
	/// gets its own child clip with no change here.
	/// </summary>
	static readonly string[] playerAnimations = System.Enum.GetNames(typeof(AnimationController.PlayerAnimation));
	static readonly string[] enemyAnimations = System.Enum.GetNames(typeof(AnimationController.EnemyAnimation));

	// The player's clip: "_ANIM_clip" holds a clip per animation, each with the carried gear.
	static GameObject PlayerClipPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("player");
		root.AddComponent<GAFMovieClip>();
		// The root holds one "_ANIM_clip". Its children are one "<name>_clip" per player
		// animation, each with its own "equip_clip".
		GAFMovieClip anim = Clip("_ANIM_clip", root.transform);
		foreach (string name in playerAnimations)
		{
			GAFMovieClip clip = Clip(name + "_clip", anim.transform);
			Clip("equip_clip", clip.transform);
		}
		return root;
	}

	// An enemy's clip: "anim_clip" holds idle, attack and stun.
	static GameObject EnemyClipPrefab(string name)
	{
		GameObject root = EngineHost.CreatePrefab(name);
		root.AddComponent<GAFMovieClip>();
		GAFMovieClip anim = Clip("anim_clip", root.transform);
		// An enemy animation named idle, for example, gives the child idle_clip.
		foreach (string a in enemyAnimations) Clip(a + "_clip", anim.transform);
		return root;
	}

	// The mimic walks or flies; every animation shows its ability icons (the attack holds its own
	// copy of the active one).
	static GameObject MimicClipPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("mimicAnimation");
		root.AddComponent<GAFMovieClip>();
		GAFMovieClip anim = Clip("anim_clip", root.transform);
		// Each enemy animation gets a plain clip and a "Flying" clip, each holding the same five
		// icon clips. With n animations that makes 2n clips and 10n icons.
		foreach (string a in enemyAnimations)
		{
			foreach (string suffix in new[] { "", "Flying" })
			{
				GAFMovieClip clip = Clip(a + suffix + "_clip", anim.transform);
				foreach (string icon in new[] { "activeAbility_clip", "abilityInactive_clip", "headAbility_clip", "shieldAbility_clip", "flyingAbility_clip" })
					Clip(icon, clip.transform);
			}
		}
		return root;
	}

	// A unit sinking into lava; "arm_clip" shows whose arm it is.
	static GameObject DrownPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("drown");
		root.AddComponent<GAFMovieClip>();
		Clip("arm_clip", root.transform);
		// The splash is a plain object with a MeshRenderer, placed beside the arm clip.
		Obj("lavaSplash", root.transform).AddComponent<MeshRenderer>();
		return root;
	}

	static GameObject PlayerDeadPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("playerDead");
		root.AddComponent<tk2dSprite>().SetSprite("playerDead");
		return root;
	}

	static GameObject LavaPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("lava");
		root.AddComponent<GAFMovieClip>();
		return root;
	}

	// A burst that goes back to the pool after a while; dust takes the level's colour.
	static GameObject ParticlePrefab(string name, float seconds, bool dust)
	{
		GameObject root = EngineHost.CreatePrefab(name);
		ParticleSystem ps = Particle(root);
		// The despawn component gets the particle system and the lifetime in seconds.
		DespawnParticleAfterTime despawn = root.AddComponent<DespawnParticleAfterTime>();
		despawn.ps = ps;
		despawn.timeToDespawn = seconds;
		if (dust) root.AddComponent<ParticleColor>();
		return root;
	}

	// A lasting effect on a tile or a bomb, despawned with its owner.
	static GameObject OwnedParticlePrefab(string name)
	{
		GameObject root = EngineHost.CreatePrefab(name);
		Particle(root);
		root.AddComponent<RandomParticle>();
		return root;
	}

	static GameObject FloaterPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("Floater");
		// The floater's text starts empty.
		root.AddComponent<Floater>().text = Text("text", root.transform, "");
		return root;
	}

	static GameObject BloodFloaterPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("bloodFloater");
		root.AddComponent<BloodFloaterController>().sprite = Sprite("sprite", root.transform, "bloodFloater");
		return root;
	}

	static GameObject ChainScoreFloaterPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("ChainScoreFloater");
		ChainScoreFloaterController c = root.AddComponent<ChainScoreFloaterController>();
		c.sprite = Sprite("sprite", root.transform, "skullGold");
		// The chain score text sits 60 units right of the skull.
		c.text = Text("text", root.transform, "", 60, 0);
		return root;
	}

	static GameObject HookPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("Hook");
		DrawRope rope = root.AddComponent<DrawRope>();
		rope.hook = Sprite("hook", root.transform, "hook");
		// The rope starts 0 wide and 20 high.
		rope.rope = Sliced("rope", root.transform, "rope", 0, 20);
		return root;
	}

	static GameObject ChestPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("chest");
		root.AddComponent<tk2dSprite>().SetSprite("chest");
		// The chest's particle is a child, so it moves with the chest.
		Particle(Obj("chestParticle", root.transform));
		return root;
	}

	static GameObject PauseMenuPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("PauseMenu");
		PauseMenuController m = root.AddComponent<PauseMenuController>();
		Transform t = root.transform;
		// The overlay starts black and fully transparent. GameScene's MenuAtRest counts the menu
		// as resting only once the overlay's alpha reaches 0.5.
		m.overlay = ScreenSprite("overlay", t, new Color(0, 0, 0, 0));
		// Two 1200-tall chains hang at x -300 and 300, 900 above the menu's centre.
		m.holderChains = new[] { Tiled("holderChain0", t, "chain", 40, 1200, -300, 900), Tiled("holderChain1", t, "chain", 40, 1200, 300, 900) };
		m.menu = Sliced("menu", t, "menuBg", 900, 1100);
		m.deco0 = Sprite("deco0", t, "deco0", -400, 500);
		m.deco1 = Sprite("deco1", t, "deco1", 400, 500);
		m.deco2 = Sprite("deco2", t, "deco2", 0, -520);
		// Only Resume gets a label here; the other three start blank.
		m.resumeButton = Button("resumeButton", t, "button", 0, 300, 600, 160, out m.resumeButtonSprite, out m.resumeButtonText, "Resume");
		m.soundButton = Button("soundButton", t, "button", 0, 100, 600, 160, out m.soundButtonSprite, out m.soundButtonText);
		m.musicButton = Button("musicButton", t, "button", 0, -100, 600, 160, out m.musicButtonSprite, out m.musicButtonText);
		m.quitButton = Button("quitButton", t, "button", 0, -300, 600, 160, out m.quitButtonSprite, out m.quitButtonText);
		return root;
	}

	static GameObject MenuParticlesPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("MenuParticles");
		Particle(root);
		root.AddComponent<MenuParticleController>();
		return root;
	}

	static GameObject ButtonParticlesPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("ButtonParticles");
		Particle(root);
		return root;
	}

	static GameObject AchievementUIPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("AchievementUI");
		AchievementUIController a = root.AddComponent<AchievementUIController>();
		a.bg = Sliced("bg", root.transform, "achievementBg", 1000, 200);
		a.text = Text("text", root.transform, "");
		return root;
	}

	static GameObject TextBubblePrefab()
	{
		GameObject root = EngineHost.CreatePrefab("TextBubble");
		TextBubble b = root.AddComponent<TextBubble>();
		b.shadow = Sliced("shadow", root.transform, "bubbleShadow", 400, 200, 10, -10);
		b.bg = Sliced("bg", root.transform, "bubble", 400, 200);
		b.text = Text("bubbleText", root.transform, "");
		return root;
	}

	static GameObject TutorialArrowPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("TutorialArrow");
		root.AddComponent<TutorialArrow>().sprite = Sprite("sprite", root.transform, "tutorialArrow");
		return root;
	}

	// ---- menus the controllers instantiate ----

	static void MakeMenuPrefabs()
	{
		// Same guard as in MenuScenes: a destroyed prefab compares equal to null, so after
		// EngineHost.Reset the set is made again. GameScene's Build calls this first.
		if (overlayPrefab != null) return;

		overlayPrefab = EngineHost.CreatePrefab("Overlay");
		tk2dSlicedSprite overlay = overlayPrefab.AddComponent<tk2dSlicedSprite>();
		overlay.SetSprite("overlay");
		overlay.dimensions = new Vector2(UIUtility.GetScreenWidth(), UIUtility.GetScreenHeight());

		// Instantiated by the menus, not pooled: it removes itself.
		menuParticlePrefab = EngineHost.CreatePrefab("MenuParticle");
		Particle(menuParticlePrefab);
		menuParticlePrefab.AddComponent<ButtonParticleController>();

		// The item prefab gets its layout from ResultRow, which ResultMenuPrefab also uses for the
		// row built into the menu.
		resultItemPrefab = EngineHost.CreatePrefab("ResultItem");
		ResultRow(resultItemPrefab);

		// Order matters: ResultMenuPrefab copies loginRequestMenuPrefab and resultItemPrefab, so
		// both must be made before it.
		loginRequestMenuPrefab = LoginRequestMenuPrefab();
		resultMenuPrefab = ResultMenuPrefab();
		retryMenuPrefab = RetryMenuPrefab();
	}

	// A row of a score table: rank, what happened, depth and chain.
	static ResultItemController ResultRow(GameObject go)
	{
		// Rank at x -450 and the account of what happened at -350. Depth icon and value follow at
		// 150 and 200, then skull and score at 320 and 370, on a 1000 by 160 background.
		ResultItemController r = go.AddComponent<ResultItemController>();
		Transform t = go.transform;
		r.bg = Sliced("bg", t, "resultItemBg", 1000, 160);
		r.rankText = Text("rankText", t, "", -450, 0);
		r.playerText = Text("playerText", t, "", -350, 0);
		r.depthIcon = Sprite("depthIcon", t, "depthIcon", 150, 0);
		r.depthText = Text("depthText", t, "", 200, 0);
		r.skullicon = Sprite("skullicon", t, "skullNormal", 320, 0);
		r.scoreText = Text("scoreText", t, "", 370, 0);
		return r;
	}

	static GameObject LoginRequestMenuPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("LoginRequestMenu");
		LoginRequestMenuController m = root.AddComponent<LoginRequestMenuController>();
		Transform t = root.transform;
		m.chain = Sliced("chain", t, "chain", 40, 1200, -300, 900);
		m.chain1 = Sprite("chain1", t, "chain", 300, 900);
		m.bg = Sliced("bg", t, "menuBg", 900, 700);
		m.descText = Text("descText", t, "", 0, 150);
		m.GPButtonYes = Button("GPButtonYes", t, "button", -200, -150, 350, 160, out m.GPButtonYesSprite, out m.GPButtonYesText);
		m.GPButtonNo = Button("GPButtonNo", t, "button", 200, -150, 350, 160, out m.GPButtonNoSprite, out m.GPButtonNoText);
		m.MenuParticlePrefab = menuParticlePrefab;
		return root;
	}

	static GameObject ResultMenuPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("ResultMenu");
		ResultMenuController m = root.AddComponent<ResultMenuController>();
		Transform t = root.transform;
		m.overlay = ScreenSprite("overlay", t, new Color(0, 0, 0, 0));
		// The chains at x -400 and 400 are further apart than the pause menu's, matching this
		// 1100-wide panel.
		m.holderChains = new[] { Tiled("holderChain0", t, "chain", 40, 1200, -400, 1100), Tiled("holderChain1", t, "chain", 40, 1200, 400, 1100) };
		m.bg = Sliced("bg", t, "menuBg", 1100, 1800);
		m.resultHeaderText = Text("resultHeaderText", t, "", 0, 800);
		m.resultBg = Sliced("resultBg", t, "resultBg", 1000, 300, 0, 600);
		m.resultText = Text("resultText", t, "", 0, 650);
		// The menu's own row for the current result, built on a child object 450 above the centre.
		m.resultItem = ResultRow(Obj("resultItem", t, 0, 450));
		m.highscoreBg = Sliced("highscoreBg", t, "highscoreBg", 1000, 900, 0, -50);
		// The scroll area sits at x -640, 350 above the centre, and shows 900 units, the height of
		// highscoreBg. Rows go into its content child.
		m.scrollUI = Obj("scrollUI", t, -640, 350).AddComponent<tk2dUIScrollableArea>();
		m.scrollUI.VisibleAreaLength = 900;
		m.content = Obj("content", m.scrollUI.transform).transform;
		m.errorText = Text("errorText", t, "", 0, -50);
		// These buttons carry the "resultMenuButton" tag rather than "button".
		m.retryButton = Button("retryButton", t, "resultMenuButton", -250, -650, 450, 180, out m.retryBg, out m.retryButtonText);
		m.shareButton = Button("shareButton", t, "resultMenuButton", 250, -650, 450, 180, out m.shareBg, out m.shareButtonText);
		// The close button at the top right carries the label X.
		m.closeButton = Button("closeButton", t, "resultMenuButton", 480, 850, 140, 140, out m.closeBg, out m.closeButtonText, "X");
		m.deco0 = Sprite("deco0", t, "deco0", -520, 880);
		m.deco1 = Sprite("deco1", t, "deco1", 520, -880);
		m.deco2 = Sprite("deco2", t, "deco2", 0, -880);
		GameObject share = Obj("shareParticle", m.shareButton.transform);
		Particle(share);
		// shareParticle is the SortingLayerExposed that Particle added to the share object, which
		// is a child of the share button.
		m.shareParticle = share.GetComponent<SortingLayerExposed>();
		m.resultItemPrefab = resultItemPrefab;
		m.LoginRequestMenuPrefab = loginRequestMenuPrefab;
		return root;
	}

	static GameObject RetryMenuPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("RetryMenu");
		RetryMenuController m = root.AddComponent<RetryMenuController>();
		Transform t = root.transform;
		// Same chains and 900 by 700 panel as the login request menu, with yes and no buttons 400
		// apart.
		m.holderChains = new[] { Tiled("holderChain0", t, "chain", 40, 1200, -300, 900), Tiled("holderChain1", t, "chain", 40, 1200, 300, 900) };
		m.bg = Sliced("bg", t, "menuBg", 900, 700);
		m.descText = Text("descText", t, "", 0, 150);
		m.yesButton = Button("yesButton", t, "button", -200, -150, 350, 160, out m.yesButtonSprite, out m.yesButtonText);
		m.noButton = Button("noButton", t, "button", 200, -150, 350, 160, out m.noButtonSprite, out m.noButtonText);
		m.MenuParticlePrefab = menuParticlePrefab;
		return root;
	}
}

// GameScene as the editor held it, the player's drags and taps as FingerGestures sends them, and the board as text.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static partial class GameSceneBuilder
{
	// ---- the scene ----

	public static void Build()
	{
		// MakeMenuPrefabs must run first: the overlay, result and retry menu prefabs it keeps in
		// static fields are handed to OverlayController and GameController further down. Its null
		// check on overlayPrefab means later builds reuse the same assets.
		MakeMenuPrefabs();
		int screenHeight = UIUtility.GetScreenHeight();

		// Obj with a null parent puts the camera at the scene root, at world z -10. Raycast below
		// keeps the collider with the smallest z, which is the one nearest this camera.
		Camera cam = Obj("Main Camera", null, 0, 0, -10).AddComponent<Camera>();
		cam.gameObject.AddComponent<tk2dCamera>();
		cam.gameObject.AddComponent<Moments.Recorder>();

		// GameController and GameStateCreator share one object and point at each other. The
		// controllers made below are its children, and each one gets the same GameController
		// through its GC field.
		GameObject gcObject = Obj("GameController", null);
		GameController gc = gcObject.AddComponent<GameController>();
		GameStateCreator creator = gcObject.AddComponent<GameStateCreator>();
		creator.GC = gc;
		gc.gameStateCreator = creator;

		Obj("SaveStateManager", null).AddComponent<SaveStateManager>();

		OverlayController overlayController = Obj("OverlayController", null).AddComponent<OverlayController>();
		overlayController.OverlayPrefab = overlayPrefab;

		// The camera looks at the screen's centre; the game hangs from the top centre.
		Transform upperCenter = Obj("UpperCenterAnchor", null, 0, screenHeight / 2).transform;
		// Everything below hangs from gameAnchor, which WaitingForInput and Raycast both search,
		// so menus and colliders must stay under it to be found there.
		Transform gameAnchor = Obj("gameAnchor", upperCenter).transform;
		// tileAnchor and unitAnchor share boardAnchor's origin. CellPoint converts grid positions
		// through tileAnchor, so moving boardAnchor moves taps together with the board.
		Transform boardAnchor = Obj("boardAnchor", gameAnchor, -640, -300).transform;
		Transform tileAnchor = Obj("tileAnchor", boardAnchor).transform;
		Transform unitAnchor = Obj("unitAnchor", boardAnchor).transform;
		Transform buttonAnchor = Obj("buttonAnchor", gameAnchor, 0, -1800).transform;
		Transform topBar = Obj("topBar", gameAnchor, 0, -120).transform;

		gc.gameAnchor = gameAnchor;
		gc.tileAnchor = tileAnchor;
		gc.unitAnchor = unitAnchor;
		gc.overlayController = overlayController;
		gc.overlayPrefab = overlayPrefab;
		gc.resultMenuPrefab = resultMenuPrefab;
		gc.retryMenuPrefab = retryMenuPrefab;
		// loadText sits screenHeight / 2 below the top-centre anchor, which is the screen's
		// centre. It starts fully transparent (alpha 0).
		gc.loadText = Text("loadText", gameAnchor, "", 0, -(screenHeight / 2));
		gc.loadText.color = new Color(1, 1, 1, 0);

		// LevelController reaches SpawnController directly, and both also hold the GameController;
		// of the two, only the level controller is stored on GameController.
		LevelController level = Obj("LevelController", gcObject.transform).AddComponent<LevelController>();
		SpawnController spawn = Obj("SpawnController", gcObject.transform).AddComponent<SpawnController>();
		level.GC = gc;
		level.spawnController = spawn;
		spawn.GC = gc;
		gc.levelController = level;

		gc.layerManager = Obj("LayerManager", gcObject.transform).AddComponent<LayerManager>();

		// InteractionController gets the camera and is the object GestureTarget sends OnDrag and
		// OnTap to, so it must exist before any Drag or Tap.
		InteractionController interaction = Obj("InteractionController", gcObject.transform).AddComponent<InteractionController>();
		interaction.GC = gc;
		interaction.cam = cam;
		gc.interactionController = interaction;

		gc.tutorialController = Obj("TutorialController", gcObject.transform).AddComponent<TutorialController>();

		MovePreviewController preview = Obj("MovePreviewController", gcObject.transform).AddComponent<MovePreviewController>();
		preview.GC = gc;
		gc.movePreviewController = preview;

		GifRecorderController gif = Obj("GifRecorderController", gcObject.transform).AddComponent<GifRecorderController>();
		gif.cam = cam;
		gc.gifRecorderController = gif;

		// The game's UI: hearts, depth, chain skulls and best chain on top, the pause button, and the
		// action buttons under the board (dash shares the shield's slot).
		UIController ui = Obj("UIController", gameAnchor).AddComponent<UIController>();
		ui.GC = gc;
		gc.uiController = ui;
		ui.boardAnchor = boardAnchor;
		ui.buttonAnchor = buttonAnchor;
		ui.buttonParticlesPrefab = menuParticlePrefab;
		// Three hearts 80 units apart, at x -560, -480 and -400. DescribeBoard counts them through
		// heartIcons, so the list runs left to right.
		for (int i = 0; i < 3; i++) ui.heartIcons.Add(Sprite("heart" + i, topBar, "heartFull", -560 + i * 80, 0));
		ui.depthIcon = Sprite("depthIcon", topBar, "depthIcon", -240, 0);
		ui.depthText = Text("depthText", topBar, "", -180, 0);
		// The three chain skulls start empty, at x 60, 140 and 220. DescribeBoard counts those
		// whose sprite is no longer skullEmpty.
		for (int i = 0; i < 3; i++) ui.skullIcons.Add(Sprite("skull" + i, topBar, "skullEmpty", 60 + i * 80, 0));
		ui.killText = Text("killText", topBar, "", 300, 0);
		tk2dSlicedSprite pauseSprite;
		tk2dTextMesh pauseText;
		// Button always gives its sliced sprite the "button" sprite. The out parameters let the
		// pause icon replace it on the next line.
		ui.restartButton = Button("restartButton", topBar, "button", 540, 0, 150, 150, out pauseSprite, out pauseText);
		pauseSprite.SetSprite("buttonPause");

		// The four visible action buttons are 256 units apart (-384, -128, 128, 384), matching
		// their 256-wide colliders, so neighbouring colliders touch without overlapping.
		ui.shieldButton = Button("shieldButton", buttonAnchor, "button", -384, 0, 256, 220, out ui.shieldButtonSprite, out ui.shieldButtonText);
		ui.dashButton = Button("dashButton", buttonAnchor, "button", -3000, 0, 256, 220, out ui.dashButtonSprite, out ui.dashButtonText);
		ui.hookButton = Button("hookButton", buttonAnchor, "button", -128, 0, 256, 220, out ui.hookButtonSprite, out ui.hookButtonText);
		ui.throwButton = Button("throwButton", buttonAnchor, "button", 128, 0, 256, 220, out ui.throwButtonSprite, out ui.throwButtonText);
		ui.leapButton = Button("leapButton", buttonAnchor, "button", 384, 0, 256, 220, out ui.leapButtonSprite, out ui.leapButtonText);
		// Each sprite is lowered by 10 and widened to 295, wider than its 256-wide collider. The
		// art overlaps its neighbours, but taps still split at the collider edges.
		foreach (tk2dSlicedSprite s in new[] { ui.shieldButtonSprite, ui.dashButtonSprite, ui.hookButtonSprite, ui.throwButtonSprite, ui.leapButtonSprite })
		{
			s.transform.localPosition = new Vector3(0, -10, 0);
			s.dimensions = new Vector2(295, 220);
		}
		// Labels are raised 30 units above the button's centre.
		foreach (tk2dTextMesh text in new[] { ui.shieldButtonText, ui.dashButtonText, ui.hookButtonText, ui.throwButtonText, ui.leapButtonText })
			text.transform.localPosition = new Vector3(0, 30, 0);
	}

	// ---- input, as FingerGestures delivers it ----

	// The recognizers sit on InteractionController's object and message it.
	static GameObject GestureTarget(GameController gc) => gc.interactionController.gameObject;

	// The world (= screen) point of a board cell's centre.
	static Vector3 CellPoint(GameController gc, int x, int y) => gc.tileAnchor.TransformPoint(new Vector3(gc.gridXPos[x], gc.gridYPos[y] + 44, 0));

	// What a touch at this point hits: the nearest enabled collider on an active object.
	static GameObject Raycast(GameController gc, Vector2 point)
	{
		// hit stays null when no collider contains the point, and callers pass that null on as the
		// gesture's Selection.
		GameObject hit = null;
		float hitZ = float.MaxValue;
		// GetComponentsInChildren without the includeInactive flag skips colliders on inactive
		// objects. The enabled check also skips disabled ones, such as a Tile's selection collider
		// before it is switched on.
		foreach (BoxCollider box in gc.gameAnchor.GetComponentsInChildren<BoxCollider>())
		{
			if (!box.enabled) continue;
			// The box centre is taken to world space and its size is scaled by lossyScale; Abs
			// keeps mirrored (negative) scales working. Rotation is not applied, so every box is
			// tested as axis-aligned.
			Vector3 c = box.transform.TransformPoint(box.center);
			Vector3 half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
			// Only x and y are compared, as on a flat screen, and c.z <= hitZ keeps the box
			// closest to the camera. On equal z the later child wins. Example: boxes at z 0 and z
			// -1 both contain the point, so the z -1 one is returned.
			if (Mathf.Abs(point.x - c.x) <= Mathf.Abs(half.x) && Mathf.Abs(point.y - c.y) <= Mathf.Abs(half.y) && c.z <= hitZ)
			{
				hit = box.gameObject;
				hitZ = c.z;
			}
		}
		return hit;
	}

	static GameController RunningGame()
	{
		GameController gc = GameController.Instance;
		// A controller without a grid counts as no running game, so Drag, Tap and DescribeBoard
		// refuse until a level is built.
		if (gc == null || gc.grid == null) return null;
		return gc;
	}

	// A finger put on the player and moved tile by tile; one gesture event per frame.
	public static string Drag(string dir, int tiles)
	{
		GameController gc = RunningGame();
		if (gc == null) return "no game is running";
		Vector2 step;
		switch (dir)
		{
			case "up": step = new Vector2(0, 1); break;
			case "down": step = new Vector2(0, -1); break;
			case "left": step = new Vector2(-1, 0); break;
			case "right": step = new Vector2(1, 0); break;
			default: return "drag takes up, down, left or right";
		}
		// Checked after the direction, so a bad direction is reported first. A refused drag sends
		// no events.
		if (tiles < 1 || tiles > 9) return "drag takes 1 to 9 tiles";

		// The drag starts at the player's world position, with Selection taken from Raycast there.
		// With no player it starts at the origin.
		Vector2 start = gc.player ? (Vector2)gc.player.transform.position : new Vector2(0, 0);
		GameObject target = GestureTarget(gc);
		var gesture = new DragGesture { Phase = ContinuousGesturePhase.Started, Position = start, TotalMove = new Vector2(0, 0), Selection = Raycast(gc, start) };
		target.SendMessage("OnDrag", gesture, SendMessageOptions.DontRequireReceiver);
		// Each step advances a frame first, so InteractionController sees one Updated event per
		// frame while the total move grows to cover i tiles.
		for (int i = 1; i <= tiles; i++)
		{
			EngineHost.Frame();
			// InteractionController counts n tiles for a drag of 128n / (1 + 0.08n) units.
			float distance = 128f * i / (1f + 0.08f * i);
			// Worked: i = 1 gives 128 / 1.08 ≈ 118.5 units and i = 3 gives 384 / 1.24 ≈ 309.7.
			// Position and TotalMove grow along step, and Selection keeps whatever was hit at the
			// start.
			gesture = new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = start + step * distance, TotalMove = step * distance, Selection = gesture.Selection };
			target.SendMessage("OnDrag", gesture, SendMessageOptions.DontRequireReceiver);
		}
		// One more frame, then Ended repeats the last position and total move, so the end reports
		// the final tile count.
		EngineHost.Frame();
		gesture = new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = gesture.Position, TotalMove = gesture.TotalMove, Selection = gesture.Selection };
		target.SendMessage("OnDrag", gesture, SendMessageOptions.DontRequireReceiver);
		// null means the gesture was sent; every refusal returns a message instead.
		return null;
	}

	public static string Tap(int x, int y)
	{
		GameController gc = RunningGame();
		if (gc == null) return "no game is running";
		// Both coordinates are checked against their own grid size before CellPoint indexes
		// gridXPos and gridYPos with them.
		if (x < 0 || x >= gc.gridWidth || y < 0 || y >= gc.gridHeight) return "tap takes a column and a row from 0 to " + (gc.gridWidth - 1);
		Vector2 point = CellPoint(gc, x, y);
		// Selection is whatever Raycast finds at the cell centre, for example the tile's selection
		// collider once it is enabled, and may be null.
		var gesture = new TapGesture { Position = point, Selection = Raycast(gc, point) };
		GestureTarget(gc).SendMessage("OnTap", gesture, SendMessageOptions.DontRequireReceiver);
		return null;
	}

	// ---- state ----

	// A menu of the game has slid in to the middle of the screen (and its dark overlay has faded in
	// to half); while it slides or fades out it is not waiting.
	static bool MenuAtRest(Transform menu, tk2dSlicedSprite overlay)
	{
		// localPosition is relative to gameAnchor, which hangs from the screen's top centre, so
		// -screenHeight / 2 is the screen's middle. With a height of 2048, the menu must be within
		// 1 unit of y -1024.
		if (Mathf.Abs(menu.localPosition.y + UIUtility.GetScreenHeight() / 2) >= 1f) return false;
		// Without an overlay only the position counts. With one, its alpha must also be 0.5 to
		// within 0.001.
		return overlay == null || Mathf.Abs(overlay.color.a - 0.5f) < 0.001f;
	}

	public static bool WaitingForInput()
	{
		GameController gc = GameController.Instance;
		// With no GameController there is nothing to wait for, so the answer is true.
		if (gc == null) return true;
		// A fade or the loading screen is running.
		if (GameObject.Find(overlayPrefab.name + "(Clone)")) return false;

		bool menuShown = false;
		// Only direct children of gameAnchor are scanned, so a menu nested deeper is not seen.
		foreach (Transform child in gc.gameAnchor)
		{
			if (!child.gameObject.activeInHierarchy) continue;
			PauseMenuController pause = child.GetComponent<PauseMenuController>();
			ResultMenuController result = child.GetComponent<ResultMenuController>();
			bool atRest;
			if (pause) atRest = MenuAtRest(child, pause.overlay);
			// Retry from the result menu starts the next game while the menu leaves.
			else if (result) atRest = gc.gameEnd && MenuAtRest(child, result.overlay);
			else if (child.GetComponent<RetryMenuController>() || child.GetComponent<LoginRequestMenuController>()) atRest = MenuAtRest(child, null);
			else continue;
			// A single moving menu makes the whole state busy. Children that are none of these
			// menus were skipped by the continue above.
			if (!atRest) return false;
			menuShown = true;
		}
		// A resting menu means input is awaited, whatever the board's turn flags say.
		if (menuShown) return true;
		// A paused, ended or player-less game can only wait through a menu, which was handled
		// above.
		if (gc.isPause || gc.gameEnd || gc.player == null) return false;
		// All four player and turn flags must hold at the same moment.
		return gc.isPlayerTurn && gc.canTap && gc.player.isBusy && !gc.player.isDead;
	}

	// The tutorial's text bubbles on screen.
	public static IEnumerable<tk2dTextMesh> TutorialBubbleTexts()
	{
		GameController gc = GameController.Instance;
		// Outside tutorial mode, as read from ObscuredPrefs, the sequence is empty. As an iterator
		// it runs only when enumerated, so each enumeration reads the bubbles present at that
		// time.
		if (gc == null || gc.gameAnchor == null || ObscuredPrefs.GetString("gameMode") != "tutorial") yield break;
		foreach (TextBubble bubble in gc.gameAnchor.GetComponentsInChildren<TextBubble>()) yield return bubble.text;
	}

	// ---- the board as text ----

	const string Legend = "legend: . floor  , cracked  ~ lava  # wall  H hook wall  S spike wall  ^v<> rune  E exit  O open exit  C chest | "
		+ "P player  M melee  A archer  B bomber  R ram  K hook  F flyer  L blocker  X mimic  s shield  1/2 bomb fuse  lower case = stunned | "
		+ "! threatened  * selectable";

	static char TileChar(GameController gc, Tile t)
	{
		// The order of checks sets precedence: exits win over everything, then lava and walls,
		// then runes. Only plain floor is left to be cracked or not.
		if (t.isExit)
		{
			// The chest takes the level's exit tile while gc.chest is set.
			if (gc.chest && gc.levelController.exit == t) return 'C';
			// Open versus closed is read from whether the sprite's name contains "Open".
			return t.sprite.SpriteName.Contains("Open") ? 'O' : 'E';
		}
		switch (t.type)
		{
			case Tile.Type.lava: return '~';
			// Spike walls take precedence over hook walls.
			case Tile.Type.wall: return t.isSpikeWall ? 'S' : t.isHookWall ? 'H' : '#';
		}
		if (t.hasRune)
		{
			switch (t.runeDir)
			{
				case Tile.RuneDir.up: return '^';
				case Tile.RuneDir.down: return 'v';
				case Tile.RuneDir.left: return '<';
				case Tile.RuneDir.right: return '>';
			}
		}
		// A rune whose direction matches none of the four cases also falls through to here.
		return t.isCracked ? ',' : '.';
	}

	static char UnitChar(Unit u)
	{
		// Empty and dead cells both print a space, so every cell keeps the same width.
		if (u == null || u.isDead) return ' ';
		char c;
		switch (u.unitType)
		{
			case Unit.UnitType.player: c = 'P'; break;
			// Shields and bombs return at once, so they never take the lower case used for stunned
			// units.
			case Unit.UnitType.shield: return 's';
			case Unit.UnitType.bomb:
				Bomb bomb = u.GetComponent<Bomb>();
				// The fuse is clamped to one digit: bombTimer 2 gives '2', 12 gives '9' and -1
				// gives '0'. A bomb unit without a Bomb component shows 'b'.
				return bomb ? (char)('0' + Mathf.Clamp(bomb.bombTimer, 0, 9)) : 'b';
			case Unit.UnitType.enemyMelee: c = 'M'; break;
			case Unit.UnitType.enemyArcher: c = 'A'; break;
			case Unit.UnitType.enemyBomb: c = 'B'; break;
			case Unit.UnitType.enemyRam: c = 'R'; break;
			case Unit.UnitType.enemyHook: c = 'K'; break;
			case Unit.UnitType.enemyFlying: c = 'F'; break;
			case Unit.UnitType.enemyBlocker: c = 'L'; break;
			// Every other type, the mimic included, prints X.
			default: c = 'X'; break;
		}
		return u.isStunned ? char.ToLower(c) : c;
	}

	static int CountSprites(List<tk2dSprite> icons, string empty)
	{
		int n = 0;
		// Counts icons whose sprite is not the named empty one; hearts full, full, empty give 2.
		foreach (tk2dSprite s in icons) if (s.SpriteName != empty) n++;
		return n;
	}

	public static string DescribeBoard()
	{
		GameController gc = RunningGame();
		// Returns null, not a message, when no game is running.
		if (gc == null) return null;
		UIController ui = gc.uiController;
		var sb = new StringBuilder();
		sb.Append("mode ").Append(ObscuredPrefs.GetString("gameMode"));
		// Depth is printed only while its text object is active in the hierarchy.
		if (ui.depthText.gameObject.activeInHierarchy) sb.Append("  depth ").Append(ui.depthText.text);
		sb.Append("  hearts ").Append(CountSprites(ui.heartIcons, "heartEmpty")).Append('/').Append(ui.heartIcons.Count);
		sb.Append("  chain ").Append(CountSprites(ui.skullIcons, "skullEmpty")).Append('/').Append(ui.skullIcons.Count);
		sb.Append("  best chain ").Append(ui.killText.text);
		sb.Append("  action ").Append(gc.activeAction);
		// Without a player the shield state is left out.
		if (gc.player) sb.Append(gc.player.hasShield ? "  shield held" : "  shield thrown");
		sb.Append(gc.canLeapStun ? "  next leap stuns" : "  next leap plain");
		sb.AppendLine();

		// Three spaces match the row labels (a number padded to two, plus a space). Each column
		// heading takes four characters, like a cell, so single-digit columns line up.
		sb.Append("   ");
		for (int x = 0; x < gc.gridWidth; x++) sb.Append(' ').Append(x).Append("  ");
		sb.AppendLine();
		var spikes = new List<string>();
		var mimics = new List<string>();
		for (int y = 0; y < gc.gridHeight; y++)
		{
			sb.Append(y.ToString().PadLeft(2)).Append(' ');
			for (int x = 0; x < gc.gridWidth; x++)
			{
				Tile t = gc.grid[x, y];
				// A missing tile keeps the four-character width by showing a question mark.
				if (t == null) { sb.Append(" ?  "); continue; }
				// A selectable cell shows '*' even when it is also previewed as threatened.
				char mark = t.isHighlighted ? '*' : t.previewSprite.gameObject.activeSelf ? '!' : ' ';
				// A cell is a space, the tile character, the unit character and the mark. A
				// cracked floor holding a threatened, stunned archer reads " ,a!".
				sb.Append(' ').Append(TileChar(gc, t)).Append(UnitChar(t.unit)).Append(mark);
				if (t.isSpikeWall)
				{
					SpikeWall w = t.GetComponent<SpikeWall>();
					// Sides are listed top, bottom, left, right, and the trailing space is
					// trimmed, giving entries such as "3/4 top left".
					if (w) spikes.Add(x + "/" + y + " " + ((w.hasSpikesTop ? "top " : "") + (w.hasSpikesBottom ? "bottom " : "") + (w.hasSpikesLeft ? "left " : "") + (w.hasSpikesRight ? "right" : "")).TrimEnd());
				}
				if (t.unit && t.unit.unitType == Unit.UnitType.enemyMimic)
				{
					AI ai = t.unit.GetComponent<AI>();
					// Abilities are joined with '+'. The AI's next ability follows only when the
					// unit has an AI, then "flying" if it can fly.
					mimics.Add(x + "/" + y + " " + string.Join("+", t.unit.abilityTypes) + (ai ? " next " + ai.nextAbilityType : "") + (t.unit.canFly ? " flying" : ""));
				}
			}
			sb.AppendLine();
		}
		if (spikes.Count > 0) sb.Append("spikes: ").AppendLine(string.Join(", ", spikes));
		// The tutorial's arrows hang above what they point at.
		var arrows = new List<string>();
		// FindGameObjectsWithTag returns only active objects with the default tag. Each arrow is
		// reported by its parent Tile's coordinates, or by the parent's name when that parent is
		// no Tile.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Untagged"))
		{
			if (!go.GetComponent<TutorialArrow>()) continue;
			Tile target = go.transform.parent.GetComponent<Tile>();
			arrows.Add(target ? target.x + "/" + target.y : go.transform.parent.name);
		}
		if (arrows.Count > 0) sb.Append("arrow at: ").AppendLine(string.Join(", ", arrows));
		if (mimics.Count > 0) sb.Append("mimics: ").AppendLine(string.Join(", ", mimics));
		// The legend always ends the text, so the characters can be read from the output alone.
		sb.Append(Legend);
		return sb.ToString();
	}
}

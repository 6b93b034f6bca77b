using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DG.Tweening;
using GAF.Core;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Sets up a new level: the board, built the way GameStateCreator restores one, then the units
/// through SpawnController and the exit. Deeper levels get more lava and spike walls.
/// </summary>
public class LevelController : MonoBehaviour {

	public GameController GC;
	public SpawnController spawnController;
	public Tile exit;

	/// <summary>
	/// The upper bound is excluded. In daily mode every choice comes from the seeded generator, so
	/// every player gets the same levels.
	/// </summary>
	public int RandomRange(int min, int max) {
		if (ObscuredPrefs.GetString("gameMode") == "daily") {
			return GC.seededRand.Next(min, max);
		}
		return Random.Range(min, max);
	}

	Tile TakeRandomTile(List<Tile> tiles) {
		int index = RandomRange(0, tiles.Count);
		Tile tile = tiles[index];
		tiles.RemoveAt(index);
		return tile;
	}

	/// <summary>
	/// The pool hands tiles back as the last level left them. RuneTile and SpikeWall clear their
	/// own part when the tile is despawned; the rest is cleared here.
	/// </summary>
	public void ClearTile(Tile tile) {
		if (tile.lavaParticle && tile.lavaParticle.transform.parent == tile.transform) {
			PoolManager.Pools["Pool"].Despawn(tile.lavaParticle.transform, PoolManager.Pools["Pool"].transform);
		}
		tile.lavaParticle = null;
		if (tile.swf && tile.swf.transform.parent == tile.transform) {
			PoolManager.Pools["Pool"].Despawn(tile.swf.transform, PoolManager.Pools["Pool"].transform);
		}
		tile.swf = null;

		tile.unit = null;
		tile.isHookWall = false;
		tile.isExit = false;
		tile.isExitLocked = false;
		tile.isCracked = false;
		tile.isAffectedByEnemy = false;
		tile.sprite.color = new Color(1, 1, 1, 1);
		tile.selectionSprite.transform.localPosition = Vector3.zero;
		tile.previewSprite.gameObject.SetActive(false);
		tile.ToggleSelectionSprite(false, false);
	}

	void SetWall(Tile tile) {
		tile.type = Tile.Type.wall;
		tile.sprite.SetSprite("tileWall");
		if (GC.depth == GC.maxDepth) {
			tile.sprite.SetSprite("tileWall_Gold");
		}
		// Walls sort by row, so lower rows draw over higher ones.
		tile.MoveTileToLayer(5 + tile.y);
		tile.name = "Wall " + tile.x + "/" + tile.y;
	}

	void SetLava(Tile tile) {
		tile.type = Tile.Type.lava;
		tile.sprite.SetSprite("tileLava");
		tile.sprite.color = new Color(1, 1, 1, 0);
		tile.transform.localPosition = new Vector3(tile.transform.localPosition.x, tile.transform.localPosition.y - 35, 0);
		tile.selectionSprite.transform.localPosition = new Vector3(0, 39, 0);
		tile.name = "Lava " + tile.x + "/" + tile.y;

		tile.lavaParticle = PoolManager.Pools["Pool"].Spawn("lavaParticle").GetComponent<ParticleSystem>();
		tile.lavaParticle.transform.parent = tile.transform;
		tile.lavaParticle.transform.localPosition = Vector3.zero;

		tile.swf = PoolManager.Pools["Pool"].Spawn("lava").GetComponent<GAFMovieClip>();
		tile.swf.transform.parent = tile.transform;
		tile.swf.transform.localPosition = Vector3.zero;
	}

	public IEnumerator CoSetup() {
		exit = null;
		GC.uiController.UpdateButtonUI();
		GC.uiController.UpdateUI();

		// Every cell starts as floor. Walls, lava, runes and cracks then go on cells drawn from
		// freeTiles, so no cell gets two of them.
		List<Tile> freeTiles = new List<Tile>();

		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				Tile tile = PoolManager.Pools["Pool"].Spawn("Tile").GetComponent<Tile>();
				tile.transform.parent = GC.tileAnchor;
				tile.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + 44);
				GC.grid[x, y] = tile;
				tile.ID = GC.GetID();
				tile.x = x;
				tile.y = y;
				ClearTile(tile);

				tile.type = Tile.Type.floor;
				tile.sprite.SetSprite("tileFloor" + RandomRange(0, 5));
				if (GC.depth == GC.maxDepth) {
					tile.sprite.SetSprite("tileFloor_Gold");
				}
				tile.MoveTileToLayer(5);
				tile.name = "Floor " + x + "/" + y;
				freeTiles.Add(tile);
			}
		}

		if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
			BuildTutorialBoard();
		}
		else {
			AddRandomTiles(freeTiles);
		}

		// Player, enemies and, at the end, the exit.
		spawnController.Spawn();

		// SpawnPlayer leaves the player 3000 above its tile. It drops onto it here, shown again in
		// case its clip was hidden by a death in an earlier game.
		Unit player = GC.player;
		foreach (GAFMovieClip clip in player.SWF.GetComponentsInChildren<GAFMovieClip>()) {
			clip.setColorAndOffset(new Color(1, 1, 1, 1), Vector4.zero);
		}
		player.MoveTolayer(player.x, player.y);
		StartCoroutine(player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leapDown, 99));
		player.transform.DOLocalMove(new Vector3(GC.gridXPos[player.x], GC.gridYPos[player.y] + GC.unitTileOffset, 0), 0.4f).SetEase(Ease.InQuad);

		yield return new WaitForSeconds(0.4f);

		AudioController.Play("jumpImpact");
		GC.Shake(10f, 0.15f);
		SortingLayerExposed leapParticle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
		leapParticle.transform.parent = GC.tileAnchor.transform;
		leapParticle.transform.localPosition = GC.grid[player.x, player.y].transform.localPosition;
		leapParticle.order = GC.layerManager.GetNextHighestSortingLayer() + 25;
		leapParticle.UpdateOrder(0);
		StartCoroutine(player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));

		GC.StartCoroutine(GC.CoNextTurn());
	}

	/// <summary>
	/// Walls, hook walls, spike walls, lava, runes and cracks go on cells drawn from freeTiles, so
	/// no cell gets two of them.
	/// </summary>
	void AddRandomTiles(List<Tile> freeTiles) {
		int walls = RandomRange(5, 9);
		for (int i = 0; i < walls; i++) {
			SetWall(TakeRandomTile(freeTiles));
		}

		int hookWalls = RandomRange(1, 3);
		for (int i = 0; i < hookWalls; i++) {
			SetHookWall(TakeRandomTile(freeTiles));
		}

		int spikeWalls = GC.depth / 3;
		for (int i = 0; i < spikeWalls; i++) {
			// One bit per side, never none: 1 top, 2 bottom, 4 left, 8 right.
			SetSpikeWall(TakeRandomTile(freeTiles), RandomRange(1, 16));
		}

		int lava = 2 + GC.depth / 2 + RandomRange(0, 2);
		for (int i = 0; i < lava; i++) {
			SetLava(TakeRandomTile(freeTiles));
		}

		int runes = RandomRange(1, 4);
		for (int i = 0; i < runes; i++) {
			Tile tile = TakeRandomTile(freeTiles);
			RuneTile runeTile = tile.gameObject.AddComponent<RuneTile>();
			runeTile.tile = tile;
			runeTile.Setup(true);
			tile.name = "Floor Rune " + tile.x + "/" + tile.y;
		}

		UpdateVisuals();

		// Cracks read their left neighbour, so they come after every tile has its kind.
		int cracks = GC.depth / 4 + RandomRange(0, 2);
		for (int i = 0; i < cracks; i++) {
			TakeRandomTile(freeTiles).Crack();
		}
	}

	void SetHookWall(Tile tile) {
		SetWall(tile);
		tile.isHookWall = true;
		tile.sprite.SetSprite("tileWallGold");
		if (GC.depth == GC.maxDepth) {
			tile.sprite.SetSprite("tileWallGold_Gold");
		}
		tile.name = "Hook Wall " + tile.x + "/" + tile.y;
	}

	void SetSpikeWall(Tile tile, int sides) {
		SetWall(tile);
		tile.isSpikeWall = true;
		SpikeWall spikeWall = tile.gameObject.AddComponent<SpikeWall>();
		spikeWall.tile = tile;
		spikeWall.hasSpikesTop = (sides & 1) != 0;
		spikeWall.hasSpikesBottom = (sides & 2) != 0;
		spikeWall.hasSpikesLeft = (sides & 4) != 0;
		spikeWall.hasSpikesRight = (sides & 8) != 0;
		tile.spikeSpriteTop.gameObject.SetActive(spikeWall.hasSpikesTop);
		tile.spikeSpriteBottom.gameObject.SetActive(spikeWall.hasSpikesBottom);
		tile.spikeSpriteLeft.gameObject.SetActive(spikeWall.hasSpikesLeft);
		tile.spikeSpriteRight.gameObject.SetActive(spikeWall.hasSpikesRight);
		tile.name = "Spike Wall " + tile.x + "/" + tile.y;
		spikeWall.setupDone = true;
	}

	/// <summary>
	/// The tutorial's board, rows top to bottom: # wall, H hook wall, S spike wall (spikes on every
	/// side), ~ lava, E exit, . floor. The player starts on 1/1 (SpawnController); TutorialController
	/// brings the enemies in.
	/// </summary>
	static readonly string[] tutorialBoard = {
		"##########",
		"#.....~.H#",
		"#........#",
		"#.#......#",
		"#..~.....#",
		"#.......~#",
		"~........#",
		"#........#",
		"#E..S....#",
		"##########",
	};
	Tile tutorialExit;

	void BuildTutorialBoard() {
		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				switch (tutorialBoard[y][x]) {
					case '#': SetWall(GC.grid[x, y]); break;
					case 'H': SetHookWall(GC.grid[x, y]); break;
					case 'S': SetSpikeWall(GC.grid[x, y], 15); break;
					case '~': SetLava(GC.grid[x, y]); break;
					case 'E': tutorialExit = GC.grid[x, y]; break;
				}
			}
		}
		UpdateVisuals();
	}

	/// <summary>
	/// Makes one free floor tile the exit, locked until the level is cleared, as GameStateCreator
	/// restores it. On the last depth a chest stands on it instead.
	/// </summary>
	public IEnumerator CoSpawnExit() {
		List<Tile> possibleExitTiles = new List<Tile>();

		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				Tile tile = GC.grid[x, y];
				if (tile.type == Tile.Type.floor && tile.unit == null && !tile.hasRune && !tile.isCracked) {
					possibleExitTiles.Add(tile);
				}
			}
		}

		Tile exitTile = possibleExitTiles[RandomRange(0, possibleExitTiles.Count)];
		if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
			exitTile = tutorialExit;
		}
		exitTile.isExit = true;
		exitTile.isExitLocked = true;
		exitTile.name = "Exit " + exitTile.x + "/" + exitTile.y;

		if (GC.depth == GC.maxDepth) {
			tk2dSprite chest = PoolManager.Pools["Pool"].Spawn("chest").GetComponent<tk2dSprite>();
			chest.transform.parent = GC.unitAnchor;
			chest.transform.localPosition = new Vector3(GC.gridXPos[exitTile.x], GC.gridYPos[exitTile.y] + 90);
			chest.SortingOrder = exitTile.sprite.SortingOrder + 1;

			chest.transform.FindChild("chestParticle").GetComponent<SortingLayerExposed>().UpdateOrder(chest.SortingOrder + 1);

			switch (ObscuredPrefs.GetString("gameMode")) {
				case "normal":
					chest.SetSprite("tileExitFleece");
					break;
				case "expert":
					chest.SetSprite("tileExitApple");
					break;
				case "daily":
					chest.SetSprite("tileExitShield");
					break;
			}

			GC.chest = chest.gameObject;
		}
		else {
			exitTile.sprite.SetSprite("tileExit");
			if (exitTile.x - 1 < 0 || GC.grid[exitTile.x - 1, exitTile.y].type == Tile.Type.wall) {
				exitTile.sprite.SetSprite("tileExitShadow");
			}
		}

		exit = exitTile;
		yield return null;
	}

	/// <summary>
	/// Sprites that depend on the neighbours, set once every tile exists: a floor with a wall or
	/// the grid edge to its left gets the "Wall" variant, as cracked floor does.
	/// </summary>
	public void UpdateVisuals() {
		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				Tile tile = GC.grid[x, y];
				if (tile.type == Tile.Type.floor && (x - 1 < 0 || GC.grid[x - 1, y].type == Tile.Type.wall)) {
					tile.sprite.SetSprite("tileFloorWall");
					if (GC.depth == GC.maxDepth) {
						tile.sprite.SetSprite("tileFloorWall_Gold");
					}
				}
			}
		}
	}
}

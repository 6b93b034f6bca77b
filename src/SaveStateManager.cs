using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

/// <summary>
/// Keeps the running game as JSON in ObscuredPrefs "gameState", in the form GameStateCreator reads
/// back. "empty" stands for no saved game.
/// </summary>
public class SaveStateManager : MonoBehaviour {

	public string saveJson = "empty";

	public static SaveStateManager Instance { get; private set; }

	void Awake() {
		Instance = this;

		// Nothing stored yet must read as "empty" too, which GameController.Start checks for.
		ObscuredPrefs.SetString("gameState", ObscuredPrefs.GetString("gameState", "empty"));
	}

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}

	/// <summary>
	/// Called at the start of each player turn, when no unit is moving.
	/// </summary>
	public void SaveGameState() {
		GameController GC = GameController.Instance;
		GameState gameState = new GameState();

		gameState.gameData.playerHealth = GC.playerHealth;
		gameState.gameData.depth = GC.depth;
		gameState.gameData.maxDepth = GC.maxDepth;
		gameState.gameData.chainedKills = GC.chainedKills;
		gameState.gameData.killChain = GC.killChain;
		gameState.gameData.maxChainedKill = GC.maxChainedKill;
		gameState.gameData.canLeapStun = GC.canLeapStun;
		gameState.gameData.ID = GC.ID;
		gameState.gameData.hasRetried = GC.hasRetried;
		gameState.gameData.retryJson = GC.retryJson;

		// Row-major, as GameStateCreator walks them.
		for (int y = 0; y < GC.gridHeight; y++) {
			for (int x = 0; x < GC.gridWidth; x++) {
				Tile tile = GC.grid[x, y];
				TileData tileData = new TileData();

				tileData.ID = tile.ID;
				tileData.x = tile.x;
				tileData.y = tile.y;
				tileData.tileType = (int)tile.type;
				tileData.hasRune = tile.hasRune;
				tileData.runeDir = (int)tile.runeDir;
				tileData.isHookWall = tile.isHookWall;
				tileData.isSpikeWall = tile.isSpikeWall;
				if (tile.isSpikeWall) {
					SpikeWall spikeWall = tile.GetComponent<SpikeWall>();
					tileData.hasSpikesTop = spikeWall.hasSpikesTop;
					tileData.hasSpikesBottom = spikeWall.hasSpikesBottom;
					tileData.hasSpikesLeft = spikeWall.hasSpikesLeft;
					tileData.hasSpikesRight = spikeWall.hasSpikesRight;
				}
				// A cracked tile that has broken into lava is stored as plain lava.
				tileData.isCracked = tile.isCracked && tile.type == Tile.Type.floor;
				tileData.isExit = tile.isExit;

				if (tile.unit != null) {
					tileData.hasUnit = true;
					tileData.unitType = (int)tile.unit.unitType;
					tileData.unitID = tile.unit.ID;

					if (tile.unit.unitType == Unit.UnitType.bomb) {
						Bomb bomb = tile.unit.GetComponent<Bomb>();
						// A bomb whose thrower is dead names its own cell, so it is linked back
						// to itself when restored.
						Unit thrownByUnit = bomb.thrownByUnit;
						if (thrownByUnit.isDead || !GC.units.Contains(thrownByUnit)) {
							thrownByUnit = tile.unit;
						}
						tileData.bombThrownByX = thrownByUnit.x;
						tileData.bombThrownByY = thrownByUnit.y;
						tileData.bombUnitTimer = bomb.bombTimer;
					}
				}

				gameState.tiles.Add(tileData);
			}
		}

		gameState.playerData.hasShield = GC.player.hasShield;

		saveJson = JsonConvert.SerializeObject(gameState);
		ObscuredPrefs.SetString("gameState", saveJson);
		ObscuredPrefs.Save();
	}

	public void DeleteGameState() {
		ObscuredPrefs.SetString("gameState", "empty");
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// "empty" reads the stored state; anything else is the JSON of a state to rebuild (a retry).
	/// </summary>
	public GameState LoadGameState(string retryJson) {
		string json = retryJson;
		if (retryJson == "empty") {
			json = ObscuredPrefs.GetString("gameState");
		}
		return JsonConvert.DeserializeObject<GameState>(json);
	}
}

[System.Serializable]
public class GameState {
	public GameData gameData = new GameData();
	public List<TileData> tiles = new List<TileData>();
	public PlayerData playerData = new PlayerData();
}

[System.Serializable]
public class GameData {
	public int playerHealth;
	public int depth;
	public int maxDepth;
	public int chainedKills;
	public int killChain;
	public int maxChainedKill;
	public bool canLeapStun;
	public int ID;
	public bool hasRetried;
	public string retryJson;
}

[System.Serializable]
public class TileData {
	public int ID;
	public int x, y;
	public int tileType;
	public bool hasRune;
	public int runeDir;
	public bool isHookWall;
	public bool isSpikeWall;
	public bool hasSpikesTop;
	public bool hasSpikesBottom;
	public bool hasSpikesLeft;
	public bool hasSpikesRight;
	public bool isCracked;
	public bool isExit;
	public bool hasUnit;
	public int unitType;
	public int unitID;
	public int bombThrownByX;
	public int bombThrownByY;
	public int bombUnitTimer;
}

[System.Serializable]
public class PlayerData {
	public bool hasShield;
}

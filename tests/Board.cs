using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

// A saved game drawn as text, opened the way the game resumes one (rows top to bottom):
// . floor  , cracked  ~ lava  # wall  H hook wall  S spike wall  ^ v < > rune  E exit
// P player  s shield  M melee  A archer  B bomber  R ram  K hook  F flyer  L blocker
public static class Board
{
	const string Units = "PsMABRKFL";
	static readonly Unit.UnitType[] Types = { Unit.UnitType.player, Unit.UnitType.shield, Unit.UnitType.enemyMelee,
		Unit.UnitType.enemyArcher, Unit.UnitType.enemyBomb, Unit.UnitType.enemyRam, Unit.UnitType.enemyHook,
		Unit.UnitType.enemyFlying, Unit.UnitType.enemyBlocker };

	public static GameState State(string[] rows, int depth = 1, int maxDepth = 10, int health = 3)
	{
		GameState state = new GameState();
		state.gameData.playerHealth = health;
		state.gameData.depth = depth;
		state.gameData.maxDepth = maxDepth;
		state.gameData.canLeapStun = true;
		state.gameData.retryJson = "empty";
		state.playerData.hasShield = true;
		int id = 1;
		for (int y = 0; y < 10; y++) {
			for (int x = 0; x < 10; x++) {
				char c = rows[y][x];
				TileData t = new TileData { ID = id++, x = x, y = y };
				t.tileType = (int)("#HS".IndexOf(c) >= 0 ? Tile.Type.wall : c == '~' ? Tile.Type.lava : Tile.Type.floor);
				t.isHookWall = c == 'H';
				t.isSpikeWall = t.hasSpikesTop = t.hasSpikesBottom = t.hasSpikesLeft = t.hasSpikesRight = c == 'S';
				t.isCracked = c == ',';
				t.isExit = c == 'E';
				t.hasRune = "^v<>".IndexOf(c) >= 0;
				t.runeDir = Math.Max(0, "^v<>".IndexOf(c));
				if (Units.IndexOf(c) >= 0) {
					t.hasUnit = true;
					t.unitType = (int)Types[Units.IndexOf(c)];
					t.unitID = id++;
				}
				state.tiles.Add(t);
			}
		}
		state.gameData.ID = id;
		return state;
	}

	// Opens the menu with this game saved, and starts it as the player would.
	public static string Play(GameState state, string mode = "normal")
	{
		Session.Open(f => {
			ObscuredPrefs.SetString("gameState", JsonConvert.SerializeObject(state));
			ObscuredPrefs.Save();
		});
		return Host.Command("press " + mode + "Button");
	}

	public static string Play(params string[] rows) { return Play(State(rows)); }

	public static GameController GC { get { return GameController.Instance; } }
}

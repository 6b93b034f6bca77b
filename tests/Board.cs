using System;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

// A saved game drawn as text, opened the way the game resumes one (rows top to bottom):
// . floor  , cracked  ~ lava  # wall  H hook wall  S spike wall  ^ v < > rune  E exit
// P player  s shield  M melee  A archer  B bomber  R ram  K hook  F flyer  L blocker
// 1 2 bomb with that fuse, thrown by the first bomber on the board (by itself if there is none)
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
				if (c == '1' || c == '2') {
					t.hasUnit = true;
					t.unitType = (int)Unit.UnitType.bomb;
					t.unitID = id++;
					t.bombUnitTimer = c - '0';
				}
				state.tiles.Add(t);
			}
		}
		TileData thrower = state.tiles.Find(t => t.hasUnit && t.unitType == (int)Unit.UnitType.enemyBomb);
		foreach (TileData t in state.tiles.FindAll(t => t.hasUnit && t.unitType == (int)Unit.UnitType.bomb)) {
			t.bombThrownByX = (thrower ?? t).x;
			t.bombThrownByY = (thrower ?? t).y;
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

	// The example's drag or tap, with frames run only until the player's action is over, before
	// the enemies act.
	public static void Drag(string dir, int tiles) { GameSceneBuilder.Drag(dir, tiles); Settle(); }
	public static void Tap(int x, int y) { GameSceneBuilder.Tap(x, y); Settle(); }
	static void Settle() { for (int i = 0; i < 900 && GC.player.isBusy; i++) UnityEngine.EngineHost.Frame(); }

	// Unity's Random, as the stand-in draws it, gives its lowest value until disposed (so a
	// random branch is taken for sure).
	public sealed class LowRandom : Random, IDisposable
	{
		static readonly FieldInfo Rng = typeof(UnityEngine.Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static);
		readonly object was = Rng.GetValue(null);
		public LowRandom() { Rng.SetValue(null, this); }
		public override int Next() { return 0; }
		public override int Next(int min, int max) { return min; }
		public override double NextDouble() { return 0; }
		public void Dispose() { Rng.SetValue(null, was); }
	}
}

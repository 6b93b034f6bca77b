/*
 * Tests of building a level and moving on to the next depth, run on a real generated level and on
 * written boards with depth 3 or the last depth 10. InLine checks the rule that no enemy may start
 * in a clear straight line with the player. LevelTests also checks tile counts, the exit, and the
 * end of the run at the result menu.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// A new level, and a cleared level leading on (back on the result menu).
public class LevelTests
{
	static GameController GC { get { return Board.GC; } }

	/// <summary>
	/// True when a and b share a row or column and no wall stands strictly between them. For
	/// example, from (1,4) to (5,4) only x 2 to 4 are checked. Lava and units do not block the
	/// line, and a unit is in line with itself.
	/// </summary>
	static bool InLine(Unit a, Unit b)
	{
		if (a.x != b.x && a.y != b.y) return false;
		int dx = System.Math.Sign(b.x - a.x), dy = System.Math.Sign(b.y - a.y);
		for (int x = a.x + dx, y = a.y + dy; x != b.x || y != b.y; x += dx, y += dy)
			if (GC.grid[x, y].type == Tile.Type.wall) return false;
		return true;
	}

	[Fact]
	public void ANewLevelHasItsTilesThePlayerOnItsTileEnemiesOutOfLineAndALockedExit()
	{
		Session.Open();
		Host.Command("press normalButton");
		Tile[] tiles = GC.grid.Cast<Tile>().ToArray();
		Assert.All(tiles, t => Assert.NotNull(t));
		Assert.InRange(tiles.Count(t => t.type == Tile.Type.wall && !t.isHookWall), 5, 8);
		Assert.InRange(tiles.Count(t => t.isHookWall), 1, 2);
		Assert.InRange(tiles.Count(t => t.type == Tile.Type.lava), 2, 3);
		Assert.InRange(tiles.Count(t => t.hasRune), 1, 3);

		Unit player = GC.player;
		Assert.Same(player, GC.grid[player.x, player.y].unit);
		Assert.Equal(Tile.Type.floor, GC.grid[player.x, player.y].type);
		// The player's sprite sits at its row's position plus the unit offset, checked to one
		// decimal place.
		Assert.Equal(GC.gridYPos[player.y] + GC.unitTileOffset, player.transform.localPosition.y, 1);
		var enemies = GC.units.Where(u => u.isEnemy).ToList();
		Assert.Equal(4, enemies.Count);
		Assert.All(enemies, e => Assert.False(InLine(player, e)));

		Tile exit = GC.levelController.exit;
		Assert.Single(tiles, t => t.isExit);
		Assert.True(exit.isExit && exit.isExitLocked);
		Assert.Equal(Tile.Type.floor, exit.type);
		Assert.True(GC.isPlayerTurn && GC.canTap);
	}

	[Fact]
	public void AClearedLevelOpensTheExitAndPassesTheInterstitialToTheNextDepth()
	{
		Board.Play(Board.State(new[] {
			"..........",
			"..........",
			"..........",
			"..........",
			".P.M~.....",
			"..........",
			"..........",
			"..........",
			"..........",
			".........E" }, depth: 3));
		Host.Command("press shieldButton");
		string shown;
		// The low random draws make building the next level predictable.
		using (new Board.LowRandom()) shown = Host.Command("drag right 2");
		Assert.Contains("exitOpen", AudioController.Playing);
		// No interstitial ad is available, so moving to the next depth does not wait for one.
		Assert.Contains("Interstitial Ad - available: False", shown);
		Assert.Contains("depthText: 4/10", shown);
		Assert.Equal(4, GC.depth);
		// The level built for depth 4 contains exactly one spike wall.
		Assert.Equal(1, GC.grid.Cast<Tile>().Count(t => t.isSpikeWall));
		// With the low draws the first free tiles in line with the player, and next to it, come first.
		Assert.All(GC.units.Where(u => u.isEnemy), e => Assert.False(InLine(GC.player, e)));
		Assert.All(GC.units.Where(u => u.isEnemy), e => Assert.True(System.Math.Max(System.Math.Abs(e.x - GC.player.x), System.Math.Abs(e.y - GC.player.y)) > 1));
		// The loading text has fully faded out by the time the player can tap.
		Assert.Equal(0f, GC.loadText.color.a);
		Assert.True(GC.isPlayerTurn && GC.canTap);
	}

	[Fact]
	public void TheChestOnTheLastDepthEndsInTheResultMenu()
	{
		Board.Play(Board.State(new[] {
			"..........",
			"..........",
			"..........",
			"..........",
			".P.M~.....",
			"..........",
			"..........",
			"..........",
			"..........",
			".........E" }, depth: 10));
		// A chest is placed only at the last depth.
		Assert.NotNull(GC.chest);
		Host.Command("press shieldButton");
		string shown = Host.Command("drag right 2");
		Assert.Contains("resultHeaderText: " + LanguageManager.GetText("result.win"), shown);
		Assert.Contains("music: resultMusic", shown);
		Assert.True(GC.gameEnd);
		// The back key leaves the result menu for the main menu and drops the saved game.
		Assert.Contains("[MainScene]", Host.Command("back"));
		// The saved game is replaced by the string "empty", not removed.
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
	}
}

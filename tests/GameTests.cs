/*
 * Tests of the player's shield bash, hook, throw, dash and leap, each run on a board written as
 * ten strings. In those strings the row index is y and the column index is x, so grid[x, y] reads
 * character x of line y. Board.Play loads the board and Board.Drag or Host.Command acts on it. The
 * tests then read positions, stun flags and the kill chain straight from the GameController.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The player's actions and the push, rune and leap rules they rest on. A second
// enemy stays on each board, mostly walled into a corner, so that the level is not cleared.
public class GameTests
{
	/// <summary>
	/// Gives the tests short access to the running game's controller.
	/// </summary>
	static GameController GC { get { return Board.GC; } }

	[Fact]
	public void NormalButtonOpensANormalGameAtDepthOneOfTenWithThreeHearts()
	{
		Session.Open();
		string shown = Host.Command("press normalButton");
		Assert.Contains("[GameScene]", shown);
		Assert.Contains("mode normal  depth 1/10  hearts 3/3", shown);
		Assert.Contains("music: gameMusic", shown);
		// Both flags must be true before the first move is accepted.
		Assert.True(GC.isPlayerTurn && GC.canTap);
	}

	[Fact]
	public void ShieldBashPushesAnEnemyIntoLavaAndCountsTheChain()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P.M~.....",
			"..........",
			"..........",
			"..........",
			"..........",
			"M........E");
		Assert.True(GC.canTap);
		Host.Command("press shieldButton");
		// The player starts at x 1 and the enemy at x 3 with lava at x 4. The bash moves the
		// player to x 3 and pushes the enemy into the lava, which empties (4,4).
		Host.Command("drag right 2");
		Assert.Equal(3, GC.player.x);
		Assert.Null(GC.grid[4, 4].unit);
		// This one bash into lava leaves the chain at 2.
		Assert.Equal(2, GC.killChain);
		// The killed enemy is removed from units, not only from its tile.
		Assert.Equal(2, GC.units.Count);
	}

	[Fact]
	public void BashOntoASpikeWallKillsAndCountsTheChain()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P.MS.....",
			"..........",
			"..........",
			"..........",
			"#.........",
			"M#.......E");
		Host.Command("press shieldButton");
		Host.Command("drag right 2");
		// The enemy at x 3 dies against the spike wall at x 4, and the player takes its tile.
		Assert.Same(GC.player, GC.grid[3, 4].unit);
		Assert.Equal(2, GC.killChain);
		Assert.Equal(2, GC.units.Count);
	}

	[Fact]
	public void ABashedChainAgainstAWallStunsOnlyItsLastUnit()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P.MM#....",
			"..........",
			"..........",
			"..........",
			"#.........",
			"M#.......E");
		Host.Command("press shieldButton");
		Board.Drag("right", 2);
		// Two enemies at x 3 and x 4 sit against the wall at x 5, so the player stops at x 2.
		Assert.Same(GC.player, GC.grid[2, 4].unit);
		// Only the unit pressed against the wall is stunned. The front unit and the player are
		// not.
		Assert.False(GC.grid[3, 4].unit.isStunned);
		Assert.True(GC.grid[4, 4].unit.isStunned);
		Assert.False(GC.player.isStunned);
	}

	[Fact]
	public void ARuneSendsAPushedUnitItsWayAndThenTurns()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".PM^......",
			"..........",
			"..........",
			"..........",
			"#.........",
			"M#.......E");
		Host.Command("press shieldButton");
		Board.Drag("right", 3);
		// The enemy is pushed onto the rune at (3,4), which sends it up two tiles to (3,2).
		Assert.Equal(Unit.UnitType.enemyMelee, GC.grid[3, 2].unit.unitType);
		Assert.Same(GC.player, GC.grid[2, 4].unit);
		// After sending the unit on, the rune that pointed up now points right.
		Assert.Equal(Tile.RuneDir.right, GC.grid[3, 4].runeDir);
	}

	[Fact]
	public void HookPullsAnEnemyPastThePlayerIntoLavaThenPullsThePlayerToAHookWall()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			"~P...M...H",
			"..........",
			"..........",
			"..........",
			"#.........",
			"M#.......E");
		Host.Command("press hookButton");
		// The hook reaches the enemy at x 5 and pulls it past the player into the lava at x 0.
		Host.Command("drag right 4");
		Assert.Equal(2, GC.units.Count);
		Assert.Same(GC.player, GC.grid[2, 4].unit);
		Assert.Equal(2, GC.killChain);
		// From x 2, a reach of 7 hits the hook wall at x 9, and the player is pulled to the tile
		// next to it, x 8.
		Host.Command("drag right 7");
		Assert.Same(GC.player, GC.grid[8, 4].unit);
		Assert.False(GC.player.isFlying);
	}

	[Fact]
	public void AThrownShieldStunsAndPushesAnEnemyLandsAndADashPicksItUp()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P..M.....",
			"..........",
			"..........",
			"..........",
			"#.........",
			"M#.......E");
		Host.Command("press throwButton");
		// The shield hits the enemy at x 4, stuns it and pushes it to x 7, then lies on the shield
		// tile at x 4 as a unit.
		Board.Drag("right", 5);
		Unit enemy = GC.grid[7, 4].unit;
		Assert.True(enemy.isStunned);
		Assert.Equal(Unit.UnitType.shield, GC.grid[4, 4].unit.unitType);
		Assert.False(GC.player.hasShield);
		Host.Command("wait 1");
		Host.Command("press dashButton");
		// The dash from x 1 ends at x 4 and takes the shield back, which removes it from units.
		Host.Command("drag right 3");
		Assert.Same(GC.player, GC.grid[4, 4].unit);
		Assert.True(GC.player.hasShield);
		Assert.DoesNotContain(GC.units, u => u.unitType == Unit.UnitType.shield);
	}

	// A ram charging at the player pushes the lying shield into the player, who picks it up.
	[Fact]
	public void AShieldPushedIntoThePlayerIsPickedUpAndLeavesTheUnits()
	{
		GameState state = Board.State(new[] {
			"....R.....",
			"..........",
			"....s.....",
			"..........",
			"...P......",
			"..........",
			"..........",
			"..........",
			"#.........",
			"M#.......E" });
		// The player starts without the shield, so a pickup can only come from the shield on the
		// board.
		state.playerData.hasShield = false;
		Board.Play(state);
		Host.Command("press dashButton");
		// Moving one tile right puts the player at (4,4), in the same column as the ram at (4,0)
		// and the shield at (4,2).
		Board.Drag("right", 1);
		// Runs engine frames until the pickup happens, with a limit of 900 frames so a missing
		// pickup fails the assertion instead of hanging the test.
		for (int i = 0; i < 900 && !GC.player.hasShield; i++) EngineHost.Frame();
		Assert.True(GC.player.hasShield);
		Assert.DoesNotContain(GC.units, u => u.unitType == Unit.UnitType.shield);
	}

	[Fact]
	public void EverySecondLeapStunsTheEightNeighbours()
	{
		Board.Play(
			"M#........",
			"#.........",
			"...P......",
			"#.........",
			"M#........",
			"#.........",
			"..........",
			"..........",
			"..........",
			".........E");
		Unit first = GC.grid[0, 0].unit, second = GC.grid[0, 4].unit;
		Host.Command("press leapButton");
		// Landing on (1,1) puts the enemy at (0,0) among the eight neighbours, and it is stunned.
		Board.Tap(1, 1);
		Assert.Same(GC.player, GC.grid[1, 1].unit);
		Assert.True(first.isStunned);
		// The stun is used up after this leap.
		Assert.False(GC.canLeapStun);
		Host.Command("wait 1");
		Host.Command("press leapButton");
		// The enemy at (0,4) is next to (1,3) but is not stunned on this second leap, and the stun
		// is ready again afterwards.
		Board.Tap(1, 3);
		Assert.Same(GC.player, GC.grid[1, 3].unit);
		Assert.False(second.isStunned);
		Assert.True(GC.canLeapStun);
	}

	[Fact]
	public void ADeathSavesAGifAndLogsItsPath()
	{
		Board.Play(Board.State(new[] {
			"..........",
			"..........",
			"..........",
			"..........",
			"...P......",
			"....M.....",
			"..........",
			"..........",
			"#.........",
			"M#.......E" }, health: 1));
		Host.Command("press shieldButton");
		// Collects the output of the move and of the two seconds after it, so the GIF line is
		// caught whenever it is printed.
		string shown = Host.Command("drag right 1") + Host.Command("wait 2");
		Assert.True(GC.player.isDead);
		// Single requires exactly one GIF line. The text after "GIF: " is the file path.
		string path = shown.Split('\n').Single(l => l.StartsWith("GIF: ")).Substring(5);
		Assert.True(System.IO.File.Exists(path));
		// Deletes the file so that no test run leaves GIFs behind.
		System.IO.File.Delete(path);
	}
}

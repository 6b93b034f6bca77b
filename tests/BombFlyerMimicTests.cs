/*
 * Plays whole turns and checks what bomb throwers, their bombs, flyers and mimics do on the enemy
 * turn after each player leap. Each test builds a board from ten rows of ten characters, sometimes
 * editing tile types in the state first, then leaps by host commands and reads the outcome from
 * the controller's grid, units, health and achievement. Cells are indexed [x, y], with x the
 * column within a row string and y the row, so 'B' as the fifth character of the eighth row sits
 * at [4, 7]. The mimic tests open a fixed day's daily game instead, whose seed gives a known
 * layout.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

// Bomb throwers, flyers and mimics on the enemy turn, and their rules.
public class BombFlyerMimicTests
{
	/// <summary>
	/// Shorthand for Board.GC, read again on every access rather than kept in a field.
	/// </summary>
	static GameController GC { get { return Board.GC; } }

	/// <summary>
	/// One player leap: press the leap button, then tap the target cell by column x and row y.
	/// </summary>
	static void Leap(int x, int y)
	{
		Host.Command("press leapButton");
		Host.Command("tap " + x + " " + y);
	}

	// The daily game of that day in March 2024, opened with the prefs DailyController leaves when
	// it starts one. The day's seed makes its levels and mimics.
	static void Daily(int day) { Daily(new DateTime(2024, 3, day)); }

	/// <summary>
	/// The prefs are written and saved in the callback handed to Session.Open, before GameScene is
	/// loaded and the host is told to wait 1, so they are in place when the scene starts.
	/// </summary>
	internal static void Daily(DateTime day)
	{
		Session.Open(f => {
			ObscuredPrefs.SetBool("isUnlocked", true);
			ObscuredPrefs.SetString("gameMode", "daily");
			ObscuredPrefs.SetBool("dailyDone", true);
			// DateTime.ToString() formats with the current culture, so the stored text follows the
			// machine's date format.
			ObscuredPrefs.SetString("fixedDailyTime", day.ToString());
			ObscuredPrefs.Save();
		});
		LoadManager.LoadScene("GameScene");
		Host.Command("wait 1");
	}

	[Fact]
	public void BomberThrowsALiveBombNextToThePlayer()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P........",
			"..........",
			"..........",
			"....B.....",
			"..........",
			".........E");
		Unit bomber = GC.grid[4, 7].unit;
		// The player leaps from [1, 4] to [3, 4]; the bomber at [4, 7] then puts a bomb with timer
		// 2 on [4, 4], beside the landing cell, records it as bombThrown and loses canThrowBomb.
		Leap(3, 4);
		Unit bomb = GC.grid[4, 4].unit;
		Assert.Equal(Unit.UnitType.bomb, bomb.unitType);
		Assert.Equal(2, bomb.GetComponent<Bomb>().bombTimer);
		Assert.Same(bomb, bomber.bombThrown);
		Assert.False(bomber.canThrowBomb);
	}

	// The melee is walled in next to the bomb; the bomber is walled in, out of reach.
	[Fact]
	public void BombLightsOnItsFirstTickAndExplodesOnItsSecond()
	{
		Board.Play(
			"..........",
			"..........",
			"....#.....",
			"...#M#....",
			"...P2.....",
			"..........",
			"..........",
			"..........",
			".........#",
			"E.......#B");
		Unit bomber = GC.grid[9, 9].unit;
		Bomb bomb = GC.grid[4, 4].unit.GetComponent<Bomb>();
		// Stepping away to [1, 4] spends one enemy turn: the '2' bomb at [4, 4] ticks to 1 and
		// shows its lit sprite, and the bomber at [9, 9] still may not throw.
		Leap(1, 4);
		Assert.Equal(1, bomb.bombTimer);
		Assert.Equal("bomb1", bomb.unit.sprite.SpriteName);
		Assert.False(bomber.canThrowBomb);
		// Back at [3, 4], beside the bomb, the second tick blows it up: the bomb's cell and the
		// walled-in melee's cell [4, 3] empty, player health reads 2, and the bomber may throw
		// again.
		Leap(3, 4);
		Assert.Null(GC.grid[4, 4].unit);
		Assert.Null(GC.grid[4, 3].unit);
		Assert.Equal(2, GC.playerHealth);
		Assert.True(bomber.canThrowBomb);
	}

	[Fact]
	public void BomberWithALiveBombDoesNotThrow()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P........",
			"..........",
			"..........",
			"....B.....",
			"..........",
			"2........E");
		// The '2' at [0, 9] is already a live bomb, so after the leap the board still holds
		// exactly one.
		Leap(3, 4);
		Assert.Single(GC.units, u => u.unitType == Unit.UnitType.bomb);
	}

	// The lit bomb kills two melees and sets off the unlit bomb beside it; the melee in the corner
	// keeps the level from ending.
	[Fact]
	public void BombKillingTwoUnitsCountsADoubleBombAndSetsOffABombNextToIt()
	{
		Board.Play(
			".........M",
			"..........",
			"..........",
			"....M.....",
			"...M12....",
			"..........",
			"..........",
			"..........",
			".P........",
			".........E");
		// Both melees border the lit '1' bomb at [4, 4]; the '2' bomb beside it sits at [5, 4].
		Unit[] melees = { GC.grid[4, 3].unit, GC.grid[3, 4].unit };
		// A leap far from the bombs, [1, 8] to [3, 8], only hands over to the enemy turn, so the
		// blast comes from that turn alone.
		Leap(3, 8);
		Assert.All(melees, m => Assert.True(m.isDead));
		Assert.Null(GC.grid[5, 4].unit);
		Assert.Equal(HighscoreAchievementManager.AchievementType.doubleBomb, HighscoreAchievementManager.Instance.achievementType);
	}

	[Fact]
	public void FlyerSwapsWithThePlayerPastAUnit()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P........",
			"..........",
			"...M......",
			"..........",
			"...F......",
			".........E");
		Unit flyer = GC.grid[3, 8].unit;
		// Flyer [3, 8], melee [3, 6] and landing cell [3, 4] share column 3; the melee between
		// them does not stop the swap, which moves both units in the grid and updates the player's
		// own x and y.
		Leap(3, 4);
		Assert.Same(flyer, GC.grid[3, 4].unit);
		Assert.Same(GC.player, GC.grid[3, 8].unit);
		Assert.Equal(new[] { 3, 8 }, new[] { GC.player.x, GC.player.y });
	}

	[Fact]
	public void FlyerOverLavaSwapsThePlayerIntoIt()
	{
		GameState state = Board.State(new[] {
			"..........",
			"..........",
			"..........",
			"..........",
			".P........",
			"..........",
			"..........",
			"...F......",
			"..........",
			".........E" });
		// Tiles are stored row by row, so 7 * 10 + 3 is column 3 of row 7, the flyer's cell,
		// turned to lava before the level is played.
		state.tiles[7 * 10 + 3].tileType = (int)Tile.Type.lava;
		Board.Play(state);
		Leap(3, 4);
		// The swap puts the player on the flyer's lava cell [3, 7], where it dies.
		Assert.True(GC.player.isDead);
		Assert.Equal(new[] { 3, 7 }, new[] { GC.player.x, GC.player.y });
	}

	[Fact]
	public void FlyerDoesNotSwapThroughAWall()
	{
		Board.Play(
			"..........",
			"..........",
			"..........",
			"..........",
			".P........",
			"..........",
			"...#......",
			"...F......",
			"..........",
			".........E");
		// The wall at [3, 6] lies between the flyer at [3, 7] and the landing cell [3, 4], so the
		// player stays there, alive.
		Leap(3, 4);
		Assert.Same(GC.player, GC.grid[3, 4].unit);
		Assert.False(GC.player.isDead);
	}

	// The melee in the corner keeps the level from ending.
	[Fact]
	public void StunLeapGroundsAFlyerOverLavaAndCountsAFlyingLeap()
	{
		GameState state = Board.State(new[] {
			".........M",
			"..........",
			"..........",
			"..........",
			".P..F.....",
			"..........",
			"..........",
			"..........",
			"..........",
			".........E" });
		// 4 * 10 + 4 is the flyer's cell [4, 4], made lava.
		state.tiles[4 * 10 + 4].tileType = (int)Tile.Type.lava;
		Board.Play(state);
		// Landing at [3, 4] puts the player next to the flyer; afterwards its lava cell is empty
		// and the achievement manager reports flyingLeap.
		Leap(3, 4);
		Assert.Null(GC.grid[4, 4].unit);
		Assert.Equal(HighscoreAchievementManager.AchievementType.flyingLeap, HighscoreAchievementManager.Instance.achievementType);
	}

	// 16 March: the player at 7/7; mimics bomb+meele at 6/3, ranged+shield at 2/1 and 9/4,
	// hook+push at 1/9.
	[Fact]
	public void MimicThrowsABombWithItsBombAbility()
	{
		Daily(16);
		Unit mimic = GC.grid[6, 3].unit;
		Assert.Equal(Unit.AbilityType.bomb, mimic.GetComponent<AI>().nextAbilityType);
		// Leaping to [6, 5] leaves one cell, [6, 4], between the mimic at [6, 3] and the player,
		// and the mimic's bomb lands there.
		Leap(6, 5);
		Assert.Equal(Unit.UnitType.bomb, GC.grid[6, 4].unit.unitType);
		Assert.Same(mimic.bombThrown, GC.grid[6, 4].unit);
	}

	[Fact]
	public void MimicSwitchesAbilityAfterEveryThirdEnemyTurnUnlessItHasAShield()
	{
		Daily(16);
		AI mimic = GC.grid[6, 3].unit.GetComponent<AI>();
		AI shielded = GC.grid[2, 1].unit.GetComponent<AI>();
		// Three leaps give three enemy turns: the mimic keeps bomb after the first two and holds
		// meele after the third, while the shielded mimic at [2, 1] still reads ranged.
		Leap(6, 5);
		Assert.Equal(Unit.AbilityType.bomb, mimic.nextAbilityType);
		// Leaping back to [7, 7], the start cell, only spends a turn.
		Leap(7, 7);
		Assert.Equal(Unit.AbilityType.bomb, mimic.nextAbilityType);
		Leap(6, 5);
		Assert.Equal(Unit.AbilityType.meele, mimic.nextAbilityType);
		Assert.Equal(Unit.AbilityType.ranged, shielded.nextAbilityType);
	}
}

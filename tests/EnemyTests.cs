using UnityEngine;
using Xunit;

// The enemy turn for melee, archer, ram, hook enemy and blocker, the move preview, and
// the heart rules. The player's one-tile bash steps into the enemy's reach; a melee enemy walled
// into the bottom left corner keeps the level from being cleared.
public class EnemyTests
{
	static GameController GC { get { return Board.GC; } }

	static void Play(string row0, string row3, string row4, string row5)
	{
		Board.Play(row0, "..........", "..........", row3, row4, row5, "..........", "..........", "#.........", "M#.......E");
		Host.Command("press shieldButton");
	}

	[Fact]
	public void AMeleeEnemyStabsTheAdjacentPlayerForOneHeart()
	{
		Play("..........", "..........", "...P......", "....M.....");
		string shown = Host.Command("drag right 1");
		Assert.Contains("hearts 2/3", shown);
		Assert.Equal(2, GC.playerHealth);
	}

	// Round the wall at 3/3 the way down is two steps shorter than the way up.
	[Fact]
	public void AMeleeEnemyWalksTheShortestWayToThePlayer()
	{
		Board.Play("...#......", "..........", "..........", "...#M.....", "..........", "..........", "..P.......", "...#......", "#.........", "M#.......E");
		Host.Command("press shieldButton");
		Host.Command("drag down 1");
		Assert.Equal(Unit.UnitType.enemyMelee, GC.grid[4, 4].unit.unitType);
	}

	[Fact]
	public void AnArcherShowsItsLineAndShootsThePlayerInIt()
	{
		Play("....A.....", "..........", "...P......", "..........");
		Assert.True(GC.grid[4, 4].previewSprite.gameObject.activeSelf);
		Assert.False(GC.grid[3, 4].previewSprite.gameObject.activeSelf);
		Host.Command("drag right 1");
		Assert.Equal(2, GC.playerHealth);
	}

	[Fact]
	public void ARamChargesAndKnocksThePlayerToTheEdge()
	{
		Play("....R.....", "..........", "...P......", "..........");
		Host.Command("drag right 1");
		Assert.Same(GC.player, GC.grid[4, 9].unit);
		Assert.Equal(Unit.UnitType.enemyRam, GC.grid[4, 8].unit.unitType);
		Assert.Equal(3, GC.playerHealth);
	}

	[Fact]
	public void AHookEnemyPullsThePlayerPastItself()
	{
		Play("..........", ".......P..", ".....K....", "..........");
		Host.Command("drag down 1");
		Assert.Same(GC.player, GC.grid[3, 4].unit);
		Assert.Equal(Unit.UnitType.enemyHook, GC.grid[6, 4].unit.unitType);
	}

	[Fact]
	public void ABlockerStopsTheBashStunsThePlayerAndStabsThroughTheLostTurn()
	{
		Play("..........", "..........", ".P.L......", "..........");
		Board.Drag("right", 2);
		Assert.Same(GC.player, GC.grid[2, 4].unit);
		Assert.Equal(Unit.UnitType.enemyBlocker, GC.grid[3, 4].unit.unitType);
		Assert.True(GC.player.isStunned);
		Host.Command("wait 1");
		Assert.False(GC.player.isStunned);
		Assert.Equal(1, GC.playerHealth);
	}

	[Fact]
	public void TheThirdStunnedTurnInARowCostsAHeart()
	{
		// The hook enemy pulls the player past itself into a wall, one way and back, every turn.
		Play("..........", ".......P..", "...#.K..#.", "..........");
		GameSceneBuilder.Drag("down", 1);
		for (int i = 0; i < 3000 && GC.stunCounter < 3; i++) EngineHost.Frame();
		Assert.Equal(3, GC.stunCounter);
		Assert.Equal(2, GC.playerHealth);
	}
}

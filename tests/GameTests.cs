using System.Linq;
using Xunit;

public class GameTests
{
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
		Assert.True(Board.GC.canTap);
		Host.Command("press shieldButton");
		Host.Command("drag right 2");
		Assert.Equal(3, Board.GC.player.x);
		Assert.Null(Board.GC.grid[4, 4].unit);
		Assert.Equal(2, Board.GC.killChain);
		Assert.Equal(2, Board.GC.units.Count);
	}
}

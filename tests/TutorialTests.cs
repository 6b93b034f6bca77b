using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

// The tutorial: its bubbles, arrows and enemies, played as they ask, and its end in
// normal mode.
public class TutorialTests
{
	static GameController GC { get { return Board.GC; } }

	// Starts the tutorial from the settings menu, as a player does.
	static string StartTutorial()
	{
		Session.Open();
		Host.Command("press settingsButton");
		return Host.Command("press tutorialButton");
	}

	static string Bubble(int step) { return "bubbleText: " + LanguageManager.GetText("tutorial.step." + step); }

	// Each command as the bubble before it asks, the step it leads to and where that step's arrow
	// points ("" for none). Wrong moves are allowed by the steps they are made in: a bash that
	// ends elsewhere at step 11 and the fight at step 18; a bash at step 20, which asks for a
	// button, is dropped.
	static readonly object[][] Moves = {
		new object[] { "press shieldButton", 3, "1/3" },
		new object[] { "drag down 2", 4, "1/6" },
		new object[] { "drag down 3", 6, "3/6" },
		new object[] { "drag right 2", 8, "1/6" },
		new object[] { "drag left 2", 11, "3/1" },
		new object[] { "drag up 5", 11, "3/1" },
		new object[] { "drag right 2", 12, "hookButton" },
		new object[] { "press hookButton", 14, "8/1" },
		new object[] { "drag right 5", 16, "5/1" },
		new object[] { "drag left 2", 18, "" },
		new object[] { "press shieldButton", 18, "" },
		new object[] { "drag down 3", 18, "" },
		new object[] { "drag left 3", 18, "" },
		new object[] { "press hookButton", 18, "" },
		new object[] { "drag right 3", 19, "8/4" },
		new object[] { "press shieldButton", 19, "8/4" },
		new object[] { "drag right 2", 20, "leapButton" },
		new object[] { "drag left 1", 20, "leapButton" },
		new object[] { "press leapButton", 22, "8/6" },
		new object[] { "tap 8 6", 23, "8/8" },
		new object[] { "press shieldButton", 23, "8/8" },
		new object[] { "drag down 2", 25, "6/8" },
		new object[] { "drag left 3", 26, "2/8" },
		new object[] { "drag up 1", 26, "2/8" },
		new object[] { "drag left 4", 26, "2/8" },
		new object[] { "drag down 1", 28, "throwButton" },
		new object[] { "press throwButton", 29, "2/5" },
		new object[] { "drag up 4", 30, "2/5" },
		new object[] { "press hookButton", 30, "2/5" },
	};

	[Fact]
	public void TheTutorialPlaysToItsEndByItsBubblesAndGoesOnInNormalMode()
	{
		string shown = StartTutorial();
		Assert.Contains("mode tutorial  hearts 3/3", shown);
		Assert.Contains(Bubble(0), shown);
		Assert.Contains(Bubble(2), shown);
		Assert.Contains("arrow at: shieldButton", shown);
		Assert.Same(GC.player, GC.grid[1, 1].unit);

		int step = 2;
		string fight = "";
		foreach (object[] move in Moves)
		{
			shown = Host.Command((string)move[0]);
			Assert.Equal((int)move[1], GC.tutorialController.tutorialStep);
			Assert.True(GC.canTap && GC.isPlayerTurn);
			for (int s = step + 1; s <= (int)move[1]; s++) Assert.Contains(Bubble(s), shown);
			string arrow = GameSceneBuilder.DescribeBoard();
			if ((string)move[2] == "") Assert.DoesNotContain("arrow at", arrow);
			else Assert.Contains("arrow at: " + move[2] + Environment.NewLine, arrow);
			if ((int)move[1] == 18) fight += shown;
			step = (int)move[1];
		}
		// In the fight the centaur's arrows hit, and cost no heart.
		Assert.Contains("bubbleText: " + LanguageManager.GetText("tutorial.step.8.1"), fight);
		Assert.Equal(3, GC.playerHealth);
		// The shield thrown at the satyr lies where the hook catches it.
		Assert.Equal(Unit.UnitType.shield, GC.grid[2, 5].unit.unitType);

		shown = Host.Command("drag up 3");
		Assert.Contains(Bubble(31), shown);
		Assert.Contains("mode normal  depth 1/10  hearts 3/3", shown);
		Assert.DoesNotContain("arrow at", shown);
		Assert.Equal("normal", ObscuredPrefs.GetString("gameMode"));
		Assert.Equal(1 + GC.depth + 3, GC.units.Count);
		Assert.True(GC.canTap && GC.isPlayerTurn);
	}

	[Fact]
	public void AWrongMoveAtAStepThatAsksForOneLeavesTheStepAndGivesInputBack()
	{
		StartTutorial();
		Host.Command("press shieldButton");
		Host.Command("drag down 2");
		Host.Command("drag down 3");
		Assert.Equal(6, GC.tutorialController.tutorialStep);

		Host.Command("drag right 1");
		Assert.Equal(6, GC.tutorialController.tutorialStep);
		Assert.Same(GC.player, GC.grid[1, 6].unit);
		Assert.True(GC.canTap);
		string shown = Host.Command("look");
		Assert.Contains(Bubble(6), shown);
		Assert.Contains("arrow at: 3/6", shown);

		Assert.Contains(Bubble(8), Host.Command("drag right 2"));
		Assert.Same(GC.player, GC.grid[3, 6].unit);
	}
}

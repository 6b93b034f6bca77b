using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Death and the retry menu, the retry from the level's first turn through the
// no-ad rewarded video, and the result menu's local table and rate pop-up. On
// the board the archer shoots on the first enemy turn; the player's next step right is into the
// ram's column, and the ram knocks the player into the lava.
public class RetryTests
{
	static GameController GC { get { return Board.GC; } }

	static GameState DeathBoard(int depth = 1, int maxDepth = 10, int health = 3)
	{
		return Board.State(new[] {
			"#####R####",
			"#####.####",
			"#####.####",
			"#####.####",
			"A..P......",
			"..........",
			".....~....",
			"..........",
			"#.........",
			"M#.......E" }, depth, maxDepth, health);
	}

	// Opens the menu with this game saved (and the other prefs given), and starts it.
	static string Play(GameState state, string mode = "normal", Action prefs = null)
	{
		Session.Open(f => {
			ObscuredPrefs.SetString("gameState", JsonConvert.SerializeObject(state));
			prefs?.Invoke();
			ObscuredPrefs.Save();
		});
		return Host.Command("press " + mode + "Button");
	}

	// Bashes right, one tile a turn, until the game ends; returns what the last move showed.
	static string Die()
	{
		string shown = "";
		for (int i = 0; i < 3 && !GC.gameEnd; i++) {
			Host.Command("press shieldButton");
			shown = Host.Command("drag right 1");
		}
		Assert.True(GC.gameEnd);
		return shown;
	}

	[Fact]
	public void ADeathShowsTheRetryMenuAndTheVideoRetriesTheFirstTurnOnce()
	{
		Play(DeathBoard());
		string firstTurn = GameSceneBuilder.DescribeBoard();
		string shown = Die();
		Assert.Contains("descText: " + LanguageManager.GetText("retry.desc"), shown);
		Assert.Contains("yesButtonText: " + LanguageManager.GetText("retry.video"), shown);
		Assert.Contains("noButtonText: " + LanguageManager.GetText("retry.decline"), shown);
		Assert.Contains("buttons: yesButton noButton", shown);
		Assert.Equal(2, GC.playerHealth);
		// Back neither pauses nor closes it.
		Host.Command("back");
		Assert.False(GC.isPause);
		Assert.NotNull(GameObject.Find("RetryMenu"));

		shown = Host.Command("press yesButton");
		Assert.Contains("Show Video - available: False", shown);
		Assert.Null(GameObject.Find("RetryMenu"));
		Assert.Equal(firstTurn, GameSceneBuilder.DescribeBoard());
		Assert.Equal(3, GC.playerHealth);
		Assert.True(GC.hasRetried);
		Assert.True(GC.canTap);

		shown = Die();
		Assert.Contains("resultHeaderText: " + LanguageManager.GetText("result.lose"), shown);
		Assert.Null(GameObject.Find("RetryMenu"));
	}

	[Fact]
	public void AnUnlockedGameRetriesWithoutTheAdManager()
	{
		Play(DeathBoard(), "normal", () => ObscuredPrefs.SetBool("isUnlocked", true));
		Assert.Null(AdMediationManager.Instance);
		string firstTurn = GameSceneBuilder.DescribeBoard();
		Assert.Contains("yesButtonText: " + LanguageManager.GetText("button.retry"), Die());
		string shown = Host.Command("press yesButton");
		Assert.DoesNotContain("Show Video", shown);
		Assert.Equal(firstTurn, GameSceneBuilder.DescribeBoard());
		Assert.True(GC.hasRetried);
	}

	[Fact]
	public void DecliningTheRetryShowsTheResultMenuWithTheLocalTable()
	{
		Play(DeathBoard());
		Die();
		string shown = Host.Command("press noButton");
		Assert.Contains("resultHeaderText: " + LanguageManager.GetText("result.lose"), shown);
		Assert.Contains("resultText: " + LanguageManager.GetText("result.desc.lose.lava"), shown);
		Assert.Contains("rankText: 1.", shown);
		Assert.Null(GameObject.Find("RetryMenu"));
		Highscores table = JsonConvert.DeserializeObject<Highscores>(ObscuredPrefs.GetString("highscoresnormal"));
		Assert.Equal(11000, Assert.Single(table.scores).combinedScore);
	}

	// Each game has been retried already, so its death goes straight to the result menu.
	[Fact]
	public void TheLocalTableKeepsTheTenBestOfOneModeBestFirst()
	{
		string normal = "";
		string shown = "";
		foreach (int depth in new[] { 3, 7, 1, 10, 5, 2, 9, 4, 8, 6, 2 }) {
			GameState state = DeathBoard(depth);
			state.gameData.hasRetried = true;
			string table = normal;
			Play(state, "normal", () => ObscuredPrefs.SetString("highscoresnormal", table));
			shown = Die();
			normal = ObscuredPrefs.GetString("highscoresnormal");
		}
		Assert.Contains("rankText: 10.", shown);
		Assert.DoesNotContain("rankText: 11.", shown);
		Highscores scores = JsonConvert.DeserializeObject<Highscores>(normal);
		Assert.Equal(new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2, 2 }, scores.scores.Select(s => s.depth));
		Assert.Equal(new[] { 110000, 19000 }, scores.scores.Take(2).Select(s => s.combinedScore));

		// An expert result (depth 8 shows as 2) goes to a table of its own.
		GameState expert = DeathBoard(8, 17, 1);
		expert.gameData.hasRetried = true;
		Play(expert, "expert", () => {
			ObscuredPrefs.SetBool("isUnlocked", true);
			ObscuredPrefs.SetString("highscoresnormal", normal);
		});
		shown = Die();
		Assert.Contains("rankText: 1.", shown);
		Assert.DoesNotContain("rankText: 2.", shown);
		Score only = Assert.Single(JsonConvert.DeserializeObject<Highscores>(ObscuredPrefs.GetString("highscoresexpert")).scores);
		Assert.Equal(2, only.depth);
		Assert.Equal(normal, ObscuredPrefs.GetString("highscoresnormal"));
	}

	// The thirtieth result asks for a rating; "later" starts the count again.
	[Fact]
	public void TheThirtiethResultShowsTheRatePopUpAndLaterCountsAgain()
	{
		GameState state = DeathBoard();
		state.gameData.hasRetried = true;
		Play(state, "normal", () => ObscuredPrefs.SetInt("rateCounter", 29));
		Assert.Contains("rate pop-up: " + LanguageManager.GetText("game.rate.title"), Die());
		Host.Command("press remind");
		Assert.Equal(0, ObscuredPrefs.GetInt("rateCounter"));
		Assert.False(ObscuredPrefs.GetBool("hasRated"));
	}
}

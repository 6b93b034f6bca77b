/*
 * Tests of the daily challenge, run through the text host that presses buttons, types and drags.
 * The Open helper stores the bought unlock and any extra preferences before the session starts.
 * The tests cover four things: the day's level depends on the date, a new player must give a name,
 * the finished run appears on the result menu, and connection and server failures come back as the
 * right error menu.
 */
using System;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Xunit;

// The daily challenge, its result upload and table and the share text, against
// the web server stand-in. Each begins behind the unlock check, with the unlock bought.
public class DailyTests
{
	/// <summary>
	/// Runs before the session starts: it marks the game unlocked, applies the caller's extra
	/// preferences, then saves, so the session reads all of them together.
	/// </summary>
	static string Open(Action prefs = null, bool online = true)
	{
		return Session.Open(f => { ObscuredPrefs.SetBool("isUnlocked", true); prefs?.Invoke(); ObscuredPrefs.Save(); }, online);
	}

	[Fact]
	public void TwoDailyStartsOnTheSameDayBuildTheSameBoardAndEnemies()
	{
		// The second player ID differs from the first, so an equal board shows that the level does
		// not depend on who plays.
		Open(() => ObscuredPrefs.SetString("ID", "a"));
		Assert.Contains("mode daily  depth 1/10", Host.Command("press dailyButton"));
		string first = GameSceneBuilder.DescribeBoard();
		// The engine's own random numbers play no part in the day's level.
		using (new Board.LowRandom())
		{
			Open(() => ObscuredPrefs.SetString("ID", "b"));
			Host.Command("press dailyButton");
		}
		// Both boards come from one date, so any difference would have to come from the ID or the
		// engine's random draws.
		Assert.Equal(first, GameSceneBuilder.DescribeBoard());
	}

	[Fact]
	public void TheEleventhOfJanuaryAndTheFirstOfNovemberGetDifferentLevels()
	{
		// The two dates swap day and month, which is where a level seed taken from the date could
		// collide.
		BombFlyerMimicTests.Daily(new DateTime(2024, 1, 11));
		string first = GameSceneBuilder.DescribeBoard();
		BombFlyerMimicTests.Daily(new DateTime(2024, 11, 1));
		Assert.NotEqual(first, GameSceneBuilder.DescribeBoard());
	}

	[Fact]
	public void ANewPlayersCleanedNameAndResultAreInTheDaysTableAndTheNextVisitCountsDownToMidnight()
	{
		// A won last depth stands ready as a saved game, so that the run ends in one move.
		Open(() => ObscuredPrefs.SetString("gameState", JsonConvert.SerializeObject(Board.State(new[] {
			"..........",
			"..........",
			"..........",
			"..........",
			".P.M~.....",
			"..........",
			"..........",
			"..........",
			"..........",
			".........E" }, depth: 10))));
		// A player with no stored name is asked for one first.
		Assert.Contains(LanguageManager.GetText("daily.username.desc"), Host.Command("press dailyButton"));
		// This entry contains no letters or digits, so it cleans to an empty name.
		Host.Command("type !? _");
		// An empty name is refused: the game scene does not open and no ID is created.
		Assert.DoesNotContain("[GameScene]", Host.Command("press okButton"));
		Assert.Equal("", ObscuredPrefs.GetString("ID"));
		// Cleaning drops the space, the underscore and the punctuation, so this becomes John9.
		Host.Command("type Jo hn_9!");
		Assert.Contains("[GameScene]", Host.Command("press okButton"));
		Assert.Equal("John9", ObscuredPrefs.GetString("username"));
		// Once the name is accepted, the player gets an ID of 32 lowercase hex characters.
		Assert.Matches("^[0-9a-f]{32}$", ObscuredPrefs.GetString("ID"));
		Host.Command("press shieldButton");
		// One shield bash pushes the enemy into the lava, which ends the saved last depth and
		// shows the result.
		string shown = Host.Command("drag right 2");
		Assert.Contains("resultHeaderText: " + LanguageManager.GetText("result.win"), shown);
		Assert.Contains("playerText: John9", shown);
		Assert.Contains(": I found the shield of zeus in todays daily and scored 0 in www.dungeon-game.example (no image)", Host.Command("press shareButton"));

		Host.Command("press closeButton");
		DateTime before = DateTime.Now;
		// A second visit on the same day shows the stored result and the time left until midnight
		// instead of a new game.
		shown = Host.Command("press dailyButton");
		DateTime after = DateTime.Now;
		Assert.Contains("playerText: John9", shown);
		Match left = Regex.Match(shown, @"descText: .* \| (\d+)h (\d+)m (\d+)s");
		Assert.True(left.Success, shown);
		// Turns the time left back into the moment it was computed, as seconds after today's
		// midnight. For example, 1h 0m 0s left gives 86399 - 3600 = 82799 s, which is 22:59:59.
		DateTime asked = DateTime.Today.AddSeconds(86399 - int.Parse(left.Groups[1].Value) * 3600 - int.Parse(left.Groups[2].Value) * 60 - int.Parse(left.Groups[3].Value));
		// The countdown drops fractions of a second, so the computed moment may fall up to one
		// second before the call.
		Assert.InRange(asked, before.AddSeconds(-1), after);
	}

	[Fact]
	public void WithoutTheServerTheErrorMenuSaysNoInternetAndAServerGoneAfterTheNameSaysServerError()
	{
		// With no connection, pressing the daily button goes straight to the no-internet error.
		Open(online: false);
		Assert.Contains("errorText: " + LanguageManager.GetText("daily.error.nointernet"), Host.Command("press dailyButton"));

		Open();
		Host.Command("press dailyButton");
		Host.Command("type Ann");
		// Sends the following requests through a local proxy address, after which the test expects
		// the server error.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		string shown = Host.Command("press okButton");
		Assert.Contains("errorText: " + LanguageManager.GetText("daily.error.servererror"), shown);
		// The day is not used up, and the menu takes the next try.
		Assert.Equal("", ObscuredPrefs.GetString("fixedDailyTime"));
		Assert.Contains("buttons: normalButton expertButton dailyButton", Host.Command("press closeButton"));
	}
}

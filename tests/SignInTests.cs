/*
 * Drives the sign-in features through the same commands a player gives, starting each test from
 * Session so that every test gets a fresh engine, a signed-out Google Play and its own prefs file.
 * Open, LastDepth and Win set up a won last depth, and the tests then follow what sign-in does to
 * the login menu, the result menu, the trophy screen, the achievements and the prefs keys it
 * writes. The online flag decides whether the game's web requests reach the local web server; the
 * offline tests depend on those requests failing.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Google Play and Game Center: the login menu, the trophy screen, the result menu's login
// request, achievements and score submission.
public class SignInTests
{
	static GameController GC { get { return Board.GC; } }

	// The menu with this game saved; online, the web server answers the connectivity check.
	static void Open(GameState state, bool online = false)
	{
		// The callback runs after the prefs are reloaded and before the game starts, and Save puts
		// the state into this session's file so that the started game finds it.
		Session.Open(f => {
			ObscuredPrefs.SetString("gameState", JsonConvert.SerializeObject(state));
			ObscuredPrefs.Save();
		}, online);
	}

	// The last depth with a best chain of 12: bashing the melee into the lava clears it, and the
	// chest wins the game (combined score 210012).
	static GameState LastDepth()
	{
		// Unlike the other boards, no walled melee sits in the bottom left corner, so bashing the
		// one melee into the lava at 4/4 clears the last depth.
		GameState state = Board.State(new[] {
			"..........",
			"..........",
			"..........",
			"..........",
			".P.M~.....",
			"..........",
			"..........",
			"..........",
			"..........",
			".........E" }, depth: 10);
		state.gameData.maxChainedKill = 12;
		return state;
	}

	/// <summary>
	/// Starts normal mode from the menu, picks the shield and bashes two tiles right, then returns
	/// what that last move showed, which is the result menu.
	/// </summary>
	static string Win()
	{
		Host.Command("press normalButton");
		Host.Command("press shieldButton");
		return Host.Command("drag right 2");
	}

	[Fact]
	public void LoggingOutThenInFlipsTheLoginMenusActionAndText()
	{
		Session.Open();
		Host.Command("press androidLogin");
		// Session starts signed out, so the first press signs in and the button then offers to log
		// out.
		string shown = Host.Command("press GPButton");
		Assert.Contains("GPButtonText: " + LanguageManager.GetText("loginmenu.logout"), shown);
		Assert.Contains("descText: " + LanguageManager.GetText("loginmenu.desc.logout"), shown);
		// Logging out by hand stores androidDisableAutoLogin; logging in again further down clears
		// it and sets authBefore.
		shown = Host.Command("press GPButton");
		Assert.Contains("GPButtonText: " + LanguageManager.GetText("loginmenu.login"), shown);
		Assert.Contains("descText: " + LanguageManager.GetText("loginmenu.desc.login"), shown);
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
		Assert.True(ObscuredPrefs.GetBool("androidDisableAutoLogin"));
		shown = Host.Command("press GPButton");
		Assert.Contains("GPButtonText: " + LanguageManager.GetText("loginmenu.logout"), shown);
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
		Assert.True(ObscuredPrefs.GetBool("authBefore"));
		Assert.False(ObscuredPrefs.GetBool("androidDisableAutoLogin"));
		Assert.Contains("buttons: normalButton", Host.Command("press closeButton"));
	}

	// Never signed in: the result menu asks; yes signs in and submits, and the trophy table shows
	// the combined score split into score and depth.
	[Fact]
	public void ASubmittedCombinedScoreShowsOnTheTrophyTableWithItsScoreAndDepth()
	{
		// Online, so the connectivity check passes and the submission can reach the leaderboard.
		Open(LastDepth(), online: true);
		string shown = Win();
		Assert.Contains("descText: " + LanguageManager.GetText("loginrequest.desc"), shown);
		Assert.Contains("buttons: GPButtonYes GPButtonNo", shown);
		Assert.Contains("buttons: retryButton shareButton closeButton", Host.Command("press GPButtonYes"));
		Assert.True(ObscuredPrefs.GetBool("authBefore"));
		Host.Command("press closeButton");
		shown = Host.Command("press trophyButton");
		Assert.Contains("[TrophyScene]", shown);
		Assert.Contains("rankText: 1.", shown);
		Assert.Contains("playerText: Ada", shown);
		Assert.Contains("scoreText: 12", shown);
		Assert.Contains("depthText: 10", shown);
		Assert.Contains("buttons: closeButton androidAchievementButton", shown);
		TrophyController trophy = GameObject.Find("TrophyController").GetComponent<TrophyController>();
		Assert.Equal(GPCollectionType.FRIENDS, trophy.highscoreReachAndroid);
		// Only a normal score was submitted, so the expert board is empty; switching boards also
		// widens the reach from friends to global.
		Assert.Contains("errorText: " + LanguageManager.GetText("trophy.error.leaderboardEmpty"), Host.Command("press expertWorldButton"));
		Assert.Equal(GPCollectionType.GLOBAL, trophy.highscoreReachAndroid);
		Assert.Contains("[MainScene]", Host.Command("press closeButton"));
	}

	[Fact]
	public void DecliningTheLoginRequestStoresTheOptOutAndItIsNotAskedAgain()
	{
		Open(LastDepth());
		Win();
		Host.Command("press GPButtonNo");
		Assert.True(ObscuredPrefs.GetBool("androidDisableAutoLogin"));
		// Declining submits nothing, so the normal leaderboard is never created.
		Assert.Null(GooglePlayManager.instance.GetLeaderBoard("YOUR_GOOGLEPLAY_LEADERBOARD_ID_NORMAL"));
		Host.Command("press closeButton");
		// Closing the result menu leaves the game reading the prefs held in memory, so the normal
		// button resumes this fresh copy of the won depth.
		ObscuredPrefs.SetString("gameState", JsonConvert.SerializeObject(LastDepth()));
		string shown = Win();
		Assert.Contains("resultHeaderText", shown);
		Assert.DoesNotContain("GPButtonYes", shown);
	}

	// The saved chain stands at nine: the next kill makes ten, the one after eleven.
	[Fact]
	public void AKillChainOfTenUnlocksItsAchievementOnceWithThePopUp()
	{
		// The melee at 3/6 goes into the lava on the bash. The melee at 3/2 is the second kill.
		// The walled melee keeps the level open between the two.
		GameState state = Board.State(new[] {
			"..........",
			"..........",
			"...M......",
			"..........",
			"..........",
			"..........",
			".P.M~.....",
			"...~......",
			"#.........",
			"M#.......E" });
		state.gameData.chainedKills = 9;
		state.gameData.killChain = 3;
		Open(state);
		// Signs in through the login menu before the game starts, so the tenth kill can unlock the
		// achievement.
		Host.Command("press androidLogin");
		Host.Command("press GPButton");
		Host.Command("press closeButton");
		Host.Command("press normalButton");
		Host.Command("press shieldButton");
		string shown = Host.Command("drag right 2");
		Assert.Contains("text: " + LanguageManager.GetText("achievement.complete") + LanguageManager.GetText("achievement.killChain"), shown);
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, GooglePlayManager.instance.GetAchievement("YOUR_ACHIEVEMENT_ID_6").State);
		Host.Command("wait 5");
		Host.Command("press hookButton");
		shown = Host.Command("drag up 3");
		Assert.Equal(11, GC.chainedKills);
		Assert.DoesNotContain("Achievement", shown);
		// The eleventh kill unlocks nothing new, so the chain achievement stays the only unlocked
		// one.
		Assert.Single(GooglePlayManager.instance.Achievements, a => a.State == GPAchievementState.STATE_UNLOCKED);
	}

	// A score kept from a failed submission goes out when the manager starts signed in.
	[Fact]
	public void AKeptScoreIsSentWhenTheManagerStartsSignedIn()
	{
		// Connect is called inside the callback, so the manager starts already signed in and finds
		// the normal score marked as not yet sent.
		Session.Open(f => {
			ObscuredPrefs.SetBool("authBefore", true);
			ObscuredPrefs.SetBool("highscoreSynchedForlastGamenormal", false);
			ObscuredPrefs.SetInt("lastGameHighscorenormal", 14007);
			ObscuredPrefs.Save();
			GooglePlayConnection.Instance.Connect();
		}, online: true);
		// One frame lets the manager send the kept score and mark it as sent.
		Host.Command("wait 1");
		Assert.True(ObscuredPrefs.GetBool("highscoreSynchedForlastGamenormal"));
		string shown = Host.Command("press trophyButton");
		// The kept 14007 shows as score 7 and depth 4.
		Assert.Contains("scoreText: 7", shown);
		Assert.Contains("depthText: 4", shown);
		// Expert, never played, kept no score to send.
		Assert.Contains("errorText: " + LanguageManager.GetText("trophy.error.leaderboardEmpty"), Host.Command("press expertWorldButton"));
	}

	// A later scene's copy of the manager goes, and the first stays in charge.
	[Fact]
	public void ASecondManagerLeavesTheFirstInCharge()
	{
		Session.Open();
		HighscoreAchievementManager first = HighscoreAchievementManager.Instance;
		new GameObject("HighscoreAchievementManager").AddComponent<HighscoreAchievementManager>();
		// The frame lets the copy's start-up run before the instance is checked.
		Host.Command("wait 1");
		Assert.Same(first, HighscoreAchievementManager.Instance);
	}

	[Fact]
	public void WithoutInternetTheTrophyScreenShowsItsError()
	{
		Session.Open();
		// Signing in first means the trophy screen fails on the closed proxy port rather than on
		// the login.
		Host.Command("press androidLogin");
		Host.Command("press GPButton");
		Host.Command("press closeButton");
		string shown = Host.Command("press trophyButton");
		Assert.Contains("errorText: " + LanguageManager.GetText("trophy.error.noinet"), shown);
		Assert.DoesNotContain("androidAchievementButton", shown);
	}

	// Both flows start signed out on the trophy screen, which asks to log in.
	[Fact]
	public void GameCenterAndAndroidInitFlowsReportToTheTrophyScreen()
	{
		Session.Open(online: true);
		Host.Command("press trophyButton");
		TrophyController trophy = GameObject.Find("TrophyController").GetComponent<TrophyController>();
		// Signed out, the trophy screen asks for the Android login before it loads any board.
		Assert.Equal(LanguageManager.GetText("trophy.error.androidLogin"), trophy.errorText.text);
		trophy.androidHighscoreManager.Init();
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
		Assert.True(ObscuredPrefs.GetBool("authBefore"));
		Assert.Equal(LanguageManager.GetText("trophy.error.leaderboardEmpty"), trophy.errorText.text);

		// The score goes to the normal Google Play board, and the Game Center flow's table then
		// shows it as score 20 and depth 5.
		GooglePlayManager.instance.SubmitScoreById("YOUR_GOOGLEPLAY_LEADERBOARD_ID_NORMAL", 15020);
		trophy.gcHighscoreManager.Init();
		Assert.Single(trophy.highscoreItems);
		Assert.Equal("20", trophy.highscoreItems[0].scoreText.text);
		trophy.gcHighscoreManager.RequestHighscores(GK_CollectionType.GLOBAL, "YOUR_GAMECENTER_LEADERBOARD_ID_NORMAL");
		Assert.Equal("5", trophy.highscoreItems.Last().depthText.text);
	}
}

/*
 * Tests of the pause menu and of the back key during a game. Each test starts with sound and music
 * switched on and opens a normal game.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

// The pause menu and the back key in a game.
public class PauseTests
{
	static GameController GC { get { return Board.GC; } }

	static void OpenGame()
	{
		// Stores sound and music as on before the session starts, so each toggle below starts from
		// a known state.
		Session.Open(f => { ObscuredPrefs.SetBool("sound", true); ObscuredPrefs.SetBool("music", true); ObscuredPrefs.Save(); });
		Host.Command("press normalButton");
	}

	[Fact]
	public void ThePauseMenuTogglesSoundAndMusicAndResumes()
	{
		OpenGame();
		// The restart button opens the pause menu.
		Assert.Contains("resumeButton", Host.Command("press restartButton"));
		Assert.True(GC.isPause);
		Assert.Contains("soundButtonText: " + LanguageManager.GetText("button.sound.off"), Host.Command("press soundButton"));
		Assert.False(ObscuredPrefs.GetBool("sound"));
		// Turning sound off writes the preference and sets the Sound category volume to 0.
		Assert.Equal(0f, AudioController.GetCategoryVolume("Sound"));
		Host.Command("press musicButton");
		Assert.False(AudioController.IsPlaying("gameMusic"));
		// A second press turns the music back on and restarts the game music.
		Assert.Contains("musicButtonText: " + LanguageManager.GetText("button.music.on"), Host.Command("press musicButton"));
		Assert.True(AudioController.IsPlaying("gameMusic"));
		Assert.DoesNotContain("resumeButton", Host.Command("press resumeButton"));
		Assert.False(GC.isPause);
		Assert.True(GC.canTap);
	}

	[Fact]
	public void QuitFromThePauseMenuDropsTheSavedGame()
	{
		OpenGame();
		// Starting a game stores a saved game.
		Assert.NotEqual("empty", ObscuredPrefs.GetString("gameState"));
		Host.Command("press restartButton");
		Assert.Contains("[MainScene]", Host.Command("press quitButton"));
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
	}

	[Fact]
	public void BackPausesTheGameAndThenClosesThePauseMenu()
	{
		OpenGame();
		// During a game, back opens the pause menu, and a second back closes it.
		Assert.Contains("resumeButton", Host.Command("back"));
		Assert.True(GC.isPause);
		Assert.DoesNotContain("resumeButton", Host.Command("back"));
		Assert.False(GC.isPause);
	}
}

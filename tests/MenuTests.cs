/*
 * Tests of the main menu: its labels, its music, the help scene, and how the back key walks back
 * through menus until it quits. Each test opens a fresh session and reads the printed scene text
 * or the scene's components.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void MenuOpensWithItsLabelsAndMusic()
	{
		string shown = Session.Open();
		Assert.Contains("normalButtonText: Normal", shown);
		Assert.Contains("expertButtonText: Expert", shown);
		Assert.Contains("dailyButtonText: Daily", shown);
		Assert.Contains("unlockButtonText: " + LanguageManager.GetText("unlock.button.buy"), shown);
		Assert.Contains("menuMusic", AudioController.Playing);
		Assert.Contains("normalButton", shown);
	}

	[Fact]
	public void HelpShowsEightCreaturesAndClosesToTheMenu()
	{
		Session.Open();
		Host.Command("press settingsButton");
		string shown = Host.Command("press helpButton");
		Assert.Contains("[HelpScene]", shown);
		HelpController help = GameObject.Find("HelpController").GetComponent<HelpController>();
		Assert.Equal(8, help.unitTexts.Count);
		Assert.Equal(LanguageManager.GetText("help.mimic"), help.unitTexts[7].text);
		Assert.Equal(LanguageManager.GetText("help.wardog.desc"), help.unitDesc[0].text);
		// Every description must be resolved text, not a raw key starting with "help.".
		Assert.True(help.unitDesc.All(t => t.text.Length > 0 && !t.text.StartsWith("help.")));
		Assert.Contains("[MainScene]", Host.Command("press closeButton"));
	}

	[Fact]
	public void BackClosesTheDailyMenuFirstThenQuits()
	{
		// The game is unlocked, so the daily button opens the daily menu instead of the unlock
		// menu.
		Session.Open(f => { ObscuredPrefs.SetBool("isUnlocked", true); ObscuredPrefs.Save(); });
		string shown = Host.Command("press dailyButton");
		Assert.Contains(LanguageManager.GetText("daily.error.nointernet"), shown);
		Assert.Contains("buttons: closeButton", shown);
		// The first back only closes the daily menu. It does not ask to quit.
		shown = Host.Command("back");
		Assert.False(EngineHost.QuitRequested);
		Assert.Contains("buttons: normalButton", shown);
		// A back on the bare main menu asks the engine to quit.
		Assert.Contains("[quit]", Host.Command("back"));
		Assert.True(EngineHost.QuitRequested);
	}
}

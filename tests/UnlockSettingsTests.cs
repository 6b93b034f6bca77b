/*
 * Tests of the menu intro, the price, the purchase and restore of the unlock, and the sound
 * settings, including across a restart. The purchase tests work through PurchaseManager and the
 * Bought list of AndroidInAppPurchaseManager. A restart is modelled by resetting the engine host
 * and reloading the stored preferences.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The title intro and the unlock price, expert and daily behind the unlock,
// the purchase, the settings menu, and sound and music at the program's start.
public class UnlockSettingsTests
{
	/// <summary>
	/// The menu button group whose height shows how far the intro has moved.
	/// </summary>
	static Transform MenuButtons { get { return GameObject.Find("IntroController").GetComponent<IntroController>().buttons; } }

	[Fact]
	public void TheIntroPlaysOnTheFirstMenuOfAStartAndNotOnTheNext()
	{
		string shown = Session.Open();
		// The decimal separator may be a point or a comma, depending on the culture.
		Assert.Matches("unlockButtonText: " + LanguageManager.GetText("unlock.button.buy") + @" 1[.,]99 USD", shown);
		float layout = -353;
		// The buttons start below their resting height of -353 and reach it within three seconds.
		Assert.True(MenuButtons.localPosition.y < layout);
		Host.Command("wait 3");
		Assert.Equal(layout, MenuButtons.localPosition.y, 1);
		Host.Command("press trophyButton");
		Assert.Contains("[MainScene]", Host.Command("press closeButton"));
		// Coming back from the trophy scene does not replay the intro.
		Assert.Equal(layout, MenuButtons.localPosition.y, 1);
	}

	[Fact]
	public void ExpertAndDailyOnALockedGameOpenTheUnlockMenuWithTheirText()
	{
		Session.Open();
		string shown = Host.Command("press expertButton");
		Assert.Contains("descText: " + LanguageManager.GetText("unlock.desc.expert"), shown);
		Assert.Contains("buyButtonText: " + PurchaseManager.Instance.localizedPrice, shown);
		Assert.Contains("buttons: closeButton buyButton", shown);
		Assert.Contains("buttons: normalButton", Host.Command("press closeButton"));
		Assert.Contains("descText: " + LanguageManager.GetText("unlock.desc.daily"), Host.Command("press dailyButton"));
	}

	[Fact]
	public void ExpertOnAnUnlockedGameStartsAtDepthSevenOfSeventeenWithOneHeart()
	{
		Session.Open(f => { ObscuredPrefs.SetBool("isUnlocked", true); ObscuredPrefs.Save(); });
		string shown = Host.Command("press expertButton");
		// The label reads depth 1/10, while the controller holds depth 7 of 17.
		Assert.Contains("mode expert  depth 1/10  hearts 1/3", shown);
		Assert.Equal(7, Board.GC.depth);
		Assert.Equal(17, Board.GC.maxDepth);
	}

	[Fact]
	public void AnUnpaidPurchaseShowsTheErrorDialogAndStaysLocked()
	{
		Session.Open();
		Host.Command("press expertButton");
		string shown = Host.Command("press buyButton");
		string error = "dialog: " + LanguageManager.GetText("unlock.error.title") + " | " + LanguageManager.GetText("unlock.error.message");
		Assert.Contains(error, shown);
		Assert.Contains("buttons: normalButton", shown);
		// The unlock button on the main menu shows the same error.
		Assert.Contains(error, Host.Command("press unlockButton"));
		Assert.False(ObscuredPrefs.GetBool("isUnlocked"));
		// The expert button still leads to the unlock menu.
		Assert.Contains("descText: ", Host.Command("press expertButton"));
	}

	[Fact]
	public void ABoughtUnlockIsRestoredAndExpertOpens()
	{
		// Marks the unlock as already bought, so the menu offers to restore it instead of buying
		// it.
		AndroidInAppPurchaseManager.Bought.Add(PurchaseManager.UNLOCK);
		try
		{
			string shown = Session.Open();
			Assert.Contains("unlockButtonText: " + LanguageManager.GetText("unlock.button.restore"), shown);
			shown = Host.Command("press unlockButton");
			Assert.Contains("dialog: " + LanguageManager.GetText("unlock.restore.title"), shown);
			Assert.True(ObscuredPrefs.GetBool("isUnlocked"));
			// Once unlocked, the unlock button is removed from the menu.
			Assert.DoesNotContain("unlockButton", Host.Command("look"));
			Assert.Contains("mode expert  depth 1/10", Host.Command("press expertButton"));
		}
		finally
		{
			// Empties the bought list so that later tests start with nothing bought.
			AndroidInAppPurchaseManager.Bought.Clear();
		}
	}

	[Fact]
	public void ASettingsToggleIsStoredAndAppliedAndTheNextStartAppliesIt()
	{
		Session.Open();
		// Music plays at 0.5 by default.
		Assert.Equal(0.5f, AudioController.GetCategoryVolume("Music"));
		string shown = Host.Command("press settingsButton");
		Assert.Contains("soundButtonText: " + LanguageManager.GetText("button.sound.on"), shown);
		Assert.Contains("musicButtonText: " + LanguageManager.GetText("button.music.on"), shown);
		Assert.Contains("musicButtonText: " + LanguageManager.GetText("button.music.off"), Host.Command("press musicButton"));
		Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));

		// Resetting the engine and reloading the preferences stand for a fresh start that reads
		// what was stored.
		EngineHost.Reset();
		ObscuredPrefs.Reload();
		Assert.False(ObscuredPrefs.GetBool("music", true));
		// The menu music still starts at the next start but is muted. The sound volume stays at
		// its default of 0.5.
		Assert.Contains("music: menuMusic (muted)", Host.Start());
		Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
		Assert.Equal(0.5f, AudioController.GetCategoryVolume("Sound"));
	}
}

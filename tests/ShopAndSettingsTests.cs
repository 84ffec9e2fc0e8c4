/*
 * Checks the shop's colour packs against the store, which each GameSession sets to decline payment
 * and Store.PayForPurchases(true) sets to pay. It also checks that the sound and battery saver
 * settings hold in a new session on the same data folder, and checks the link, share and FPS
 * outputs.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The shop and its purchases, and the settings, through the host.
/// </summary>
public class ShopAndSettingsTests
{
	static readonly Color PackColor = new Color(0.2f, 0.5f, 0.8f);

	[Fact]
	public void WithTheUnpaidStoreAPackStaysLockedAndItsColourReverts()
	{
		var game = new GameSession();
		// Clicking a colour of the locked pack still turns the frog that colour, and the unlock
		// fails with payment declined.
		string shop = game.Run("MainUIManager.ShopButtonClicked", "ColorPack#0.ColorClicked 2", "ColorPack#0.UnlockColors");
		Assert.Contains("[text] Color Pack 1 Unlock: UNLOCK ($0.99)", shop);
		Assert.Contains("[colour] Frog " + PackColor, shop);
		Assert.Contains("[store] color_pack_1: payment declined", shop);
		Assert.False(PlayerDataSaveLoad.Instance.IsColorPackUnlocked("color_pack_1"));

		// Leaving the shop with the pack still locked puts the frog back to the default colour.
		Assert.Contains("[colour] Frog " + GameManager.PlayerDefaultColor, game.Run("escape"));
	}

	[Fact]
	public void APaidPackKeepsItsColourShowsSolutionsAndIsLockedOnceTheStoreNoLongerOwnsIt()
	{
		var game = new GameSession();
		Store.PayForPurchases(true);
		Assert.Contains("[text] Color Pack 1 Unlock: UNLOCKED!", game.Run("MainUIManager.ShopButtonClicked", "ColorPack#0.UnlockColors"));
		game.Run("ColorPack#0.ColorClicked 2");
		// With the pack bought, leaving prints no colour change, and the chosen colour becomes the
		// saved player colour.
		Assert.DoesNotContain("[colour]", game.Run("escape"));
		Assert.Equal(PackColor, PlayerDataSaveLoad.Instance.GetPlayerColor());

		string solution = game.Run("MainUIManager.PlayButtonClicked", "LevelPanelUI#0.LoadLevel", "wait 3", "LevelUIManager.WatchSolutionButtonClicked", "look");
		Assert.Contains("Solution Viewed Without Ad", solution);
		Assert.Contains("cube 0,2 plain Right", solution);
		game.WaitForSave();

		// A new start: the store (unpaid again) owns nothing
		new GameSession(game.DataFolder);
		Assert.False(PlayerDataSaveLoad.Instance.IsColorPackUnlocked("color_pack_1"));
		Assert.Equal(GameManager.PlayerDefaultColor, PlayerDataSaveLoad.Instance.GetPlayerColor());
	}

	[Fact]
	public void SoundOffSilencesTheGameAndIsRemembered()
	{
		var game = new GameSession();
		Assert.Contains("[sound] main menu theme stops", game.Run("MainUIManager.ToggleSound"));
		Assert.DoesNotContain("[sound]", game.Run("MainUIManager.FacebookLink"));

		var restarted = new GameSession(game.DataFolder);
		// The restarted session does not start the main theme, so the sound setting was read back
		// from the folder.
		Assert.DoesNotContain("[sound] main menu theme (looping)", restarted.Output);
		Assert.Contains("[sound] main menu theme (looping)", restarted.Run("MainUIManager.ToggleSound"));
	}

	[Fact]
	public void BatterySaverSetsTheFrameRateAndIsRemembered()
	{
		var game = new GameSession();
		string output = game.Run("MainUIManager.ToggleBatterySavingMode");
		Assert.Contains("[text] Battery Saver Button: BATTERY SAVER: ON", output);
		Assert.Equal(40, Application.targetFrameRate);
		Assert.Equal("Battery Saver", GameObject.FindGameObjectWithTag("Water").GetComponent<MeshRenderer>().material.name);

		new GameSession(game.DataFolder);
		Assert.Equal(40, Application.targetFrameRate);
	}

	[Fact]
	public void LinksShareAndTheFPSLabel()
	{
		var game = new GameSession();
		string output = game.Run("MainUIManager.FacebookLink", "MainUIManager.ShareLevel", "look");
		Assert.Contains("[url] https://www.facebook.com/examplegamepage/", output);
		// Sharing writes screenshot.jpg into the session's data folder and passes that path to the
		// share output.
		Assert.Contains("[share] " + System.IO.Path.Combine(game.DataFolder, "screenshot.jpg"), output);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.DataFolder, "screenshot.jpg")));
		Assert.Contains("fps)", output);
	}
}

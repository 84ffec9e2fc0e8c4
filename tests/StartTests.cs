/*
 * Drives the game through GameSession and checks its output lines or the stored player colour.
 * Each save test opens a second session on the same DataFolder so that the colour is read back
 * from disk.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainMenuComesUpAndTheBackKeyOpensAndClosesTheExitPanel()
	{
		var game = new GameSession();
		Assert.Contains("[scene] loaded scene 0", game.Output);

		Assert.Contains("ShowExitGamePanel = true", game.Run("escape"));
		Assert.Contains("ShowExitGamePanel = false", game.Run("escape"));

		// Run takes several names here: it shows the exit panel, then calls ExitGame.
		game.Run("MainUIManager.ShowExitGamePanel", "MainUIManager.ExitGame");
		Assert.True(game.Quit);
	}

	[Fact]
	public void SavesAskedForInARowAreWrittenOneAfterTheOtherEndingWithTheLatest()
	{
		var game = new GameSession();
		// Twenty saves from i/20 red up to i = 20, which gives Color(1, 0, 0), the only value the
		// reload should show.
		for(int i = 1; i <= 20; i++) PlayerDataSaveLoad.Instance.SetPlayerColor(new Color(i / 20f, 0, 0), true);
		game.WaitForSave();

		new GameSession(game.DataFolder);
		Assert.Equal(new Color(1, 0, 0), PlayerDataSaveLoad.Instance.GetPlayerColor());
	}

	[Fact]
	public void AFailedWriteLeavesTheNextSaveToWriteTheFile()
	{
		var game = new GameSession();
		string file = Path.Combine(game.DataFolder, "PlayerData");
		File.Delete(file);
		Directory.CreateDirectory(file);
		PlayerDataSaveLoad.Instance.SetPlayerColor(Color.red, true);
		game.WaitForSave();
		Directory.Delete(file);
		PlayerDataSaveLoad.Instance.SetPlayerColor(new Color(0, 0, 1), true);
		game.WaitForSave();

		new GameSession(game.DataFolder);
		Assert.Equal(new Color(0, 0, 1), PlayerDataSaveLoad.Instance.GetPlayerColor());
	}

	[Fact]
	public void AnUnreadableSaveFileStartsTheGameWithNewData()
	{
		var game = new GameSession();
		// An empty PlayerData must load as the default colour without any "[exception]" output
		// line.
		File.WriteAllText(Path.Combine(game.DataFolder, "PlayerData"), "");

		game = new GameSession(game.DataFolder);
		Assert.DoesNotContain(game.Output, l => l.StartsWith("[exception]"));
		Assert.Equal(GameManager.PlayerDefaultColor, PlayerDataSaveLoad.Instance.GetPlayerColor());
	}
}

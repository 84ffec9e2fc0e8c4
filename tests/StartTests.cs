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

		game.Run("MainUIManager.ShowExitGamePanel", "MainUIManager.ExitGame");
		Assert.True(game.Quit);
	}

	[Fact]
	public void SavesAskedForInARowAreWrittenOneAfterTheOtherEndingWithTheLatest()
	{
		var game = new GameSession();
		for(int i = 1; i <= 20; i++) PlayerDataSaveLoad.Instance.SetPlayerColor(new Color(i / 20f, 0, 0), true);
		game.WaitForSave();

		new GameSession(game.DataFolder);
		Assert.Equal(new Color(1, 0, 0), PlayerDataSaveLoad.Instance.GetPlayerColor());
	}
}

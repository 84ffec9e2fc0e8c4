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
}

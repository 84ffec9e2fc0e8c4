/*
 * Plays the standard levels through GameSession. PlayFirstLevel goes from the main menu into the
 * first level and past its tutorial, drags draw arrows, and StartAndWait runs the level and
 * returns what it printed. Checks rest on printed results, the look listing and
 * PlayerDataSaveLoad's cleared flags keyed by level hash code, and sessions reopened on the same
 * data folder show what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing the standard levels through the host: the first group's levels and their solutions.
/// </summary>
public class PlayTests
{
	// Arrows drawn as a player would: a drag from the cube towards the next one
	static readonly string[] FirstLevelSolution = { "drag 0 2 1 2", "drag 2 2 2 1" };

	/// <summary>
	/// Passing an existing session keeps its data folder and saved state; without one, a new
	/// session starts on a fresh folder.
	/// </summary>
	static GameSession PlayFirstLevel(GameSession game = null)
	{
		game = game ?? new GameSession();
		game.Run("MainUIManager.PlayButtonClicked", "LevelPanelUI#0.LoadLevel", "wait 3", "LevelUIManager.HideTutorial");
		return game;
	}

	static string StartAndWait(GameSession game)
	{
		return game.Run("LevelUIManager.LevelMainButtonPressed", "wait 4");
	}

	static int LevelHashCode(int index)
	{
		return GameManager.Instance.currentGroupLevelsHashCodes[index];
	}

	[Fact]
	public void DrawingTheSolutionClearsTheLevelAndUnlocksTheNext()
	{
		GameSession game = PlayFirstLevel();
		// A second session on the same folder finds the second level locked before any clear. Each
		// GameSession resets the engine, so the first session is dropped and a new one is started.
		Assert.Contains("[host] LevelPanelUI#1.LoadLevel: that control cannot be pressed now", new GameSession(game.DataFolder).Run("MainUIManager.PlayButtonClicked", "LevelPanelUI#1.LoadLevel"));

		game = PlayFirstLevel();
		Assert.Contains("LevelUIManager.ShareLevel: that control cannot be pressed now", game.Run("LevelUIManager.ShareLevel"));
		game.Run(FirstLevelSolution);
		Assert.Contains("WELL DONE!", StartAndWait(game));
		// The last animator trigger printed is the one that shows the next level button.
		Assert.Contains("ShowNextLevelButton", game.Output.Last(l => l.Contains("trigger")));

		game.Run("escape", "wait 1");
		// Leaving the level records it as cleared under its hash code from GameManager's current
		// group list.
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(LevelHashCode(0)));
		Assert.Contains("Level Start: Sinking Pad", game.Run("LevelPanelUI#1.LoadLevel"));
	}

	[Fact]
	public void AWrongArrowSendsTheFrogIntoTheWater()
	{
		GameSession game = PlayFirstLevel();
		// This arrow points from 0,2 back towards 0,1, where the solution needs Right.
		game.Run("drag 0 2 0 1");
		Assert.Contains("IN THE WATER!", StartAndWait(game));
		Assert.Contains("[sound] inWater", game.Output);
	}

	[Fact]
	public void ReachingTheEndWithoutEveryCubeIsAMiss()
	{
		GameSession game = PlayFirstLevel();
		game.Run(FirstLevelSolution);
		StartAndWait(game);
		// The second level's end is two hops straight ahead
		game.Run("LevelUIManager.GoToNextLevel", "wait 3");
		Assert.Contains("YOU MISSED SOME PLATFORMS!", StartAndWait(game));
	}

	[Fact]
	public void TheSolutionIsShownAfterTheAd()
	{
		GameSession game = PlayFirstLevel();
		// After the rewarded ad, the look listing shows the solution's arrows on 0,2 and 2,2, and
		// starting the run wins.
		string output = game.Run("LevelUIManager.WatchSolutionButtonClicked", "LevelUIManager.WatchAd", "look");
		Assert.Contains("[ad] rewardedVideo shown to the end", output);
		Assert.Contains("cube 0,2 plain Right", output);
		Assert.Contains("cube 2,2 plain Down", output);
		Assert.Contains("WELL DONE!", StartAndWait(game));
	}

	[Fact]
	public void PlacedInstructionsAndClearedLevelsSurviveLeavingAndARestart()
	{
		GameSession game = PlayFirstLevel();
		game.Run("tap 0 2", "Instruction@0,2.SetRightInstruction", "escape", "wait 1");
		Assert.Contains("cube 0,2 plain Right", PlayFirstLevel(game).Run("look"));
		game.Run("drag 2 2 2 1");
		StartAndWait(game);
		game.Run("escape", "wait 1");
		// The save file is written on another thread, so the pause lets it finish before a new
		// session reads the folder.
		game.WaitForSave();

		var restarted = new GameSession(game.DataFolder);
		Assert.Contains("Level Start: Sinking Pad", restarted.Run("MainUIManager.PlayButtonClicked", "LevelPanelUI#1.LoadLevel"));
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(LevelHashCode(0)));
		restarted.Run("wait 1", "escape", "wait 1", "LevelPanelUI#0.LoadLevel", "wait 3");
		Assert.Contains("cube 2,2 plain Down", restarted.Run("look"));

		// A U-turn shows its own mark, not the arrow it replaces
		restarted.Run("Instruction@2,2.SetUturnInstruction");
		// Board cell 2,2 is the cube at world position (2, 0, 2), and its child SpriteRenderer
		// holds the mark on top.
		SpriteRenderer top = GameObject.FindGameObjectsWithTag("Cube").Single(g => g.transform.position == new Vector3(2, 0, 2)).GetComponentInChildren<SpriteRenderer>();
		Assert.Equal("U-turn", top.sprite.name);
	}

	[Fact]
	public void TheCameraPansAndZoomsWithinItsLimits()
	{
		GameSession game = PlayFirstLevel();
		// Right after the tutorial's button was pressed
		CameraController controller = Camera.main.GetComponent<CameraController>();
		game.Run("pinch 300");
		// The third argument of Assert.Equal compares to two decimal places.
		Assert.Equal(7.5f, controller.cameraDistance, 2);

		Vector3 start = Camera.main.transform.position;
		game.Run("drag 4 -2 0 -2", "wait 1");
		Vector3 panned = Camera.main.transform.position;
		Assert.True(panned.x > start.x + 0.5f, "the drag to the left moves the view to the right");

		game.Run("pinch -1000");
		Assert.Equal(13f, controller.cameraDistance, 2);
	}

	[Fact]
	public void TheMainMenuBackgroundLevelPlaysByItself()
	{
		GameSession game = new GameSession();
		game.Run("wait 5");
		Assert.Contains("frog at 2,2", game.Run("look"));
	}

	[Fact]
	public void ClearingAWholeGroupShowsItsBannerOnceAndTheRatePrompt()
	{
		GameSession game = PlayFirstLevel();
		game.Run(FirstLevelSolution);
		StartAndWait(game);
		game.Run("LevelUIManager.GoToNextLevel", "wait 3", "drag 0 1 1 1", "drag 2 1 2 2", "drag 2 2 1 2");
		StartAndWait(game);
		game.Run("LevelUIManager.GoToNextLevel", "wait 3", "tap 0 1", "Instruction@0,1.SetJumpInstruction", "drag 0 3 1 3");
		Assert.Contains("WELL DONE!", StartAndWait(game));
		Assert.Contains("[animator] Rate Panel: Show = true", game.Output);

		string levelsList = game.Run("LevelUIManager.GoToNextLevel", "wait 1");
		Assert.Contains("plays Group Cleared", levelsList);
		Assert.Contains("[image] Group 1 Background shows Group Cleared", levelsList);
		Assert.Contains("[image] Group 2 Background shows Group Not Started", levelsList);
		// Selecting the group again from the levels menu must not replay the banner.
		Assert.DoesNotContain("plays Group Cleared", game.Run("MainUIManager.PlayButtonClicked", "LevelsGroupPanelUI#1.SetGroupSelected", "LevelsGroupPanelUI#0.SetGroupSelected"));
		Assert.True(PlayerDataSaveLoad.Instance.IsGroupCleared(0));

		// The group cleared was saved after the level's own saves, asked for in the same frame
		game.WaitForSave();
		// A restart on the saved folder does not replay it either, which shows the group cleared
		// flag reached the file.
		Assert.DoesNotContain("plays Group Cleared", new GameSession(game.DataFolder).Run("MainUIManager.PlayButtonClicked", "wait 1"));
	}
}

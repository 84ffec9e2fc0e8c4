/*
 * Drives a GameSession with typed commands (tool selections, taps and drags on grid cells, waits,
 * escapes) and checks what it prints, the look listing of the board, and the created levels that
 * PlayerDataSaveLoad saves. NewLevel opens the editor on a fresh data folder. BuildAndSolve lays
 * out a solvable level, and the tests start its run with LevelMainButtonPressed. The tests cover
 * tool counters, saving, sharing by QR code, reopening, deleting, and how a run handles rewinds,
 * falling cubes and end cubes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level editor, the created levels list and sharing through the host.
/// </summary>
public class EditorTests
{
	/// <summary>
	/// Each call makes its own GameSession, whose constructor picks a new temporary data folder
	/// when none is given, so a level saved by one test never shows up in another test's created
	/// list.
	/// </summary>
	static GameSession NewLevel()
	{
		var game = new GameSession();
		game.Run("MainUIManager.CreateButtonClicked", "MainUIManager.CreateNewLevelButtonClicked", "wait 1");
		return game;
	}

	// Start -> (0,1) Right -> falling (1,1) Up -> teleporter (1,2) -> (0,3) -> end (0,4)
	static void BuildAndSolve(GameSession game)
	{
		// Plain cubes go on 0,1, 1,2 and 0,3, a falling cube on 1,1 and the end on 0,4. The two
		// teleport taps link 1,2 to 0,3, as the reopened board later lists. After ToggleMode, the
		// drags set Right on 0,1 and Up on 1,1.
		game.Run("LevelEditorUIManager.DefaultCubeSelected", "tap 0 1", "tap 1 2", "tap 0 3",
			"LevelEditorUIManager.FallingCubeSelected", "tap 1 1",
			"LevelEditorUIManager.EndCubeSelected", "tap 0 4",
			"LevelEditorUIManager.TeleportSelected", "tap 1 2", "tap 0 3",
			"LevelUIManager.LevelTitleChanged Two Hops", "LevelUIManager.LevelAuthorChanged Ann",
			"LevelEditorUIManager.ToggleMode", "drag 0 1 1 1", "drag 1 1 1 2");
	}

	static int CubesOnBoard(GameSession game)
	{
		// Run joins the printed lines with newlines, so splitting them again and counting the
		// host's cube lines of the look listing gives the number of cubes on the board.
		return game.Run("look").Split('\n').Count(l => l.StartsWith("[host] cube"));
	}

	[Fact]
	public void ToolsCountDownAndStopAtTheirLimits()
	{
		GameSession game = NewLevel();
		// One tap each with the plain and falling tools leaves 49 and 9, and the two teleport
		// taps, which make one linked pair, leave 4.
		string output = game.Run("LevelEditorUIManager.DefaultCubeSelected", "tap 0 1", "LevelEditorUIManager.FallingCubeSelected", "tap 1 1",
			"LevelEditorUIManager.TeleportSelected", "tap 0 1", "tap 1 1");
		Assert.Contains("[text] Cubes Left: 49", output);
		Assert.Contains("[text] Falling Cubes Left: 9", output);
		Assert.Contains("[text] Teleporters Left: 4", output);

		// Past the grid, and on an end cube with the end tool, nothing changes
		output = game.Run("LevelEditorUIManager.EndCubeSelected", "tap 0 2", "tap 0 2", "tap 9 9");
		// The four are 0,1, 1,1, the end at 0,2 and the one cube a new level already has.
		Assert.Equal(4, CubesOnBoard(game));

		game.Run("LevelEditorUIManager.FallingCubeSelected");
		// With 9 falling cubes left, the nine taps from x -4 to 4 use every one.
		for(int x = -4; x <= 4; x++) game.Run("tap " + x + " -2");
		Assert.Contains("[text] Falling Cubes Left: 0", game.Output);
		int cubes = CubesOnBoard(game);
		game.Run("tap 5 -2");
		Assert.Equal(cubes, CubesOnBoard(game));

		game.Run("LevelEditorUIManager.DeleteSelected", "tap 0 -2");
		Assert.Equal("[text] Falling Cubes Left: 1", game.Output.Last(l => l.Contains("Falling Cubes Left")));
	}

	[Fact]
	public void ASolvedLevelIsSavedSharedReopenedAndDeleted()
	{
		GameSession game = NewLevel();
		BuildAndSolve(game);
		// Waiting 4 lets the run finish; SHARE! marks it solved, which matches the i of 1 in the
		// save below.
		Assert.Contains("SHARE!", game.Run("LevelUIManager.LevelMainButtonPressed", "wait 4"));
		Assert.Contains("ShareLevelVisible = true", game.Run("LevelUIManager.ShareLevel"));
		game.Run("escape", "escape", "wait 1");

		string saved = PlayerDataSaveLoad.Instance.GetLevelsCreated().Single();
		// i is 1 for a level saved as solved, and 0 once an edit follows the solution, as
		// AnEditAfterSolvingTakesTheSolutionAway checks.
		Assert.Equal(1, LevelSerializer.Deserialize(saved).i);
		Assert.Contains("[text] Level Panel Title: TWO HOPS", game.Output);

		Assert.Contains("ShowShareLevel = true", game.Run("LevelPanelUI#6.ShareButtonClicked"));
		RawImage qrCode = GameObject.Find("Share QR Code").GetComponent<RawImage>();
		Assert.Equal(saved, QRCodeUtilities.DecodeQRCode((Texture2D)qrCode.texture).Text);

		string reopened = game.Run("escape", "LevelPanelUI#6.LoadLevel", "wait 1", "look");
		// Three plain cubes leave 47 where one left 49, so the end cube at 0,4 takes nothing from
		// that counter.
		Assert.Contains("[text] Cubes Left: 47", reopened);
		Assert.Contains("[text] Falling Cubes Left: 9", reopened);
		Assert.Contains("[text] Teleporters Left: 4", reopened);
		Assert.Contains("cube 1,2 plain teleport to 0,3", reopened);
		Assert.Contains("cube 1,1 falling Up", reopened);

		game.Run("escape", "wait 1", "LevelPanelUI#6.DeleteButtonClicked", "MainUIManager.LevelDeleteConfirmed");
		Assert.Empty(PlayerDataSaveLoad.Instance.GetLevelsCreated());
		Assert.Contains("no such LevelPanelUI#6", game.Run("LevelPanelUI#6.LoadLevel"));
	}

	[Fact]
	public void AnEditAfterSolvingTakesTheSolutionAway()
	{
		GameSession game = NewLevel();
		BuildAndSolve(game);
		// ToggleMode returns to the cube tools, and the cube at 3,3 is an edit made after the
		// solved run. The level is therefore saved with i of 0, and its share button refuses.
		game.Run("LevelUIManager.LevelMainButtonPressed", "wait 4", "LevelEditorUIManager.ToggleMode",
			"LevelEditorUIManager.DefaultCubeSelected", "tap 3 3", "escape", "wait 1");

		Assert.Equal(0, LevelSerializer.Deserialize(PlayerDataSaveLoad.Instance.GetLevelsCreated().Single()).i);
		Assert.Contains("cannot be pressed now", game.Run("LevelPanelUI#6.ShareButtonClicked"));
	}

	[Fact]
	public void RewindTooEarlyCannotRewind()
	{
		GameSession game = NewLevel();
		// The rewind sits on 0,1, the first cube after the start, so too few steps lie behind the
		// frog for the three-step rewind that RewindSendsTheFrogThreeStepsBack shows.
		game.Run("LevelEditorUIManager.DefaultCubeSelected", "tap 0 1", "LevelEditorUIManager.EndCubeSelected", "tap 0 2",
			"LevelEditorUIManager.ToggleMode", "tap 0 1", "Instruction@0,1.SetRewindInstruction");
		Assert.Contains("CAN'T REWIND", game.Run("LevelUIManager.LevelMainButtonPressed", "wait 2"));
	}

	[Fact]
	public void AFallingCubeSinksOnceUsed()
	{
		GameSession game = NewLevel();
		// A loop that comes back onto the falling cube at 0,1
		game.Run("LevelEditorUIManager.FallingCubeSelected", "tap 0 1", "LevelEditorUIManager.DefaultCubeSelected", "tap 1 1", "tap 1 2", "tap 0 2",
			"LevelEditorUIManager.EndCubeSelected", "tap -1 1", "LevelEditorUIManager.ToggleMode",
			"drag 0 1 1 1", "drag 1 1 1 2", "drag 1 2 0 2", "drag 0 2 0 1");
		string output = game.Run("LevelUIManager.LevelMainButtonPressed", "wait 4", "look");
		Assert.Contains("IN THE WATER!", output);
		Assert.Contains("cube 0,1 falling Right under water", output);

		// Pressing the main button after the run puts the board back. The added newline lets
		// Contains match a line that ends right after Right, so the under water suffix must be
		// gone even when that line comes last.
		Assert.Contains("cube 0,1 falling Right\n", game.Run("LevelUIManager.LevelMainButtonPressed", "look") + "\n");
	}

	[Fact]
	public void TeleportingOntoASunkCubeEndsTheRunInTheWater()
	{
		GameSession game = NewLevel();
		// Start -> falling teleporter (0,1) -> (2,1) -> (2,2) Down -> back through (2,1) onto the sunk (0,1)
		game.Run("LevelEditorUIManager.DefaultCubeSelected", "tap 2 1", "tap 2 2", "LevelEditorUIManager.FallingCubeSelected", "tap 0 1",
			"LevelEditorUIManager.EndCubeSelected", "tap 0 -1", "LevelEditorUIManager.TeleportSelected", "tap 0 1", "tap 2 1",
			"LevelEditorUIManager.ToggleMode", "drag 2 2 2 1");
		string output = game.Run("LevelUIManager.LevelMainButtonPressed", "wait 6", "look");
		Assert.Contains("IN THE WATER!", output);
		Assert.DoesNotContain("SHARE!", output);
		Assert.Contains("frog at 0,1", output);
	}

	[Fact]
	public void RewindSendsTheFrogThreeStepsBack()
	{
		GameSession game = NewLevel();
		// Start -> 0,1 -> 0,2 (Right) -> 1,2 (Rewind) -> back on the start, facing right -> end 1,0
		game.Run("LevelEditorUIManager.DefaultCubeSelected", "tap 0 1", "tap 0 2", "tap 1 2", "LevelEditorUIManager.EndCubeSelected", "tap 1 0",
			"LevelEditorUIManager.ToggleMode", "drag 0 2 1 2", "tap 1 2", "Instruction@1,2.SetRewindInstruction");
		string output = game.Run("LevelUIManager.LevelMainButtonPressed", "wait 4");
		// Counting whole lines equal to the rewind sound checks that there is one sound for each
		// of the three steps back.
		Assert.Equal(3, output.Split('\n').Count(l => l == "[sound] rewind"));
		Assert.Contains("SHARE!", output);
	}

	[Fact]
	public void ANewEndCubeMakesThePreviousOneAPlainCube()
	{
		GameSession game = NewLevel();
		string output = game.Run("LevelEditorUIManager.DefaultCubeSelected", "tap 0 1", "LevelEditorUIManager.EndCubeSelected", "tap 0 2", "tap 1 2", "look");
		Assert.Contains("cube 0,2 plain", output);
		Assert.Contains("cube 1,2 end", output);

		// The frog has to go over 0,2 to the end
		game.Run("LevelEditorUIManager.ToggleMode");
		Assert.Contains("IN THE WATER!", game.Run("LevelUIManager.LevelMainButtonPressed", "wait 4"));
		// The first press puts the board back after the failed run, so the arrow from 0,2 to 1,2
		// can be drawn before the second press starts a new run.
		Assert.Contains("SHARE!", game.Run("LevelUIManager.LevelMainButtonPressed", "drag 0 2 1 2", "LevelUIManager.LevelMainButtonPressed", "wait 4"));

		string reopened = game.Run("escape", "wait 1", "LevelPanelUI#6.LoadLevel", "wait 1", "look");
		// Two plain cubes, 0,1 and the former end at 0,2, take the counter to 48, one below the 49
		// that a single plain cube leaves.
		Assert.Contains("[text] Cubes Left: 48", reopened);
		Assert.Contains("cube 0,2 plain Right", reopened);
		Assert.Contains("cube 1,2 end", reopened);

		// A plain cube made falling leaves the end cube counted as set
		string counted = game.Run("LevelEditorUIManager.FallingCubeSelected", "tap 0 1", "LevelEditorUIManager.EndCubeSelected", "tap 2 2");
		Assert.Equal("[text] Cubes Left: 48", counted.Split('\n').Last(l => l.Contains("Cubes Left")));
	}
}

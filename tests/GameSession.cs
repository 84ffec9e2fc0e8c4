using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A start of the game through the host, on its own data folder, with what it prints kept.
/// </summary>
class GameSession
{
	public readonly List<string> Output = new List<string>();
	public readonly string DataFolder;
	public bool Quit;

	public GameSession(string dataFolder = null)
	{
		DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataFolder);
		Engine.Reset();
		// A new start of the player: the save data is read again from the data folder
		typeof(PlayerDataSaveLoad).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		NoodlePermissionGranter.UserRefuses = false;
		UnityEngine.Purchasing.Store.PayForPurchases(false);
		Engine.Output = Output.Add;
		Application.QuitHandler = () => Quit = true;
		Program.Start();
	}

	/// <summary>Runs typed commands; returns what they printed.</summary>
	public string Run(params string[] commands)
	{
		int start = Output.Count;
		foreach(string command in commands) Program.Run(command);
		return string.Join("\n", Output.Skip(start));
	}

	/// <summary>Lets the save file's writing thread finish.</summary>
	public void WaitForSave()
	{
		Thread.Sleep(300);
	}
}

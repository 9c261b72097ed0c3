using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

// Starts the game as Game/Program.cs does, on a fresh world with a save folder of its own.
public static class GameRun
{
	public static string Begin(string scene, string input = null)
	{
		EngineLoop.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
		Program.Start(scene, input);
		return dir;
	}

	// The input file NAME of Game/Inputs, which a README row's run reads.
	public static string Input(string name, [CallerFilePath] string here = "")
	{
		return Path.Combine(Path.GetDirectoryName(here), "..", "..", "Game", "Inputs", name);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			EngineLoop.Step();
	}

	// Runs frames until DONE holds, MAX at the most; gives the number of frames run.
	public static int Until(Func<bool> done, int max)
	{
		int n = 0;
		while (!done() && n < max)
		{
			Frames(1);
			n++;
		}
		return n;
	}

	// The main quarters started on its own run the new game's intro a second in (its monitor puts the player back at
	// the spawn point, looking ahead): runs frames until it is done.
	public static void WakeUp()
	{
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hibernation")
			Until(() => GameDataManager.GetInstance().GetPlayerData("did_game_intro", false), 120);
	}

	// Presses NAME (a key, a Rewired action or an axis) for one frame, `after` frames from now.
	public static void Press(string name, int after = 1)
	{
		InputFeed.Add(Time.frameCount + after, name);
	}
}

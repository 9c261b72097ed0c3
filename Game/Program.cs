using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: plays Unity's part and no more. It registers each scene the scripts load by name and the prefabs
// they load (Scenes.RegisterAll: a class per part of the game, MenuScenes.cs, PlayerPrefab.cs, ...), loads the
// first scene and runs frames until Application.Quit or N frames.
// dotnet run --project Game -- [Scene] [--frames N] [--input FILE]
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "InputDetection";
		int frames = 600;
		string input = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length)
				frames = int.Parse(args[++i]);
			else if (args[i] == "--input" && i + 1 < args.Length)
				input = args[++i];
			else if (!args[i].StartsWith("--"))
				scene = args[i];
			else
			{
				Console.Error.WriteLine("usage: Game [Scene] [--frames N] [--input FILE]");
				return 2;
			}
		}
		Start(scene, input);
		int ran = EngineLoop.Run(frames);
		Debug.Log("Ran " + ran + " frames; scene " + SceneManager.GetActiveScene().name + (Application.QuitRequested ? "; quit" : ""));
		return 0;
	}

	// What the tests call too: register everything, fill the input feed, and load the first scene.
	public static void Start(string scene, string input)
	{
		Scenes.RegisterAll();
		if (input != null)
			InputFeed.Load(input);
		SceneManager.LoadScene(scene);
	}
}

using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes that the scripts load by name, each with only the objects the scripts look up there.
public static class Scenes
{
	public static void RegisterAll()
	{
		SceneManager.RegisterScene("Introduction", BuildIntroduction);
	}

	static void BuildIntroduction()
	{
	}
}

// The start: does the Unity player's part. Maps each scene to the behaviour at its root,
// loads SceneIntro, runs frames and reads console commands from standard input until the game quits.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	static readonly Dictionary<string, string> s_scenes = new Dictionary<string, string>
	{
		{ "SceneIntro", "SASceneIntro" },
		{ "SceneLogin", "SASceneLogin" },
		{ "SceneLobby", "SASceneLobby" },
		{ "SceneLoading", "SASceneLoading" },
	};

	public static string SceneBehaviour(string scene)
	{
		string name;
		if (s_scenes.TryGetValue(scene, out name))
			return name;
		return PlayScenes().Contains(scene) ? "SAScenePlay" : null;
	}

	// The play scenes are those the map table names.
	static HashSet<string> PlayScenes()
	{
		var scenes = new HashSet<string>();
		string path = Path.Combine(Engine.ResourcesRoot, "CSV", "SACSVMap.csv");
		if (false == File.Exists(path))
			return scenes;
		foreach (string line in File.ReadLines(path))
			foreach (string cell in line.Split(','))
				if (cell.StartsWith("Scene"))
					scenes.Add(cell.Trim());
		return scenes;
	}

	// --debug: a development build (SAConfig.DEBUG: the server choice and id entry on the login screen).
	static int Main(string[] args)
	{
		SAConfig.DEBUG = Array.IndexOf(args, "--debug") >= 0;
		Engine.SceneMap = SceneBehaviour;
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();

		SceneManager.LoadScene("SceneIntro");
		while (false == Engine.Quit)
		{
			Engine.Frame();
			string command;
			if (lines.TryTake(out command))
			{
				if (false == GameConsole.Execute(command))
					break;
			}
			else if (lines.IsCompleted)
				break;
			Thread.Sleep(16);
		}
		return 0;
	}
}

extern alias server;

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using GameServer = server::GameServerStandIn.GameServer;

// The game as the README's start command runs it: the server stand-in on free loopback ports, the
// host names the code uses mapped to it, the player's scene map, and the console for screen and touch.
public sealed class GameRun : IDisposable
{
	public readonly GameServer Server;

	public GameRun()
	{
		Engine.Reset();
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
		int web = FreePort(), socket = FreePort();
		Server = GameServer.Start(web, socket);
		Server.SocketHost = "socket.standin";
		Environment.SetEnvironmentVariable("GAME_HOSTS", string.Format("socket.standin=127.0.0.1:{0};*=127.0.0.1:{1}", socket, web));
		Engine.SceneMap = Program.SceneBehaviour;
	}

	public void Dispose()
	{
		Engine.Reset();
		Server.Stop();
		File.Delete(PlayerPrefs.FilePath);
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Loads SceneIntro, as the player does.
	public void Boot() { UnityEngine.SceneManagement.SceneManager.LoadScene("SceneIntro"); }

	// A console command (tap, type, key, click, dialog, wait).
	public void Do(string line) { Assert.True(GameConsole.Execute(line)); Engine.Frame(); }

	public string Screen() { return GameConsole.ScreenText(); }

	public void RunUntil(Func<bool> done, double seconds = 30)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < seconds)
		{
			Engine.Frame();
			Thread.Sleep(2);
		}
		Assert.True(done(), "timed out; screen:\n" + Screen());
	}

	// From the start to the lobby: boot, tap the login screen (guest sign-in), wait for SceneLobby.
	public void LoginToLobby()
	{
		Boot();
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SceneLogin");
		RunUntil(() => Screen().Contains("SAUISceneLogin"));
		Do("click");
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SceneLobby", 60);
	}

	public void RunUntilScreen(string text, double seconds = 30) { RunUntil(() => Screen().Contains(text), seconds); }
}

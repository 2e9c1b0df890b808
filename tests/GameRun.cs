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
		SALoading.init = false;
		SAWeb.DISCONNECT = false;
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
		RunUntil(() => UnityEngine.Object.FindObjectOfType<SAUISceneLogin>() != null && UnityEngine.Object.FindObjectOfType<SAUISceneLogin>().state == SAUISceneLogin.E_STATE.LoginTouch);
		Do("click");
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SceneLobby", 60);
	}

	public void RunUntilScreen(string text, double seconds = 30) { RunUntil(() => Screen().Contains(text), seconds); }

	// A lobby button once the lobby's menu change is over (taps during it are ignored).
	public void TapLobby(string handler)
	{
		RunUntil(() => false == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening);
		Do("tap " + handler);
	}

	// From the lobby into the practice play scene: mode select, practice, ready, SceneLoading.
	public void EnterPractice()
	{
		TapLobby("SAUILobbyMenu.OnClickModeSelect");
		TapLobby("SAUIModeSelectTeam.OnClickPractice");
		RunUntilScreen("[SAUIWaitRoomPlayerList]");
		TapLobby("SAUIWaitRoomPlayerList.OnClickReady");
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ScenePlayPractice", 60);
	}

	// From the lobby (or its mode select) into a matched play scene (SACSVMap.E_TYPE Blackout: survival, Antenna: team), alone,
	// then until its start countdown is over.
	public void EnterMatch(SACSVMap.E_TYPE mapType)
	{
		if (false == GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().isShow)
			TapLobby("SAUILobbyMenu.OnClickModeSelect");
		if (SACSVMap.E_TYPE.Blackout == mapType)
			TapLobby("SAUIModeSelectSurvival.OnClickSelect");
		else
		{
			TapLobby("SAUIModeSelectTeam.OnClickSelect");
			RunUntilScreen("[SAUITeamWait]");
			TapLobby("SAUITeamWait.OnClickMatch");
		}
		RunUntilScreen("[SAUIWaitRoomPlayerList]");
		TapLobby("SAUIWaitRoomPlayerList.OnClickReady");
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GSingletonMono<SAPlayManager>.Inst.csvMap.scene.value, 60);
		SAPlayManager pm = GSingletonMono<SAPlayManager>.Inst;
		RunUntil(() => pm.progressTime > pm.csvMap.startDelay.value, 10);
	}
}

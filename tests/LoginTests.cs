extern alias server;

using System;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// xUnit runs tests of one collection one after another, which matters here because the engine,
/// scene and SAConfig state these tests touch is static.
/// </summary>
[Collection("Engine")]
public class LoginTests
{
	static SAUISceneLogin LoginUI { get { return UnityEngine.Object.FindObjectOfType<SAUISceneLogin>(); } }
	/// <summary>
	/// Gives false while no SAUISceneLogin exists yet, so RunUntil can poll it from the intro
	/// onward.
	/// </summary>
	static bool InState(SAUISceneLogin.E_STATE state) { return null != LoginUI && state == LoginUI.state; }
	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	[Fact]
	public void BootShowsIntroLoadsAndOpensLogin()
	{
		using (GameRun run = new GameRun())
		{
			run.Boot();
			run.RunUntilScreen("[SAUISceneIntro]");
			run.RunUntil(() => InState(SAUISceneLogin.E_STATE.LoginTouch));
			Assert.DoesNotContain("SAUISceneIntro", run.Screen());
			Assert.Equal("Korean", Localization.language);
			Assert.Equal("서버가 혼잡합니다.", Localization.Get("TEXT_MAX_CCU_WEB"));
		}
	}

	[Fact]
	public void TapLogsInToLobbyAndTheSameMachineFindsTheSameAccount()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.RunUntilScreen("uiLabelGold: 1,000");
			run.RunUntilScreen("uiLabelCash: 100");
			run.RunUntilScreen("Level: 1");
			server::GameServerStandIn.ServerAccount account = Assert.Single(run.Server.Accounts);
			Assert.Equal(SAWeb.UID, account.Uid);
			Assert.True(PhotonNetwork.connected);
			run.RunUntil(() => run.Server.IsOnline(account.Uid));

			// Restarts the engine and clears SALoading.init without a new GameRun, so the second
			// boot runs against the same server; the asserts after it show that login finds the
			// first account instead of making another.
			UnityEngine.Engine.Reset();
			SALoading.init = false;
			run.LoginToLobby();
			Assert.Single(run.Server.Accounts);
			Assert.Equal(account.Uid, SAWeb.UID);
		}
	}

	// Boots against a server whose config sets a gate; the dialog shows, and a tap goes no further.
	static void AssertGateHolds(GameRun run, string dialog)
	{
		run.Boot();
		run.RunUntilScreen(dialog);
		run.Do("click");
		run.Do("wait 1");
		// A tap past a gate dialog leaves the screen in Wait, and the empty account list shows
		// that sign-in was never reached.
		Assert.True(InState(SAUISceneLogin.E_STATE.Wait));
		Assert.Empty(run.Server.Accounts);
	}

	[Fact]
	public void NewerClientVersionShowsTheUpdateDialogAndStops()
	{
		using (GameRun run = new GameRun())
		{
			run.Server.ClientVer = "1.0.1";
			AssertGateHolds(run, "클라이언트 버전이 낮습니다. 최신 버전으로 업데이트 해주세요. [다운로드]");
		}
	}

	[Fact]
	public void OutsideTestHoursBlocksLogin()
	{
		using (GameRun run = new GameRun())
		{
			// Puts the test window two hours after the current UTC+9 hour: at 22:xx, open = (22 +
			// 2) % 24 = 0, so CBTTime is "0~1" and now lies outside it.
			int open = (DateTime.UtcNow.AddHours(9).Hour + 2) % 24;
			// open + 1 is not wrapped, so at open = 23 the window reads "23~24".
			run.Server.CBTTime = open + "~" + (open + 1);
			AssertGateHolds(run, string.Format("서버는 {0}시부터 {1}시까지 열립니다. [커뮤니티 가기]", open, open + 1));
			run.Do("dialog 커뮤니티 가기");
			run.RunUntil(() => UnityEngine.AndroidDevice.DialogOpen);
		}
	}

	[Fact]
	public void MaintenanceWindowBlocksLogin()
	{
		using (GameRun run = new GameRun())
		{
			// Uses the same UTC+9 clock as the test-hours case, one hour either side of now, so
			// the present falls inside the maintenance window.
			DateTime now = DateTime.UtcNow.AddHours(9);
			run.Server.ServerDownBeginTime = now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");
			run.Server.ServerDownEndTime = now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss");
			AssertGateHolds(run, string.Format("{0:HH}:{0:mm}시부터 {1:HH}:{1:mm}시까지 열립니다. [커뮤니티 가기]", now.AddHours(-1), now.AddHours(1)));
		}
	}

	[Fact]
	public void FullServerShowsMaxCCUAndTriesAgain()
	{
		using (GameRun run = new GameRun())
		{
			run.Server.OtherUsers = run.Server.MaxCCU;
			run.Boot();
			run.RunUntil(() => InState(SAUISceneLogin.E_STATE.LoginTouch));
			run.Do("click");
			run.RunUntilScreen("서버가 혼잡합니다.");
			// No second tap follows: once the server has room, login goes on by itself to the
			// lobby with one account.
			run.Server.OtherUsers = 0;
			run.RunUntil(() => Scene == "SceneLobby");
			Assert.Single(run.Server.Accounts);
		}
	}

	[Fact]
	public void DebugLoginPicksTheServerAndIdAndLocalRunsOffline()
	{
		// The flag is static, so finally resets it even when an assert fails, and later tests get
		// the normal login screen.
		SAConfig.DEBUG = true;
		try
		{
			using (GameRun run = new GameRun())
			{
				run.Boot();
				run.RunUntil(() => InState(SAUISceneLogin.E_STATE.LoginInput));
				Assert.Contains("Service [toggle]: on", run.Screen());
				run.Do("tap SAUISceneLogin.OnClickDev");
				run.Do("type SAUISceneLogin.uiInputID tester1");
				run.Do("tap SAUISceneLogin.OnClickLogin");
				run.RunUntil(() => Scene == "SceneLobby");
				Assert.Equal("tester1", Assert.Single(run.Server.Accounts).PlatformId);

				UnityEngine.Engine.Reset();
				SALoading.init = false;
				run.Boot();
				run.RunUntil(() => InState(SAUISceneLogin.E_STATE.LoginInput));
				Assert.Contains("uiInputID [input]: \"tester1\"", run.Screen());
				run.Do("tap SAUISceneLogin.OnClickLocal");
				run.Do("type SAUISceneLogin.uiInputID offline1");
				run.Do("tap SAUISceneLogin.OnClickLogin");
				run.RunUntil(() => Scene == "SceneLobby");
				run.RunUntilScreen("uiLabelNickName: offline1");
				Assert.Single(run.Server.Accounts);
			}
		}
		finally
		{
			SAConfig.DEBUG = false;
		}
	}

	[Fact]
	public void NicknameRulesKeepThePopupAndAGoodNameIsStored()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.RunUntilScreen("[SAUIInputNickname]");
			run.Do("type SAUIInputNickname.uiInputNickname");
			run.Do("tap SAUIInputNickname.OnClickOk");
			Assert.Contains("uiLabelMessage: 닉네임을 입력하세요.", run.Screen());
			run.Do("type SAUIInputNickname.uiInputNickname a-b");
			run.Do("tap SAUIInputNickname.OnClickOk");
			Assert.Contains("uiLabelMessage: 사용할 수 없는 닉네임입니다.", run.Screen());
			Assert.Contains("uiInputNickname [input]: \"\"", run.Screen());
			run.Do("type SAUIInputNickname.uiInputNickname 바보야");
			run.Do("tap SAUIInputNickname.OnClickOk");
			Assert.Contains("[SAUIMessageBox]", run.Screen());
			run.Do("tap SAUIMessageBox.OnClickOK");
			Assert.Contains("[SAUIInputNickname]", run.Screen());
			Assert.Equal(string.Empty, Assert.Single(run.Server.Accounts).Nick);

			run.Do("type SAUIInputNickname.uiInputNickname 용사1");
			run.Do("tap SAUIInputNickname.OnClickOk");
			run.RunUntilScreen("uiLabelNickName: 용사1");
			Assert.DoesNotContain("[SAUIInputNickname]", run.Screen());
			Assert.Equal("용사1", Assert.Single(run.Server.Accounts).Nick);
		}
	}

	[Fact]
	public void AFailingWebCallShowsTheDisconnectDialogAndRetryLogsInAgain()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			string uid = SAWeb.UID;
			// FreePort releases the port it finds, so nothing listens there and the next web call,
			// the nickname save, fails.
			SAConfig.WEB_SERVER_URL = string.Format("http://127.0.0.1:{0}/", GameRun.FreePort());
			run.RunUntilScreen("[SAUIInputNickname]");
			run.Do("type SAUIInputNickname.uiInputNickname 용사1");
			run.Do("tap SAUIInputNickname.OnClickOk");
			run.RunUntilScreen("다시 로그인해주세요! [로그인 재시도]");
			Assert.False(PhotonNetwork.connected);

			run.Do("dialog 로그인 재시도");
			run.RunUntil(() => InState(SAUISceneLogin.E_STATE.LoginTouch));
			// Retry closes the device dialog and returns to touch-to-login; the same UID
			// afterwards means the account was found again, not remade.
			Assert.False(UnityEngine.AndroidDevice.DialogOpen);
			run.Do("click");
			run.RunUntil(() => Scene == "SceneLobby");
			Assert.Equal(uid, SAWeb.UID);
			Assert.Single(run.Server.Accounts);
		}
	}

	[Fact]
	public void AServerGoneWhileTheLobbyIsIdleShowsTheDisconnectDialog()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.RunUntil(() => run.Server.IsOnline(SAWeb.UID));
			// Stopping the server while the lobby is idle brings up the disconnect dialog with no
			// tap.
			run.Server.Stop();
			run.RunUntilScreen("다시 로그인해주세요! [로그인 재시도]");
		}
	}
}

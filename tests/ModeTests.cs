extern alias server;

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Antenna and blackout matches, the result and its rewards, rejoin, a full blackout room and the antenna map's walls.
[Collection("Engine")]
public class ModeTests
{
	static SAPlayManager PM { get { return GSingletonMono<SAPlayManager>.Inst; } }
	static GPhotonManager PH { get { return GSingletonPun<GPhotonManager>.Inst; } }

	// the part of a localized text after its "{0}"
	static string Tail(string key) { string text = Localization.Get(key); return text.Substring(text.IndexOf("}") + 1); }

	// Walks there with the arrow keys, along the camera's ground axes, as far as the given distance.
	static void WalkTo(GameRun run, SAObjectPlayer me, Vector3 target, float near)
	{
		run.RunUntil(() =>
		{
			Vector3 v = target - me.tmCache.position;
			v.y = 0f;
			if (near > v.magnitude)
				return true;
			float x = Vector3.Dot(v, SACamera.Inst.xAxis), y = Vector3.Dot(v, SACamera.Inst.yAxis);
			if (0.2f < Mathf.Abs(x)) Input.SimulateKey(0f < x ? KeyCode.D : KeyCode.A, 0.05f);
			if (0.2f < Mathf.Abs(y)) Input.SimulateKey(0f < y ? KeyCode.W : KeyCode.S, 0.05f);
			return false;
		}, 20);
	}

	// The killing hit on the enemy antenna (as a skill's hit calls it), then the like points it gives are
	// brought to the own antenna.
	static void DestroyRedAntennaAndWin(GameRun run)
	{
		SAObjectPlayer me = PM.myPlayer;
		SAObjectAntenna red = ((SAMapAntenna)PM.map).antennaRed.objAntenna;
		red.SetDamage(SAObject.E_OBJECT.Player, me.index, me.csvChar.id.value, 0, 0, 0, red.maxHP, 0, true, PH.timeStamp, false, 0);
		run.RunUntilScreen("goWin: WIN", 15);
	}

	// The player walks to the red antenna, hits it down and brings its likes home: the rules' win,
	// whose rewards reach the lobby.
	[Fact]
	public void TheRedAntennaHitDownByPlayAndItsLikesBroughtHomeWinWhoseRewardsReachTheLobby()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Antenna);
			SAObjectPlayer me = PM.myPlayer;
			SAMapAntenna map = (SAMapAntenna)PM.map;
			Assert.Equal(PunTeams.Team.blue, me.team);
			Assert.Contains("uiLabelScoreBlue: 0/10", run.Screen());

			SAObjectAntenna red = map.antennaRed.objAntenna;
			WalkTo(run, me, red.tmCache.position, 2f);
			for (int i = 0; i < 40 && 0 < red.hp; ++i)
			{
				run.Do("key Alpha4 0.1");
				run.Do("wait 0.4");
			}
			run.RunUntilScreen(Localization.Get("TEXT_INGAME_DESTROY_ANTENNA"), 5);
			Assert.Contains("uiLabelLike: 10", run.Screen());

			WalkTo(run, me, map.antennaBlue.tmCache.position, 3f);
			run.RunUntilScreen("goWin: WIN", 10);
			Assert.Equal(0, me.likePoint);
			Assert.True(PM.GetScore(PunTeams.Team.blue) >= 10 + PM.GetScore(PunTeams.Team.red));
			Assert.Equal(SAPlayManager.E_RESULT.Win, PM.GetWinResuit());

			// the room's WebRPC reports the win, the server's InGameResult brings the box and the win points
			server::GameServerStandIn.ServerAccount account = run.Server.FindAccount(SAWeb.UID);
			run.RunUntilScreen("uiLabelRewardBoxTime:", 10);
			Assert.Equal(30, account.WinPoint);
			Assert.Equal(1, account.WinCount);
			Assert.Equal(1, account.Boxes[0].Grade);
			Assert.True(0 < account.DailyBoxPoint);
			Assert.Equal(30, GSingletonMono<SAUserManager>.Inst.winPoint);

			run.Do("tap SAUIPlayResult.OnClickExit");
			run.RunUntil(() => "SceneLobby" == SceneManager.GetActiveScene().name, 10);
			run.RunUntilScreen("uiLabelFixedTime:", 10);
			Assert.Contains("uiLabelProgress: " + account.DailyBoxPoint + "/", run.Screen());
			Assert.NotNull(GSingletonMono<SAUserManager>.Inst.GetBoxData(0));
		}
	}

	[Fact]
	public void ABatteryBroughtToTheDestroyedOwnAntennaRebuildsItSooner()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Antenna);
			SAObjectPlayer me = PM.myPlayer;
			SAMapObjectAntenna home = ((SAMapAntenna)PM.map).antennaBlue;
			home.objAntenna.SetDestroy();
			run.RunUntil(() => null == home.objAntenna, 3);
			Assert.InRange(home.repairEndTimestamp - PH.timeStamp, 8000, 10500);

			// an item with a regen speed, once picked up, is a battery
			PM.GetItem(me.index, 1, PH.timeStamp, PH.timeStamp);
			Assert.Equal(1, me.repairItemID);
			run.RunUntilScreen("[SAUIObjectRepairTime]", 5);
			run.RunUntil(() => false == run.Screen().Contains("[SAUIObjectRepairTime]"), 3);
			run.RunUntil(() => null != home.objAntenna, 3);
			Assert.Equal(0, me.repairItemID);
			Assert.Equal(home.objAntenna.maxHP, home.objAntenna.hp);
		}
	}

	// The player held toward the antenna map's west edge stops at its wall; a computer player
	// touching the east wall walks off it again.
	[Fact]
	public void ThePlayerHeldTowardTheAntennaMapsEdgeStopsAtItsWall()
	{
		using (GameRun run = new GameRun())
		{
			run.Server.ComputerPlayers = 1;
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Antenna);
			SAObjectPlayer me = PM.myPlayer;
			float x = Vector3.Dot(Vector3.left, SACamera.Inst.xAxis), y = Vector3.Dot(Vector3.left, SACamera.Inst.yAxis);
			KeyCode key = Mathf.Abs(y) < Mathf.Abs(x) ? (0f < x ? KeyCode.D : KeyCode.A) : (0f < y ? KeyCode.W : KeyCode.S);
			Input.SimulateKey(key, 5f);
			run.Do("wait 4");
			Vector3 held = me.tmCache.position;
			run.Do("wait 1");
			Assert.Equal(held, me.tmCache.position);
			Assert.InRange(held.x, -42f, -40f);

			SAObjectPlayer computer = PM.FindObjectPlayer(SAPlayManager.COMPUTER_PLAYER_INDEX + 1);
			computer.tmCache.position = new Vector3(42f - 0.25f - 0.5f, 0f, 10f);
			computer.objectAI.state = SAObjectAI.E_STATE.Idle;
			run.RunUntil(() => 40f > computer.tmCache.position.x, 10);
		}
	}

	[Fact]
	public void BlackoutRoomsCloseOnTheirTimerAndTheLastOneStandingWins()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Blackout);
			SAObjectPlayer me = PM.myPlayer;
			SAMapBlackout map = (SAMapBlackout)PM.map;
			Assert.Contains(string.Format(Localization.Get("TEXT_BLACKOUT_REMAIN_USER"), 1), run.Screen());
			Assert.Equal(6, PM.weaponItem.hashData.Count);

			// the weapon item of my room, picked up
			int room = map.GetRoomIndex(me.tmCache.position);
			WalkTo(run, me, PM.weaponItem.Find(room).tmCache.position, 0.5f);
			run.RunUntilScreen("uiLabelWeaponChange: 1", 5);
			Assert.Equal(5, PM.weaponItem.hashData.Count);

			// the master drew a door to close 25-34 s on
			run.RunUntil(() => -1 != map.selectRoomIndex, 5);
			Assert.InRange(map.closeRoomTimestamp - PH.timeStamp, 20000, 35000);

			// that timer, brought forward (the master's own message), for each door of my room
			for (int d = 0; d < (int)SAMapBlackout.E_DIR.Total; ++d)
			{
				SAMapBlackout.S_Door door = map.room[room].door[d];
				if (null == door)
					continue;
				bool last = 1 == map.room[room].openDoorCount;
				me.SendCloseRoomTime(PH.timeStamp + 1500, room, d, false);
				run.RunUntilScreen(Tail(last ? "TEXT_BLACKOUT_CLOSE_ROOM" : "TEXT_BLACKOUT_CLOSE_DOOR"), 5);
				run.RunUntil(() => false == door.isOpen, 5);
				Assert.True(map.roomObject[room].goDoor[d].activeSelf);
			}

			// sealed in: out of the match, the only one, so ranked first
			run.RunUntil(() => 0 == me.hp, 5);
			run.RunUntilScreen("uiLabelRank: " + string.Format(Localization.Get("TEXT_RANK"), 1), 5);
			Assert.Contains(string.Format(Localization.Get("TEXT_BLACKOUT_REMAIN_USER"), 0), run.Screen());
			Assert.Equal(1, PM.FindDeathTimestamp(me.index).rank);
		}
	}

	[Fact]
	public void AFullBlackoutRoomPutsEveryPlayerAndItemBoxOnTheRoomFloors()
	{
		using (GameRun run = new GameRun())
		{
			run.Server.ComputerPlayers = 5;
			run.LoginToLobby();
			int exceptions = 0;
			Application.LogCallback log = (text, trace, type) => { if (LogType.Exception == type) ++exceptions; };
			Application.logMessageReceived += log;
			try
			{
				run.EnterMatch(SACSVMap.E_TYPE.Blackout);
				SAMapBlackout map = (SAMapBlackout)PM.map;
				Assert.Contains(string.Format(Localization.Get("TEXT_BLACKOUT_REMAIN_USER"), 6), run.Screen());
				// each room's box placed on its floor (armed computer players may break it at once)
				run.RunUntil(() => System.Array.TrueForAll(map.itemBox, b => Vector3.zero != b.position), 5);
				run.Do("wait 5");
				Assert.All(map.itemBox, b => Assert.Equal(b.index, map.GetRoomIndex(b.position)));
				Assert.All(PM.hashPlayer.Values, p => Assert.NotEqual(-1, map.GetRoomIndex(p.tmCache.position)));
				Assert.Equal(0, exceptions);
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
		}
	}

	// Rooms lie on a 3-wide grid, so a computer player in room 1 whose only open door leads east goes into room 2.
	[Fact]
	public void ABlackoutComputerPlayerGoesThroughTheOpenDoorIntoTheEastColumn()
	{
		using (GameRun run = new GameRun())
		{
			run.Server.ComputerPlayers = 1;
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Blackout);
			SAMapBlackout map = (SAMapBlackout)PM.map;
			SAObjectPlayer me = PM.myPlayer, computer = PM.FindObjectPlayer(SAPlayManager.COMPUTER_PLAYER_INDEX + 1);
			foreach (SAMapBlackout.E_DIR d in new[] { SAMapBlackout.E_DIR.Left, SAMapBlackout.E_DIR.Bottom })
			{
				me.SendCloseRoomTime(PH.timeStamp + 500, 1, (int)d, false);
				run.RunUntil(() => false == map.room[1].door[(int)d].isOpen, 5);
			}
			me.tmCache.position = map.respawnNone.index[3].tmPos[0].position;
			// a point of room 1 off its item box's slot, as the game places players (inside the box every cast hits)
			Vector3 pos; Quaternion rot;
			map.GetRoomRandomPos(1, out pos, out rot);
			computer.tmCache.position = pos;
			computer.objectAI.state = SAObjectAI.E_STATE.Idle;
			run.RunUntil(() => 2 == map.GetRoomIndex(computer.tmCache.position), 20);
		}
	}

	[Fact]
	public void AfterDeathInBlackoutWatchModeFollowsALiveRival()
	{
		using (GameRun run = new GameRun())
		{
			run.Server.ComputerPlayers = 2;
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Blackout);
			SAObjectPlayer me = PM.myPlayer;
			Assert.Equal(3, PM.hashPlayer.Count);

			// a rival's killing hit: out, third, the result offers watch mode
			me.SetDamage(SAObject.E_OBJECT.Player, System.Linq.Enumerable.First(PM.hashPlayer.Keys, k => k != me.index), me.csvChar.id.value, 0, 0, 0, 99999, 0, true, PH.timeStamp, false, 0);
			run.RunUntilScreen("uiLabelRank: " + string.Format(Localization.Get("TEXT_RANK"), 3), 5);
			run.Do("tap SAUIPlayResultBattleSchool.OnClickWatchMode");
			SAUIPlayWatchMode watch = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>();
			SAObjectPlayer first = watch.objPlayerTarget;
			Assert.NotSame(me, first);
			Assert.True(0 < first.hp);
			Assert.Same(first.tmCache, SACamera.g_camera.target);
			Assert.Contains("uiLabelDesc: " + string.Format(Localization.Get("TEXT_WATCH_PLAYER_VIEW"), first.nickName), run.Screen());

			run.Do("tap SAUIPlayWatchMode.OnClickNextView");
			Assert.NotSame(first, watch.objPlayerTarget);
			Assert.NotSame(me, watch.objPlayerTarget);
			Assert.Contains(string.Format(Localization.Get("TEXT_WATCH_PLAYER_VIEW"), watch.objPlayerTarget.nickName), run.Screen());
		}
	}

	// A match played to its result and left, twice, each time back to the lobby with the HUD's 3 skills.
	[Fact]
	public void TwoMatchesInARowEachLeftBackToTheLobby()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			for (int i = 0; i < 2; ++i)
			{
				run.EnterMatch(SACSVMap.E_TYPE.Antenna);
				Assert.Contains("[SAUISkillItem#3]", run.Screen());
				Assert.DoesNotContain("[SAUISkillItem#4]", run.Screen());
				DestroyRedAntennaAndWin(run);
				run.Do("tap SAUIPlayResult.OnClickExit");
				run.RunUntil(() => "SceneLobby" == SceneManager.GetActiveScene().name, 10);
			}
		}
	}

	[Fact]
	public void ADroppedPlayerRejoinsTheRunningMatch()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Antenna);
			SAObjectPlayer me = PM.myPlayer;
			string room = PH.roomName;
			int actor = PH.localUser.ID;
			Vector3 pos = me.tmCache.position;
			int start = PH.roomUpdateTimestamp;

			// what the ping watchdog does on a bad connection
			PH.Disconnect(null, true);
			run.RunUntilScreen("goActice: Reconnecting...", 5);
			run.RunUntil(() => PH.inRoom && null != PH.objMyPlayer && PH.objMyPlayer.connected, 10);
			Assert.Equal(room, PH.roomName);
			Assert.Equal(actor, PH.localUser.ID);
			Assert.Same(me, PM.myPlayer);
			Assert.Same(PH.objMyPlayer, me.objSync);
			Assert.Equal(pos, me.tmCache.position);
			Assert.Equal(start, PH.roomUpdateTimestamp);
			run.Do("wait 0.2");
			Assert.DoesNotContain("Reconnecting", run.Screen());
			Assert.Equal(PM.csvMap.scene.value, SceneManager.GetActiveScene().name);

			Input.SimulateKey(KeyCode.W, 0.5f);
			run.Do("wait 0.8");
			Assert.NotEqual(pos, me.tmCache.position);
		}
	}
}

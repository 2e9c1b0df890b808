/*
 * Drives the game from its lobby into practice, team and survival matches, and through the team
 * invite, reject, accept, kick and leave exchanges. Checks are made against the rendered screen
 * text, Photon room state and the friend manager. Each test opens a GameRun and logs into the
 * lobby first. It then taps lobby handlers or issues run.Do commands, and pumps frames with
 * RunUntil conditions. A second account, FriendSocket, is created over the server's web API and
 * logged in on its websocket. Tests send party packets from it and read the game's answers,
 * relayed by the server, from that socket's receive queue.
 */
extern alias server;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using WS;
using Xunit;
using GameServer = server::GameServerStandIn.GameServer;

/// <summary>
/// The shared xUnit collection keeps these tests from running in parallel with other Engine tests,
/// since they all use process-wide state such as GSingletonMono instances and PhotonNetwork.
/// </summary>
[Collection("Engine")]
public class MatchEntryTests
{
	[Fact]
	public void PracticeGoesThroughLoadingIntoItsPlayScene()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.EnterPractice();
			// The screen text carries a bracketed marker for each shown UI, so the play status
			// marker proves the practice match is running, and the play manager's map must be the
			// practice map type.
			Assert.Contains("[SAUIPlayStatus]", run.Screen());
			Assert.IsType<SAMapPractice>(GSingletonMono<SAPlayManager>.Inst.map);
		}
	}

	[Fact]
	public void ModeSelectOpensTeamMakingForTeamAndMatchesSurvivalAtOnce()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.TapLobby("SAUILobbyMenu.OnClickModeSelect");
			run.TapLobby("SAUIModeSelectTeam.OnClickSelect");
			run.RunUntilScreen("[SAUITeamWait]");
			Assert.Contains(Localization.Get("TEXT_TEAM_MAKE_TITLE"), run.Screen());
			// Team mode only opens the team screen; no Photon room is entered yet.
			Assert.False(PhotonNetwork.inRoom);

			// Back to mode select, then survival goes straight to matching: the team-make popup
			// shows, a room is joined with MapId 1, and the team screen is not shown.
			run.TapLobby("SAUILobbyState.OnClickBack");
			run.TapLobby("SAUIModeSelectSurvival.OnClickSelect");
			run.RunUntilScreen("[SAUITeamMakePopup]");
			run.RunUntil(() => PhotonNetwork.inRoom);
			Assert.Equal(1, PhotonNetwork.room.CustomProperties["MapId"]);
			Assert.DoesNotContain("[SAUITeamWait]", run.Screen());
		}
	}

	[Fact]
	public void TeamInviteRejectAcceptKickAndLeave()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			// The constructor blocks until the server lists the new account online, waiting up to
			// 10 s.
			using (FriendSocket friend = new FriendSocket(run.Server, "friend-device", "Buddy"))
			{
				// The game's own account uid, which the server puts in ReqUid of the packets it
				// relays to the friend.
				string leader = SAWeb.UID;
				_OpenTeamScreen(run, friend);

				// refused: the slot the invite took is free again
				_Invite(run, friend, leader);
				// _Invite fills a slot with the pending invitee, so the leader plus invitee count
				// 2 before any answer.
				Assert.Equal(2, _FilledSlots(run));
				friend.Send("PartyInviteReject", new PartyInviteReject.Req { ReqUid = leader });
				// The reject reaches the game asynchronously, so frames are pumped until the count
				// drops back to 1.
				run.RunUntil(() => 1 == _FilledSlots(run));

				// accepted, then put out
				_Invite(run, friend, leader);
				friend.Send("PartyInviteAccept", new PartyInviteAccept.Req { ReqUid = leader });
				run.RunUntil(() => GSingletonMono<SAFriendManager>.Inst.IsTeam(friend.Uid));
				Assert.Equal(2, _FilledSlots(run));
				// Kicking through the team item tapped as #3 must make the server send
				// PartyKickOutNotify to the friend, after which only the leader's slot shows a
				// level.
				run.Do("tap SAUITeamMakeItem#3.OnClickKick");
				friend.WaitFor<PartyKickOutNotify.Ack>(run, "PartyKickOutNotify");
				Assert.Equal(1, _FilledSlots(run));

				// accepted again, then the leader leaves the team screen: the member is told
				_Invite(run, friend, leader);
				friend.Send("PartyInviteAccept", new PartyInviteAccept.Req { ReqUid = leader });
				run.RunUntil(() => GSingletonMono<SAFriendManager>.Inst.IsTeam(friend.Uid));
				// Leaving the team screen with Back must send PartyOutNotify to the member, return
				// to the team mode select, and leave teamCount at 1, the leader alone.
				run.TapLobby("SAUILobbyState.OnClickBack");
				friend.WaitFor<PartyOutNotify.Ack>(run, "PartyOutNotify");
				Assert.Contains("[SAUIModeSelectTeam]", run.Screen());
				Assert.Equal(1, GSingletonMono<SAFriendManager>.Inst.teamCount);
			}
		}
	}

	[Fact]
	public void InviteFromAFriendIsShownAndEachAnswerGoesBack()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			using (FriendSocket friend = new FriendSocket(run.Server, "friend-device", "Buddy"))
			{
				string me = SAWeb.UID;
				// The invite is sent only once the server lists this game's socket online, so that
				// the server can relay it.
				run.RunUntil(() => run.Server.IsOnline(me));
				friend.Send("PartyInvite", new PartyInvite.Req { ReqUid = me, MapId = 2 });
				// The popup text is the localized format filled with the inviter's uid, so finding
				// it proves the invite arrived.
				run.RunUntilScreen(string.Format(Localization.Get("TEXT_TEAM_MAKE_INVITE_ANTTENA"), friend.Uid));
				// Cancel answers with PartyInviteRejectRequest carrying this game's uid and closes
				// the popup.
				run.Do("tap SAUITeamMakeInvite.OnClickCancel");
				Assert.Equal(me, friend.WaitFor<PartyInviteRejectRequest.Ack>(run, "PartyInviteRejectRequest").ReqUid);
				Assert.DoesNotContain("[SAUITeamMakeInvite]", run.Screen());

				friend.Send("PartyInvite", new PartyInvite.Req { ReqUid = me, MapId = 2 });
				run.RunUntilScreen("[SAUITeamMakeInvite]");
				// OK answers with PartyInviteAcceptNotify and joins the friend's team, so the
				// inviter becomes teamOwnerID and the team popup opens.
				run.Do("tap SAUITeamMakeInvite.OnClickOk");
				Assert.Equal(me, friend.WaitFor<PartyInviteAcceptNotify.Ack>(run, "PartyInviteAcceptNotify").ReqUid);
				run.RunUntil(() => GSingletonMono<SAFriendManager>.Inst.IsTeam(friend.Uid));
				Assert.Contains("[SAUITeamMakePopup]", run.Screen());
				Assert.Equal(friend.Uid, GSingletonMono<SAFriendManager>.Inst.teamOwnerID);
			}
		}
	}

	[Fact]
	public void InviteWhileInARoomIsRefusedAtOnce()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			// The game is already in the practice room when the invite comes, so it must reject at
			// once and never show the invite popup.
			run.EnterPractice();
			using (FriendSocket friend = new FriendSocket(run.Server, "friend-device", "Buddy"))
			{
				run.RunUntil(() => run.Server.IsOnline(SAWeb.UID));
				friend.Send("PartyInvite", new PartyInvite.Req { ReqUid = SAWeb.UID, MapId = 2 });
				Assert.Equal(SAWeb.UID, friend.WaitFor<PartyInviteRejectRequest.Ack>(run, "PartyInviteRejectRequest").ReqUid);
				Assert.DoesNotContain("[SAUITeamMakeInvite]", run.Screen());
			}
		}
	}

	[Fact]
	public void TeamMatchTakesTheServersGameAndGoesOnWithoutTheMemberOutsideThisProcess()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			using (FriendSocket friend = new FriendSocket(run.Server, "friend-device", "Buddy"))
			{
				string leader = SAWeb.UID;
				_TeamWith(run, friend);
				// Match tapped by the leader of a two-member team: the server sends the friend
				// GameMatchNotify and then TeamNotify.
				run.TapLobby("SAUITeamWait.OnClickMatch");

				GameMatchNotify.Ack match = friend.WaitFor<GameMatchNotify.Ack>(run, "GameMatchNotify");
				TeamNotify.Ack teams = friend.WaitFor<TeamNotify.Ack>(run, "TeamNotify");
				// OrderBy on a bool key puts false before true, so the friend's uid sorts first
				// and the leader's last; the blue team must hold exactly these two.
				Assert.Equal(new[] { friend.Uid, leader }, teams.BlueTeam.OrderBy(u => u == leader));
				run.RunUntil(() => PhotonNetwork.inRoom);
				// The joined Photon room is named by the server's GameId and carries MapId 2, the
				// map id the invites also carried.
				Assert.Equal(match.GameId, PhotonNetwork.room.Name);
				Assert.Equal(2, PhotonNetwork.room.CustomProperties["MapId"]);

				// the member's game would join from its own process; this room has the leader only
				run.RunUntilScreen(Localization.Get("TEXT_MATCH_SETTING_ENTER"));
				run.RunUntilScreen("[SAUIWaitRoomPlayerList]");
				Assert.Single(PhotonNetwork.playerList);
			}
		}
	}

	[Fact]
	public void MatchSettingsCountDownThenTheChoicesReachTheRoom()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.TapLobby("SAUILobbyMenu.OnClickModeSelect");
			run.TapLobby("SAUIModeSelectTeam.OnClickSelect");
			run.TapLobby("SAUITeamWait.OnClickMatch");
			run.RunUntilScreen(Localization.Get("TEXT_MATCH_SETTING_ENTER") + " ");
			run.RunUntilScreen("[SAUIWaitRoomInfo]");
			Assert.Contains("[SAUIWaitRoomSelect]", run.Screen());

			// unowned: each says so and the choice stays
			run.Do("tap SAUIWaitRoomSelect.OnClickCharItemCB 2");
			Assert.Contains(Localization.Get("TEXT_MATCH_SETTING_NOT_HAVE_CREATOR"), run.Screen());
			run.Do("tap SAUIWaitRoomSelect.OnClickCharItemCB 1");
			run.Do("tap SAUIWaitRoomSelectCostume.OnClickCostumeItemCB 101");
			Assert.Contains(Localization.Get("TEXT_MATCH_SETTING_NOT_HAVE_COSTUME"), run.Screen());
			run.Do("tap SAUIWaitRoomSelect.OnClickTabWeapon");
			run.Do("tap SAUIWaitRoomSelect.OnClickWeaponItemCB 1002");
			Assert.Contains(Localization.Get("TEXT_MATCH_SETTING_NOT_HAVE_WEAPON"), run.Screen());
			run.Do("tap SAUIWaitRoomSelect.OnClickWeaponItemCB 1001");
			// After the owned weapon 1001 is chosen, the screen shows character 1's localized
			// name, the character choice that stayed.
			Assert.Contains(Localization.Get("TEXT_CHAR_NAME_1"), run.Screen());

			run.Do("tap SAUIWaitRoomPlayerList.OnClickReady");
			SAObjectSync mine = (SAObjectSync)GSingletonPun<GPhotonManager>.Inst.objMyPlayer;
			// Ready pushes the choices into the local player's synced object, ordered here as
			// character 1, costume 0 (the refused 101 was not taken) and weapon 1001.
			Assert.Equal(new[] { 1, 0, 1001 }, new[] { mine.settingRoomCharID.value, mine.settingRoomCostumeID.value, mine.settingRoomWeaponID.value });
			Assert.True(mine.settingRoomReadyComplete.value);
			// With its only player ready, the game moves on to the loading scene.
			run.RunUntil(() => "SceneLoading" == SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void SurvivalSettingsTimeOutLoadsTheMapPrefabAndOpensItsPlayScene()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.TapLobby("SAUILobbyMenu.OnClickModeSelect");
			run.TapLobby("SAUIModeSelectSurvival.OnClickSelect");
			run.RunUntilScreen("[SAUIWaitRoomInfo]");
			// nobody gets ready: the settings time runs out ("GO") and the match loads
			run.RunUntil(() => "SceneLoading" == SceneManager.GetActiveScene().name);
			// The blackout play scene follows loading.
			run.RunUntil(() => "ScenePlayBlackout" == SceneManager.GetActiveScene().name);

			SAPlayManager play = GSingletonMono<SAPlayManager>.Inst;
			Assert.IsType<SAMapBlackout>(play.map);
			// With no choice made, the player plays character id 1, and the remaining-users text
			// is formatted with 1.
			Assert.Equal(1, play.myPlayer.csvChar.id.value);
			Assert.Contains(string.Format(Localization.Get("TEXT_BLACKOUT_REMAIN_USER"), 1), run.Screen());
			Assert.Contains("[SAUIPlayMinimapRoom]", run.Screen());
		}
	}

	// friends on the server (the lobby's friend list refreshes), the team screen open
	static void _OpenTeamScreen(GameRun run, FriendSocket friend)
	{
		// The friendship is written straight into both server accounts under the server's Sync
		// lock. The lobby learns of it only when its friend list refreshes, hence the 10 s wait
		// below.
		friend.BefriendOnServer(run.Server, SAWeb.UID);
		run.RunUntil(() => GSingletonMono<SAFriendManager>.Inst.listFriend.Contains(friend.Uid), 10);
		run.TapLobby("SAUILobbyMenu.OnClickModeSelect");
		run.TapLobby("SAUIModeSelectTeam.OnClickSelect");
		run.RunUntilScreen("[SAUITeamMake]");
	}

	// the team screen open, the friend invited and joined
	static void _TeamWith(GameRun run, FriendSocket friend)
	{
		string leader = SAWeb.UID;
		_OpenTeamScreen(run, friend);
		_Invite(run, friend, leader);
		// The accept from the friend's socket makes the server put it on the team; the game
		// confirms it through IsTeam.
		friend.Send("PartyInviteAccept", new PartyInviteAccept.Req { ReqUid = leader });
		run.RunUntil(() => GSingletonMono<SAFriendManager>.Inst.IsTeam(friend.Uid));
	}

	/// <summary>
	/// Taps invite on team item #1 and expects the friend's socket to receive PartyInviteRequest
	/// naming the leader with MapId 2.
	/// </summary>
	static void _Invite(GameRun run, FriendSocket friend, string leader)
	{
		run.Do("tap SAUITeamMakeItem#1.OnClickInvite");
		// WaitFor removes the packet from the queue, so a later _Invite waits for a fresh one.
		PartyInviteRequest.Ack invite = friend.WaitFor<PartyInviteRequest.Ack>(run, "PartyInviteRequest");
		Assert.Equal(leader, invite.ReqUid);
		Assert.Equal(2, invite.MapId);
	}

	// team slots showing a player (me, invited or joined)
	static int _FilledSlots(GameRun run)
	{
		// Takes the screen text from the [SAUITeamWait] marker, which must be present, up to the
		// next line opening another bracketed marker, or to the end if none. It then counts "Lv."
		// by splitting: a section holding "Lv.3" and "Lv.5" splits into 3 parts, giving 2.
		string screen = run.Screen();
		string slots = screen.Substring(screen.IndexOf("[SAUITeamWait]"));
		int end = slots.IndexOf("\n[", 1);
		return (end < 0 ? slots : slots.Substring(0, end)).Split("Lv.").Length - 1;
	}
}

// The second logged-in account: made through the web API and logged in on the websocket, as another device's game is.
sealed class FriendSocket : IDisposable
{
	/// <summary>
	/// Both are taken from the CreateAccount reply; Send stamps them into every request.
	/// </summary>
	public readonly string Uid, SessionKey;
	readonly ClientWebSocket m_socket = new ClientWebSocket();
	/// <summary>
	/// Filled by the background receive thread and read by the test thread, hence the concurrent
	/// queue.
	/// </summary>
	readonly ConcurrentQueue<WebSocketPacket> m_recv = new ConcurrentQueue<WebSocketPacket>();

	public FriendSocket(GameServer server, string id, string nick)
	{
		// The request body is the serialized CreateAccount request encrypted with GCrypt under
		// SAWeb.KEY; the reply is decrypted with the same key before deserialization.
		string body = GCrypt.AES_encrypt(JsonConvert.SerializeObject(new NetBase.CreateAccount.Req(id, nick)), SAWeb.KEY);
		using (HttpClient http = new HttpClient())
		{
			// .Result blocks the test thread until the whole HTTP reply is read.
			string reply = http.PostAsync(server.Url + "CreateAccount", new StringContent(body)).Result.Content.ReadAsStringAsync().Result;
			NetBase.CreateAccount.Ack ack = JsonConvert.DeserializeObject<NetBase.CreateAccount.Ack>(GCrypt.AES_decrypt(reply, SAWeb.KEY));
			Uid = ack.Uid;
			SessionKey = ack.SessionKey;
		}
		// Connects on the loopback address at the server's socket port and blocks until open. The
		// receive thread starts before the login, so packets arriving after it are queued, and as
		// a background thread it does not keep the process alive.
		m_socket.ConnectAsync(new Uri("ws://127.0.0.1:" + server.SocketPort + "/ws"), CancellationToken.None).Wait();
		new Thread(_Receive) { IsBackground = true }.Start();
		Send("SocketLogin", new SocketLogin.Req { Nick = nick });
		// Waits up to 10000 ms for the server to list this uid online.
		SpinWait.SpinUntil(() => server.IsOnline(Uid), 10000);
	}

	public void BefriendOnServer(GameServer server, string uid)
	{
		lock (server.Sync)
		{
			// Each uid is added to the other's list, so the friendship is mutual.
			server.FindAccount(uid).Friends.Add(Uid);
			server.FindAccount(Uid).Friends.Add(uid);
		}
	}

	public void Send(string action, PacketReq body)
	{
		// Uid and session key overwrite whatever the caller set. The body is serialized twice:
		// first into the packet's Body string, then the whole packet.
		body.Uid = Uid;
		body.SessionKey = SessionKey;
		string text = JsonConvert.SerializeObject(new WebSocketPacket { Action = action, Body = JsonConvert.SerializeObject(body) });
		// Sent as one complete text frame; Wait blocks until the send finishes.
		m_socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
	}

	// runs the game until a packet of that action comes; its body, taken out of what came
	public T WaitFor<T>(GameRun run, string action) where T : class
	{
		// got is captured by the lambda. Once a packet is taken it stays set, so later checks of
		// the condition return true instead of taking a second packet.
		T got = null;
		run.RunUntil(() => null != got || null != (got = _Take<T>(action)));
		return got;
	}

	// whether a packet of that action whose body holds the text came
	public bool Got(string action, string body) { return m_recv.Any(p => p.Action == action && p.Body.Contains(body)); }

	T _Take<T>(string action) where T : class
	{
		// Removes only the first packet of the action and rebuilds the queue from the rest in
		// arrival order. For example, A1, B, A2 taking A leaves B, A2. Returns null when none
		// matches.
		WebSocketPacket found = m_recv.FirstOrDefault(p => p.Action == action);
		if (null == found)
			return null;
		WebSocketPacket[] rest = m_recv.Where(p => p != found).ToArray();
		m_recv.Clear();
		foreach (WebSocketPacket p in rest)
			m_recv.Enqueue(p);
		return JsonConvert.DeserializeObject<T>(found.Body);
	}

	void _Receive()
	{
		// Frames are appended until EndOfMessage, so a message spread over several 8192-byte
		// receives is joined before being parsed as one WebSocketPacket. The loop ends on a Close
		// message or when the socket leaves Open, and any exception ends the thread quietly.
		byte[] buffer = new byte[8192];
		StringBuilder text = new StringBuilder();
		try
		{
			while (WebSocketState.Open == m_socket.State)
			{
				WebSocketReceiveResult r = m_socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
				if (WebSocketMessageType.Close == r.MessageType)
					return;
				text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
				if (!r.EndOfMessage)
					continue;
				m_recv.Enqueue(JsonConvert.DeserializeObject<WebSocketPacket>(text.ToString()));
				text.Clear();
			}
		}
		catch (Exception) { }
	}

	/// <summary>
	/// Abort closes without a close handshake, which also ends the receive loop, then the socket is
	/// released.
	/// </summary>
	public void Dispose() { m_socket.Abort(); m_socket.Dispose(); }
}

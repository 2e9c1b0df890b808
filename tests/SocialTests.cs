/*
 * Drives the lobby's social screens through GameRun's tap and type commands and reads the shown
 * screen text, while a second user acts directly against the server. That user either posts
 * encrypted web requests through Post or holds a FriendSocket connection. Lobby logs in and names
 * the account; every test starts there. Answer waits out the wait spinner so that a tapped
 * request's result is applied before the next check. Server-side effects are checked on the
 * ServerAccount objects themselves, such as friend lists, requests, blocks and win points.
 */
extern alias server;

using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using ServerAccount = server::GameServerStandIn.ServerAccount;

// The lobby's social jobs (friends, ranking, chat, options, Facebook connect) from the lobby reached by
// login, against the server stand-in; a second user ("Bob") talks to the server directly.
[Collection("Engine")]
public class SocialTests
{
	// Logs in, names the new account and waits for its websocket; the account on the server.
	static ServerAccount Lobby(GameRun run, string nick)
	{
		run.LoginToLobby();
		run.Do("type SAUIInputNickname.uiInputNickname " + nick);
		run.Do("tap SAUIInputNickname.OnClickOk");
		ServerAccount account = run.Server.FindAccount(SAWeb.UID);
		// Waits until the server holds the typed nick, the account's socket is online and the
		// lobby has finished tweening, so the next tap starts from a settled lobby.
		run.RunUntil(() => nick == account.Nick && run.Server.IsOnline(account.Uid) && !GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening);
		return account;
	}

	// A tap whose request runs behind the wait spinner, until its answer is applied.
	static void Answer(GameRun run, string tap)
	{
		run.Do(tap);
		// The spinner hides once the request's answer has been handled, so the screen and server
		// state are final after this.
		run.RunUntil(() => !GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().isShow);
	}

	// A web request as another user, encrypted as SAWeb sends it.
	static T Post<T>(GameRun run, NetBase.ReqBase req, string uid, string sessionKey) where T : NetBase.AckBase
	{
		// The caller's uid and session key go on the request object; NewUser passes null for both
		// because account creation has neither yet.
		req.Uid = uid;
		req.SessionKey = sessionKey;
		using (HttpClient http = new HttpClient())
		{
			// The body is the request's JSON encrypted with SAWeb.KEY, and the reply is decrypted
			// with the same key before it is deserialized.
			StringContent body = new StringContent(GCrypt.AES_encrypt(JsonConvert.SerializeObject(req), SAWeb.KEY));
			// Blocks on .Result without pumping engine frames, so the server must answer this
			// request without any client frame running.
			string text = http.PostAsync(run.Server.Url + req.GetURL(), body).Result.Content.ReadAsStringAsync().Result;
			return JsonConvert.DeserializeObject<T>(GCrypt.AES_decrypt(text, SAWeb.KEY));
		}
	}

	static NetBase.CreateAccount.Ack NewUser(GameRun run, string nick)
	{
		// The device id is built from the nick, so each nick gets its own device, for example
		// "device-Carol".
		return Post<NetBase.CreateAccount.Ack>(run, new NetBase.CreateAccount.Req("device-" + nick, nick), null, null);
	}

	[Fact]
	public void FriendsSearchRequestCancelRefuseAcceptDeleteBlockAndUnblock()
	{
		using (GameRun run = new GameRun())
		{
			ServerAccount alice = Lobby(run, "Alice");
			using FriendSocket bobSocket = new FriendSocket(run.Server, "device-Bob", "Bob");
			ServerAccount bob = run.Server.FindAccount(bobSocket.Uid);
			// A delegate, so that each call posts a fresh FriendRequest from Bob; it is used three
			// times, and the third one expects the block.
			Func<NetBase.AckBase> bobAsks = () => Post<NetBase.AckBase>(run, new NetBase.FriendRequest.Req(alice.Uid), bob.Uid, bob.SessionKey);

			run.TapLobby("SAUILobbyMenu.OnClickFriend");
			run.Do("type SAUIFriend.uiInputSearch Alice");
			run.Do("tap SAUIFriend.OnClickSearch");
			run.RunUntilScreen("자신은 검색할 수 없습니다.");
			run.Do("type SAUIFriend.uiInputSearch Nobody");
			run.Do("tap SAUIFriend.OnClickSearch");
			run.RunUntilScreen("Nobody: 찾는 유저가 없습니다.");
			run.Do("type SAUIFriendSearch.uiInputNick Bob");
			run.Do("tap SAUIFriendSearch.OnClickSearch");
			run.RunUntilScreen("uiLabelName: Bob");

			// request, then cancel it from the sent list
			Answer(run, "tap SAUIFriendItem.OnClickRequest");
			// Both sides of the pending request are checked on the server: Bob's received list and
			// Alice's sent list.
			Assert.True(bob.RequestsReceived.ContainsKey(alice.Uid) && alice.RequestsSent.ContainsKey(bob.Uid));
			// Bob's socket gets a FriendRequestNotify carrying Alice's uid.
			run.RunUntil(() => bobSocket.Got("FriendRequestNotify", alice.Uid));
			run.Do("tap SAUIFriend.OnClickRequest");
			run.RunUntilScreen("보낸 신청(1/30)");
			Assert.Contains("uiLabelName: Bob", run.Screen());
			Answer(run, "tap SAUIFriendItem.OnClickCancel");
			run.RunUntilScreen("보낸 신청(0/30)");
			Assert.Empty(bob.RequestsReceived);
			Assert.Empty(alice.RequestsSent);

			// Bob asks (pushed to Alice's received list): refused, then asked again and accepted
			Assert.Null(bobAsks().Err);
			run.Do("tap SAUIFriend.OnClickResponse");
			run.RunUntilScreen("받은 신청(1/30)");
			Answer(run, "tap SAUIFriendItem.OnClickRefuse");
			run.RunUntilScreen("받은 신청(0/30)");
			Assert.Empty(bob.RequestsSent);
			Assert.Empty(alice.RequestsReceived);
			// A refused request can be sent again; after that second one, Alice accepts.
			Assert.Null(bobAsks().Err);
			run.RunUntilScreen("받은 신청(1/30)");
			Answer(run, "tap SAUIFriendItem.OnClickAgree");
			Assert.True(alice.Friends.Contains(bob.Uid) && bob.Friends.Contains(alice.Uid));
			run.RunUntil(() => bobSocket.Got("FriendAllowNotify", alice.Uid));
			run.Do("tap SAUIFriend.OnClickList");
			run.RunUntilScreen("친구(1/30)");
			Assert.Contains("uiLabelName: Bob", run.Screen());

			Answer(run, "tap SAUIFriendItem.OnClickDelete");
			run.RunUntilScreen("친구(0/30)");
			Assert.DoesNotContain(bob.Uid, alice.Friends);
			Assert.DoesNotContain(alice.Uid, bob.Friends);
			run.RunUntil(() => bobSocket.Got("FriendDeleteNotify", alice.Uid));

			// block from the search, unblock from the block list
			run.Do("type SAUIFriend.uiInputSearch Bob");
			run.Do("tap SAUIFriend.OnClickSearch");
			run.RunUntilScreen("uiLabelName: Bob");
			Answer(run, "tap SAUIFriendItem.OnClickBlock");
			Assert.Contains(bob.Uid, alice.Blocks);
			// Once Alice blocks Bob, the server refuses his request with Err "blocked".
			Assert.Equal("blocked", bobAsks().Err);
			run.Do("tap SAUIFriend.OnClickBlock");
			run.RunUntilScreen("차단(1/30)");
			Answer(run, "tap SAUIFriendItem.OnClickBlockRelease");
			run.RunUntilScreen("차단(0/30)");
			Assert.Empty(alice.Blocks);
		}
	}

	[Fact]
	public void TopAndFriendRankingListTheAccountsByWinPoint()
	{
		using (GameRun run = new GameRun())
		{
			ServerAccount alice = Lobby(run, "Alice");
			NetBase.CreateAccount.Ack bobUser = NewUser(run, "Bob");
			ServerAccount bob = run.Server.FindAccount(bobUser.Uid);
			NewUser(run, "Carol");
			// Win points are set on the server accounts directly; Carol's is left untouched.
			alice.WinPoint = 120;
			bob.WinPoint = 300;

			run.TapLobby("SAUILobbyMenu.OnClickFriend");
			run.Do("type SAUIFriend.uiInputSearch Bob");
			run.Do("tap SAUIFriend.OnClickSearch");
			run.RunUntilScreen("uiLabelName: Bob");
			Answer(run, "tap SAUIFriendItem.OnClickRequest");
			// Bob accepts through Post, and the client learns of it by push, which the wait on
			// listFriend shows.
			Assert.Null(Post<NetBase.AckBase>(run, new NetBase.FriendAllow.Req(alice.Uid), bob.Uid, bob.SessionKey).Err);
			run.RunUntil(() => GSingletonMono<SAFriendManager>.Inst.listFriend.Contains(bob.Uid));
			run.TapLobby("SAUILobbyState.OnClickBack");

			run.TapLobby("SAUILobbyMenu.OnClickRankSelect");
			run.RunUntilScreen("uiLabelNickname: Alice");
			string top = run.Screen();
			// The top ranking is ordered by win point: Bob with 300 is first, Alice with 120
			// second, and Carol does not appear at all.
			Assert.Contains("uiLabelRank: 1\n      uiLabelWinPoint: 300\n      uiLabelNickname: Bob", top);
			Assert.Contains("uiLabelRank: 2\n      uiLabelWinPoint: 120\n      uiLabelNickname: Alice", top);
			Assert.DoesNotContain("Carol", top);

			run.Do("tap SAUIRank.OnClickFriend");
			string friends = run.Screen();
			Assert.DoesNotContain("uiLabelNickname", friends);
			Assert.Contains("uiLabelRank: 1\n      uiLabelName: Bob\n      uiLabelWinPoint: 300", friends);
			// The friend tab shows uiLabelName instead of uiLabelNickname and lists Alice with 0,
			// even though her server account holds 120.
			Assert.Contains("uiLabelRank: 2\n      uiLabelName: Alice\n      uiLabelWinPoint: 0", friends);
		}
	}

	// The friend list carries uids only; after logging in again each user's record comes from the server.
	[Fact]
	public void FriendsShowNameLevelAndPointsAfterLoggingInAgain()
	{
		using (GameRun run = new GameRun())
		{
			ServerAccount alice = Lobby(run, "Alice");
			using FriendSocket bobSocket = new FriendSocket(run.Server, "device-Bob", "Bob");
			NetBase.CreateAccount.Ack carolUser = NewUser(run, "Carol"), daveUser = NewUser(run, "Dave");
			// The friendship and the block are made entirely through Post, so after the client
			// logs in again it can only learn them from the server.
			Assert.Null(Post<NetBase.AckBase>(run, new NetBase.FriendRequest.Req(alice.Uid), bobSocket.Uid, bobSocket.SessionKey).Err);
			Assert.Null(Post<NetBase.AckBase>(run, new NetBase.FriendAllow.Req(bobSocket.Uid), alice.Uid, alice.SessionKey).Err);
			Assert.Null(Post<NetBase.AckBase>(run, new NetBase.FriendBlock.Req(carolUser.Uid), alice.Uid, alice.SessionKey).Err);
			// The accounts are edited while holding the server's Sync object.
			lock (run.Server.Sync)
			{
				ServerAccount bob = run.Server.FindAccount(bobSocket.Uid), carol = run.Server.FindAccount(carolUser.Uid);
				// These values show up after the next login as Lv.3 with 150 points for Bob and
				// Lv.2 with 40 points for Carol.
				bob.Exp = 300; bob.WinPoint = 150;
				carol.Exp = 100; carol.WinPoint = 40;
			}
			// Resets the engine and clears SALoading.init, so the same install goes through
			// loading and login again.
			Engine.Reset();
			SALoading.init = false;
			run.LoginToLobby();
			run.RunUntil(() => run.Server.IsOnline(alice.Uid));

			run.TapLobby("SAUILobbyMenu.OnClickFriend");
			run.RunUntilScreen("uiLabelName: Bob\n      uiLabelWinPoint: 150\n      uiLabelUserLevel: Lv.3");
			run.Do("tap SAUIFriend.OnClickBlock");
			run.RunUntilScreen("uiLabelName: Carol\n      uiLabelWinPoint: 40\n      uiLabelUserLevel: Lv.2");
			run.TapLobby("SAUILobbyState.OnClickBack");
			run.TapLobby("SAUILobbyMenu.OnClickRankSelect");
			run.Do("tap SAUIRank.OnClickFriend");
			run.RunUntilScreen("uiLabelName: Bob\n      uiLabelWinPoint: 150\n      uiLabelUserLevel: Lv.3");

			// Dave's request reaches the logged-in client as an on-screen notice.
			Assert.Null(Post<NetBase.AckBase>(run, new NetBase.FriendRequest.Req(alice.Uid), daveUser.Uid, daveUser.SessionKey).Err);
			run.RunUntilScreen("Dave님이 친구 신청을 했습니다.");
			// Bob's socket sends a party invite with MapId 2, and Alice's client shows it as an
			// invite text.
			bobSocket.Send("PartyInvite", new WS.PartyInvite.Req { ReqUid = alice.Uid, MapId = 2 });
			run.RunUntilScreen("uiLabelDesc: Bob님이 안테나 전에 초대했습니다.");
		}
	}

	[Fact]
	public void ChatGoesToTheChannelWhispersReachTheirTargetAndChannelsChange()
	{
		using (GameRun run = new GameRun())
		{
			Lobby(run, "Alice");
			using (FriendSocket bob = new FriendSocket(run.Server, "device-Bob", "Bob"))
			{
				run.Do("type SAUILobbyChat.uiInput hello everyone");
				run.Do("tap SAUILobbyChat.OnSubmitNormal");
				// Bob's socket receives Alice's line as ChannelMsgRecv JSON carrying her nick and
				// the message.
				run.RunUntil(() => bob.Got("ChannelMsgRecv", "\"Nick\":\"Alice\",\"Msg\":\"hello everyone\""));
				Assert.Contains("Alice[-][/url][FFFFFF]: hello everyone", run.Screen());

				bob.Send("SendMessage", new WS.SendMessage.Req { Nick = "Bob", Msg = "hi Alice" });
				run.RunUntilScreen("Bob[-][/url][FFFFFFFF]: hi Alice");

				// a tap on Bob's name opens the whisper input to him
				run.Do("tap SAUILobbyChat.uiLinkLabelOnClick");
				run.Do("type SAUILobbyChat.uiInputWhisper psst");
				run.Do("tap SAUILobbyChat.OnSubmitWhisper");
				// The whisper reaches Bob with "Type":1, and Alice's screen shows it in a colour
				// different from the channel lines.
				run.RunUntil(() => bob.Got("ChannelMsgRecv", "\"Nick\":\"Alice\",\"Msg\":\"psst\",\"Type\":1"));
				run.RunUntilScreen("Bob[-][/url][FF00FFFF]: psst");

				run.Do("tap SAUILobbyChat.OnClickChannelChange");
				run.RunUntilScreen("현재 채널 1");
				run.Do("type SAUIChatChangeChannel.uiInputChannel 7");
				run.Do("tap SAUIChatChangeChannel.OnClickChangeChannel");
				run.RunUntilScreen("7 채널에 입장했습니다.");
				// After Alice moves to channel 7, Bob's new line never shows for her, and her line
				// never reaches Bob.
				bob.Send("SendMessage", new WS.SendMessage.Req { Nick = "Bob", Msg = "anyone here" });
				run.Do("type SAUILobbyChat.uiInput now on seven");
				run.Do("tap SAUILobbyChat.OnSubmitNormal");
				run.RunUntilScreen("now on seven");
				Assert.False(bob.Got("ChannelMsgRecv", "now on seven"));
				Assert.DoesNotContain("anyone here", run.Screen());
			}
		}
	}

	[Fact]
	public void AnnouncementScrollsRepeatsBanAndCensoredWordsAreMasked()
	{
		using (GameRun run = new GameRun())
		{
			Lobby(run, "Alice");
			run.Server.Announce("Server check at noon");
			run.RunUntilScreen("[SAUIAnnouncement]");
			Assert.Contains("uiLabelText: Server check at noon", run.Screen());

			run.Do("type SAUILobbyChat.uiInput fuck this");
			run.Do("tap SAUILobbyChat.OnSubmitNormal");
			// Checked right after the tap with no frames run, so the masking happens on the client
			// before the line is shown.
			Assert.Contains(": **** this", run.Screen());

			// the third same line (CHAT_SAME_CONV_COUNT = 3) still goes out, masked, and starts the ban
			for (int i = 0; i < 3; ++i)
			{
				run.Do("type SAUILobbyChat.uiInput fuck again");
				run.Do("tap SAUILobbyChat.OnSubmitNormal");
			}
			run.Do("type SAUILobbyChat.uiInput one more");
			run.Do("tap SAUILobbyChat.OnSubmitNormal");
			string screen = run.Screen();
			// Split yields one more piece than there are matches: 4 pieces means three masked
			// lines were shown, the refused fourth line is absent, and 3 pieces means the ban
			// notice appears twice.
			Assert.Equal(4, screen.Split(": **** again").Length);
			Assert.DoesNotContain("one more", screen);
			Assert.Equal(3, screen.Split("초 동안 금지되었습니다.").Length);
		}
	}

	[Fact]
	public void OptionsMuteSoundSwitchAutoTargetAndOpenTheSupportLinks()
	{
		using (GameRun run = new GameRun())
		{
			Lobby(run, "Alice");
			List<string> urls = new List<string>();
			// Opened links are captured from log messages that begin with "[OpenURL] ";
			// Substring(10) drops that 10-character prefix.
			Application.LogCallback log = (text, trace, type) => { if (text.StartsWith("[OpenURL] ")) urls.Add(text.Substring(10)); };
			Application.logMessageReceived += log;
			try
			{
				run.TapLobby("SAUILobbyState.OnClickOption");
				run.RunUntilScreen("BGM [toggle]: on\n  SFX [toggle]: on\n  AutoTarget [toggle]: on");
				run.Do("tap SAUIOption.uiToggleBGM");
				run.Do("tap SAUIOption.uiToggleSFX");
				run.Do("tap SAUIOption.uiToggleAutoTarget");
				Assert.Contains("BGM [toggle]: off\n  SFX [toggle]: off\n  AutoTarget [toggle]: off", run.Screen());
				Assert.True(GSingletonMono<GSoundManager>.Inst.bgmMute);
				Assert.True(GSingletonMono<GSoundManager>.Inst.sfxMute);
				Assert.False(GSingletonMono<SAUserManager>.Inst.autoTarget);

				run.Do("tap SAUIOption.OnClickEmail");
				run.Do("tap SAUIOption.OnClickCafe");
				Assert.Equal(2, urls.Count);
				Assert.StartsWith("mailto:help@support.example?subject=", urls[0]);
				// The mail link's URL-encoded subject carries the player's nickname.
				Assert.Contains("Nickname%20%3A%20Alice", urls[0]);
				Assert.Equal("https://community.example/forum", urls[1]);

				run.Do("tap SAUIOption.OnClickLanguage");
				run.RunUntilScreen("uiLabelMessage: 준비 중입니다.");
			}
			finally
			{
				// Unhooked in finally so the handler does not outlive this test, even when an
				// assertion fails.
				Application.logMessageReceived -= log;
			}
		}
	}

	// Nothing in the options opens the language list (its button answers "coming soon"); the list
	// itself applies the choice only when it closes, and the shown labels change language.
	[Fact]
	public void LanguageListAppliesTheChoiceWhenItClosesAndRelabels()
	{
		using (GameRun run = new GameRun())
		{
			Lobby(run, "Alice");
			run.TapLobby("SAUILobbyMenu.OnClickFriend");
			run.RunUntilScreen("SubTitle: 친구\n");
			run.TapLobby("SAUILobbyState.OnClickOption");
			// Opened directly, since no button in the options opens this list.
			GSingletonMono<GUIManager>.Inst.Get<SAUIOptionLanguage>().Show(true, GUIBase.E_POPUP_TYPE.Popup);
			run.Do("tap SAUIOptionLanguage.OnClickSelect English");
			// Choosing English leaves the language and its label unchanged until the list is
			// closed.
			Assert.Equal("Korean", Localization.language);
			Assert.Contains("uiLabelSelectLanguage: 한국어", run.Screen());

			try
			{
				run.Do("tap SAUIOptionLanguage.OnClickClose");
				Assert.Equal("English", Localization.language);
				string screen = run.Screen();
				Assert.Contains("uiLabelSelectLanguage: English", screen);
				Assert.Contains("SubTitle: Friends\n", screen);
			}
			finally
			{
				// Restored in finally because the language setting outlives this test and the
				// other tests expect the Korean texts.
				Localization.language = "Korean";
			}
		}
	}

	[Fact]
	public void FacebookConnectFromOptionsAndFriendsEndsAtTheCancelledSignIn()
	{
		using (GameRun run = new GameRun())
		{
			ServerAccount alice = Lobby(run, "Alice");
			run.TapLobby("SAUILobbyState.OnClickOption");
			run.Do("tap SAUIOption.OnClickCode");
			run.RunUntilScreen("uiLabelMessage: 준비 중입니다.");
			run.Do("tap SAUIOption.uiToggleFaceBook");
			Assert.Contains("uiToggleFaceBook [toggle]: on", run.Screen());
			// The toggle drops back to off after this tap, ending at the cancelled sign-in the
			// test name describes.
			run.Do("tap GUIFacebook.OnClick");
			run.RunUntilScreen("uiToggleFaceBook [toggle]: off");
			run.Do("tap SAUIOption.OnClickClose");

			run.TapLobby("SAUILobbyMenu.OnClickFriend");
			run.Do("tap SAUIFriend.OnClickFaceBook");
			run.Do("tap GUIFacebook.OnClick");
			run.RunUntil(() => !GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().isShow);
			Assert.DoesNotContain("[SAUIWait]", run.Screen());
			Assert.False(GSingletonMono<GFaceBookManager>.Inst.connected);
			// The cancelled sign-in leaves the client disconnected, and the server account has no
			// Facebook id.
			Assert.Null(alice.FacebookId);
		}
	}
}

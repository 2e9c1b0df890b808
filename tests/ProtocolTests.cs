/*
 * Runs the game's SAWeb requests and its SAWebSocketManager connection against a GameServer that
 * each test starts in-process on two free loopback ports. The constructor resets the engine,
 * starts the server and points SAConfig.WEB_SERVER_URL at it. Dispose stops the server and clears
 * that URL. Send turns the callback-style SAWeb.Request into a blocking call by pumping engine
 * frames until the callback records a final result. Login stores the new session key and uid in
 * SAWeb's static fields, which the requests that follow in the same test carry.
 */
extern alias server;

using System;
using System.Diagnostics;
using System.Threading;
using Xunit;
using GameServer = server::GameServerStandIn.GameServer;

// The web protocol through the game's SAWeb (and its websocket through SAWebSocketManager) against
// the server stand-in, started in-process on free loopback ports.
[Collection("Engine")]
public class ProtocolTests : IDisposable
{
	private readonly GameServer m_server;

	public ProtocolTests()
	{
		UnityEngine.Engine.Reset();
		m_server = GameServer.Start(GameRun.FreePort(), GameRun.FreePort());
		SAConfig.WEB_SERVER_URL = m_server.Url;
		SAWeb.Reset();
	}

	public void Dispose()
	{
		m_server.Stop();
		SAConfig.WEB_SERVER_URL = string.Empty;
		SAWeb.Reset();
	}

	/// <summary>
	/// Pumps engine frames every 5 ms until done holds or the time runs out; done is checked once
	/// more so that an answer arriving on the last frame still passes.
	/// </summary>
	private static void RunUntil(Func<bool> done, double seconds = 10)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < seconds)
		{
			UnityEngine.Engine.Frame();
			Thread.Sleep(5);
		}
		Assert.True(done(), "timed out");
	}

	private static SAWeb.E_RESPONSE Send<TReq, TAck>(TReq req, out TAck ack) where TReq : NetBase.ReqBase where TAck : NetBase.AckBase
	{
		// Total marks that no final answer has come yet; Redirects callbacks are skipped because
		// they precede a retry, as the unreachable-server test counts.
		SAWeb.E_RESPONSE result = SAWeb.E_RESPONSE.Total;
		TAck received = null;
		SAWeb.Request<TReq>((request, response) =>
		{
			SAWeb.E_RESPONSE e = SAWeb.Response<TAck>(request, response, out received);
			if (SAWeb.E_RESPONSE.Redirects != e)
				result = e;
		}, req);
		RunUntil(() => SAWeb.E_RESPONSE.Total != result);
		ack = received;
		return result;
	}

	private NetBase.CreateAccount.Ack Login(string device, string nick)
	{
		NetBase.CreateAccount.Ack ack;
		Assert.Equal(SAWeb.E_RESPONSE.Success, Send(new NetBase.CreateAccount.Req(device, nick), out ack));
		// Kept in SAWeb's statics so that later requests, such as NickUpdate below, go out as this
		// account.
		SAWeb.SESSION_KEY = ack.SessionKey;
		SAWeb.UID = ack.Uid;
		return ack;
	}

	[Fact]
	public void RejectedRequestComesBackAsServer()
	{
		// Set above the request's "1.0.0", so the server refuses the login and reports it through
		// Err.
		m_server.ClientVer = "9.0.0";
		NetBase.ClientLogin.Ack ack;
		Assert.Equal(SAWeb.E_RESPONSE.Server, Send(new NetBase.ClientLogin.Req("device-1", "1.0.0"), out ack));
		Assert.Equal("invalid_version", ack.Err);
	}

	[Fact]
	public void NicknameTakenByAnotherAccountIsRefusedAndKept()
	{
		Login("device-1", "Alice");
		NetBase.CreateAccount.Ack bob = Login("device-2", "Bob");

		NetBase.NickUpdate.Ack ack;
		// The refusal comes back as Server, and Bob's nick on the server stays as it was.
		Assert.Equal(SAWeb.E_RESPONSE.Server, Send(new NetBase.NickUpdate.Req("Alice"), out ack));
		Assert.Equal("Bob", m_server.FindAccount(bob.Uid).Nick);
	}

	[Fact]
	public void NoServerUrlGivesLocal()
	{
		SAConfig.WEB_SERVER_URL = string.Empty;
		SAWeb.E_RESPONSE result = SAWeb.E_RESPONSE.Total;
		NetBase.ClientLogin.Ack ack = null;
		// The result is asserted without pumping any frames, so with an empty URL the callback has
		// already run inside Request.
		SAWeb.Request<NetBase.ClientLogin.Req>((request, response) => result = SAWeb.Response(request, response, out ack), new NetBase.ClientLogin.Req("device-1", "1.0.0"));

		Assert.Equal(SAWeb.E_RESPONSE.Local, result);
		Assert.Null(ack);
	}

	[Fact]
	public void UnreachableServerIsRetriedThreeTimesThenWeb()
	{
		// A free port with nothing listening on it; the 30 seconds give room for the three retries
		// before the final Web result.
		SAConfig.WEB_SERVER_URL = string.Format("http://127.0.0.1:{0}/", GameRun.FreePort());
		int redirects = 0;
		SAWeb.E_RESPONSE result = SAWeb.E_RESPONSE.Total;
		SAWeb.Request<NetBase.ClientLogin.Req>((request, response) =>
		{
			NetBase.ClientLogin.Ack ack;
			SAWeb.E_RESPONSE e = SAWeb.Response(request, response, out ack);
			if (SAWeb.E_RESPONSE.Redirects == e) ++redirects; else result = e;
		}, new NetBase.ClientLogin.Req("device-1", "1.0.0"));
		RunUntil(() => SAWeb.E_RESPONSE.Total != result, 30);

		Assert.Equal(SAWeb.E_RESPONSE.Web, result);
		Assert.Equal(3, redirects);
	}

	[Fact]
	public void SocketLoginJoinsAChannelAndMailNoticeReachesTheMailbox()
	{
		NetBase.CreateAccount.Ack account = Login("device-1", "Alice");
		SAWebSocketManager socket = GSingletonMono<SAWebSocketManager>.Inst;
		socket.Connect(string.Format("ws://127.0.0.1:{0}/ws", m_server.SocketPort));
		RunUntil(() => m_server.IsOnline(account.Uid));
		RunUntil(() => socket.connected);
		// After login over the socket, the client reports channel 1.
		Assert.Equal(1, socket.channelIndex);

		// SendMail returns the mail's idx, which is the key the client's mailbox should hold once
		// the notice arrives over the socket.
		string idx = m_server.SendMail(account.Uid, (int)NetBase.E_ITEM.Gold, 0, 500);
		RunUntil(() => GSingletonMono<SAMailManager>.Inst.hashList.ContainsKey(idx));
		Assert.Equal(500, GSingletonMono<SAMailManager>.Inst.hashList[idx].amount);
		socket.Destroy();
	}
}

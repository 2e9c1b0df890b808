// Stand-in for the game's websocket server (ws://host:3301/ws): login, chat channels, whispers,
// parties, match ids and teams, and the notices the web routes and match results push.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WS;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		public const int CHANNEL_MAX_USER = 100;

		private class Session
		{
			public WebSocket Socket;
			public string Uid;
			public string Nick;
			public int Channel;
			public readonly Channel<string> Out = System.Threading.Channels.Channel.CreateUnbounded<string>();
		}

		private class Party
		{
			public string Leader;
			public readonly List<string> Members = new List<string>();
			public readonly HashSet<string> Invited = new HashSet<string>();
		}

		private class Game
		{
			public int MapId;
			public string[] Uids;
			public readonly Dictionary<string, InGameSetting.Req> Settings = new Dictionary<string, InGameSetting.Req>();
		}

		private readonly List<Session> m_sockets = new List<Session>();
		private readonly Dictionary<string, Session> m_sessions = new Dictionary<string, Session>();
		private readonly Dictionary<string, int> m_lastChannel = new Dictionary<string, int>();
		private readonly Dictionary<string, Party> m_parties = new Dictionary<string, Party>();
		private readonly Dictionary<string, Game> m_games = new Dictionary<string, Game>();
		private readonly HashSet<string> m_failMatch = new HashSet<string>();
		private int m_nextGame = 1;

		/// <summary>
		/// Users logged in on the websocket (the CCU count).
		/// </summary>
		public int SocketCount { get { lock (m_lock) return m_sessions.Count; } }

		public bool IsOnline(string uid)
		{
			lock (m_lock) return null != uid && m_sessions.ContainsKey(uid);
		}

		/// <summary>
		/// An announcement line to every user online.
		/// </summary>
		public void Announce(string msg)
		{
			lock (m_lock)
				foreach (string uid in m_sessions.Keys)
					_Push(uid, "ChannelMsgRecv", new ChannelMsgRecv { Msg = msg, Type = (int)E_CHAT.Announce });
		}

		/// <summary>
		/// The user's next match search fails: GameCloseNotify (a body the client reads as
		/// DailyReset.Ack) instead of a match.
		/// </summary>
		public void FailMatch(string uid)
		{
			lock (m_lock)
				m_failMatch.Add(uid);
		}

		private async Task _AcceptSocket(HttpListenerContext context)
		{
			WebSocketContext wsContext = await context.AcceptWebSocketAsync(null);
			Session session = new Session { Socket = wsContext.WebSocket };
			lock (m_lock) m_sockets.Add(session);
			Task writer = Task.Run(() => _WriteLoop(session));
			byte[] buffer = new byte[8192];
			List<byte> message = new List<byte>();
			try
			{
				while (WebSocketState.Open == session.Socket.State)
				{
					WebSocketReceiveResult result = await session.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (WebSocketMessageType.Close == result.MessageType)
					{
						await session.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						break;
					}
					message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
					if (!result.EndOfMessage)
						continue;
					string text = Encoding.UTF8.GetString(message.ToArray());
					message.Clear();
					lock (m_lock)
						_Receive(session, text);
				}
			}
			catch (Exception) { }
			finally
			{
				lock (m_lock)
				{
					m_sockets.Remove(session);
					Session current;
					if (null != session.Uid && m_sessions.TryGetValue(session.Uid, out current) && current == session)
						m_sessions.Remove(session.Uid);
				}
				session.Out.Writer.TryComplete();
				await writer;
				session.Socket.Dispose();
			}
		}

		private async Task _WriteLoop(Session session)
		{
			try
			{
				await foreach (string text in session.Out.Reader.ReadAllAsync())
					await session.Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch (Exception) { }
		}

		private void _CloseSockets()
		{
			lock (m_lock)
			{
				foreach (Session session in m_sockets)
				{
					session.Out.Writer.TryComplete();
					session.Socket.Abort();
				}
				m_sockets.Clear();
				m_sessions.Clear();
			}
		}

		private static void _Send(Session session, string action, object body)
		{
			session.Out.Writer.TryWrite(JsonConvert.SerializeObject(new WebSocketPacket { Action = action, Body = JsonConvert.SerializeObject(body) }));
		}

		private void _Push(string uid, string action, object body)
		{
			Session session;
			if (null != uid && m_sessions.TryGetValue(uid, out session))
				_Send(session, action, body);
		}

		private void _Receive(Session session, string text)
		{
			WebSocketPacket packet = JsonConvert.DeserializeObject<WebSocketPacket>(text);
			if (null == packet || string.IsNullOrEmpty(packet.Body))
				return;
			if ("SocketLogin" == packet.Action)
			{
				_SocketLogin(session, JsonConvert.DeserializeObject<SocketLogin.Req>(packet.Body));
				return;
			}
			if (null == session.Uid)
				return;
			switch (packet.Action)
			{
				case "SendMessage":
					{
						SendMessage.Req req = JsonConvert.DeserializeObject<SendMessage.Req>(packet.Body);
						ChannelMsgRecv msg = new ChannelMsgRecv { Uid = session.Uid, Nick = req.Nick ?? session.Nick, Msg = req.Msg, Type = (int)E_CHAT.Normal };
						foreach (Session other in m_sessions.Values.Where(s => s.Channel == session.Channel))
							_Send(other, "ChannelMsgRecv", msg);
					}
					break;
				case "WhisperMessage":
					{
						WhisperMessage.Req req = JsonConvert.DeserializeObject<WhisperMessage.Req>(packet.Body);
						Session target = m_sessions.Values.FirstOrDefault(s => s.Uid == req.TargetUid) ?? m_sessions.Values.FirstOrDefault(s => s.Nick == req.TargetNick);
						if (null != target)
							_Send(target, "ChannelMsgRecv", new ChannelMsgRecv { Uid = session.Uid, Nick = FindAccount(session.Uid).Nick, Msg = req.Msg, Type = (int)E_CHAT.Whisper });
						_Send(session, "WhisperMessage", new WhisperMessage.Ack { TargetUid = req.TargetUid, TargetNick = req.TargetNick, Msg = req.Msg });
					}
					break;
				case "ChannelMove":
					{
						ChannelMove.Req req = JsonConvert.DeserializeObject<ChannelMove.Req>(packet.Body);
						if (req.Idx != session.Channel && CHANNEL_MAX_USER <= m_sessions.Values.Count(s => s.Channel == req.Idx))
						{
							_Send(session, "ChannelMove", new ChannelMove.Ack { Err = "channel_overflow" });
							break;
						}
						session.Channel = m_lastChannel[session.Uid] = req.Idx;
						_Send(session, "ChannelMove", new ChannelMove.Ack());
					}
					break;
				case "HeartBeat":
					_Send(session, "HeartBeat", new HeartBeat.Ack { Date = Date(DateTime.UtcNow) });
					break;
				case "PartyInvite":
					{
						PartyInvite.Req req = JsonConvert.DeserializeObject<PartyInvite.Req>(packet.Body);
						Party party = _PartyOf(session.Uid) ?? _NewParty(session.Uid);
						if (party.Leader != session.Uid || !m_sessions.ContainsKey(req.ReqUid ?? string.Empty) || null != _PartyOf(req.ReqUid))
						{
							_Send(session, "PartyInviteRejectRequest", new PartyInviteRejectRequest.Ack { ReqUid = req.ReqUid });
							break;
						}
						party.Invited.Add(req.ReqUid);
						_Push(req.ReqUid, "PartyInviteRequest", new PartyInviteRequest.Ack { ReqUid = session.Uid, MapId = req.MapId });
					}
					break;
				case "PartyInviteAccept":
					{
						PartyInviteAccept.Req req = JsonConvert.DeserializeObject<PartyInviteAccept.Req>(packet.Body);
						Party party = _PartyOf(req.ReqUid);
						if (null == party || !party.Invited.Remove(session.Uid))
						{
							_Send(session, "PartyKickOutNotify", new PartyKickOutNotify.Ack { ReqUid = session.Uid });
							break;
						}
						foreach (string member in party.Members)
							_Push(member, "PartyInviteAcceptNotify", new PartyInviteAcceptNotify.Ack { ReqUid = session.Uid });
						party.Members.Add(session.Uid);
						_Send(session, "PartyDataNotify", new PartyDataNotify.Ack { Members = party.Members.ToArray() });
					}
					break;
				case "PartyInviteReject":
					{
						PartyInviteReject.Req req = JsonConvert.DeserializeObject<PartyInviteReject.Req>(packet.Body);
						Party party = _PartyOf(req.ReqUid);
						if (null != party && party.Invited.Remove(session.Uid))
							_Push(party.Leader, "PartyInviteRejectRequest", new PartyInviteRejectRequest.Ack { ReqUid = session.Uid });
					}
					break;
				case "PartyKickOut":
					{
						PartyKickOut.Req req = JsonConvert.DeserializeObject<PartyKickOut.Req>(packet.Body);
						Party party = _PartyOf(session.Uid);
						if (null == party || party.Leader != session.Uid || !party.Members.Contains(req.ReqUid) || req.ReqUid == session.Uid)
							break;
						foreach (string member in party.Members)
							_Push(member, "PartyKickOutNotify", new PartyKickOutNotify.Ack { ReqUid = req.ReqUid });
						party.Members.Remove(req.ReqUid);
					}
					break;
				case "PartyOut":
					{
						PartyOut.Req req = JsonConvert.DeserializeObject<PartyOut.Req>(packet.Body);
						Party party = _PartyOf(session.Uid);
						IEnumerable<string> notify = (req.Members ?? new string[0]).Concat(null != party ? party.Members : new List<string>()).Distinct().Where(uid => uid != session.Uid);
						foreach (string uid in notify)
							_Push(uid, "PartyOutNotify", new PartyOutNotify.Ack { ReqUid = session.Uid });
						if (null != party && party.Leader == session.Uid)
							m_parties.Remove(party.Leader);
						else if (null != party)
							party.Members.Remove(session.Uid);
					}
					break;
				case "GameMatch":
					{
						GameMatch.Req req = JsonConvert.DeserializeObject<GameMatch.Req>(packet.Body);
						string[] uids = (req.Uids ?? new string[0]).Concat(new[] { session.Uid }).Distinct().ToArray();
						if (m_failMatch.Remove(session.Uid))
						{
							foreach (string uid in uids)
								_Push(uid, "GameCloseNotify", new DailyReset.Ack());
							break;
						}
						string gameId = string.Format("G{0:D6}-{1}", m_nextGame++, req.MapId);
						m_games[gameId] = new Game { MapId = req.MapId, Uids = uids };
						_Send(session, "GameMatch", new GameMatch.Ack { GameId = gameId });
						foreach (string uid in uids.Where(uid => uid != session.Uid))
							_Push(uid, "GameMatchNotify", new GameMatchNotify.Ack { GameId = gameId });
						// nobody else searches here, so the search is over at once: the match is who asked
						// computer players fill the match: the other team of a team match, or more rivals
						string[] cpu = Enumerable.Range(1, ComputerPlayers).Select(i => "CPU" + i).ToArray();
						bool teamMatch = 2 == (int)GameData.Num(m_data.Find("SACSVMap", "id", req.MapId), "mode");
						foreach (string uid in uids)
							_Push(uid, "TeamNotify", new TeamNotify.Ack { BlueTeam = teamMatch ? uids : uids.Concat(cpu).ToArray(), RedTeam = teamMatch ? cpu : new string[0] });
					}
					break;
				case "InGameSetting":
					{
						InGameSetting.Req req = JsonConvert.DeserializeObject<InGameSetting.Req>(packet.Body);
						Game game;
						if (null != req.GameId && m_games.TryGetValue(req.GameId, out game))
							game.Settings[session.Uid] = req;
					}
					break;
			}
		}

		private void _SocketLogin(Session session, SocketLogin.Req req)
		{
			ServerAccount account = FindAccount(req.Uid);
			if (null == account || null == account.SessionKey || account.SessionKey != req.SessionKey)
			{
				_Send(session, "SocketLogin", new SocketLogin.Ack { Err = "invalid_session" });
				return;
			}
			Session old;
			if (m_sessions.TryGetValue(account.Uid, out old) && old != session)
				old.Out.Writer.TryComplete();
			session.Uid = account.Uid;
			session.Nick = string.IsNullOrEmpty(req.Nick) ? account.Nick : req.Nick;
			int channel;
			if (!m_lastChannel.TryGetValue(account.Uid, out channel))
				for (channel = 1; CHANNEL_MAX_USER <= m_sessions.Values.Count(s => s.Channel == channel); ++channel) { }
			session.Channel = m_lastChannel[account.Uid] = channel;
			m_sessions[account.Uid] = session;
			_Send(session, "SocketLogin", new SocketLogin.Ack { Idx = channel });
		}

		private Party _PartyOf(string uid)
		{
			return m_parties.Values.FirstOrDefault(p => p.Members.Contains(uid));
		}

		private Party _NewParty(string leader)
		{
			Party party = new Party { Leader = leader };
			party.Members.Add(leader);
			m_parties[leader] = party;
			return party;
		}
	}
}

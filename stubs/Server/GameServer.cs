// Stand-in for the game's servers: the client config, the CCU count, the encrypted web API
// (NetBase), Photon's custom auth (/auth?uid=, ResultCode 1 = known user) and match WebRPC
// (/webrpc/<name>), and the websocket (WS), all on 127.0.0.1, with accounts in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		public const string KEY = SAWeb.KEY;
		public const string CONFIG_PATH = "/client/config.json";
		public const string CCU_PATH = "/dev/Dev_CCU";
		public const string WEBRPC_PATH = "/webrpc/";
		public const string AUTH_PATH = "/auth";

		private readonly object m_lock = new object();
		private readonly HttpListener m_listener = new HttpListener();
		private readonly GameData m_data;
		private readonly Random m_random = new Random();
		private readonly Dictionary<string, ServerAccount> m_accounts = new Dictionary<string, ServerAccount>();
		private int m_nextUid = 1;
		private volatile bool m_running;

		public int HttpPort { get; private set; }
		public int SocketPort { get; private set; }
		public string Url { get { return string.Format("http://127.0.0.1:{0}/", HttpPort); } }

		// The client config: the version gate, test hours ("H~H", UTC+9) and maintenance window.
		public string ClientVer = "1.0.0";
		public string CBTTime = string.Empty;
		public string ServerDownBeginTime = string.Empty;
		public string ServerDownEndTime = string.Empty;
		public int MaxCCU = 5000;
		public int OtherUsers;	// players online elsewhere, counted in the CCU
		public int ComputerPlayers;	// places of each match filled by computer players
		// The host the client's websocket is told to reach (AccountData.IpAddr).
		public string SocketHost = "127.0.0.1";

		public object Sync { get { return m_lock; } }

		public GameServer(int httpPort, int socketPort, string resourcesFolder = null)
		{
			HttpPort = httpPort;
			SocketPort = socketPort;
			m_data = new GameData(resourcesFolder ?? GameData.FindResources());
			m_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", httpPort));
			if (socketPort != httpPort)
				m_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", socketPort));
			_RegisterRoutes();
		}

		public static GameServer Start(int httpPort, int socketPort = 3301, string resourcesFolder = null)
		{
			GameServer server = new GameServer(httpPort, socketPort, resourcesFolder);
			server.m_listener.Start();
			server.m_running = true;
			Task.Run(server._AcceptLoop);
			Task.Run(server._DailyLoop);
			return server;
		}

		public void Stop()
		{
			m_running = false;
			_CloseSockets();
			try { m_listener.Stop(); m_listener.Close(); } catch (ObjectDisposedException) { }
		}

		public List<ServerAccount> Accounts
		{
			get { lock (m_lock) return new List<ServerAccount>(m_accounts.Values); }
		}

		public ServerAccount FindAccount(string uid)
		{
			lock (m_lock)
			{
				ServerAccount account;
				return null != uid && m_accounts.TryGetValue(uid, out account) ? account : null;
			}
		}

		public static string Date(DateTime utc)
		{
			return utc.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
		}

		public static DateTime ParseDate(string text)
		{
			return DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
		}

		private async Task _AcceptLoop()
		{
			while (m_running)
			{
				HttpListenerContext context;
				try
				{
					context = await m_listener.GetContextAsync();
				}
				catch (Exception)
				{
					if (!m_running) return;
					continue;
				}
				_ = Task.Run(() => _Handle(context));
			}
		}

		private async Task _Handle(HttpListenerContext context)
		{
			try
			{
				string path = context.Request.Url.AbsolutePath;
				if (context.Request.IsWebSocketRequest)
				{
					if ("/ws" == path && context.Request.LocalEndPoint.Port == SocketPort)
						await _AcceptSocket(context);
					else
						_Reply(context, 404, string.Empty);
					return;
				}

				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					body = await reader.ReadToEndAsync();

				if (CONFIG_PATH == path)
					_Reply(context, 200, _ConfigJson());
				else if (CCU_PATH == path)
					_Reply(context, 200, JsonConvert.SerializeObject(new { CCU = SocketCount + OtherUsers, Date = Date(DateTime.UtcNow) }));
				else if (AUTH_PATH == path)
					_Reply(context, 200, JsonConvert.SerializeObject(new { ResultCode = null != FindAccount(context.Request.QueryString["uid"]) ? 1 : 2 }));
				else if (path.StartsWith(WEBRPC_PATH) && "POST" == context.Request.HttpMethod)
					_Reply(context, 200, _WebRpc(path.Substring(WEBRPC_PATH.Length), body));
				else if ("POST" == context.Request.HttpMethod && m_routes.ContainsKey(path.TrimStart('/')))
					_Reply(context, 200, GCrypt.AES_encrypt(_WebRequest(path.TrimStart('/'), GCrypt.AES_decrypt(body, KEY)), KEY));
				else
					_Reply(context, 404, string.Empty);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("server: " + ex.Message);
				try { _Reply(context, 500, string.Empty); } catch (Exception) { }
			}
		}

		private static void _Reply(HttpListenerContext context, int status, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write(data, 0, data.Length);
			context.Response.Close();
		}

		private string _ConfigJson()
		{
			return JsonConvert.SerializeObject(new
			{
				ClientVer,
				Domain = Url,
				CBTTime,
				ServerDownBeginTime,
				ServerDownEndTime,
				CCU_Domain = Url.TrimEnd('/') + CCU_PATH,
				Reserve = string.Empty,
				CHAT_SAME_CONV_COUNT = 3,
				CHAT_SAME_USER_COUNT = 10,
				CHAT_RESTRIC_TIME = 10f,
				CHAT_FREEZE_TIME = 60f,
				ANNOUNCEMENT_SPEED = 1f,
				MAX_CCU = MaxCCU,
			});
		}

		/// <summary>
		/// The match result a room reports (Photon WebRPC "GameUpdate"): the reward is stored on the
		/// account and pushed to the player's socket as InGameResult. The body is the parameter
		/// object, bare or as Photon's "RpcParams".
		/// </summary>
		private string _WebRpc(string name, string body)
		{
			JObject data = JObject.Parse(string.IsNullOrEmpty(body) ? "{}" : body);
			if (data["RpcParams"] is JObject)
				data = (JObject)data["RpcParams"];
			if ("GameUpdate" != name)
				return JsonConvert.SerializeObject(new { ResultCode = 1, Message = "unknown_rpc" });
			lock (m_lock)
			{
				ServerAccount account = FindAccount((string)data["TargetUid"] ?? (string)data["UserId"]);
				if (null == account)
					return JsonConvert.SerializeObject(new { ResultCode = 2, Message = "no_user" });
				WS.InGameResult.Ack result = _GameResult(account, data);
				_Push(account.Uid, "InGameResult", result);
				return JsonConvert.SerializeObject(new { ResultCode = 0, Message = string.Empty, Data = result });
			}
		}

		private async Task _DailyLoop()
		{
			while (m_running)
			{
				await Task.Delay(30000);
				lock (m_lock)
				{
					foreach (ServerAccount account in m_accounts.Values)
						if (_RefreshDaily(account))
							_Push(account.Uid, "DailyReset", new WS.DailyReset.Ack { Goods = account.Goods });
				}
			}
		}
	}
}

// Stand-in for the game's servers: the console start. Ports: argument 1 or GAME_SERVER_PORT (web,
// default 5080), argument 2 or GAME_SOCKET_PORT (websocket, default 3301). GAME_SOCKET_HOST: the host
// the client is told to open the websocket on (default 127.0.0.1; a GAME_HOSTS name reaches another port).
// The config's gates: GAME_CLIENT_VER, GAME_CBT_TIME ("H~H", UTC+9), GAME_SERVER_DOWN_BEGIN/END; GAME_OTHER_USERS adds to the CCU;
// GAME_COMPUTER_PLAYERS: places of each match computer players fill.
// Operator lines on standard input (kept running at its end): "announce <text>" to every user online;
// "mail <uid> <E_ITEM> <id> <amount>" (e.g. "mail 00000001 Gold 0 500", "mail 00000001 Box 1 1");
// "fail <uid>": that user's next match search fails.
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int httpPort = _Port(args, 0, "GAME_SERVER_PORT", 5080);
			int socketPort = _Port(args, 1, "GAME_SOCKET_PORT", 3301);
			GameServer server = GameServer.Start(httpPort, socketPort);
			server.SocketHost = Environment.GetEnvironmentVariable("GAME_SOCKET_HOST") ?? server.SocketHost;
			server.ClientVer = Environment.GetEnvironmentVariable("GAME_CLIENT_VER") ?? server.ClientVer;
			server.CBTTime = Environment.GetEnvironmentVariable("GAME_CBT_TIME") ?? server.CBTTime;
			server.ServerDownBeginTime = Environment.GetEnvironmentVariable("GAME_SERVER_DOWN_BEGIN") ?? server.ServerDownBeginTime;
			server.ServerDownEndTime = Environment.GetEnvironmentVariable("GAME_SERVER_DOWN_END") ?? server.ServerDownEndTime;
			server.OtherUsers = _Port(new string[0], 0, "GAME_OTHER_USERS", 0);
			server.ComputerPlayers = _Port(new string[0], 0, "GAME_COMPUTER_PLAYERS", 0);
			Console.WriteLine("server: web {0}, websocket ws://127.0.0.1:{1}/ws", server.Url, socketPort);

			new Thread(() => { string line; while (null != (line = Console.ReadLine())) _Operator(server, line); }) { IsBackground = true }.Start();
			ManualResetEventSlim quit = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => quit.Set();
			quit.Wait();
			server.Stop();
			return 0;
		}

		// an operator line: its command word and the rest
		private static void _Operator(GameServer server, string line)
		{
			try
			{
				string[] part = (line.Trim() + " ").Split(' ', 2);
				string[] args = part[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if ("announce" == part[0]) server.Announce(part[1].Trim());
				else if ("mail" == part[0]) server.SendMail(args[0], (int)Enum.Parse<NetBase.E_ITEM>(args[1], true), int.Parse(args[2]), int.Parse(args[3]));
				else if ("fail" == part[0]) server.FailMatch(args[0]);
			}
			catch (Exception ex) { Console.Error.WriteLine("server: " + ex.Message); }
		}

		private static int _Port(string[] args, int index, string env, int defaultPort)
		{
			int port;
			if (index < args.Length && int.TryParse(args[index], out port))
				return port;
			if (int.TryParse(Environment.GetEnvironmentVariable(env), out port))
				return port;
			return defaultPort;
		}
	}
}

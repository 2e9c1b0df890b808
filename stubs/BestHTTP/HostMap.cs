// Stand-in for name resolution of the game's server hosts (used by the BestHTTP and PUN stand-ins).
//
// GAME_HOSTS maps host names (or addresses) to this machine, standing in for DNS:
//   GAME_HOSTS="config.example=127.0.0.1:8080;api.example=127.0.0.1:8080"
//   GAME_HOSTS="*=127.0.0.1:8080"            "*": every host that is not already loopback
// A mapped URL keeps its path and query and takes the mapped address and port (its own port when the
// mapping names none); https and wss become http and ws, as the server stand-in speaks plain HTTP.
// So the client config URL and the CCU URL the code names reach the server stand-in on this machine.
// The variable is read on every request, so a test may set it while the process runs.
using System;
using System.Collections.Generic;

namespace BestHTTP
{
	internal static class HostMap
	{
		static List<KeyValuePair<string, string>> Entries()
		{
			var list = new List<KeyValuePair<string, string>>();
			string env = Environment.GetEnvironmentVariable("GAME_HOSTS");
			if (string.IsNullOrEmpty(env)) return list;
			foreach (string part in env.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq <= 0) continue;
				list.Add(new KeyValuePair<string, string>(part.Substring(0, eq).Trim(), part.Substring(eq + 1).Trim()));
			}
			return list;
		}

		public static Uri Apply(Uri uri)
		{
			foreach (var e in Entries())
			{
				bool match = e.Key == "*" ? !uri.IsLoopback : string.Equals(e.Key, uri.Host, StringComparison.OrdinalIgnoreCase);
				if (!match) continue;
				var b = new UriBuilder(uri);
				string target = e.Value;
				int colon = target.LastIndexOf(':');
				if (colon > 0)
				{
					b.Host = target.Substring(0, colon);
					b.Port = int.Parse(target.Substring(colon + 1));
				}
				else b.Host = target;
				if (b.Scheme == "https") b.Scheme = "http";
				else if (b.Scheme == "wss") b.Scheme = "ws";
				return b.Uri;
			}
			return uri;
		}

		// "http://address:port" of the first mapping, or null
		public static string FirstTarget()
		{
			var list = Entries();
			return list.Count == 0 ? null : "http://" + list[0].Value;
		}
	}
}

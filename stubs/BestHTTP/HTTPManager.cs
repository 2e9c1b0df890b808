// Stand-in for BestHTTP's HTTPManager: the global settings requests are sent with (timeouts, cookies).
using System;
using System.Net;
using System.Net.Http;

namespace BestHTTP
{
	public static class HTTPManager
	{
		public static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
		public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
		public static bool IsCookiesEnabled = true;

		static HttpClient s_client;
		static TimeSpan s_clientConnectTimeout;
		static bool s_clientCookies;
		static readonly object s_lock = new object();

		// one client per settings, made again when the settings change
		internal static HttpClient Client
		{
			get
			{
				lock (s_lock)
				{
					if (s_client == null || s_clientConnectTimeout != ConnectTimeout || s_clientCookies != IsCookiesEnabled)
					{
						s_clientConnectTimeout = ConnectTimeout;
						s_clientCookies = IsCookiesEnabled;
						var handler = new SocketsHttpHandler
						{
							ConnectTimeout = ConnectTimeout,
							UseCookies = IsCookiesEnabled,
							CookieContainer = new CookieContainer(),
							AllowAutoRedirect = true,
						};
						s_client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
					}
					return s_client;
				}
			}
		}
	}
}

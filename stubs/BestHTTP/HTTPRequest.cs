// Stand-in for BestHTTP's HTTPRequest: sent over HttpClient; the callback runs on the frame loop, as BestHTTP's own update delivers it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch }

	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public sealed class HTTPRequest
	{
		readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();

		public Uri Uri { get; set; }
		public HTTPMethods MethodType { get; set; }
		public byte[] RawData { get; set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public HTTPRequestStates State { get; internal set; }
		// the redirects taken so far, up to MaxRedirects; the game also counts its retries on it
		public int RedirectCount { get; set; }
		/// <summary>
		/// This stub never reads MaxRedirects or raises RedirectCount, and the handler follows
		/// redirects up to its own default limit. BestHTTP, unlike this stub, counts each redirect
		/// on the request and stops once MaxRedirects is reached.
		/// </summary>
		public int MaxRedirects { get; set; } = int.MaxValue;

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
			State = HTTPRequestStates.Initial;
		}

		public void AddHeader(string name, string value) { m_headers.Add(new KeyValuePair<string, string>(name, value)); }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			Task.Run(Run);
			return this;
		}

		async Task Run()
		{
			HTTPResponse response = null;
			HTTPRequestStates state;
			Exception error = null;
			using (var cts = new CancellationTokenSource(HTTPManager.RequestTimeout))
			{
				try
				{
					var msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), HostMap.Apply(Uri));
					if (RawData != null) msg.Content = new ByteArrayContent(RawData);
					foreach (var h in m_headers)
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (HttpResponseMessage r = await HTTPManager.Client.SendAsync(msg, cts.Token))
					{
						byte[] data = await r.Content.ReadAsByteArrayAsync(cts.Token);
						var headers = new Dictionary<string, List<string>>();
						foreach (var h in r.Headers.Concat(r.Content.Headers))
						{
							string key = h.Key.ToLowerInvariant();
							if (!headers.TryGetValue(key, out List<string> values)) headers[key] = values = new List<string>();
							values.AddRange(h.Value);
						}
						response = new HTTPResponse((int)r.StatusCode, data, headers);
						state = HTTPRequestStates.Finished;
					}
				}
				catch (OperationCanceledException e) when (cts.IsCancellationRequested)
				{
					error = e;
					state = HTTPRequestStates.TimedOut;
				}
				catch (Exception e)
				{
					error = e;
					state = e is TimeoutException || e.InnerException is TimeoutException || e is TaskCanceledException
						? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
				}
			}
			UnityEngine.Engine.Post(() =>
			{
				State = state;
				if (error != null) UnityEngine.Debug.LogWarning("HTTPRequest " + Uri + ": " + state + " " + error.Message);
				Callback?.Invoke(this, response);
			});
		}
	}
}

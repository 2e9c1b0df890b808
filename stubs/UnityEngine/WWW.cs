// Stand-in for UnityEngine.WWW: an HTTP GET over HttpClient to the host map's address (GAME_HOSTS, BestHTTP/HostMap.cs), a yield instruction until done; EscapeURL/UnEscapeURL.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly Task m_task;
		public string url { get; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { var t = new Texture2D(8, 8); t.LoadImage(bytes); return t; } }
		public override bool keepWaiting { get { return !isDone; } }

		public WWW(string url)
		{
			this.url = url;
			m_task = Task.Run(async () =>
			{
				try { bytes = await s_client.GetByteArrayAsync(BestHTTP.HostMap.Apply(new Uri(url))); }
				catch (Exception e) { error = e.Message; }
			});
		}
		/// <summary>
		/// Empty, unlike Unity's, which aborts the download in progress.
		/// </summary>
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}
}

// Stand-in for BestHTTP's WebSocket: over ClientWebSocket; OnOpen, OnMessage, OnError and OnClosed run on the frame loop; a dropped connection errs with BestHTTP's message.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

	public sealed class WebSocket
	{
		readonly Uri m_uri;
		readonly ClientWebSocket m_socket = new ClientWebSocket();
		readonly CancellationTokenSource m_cts = new CancellationTokenSource();
		readonly SemaphoreSlim m_sendLock = new SemaphoreSlim(1, 1);
		volatile bool m_closing;
		readonly int m_resets = Engine.s_resets;

		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;

		bool IsOpen { get { return m_socket.State == WebSocketState.Open && !m_closing; } }

		public WebSocket(Uri uri, string origin, string protocol)
		{
			m_uri = uri;
			if (!string.IsNullOrEmpty(origin)) m_socket.Options.SetRequestHeader("Origin", origin);
			if (!string.IsNullOrEmpty(protocol)) m_socket.Options.AddSubProtocol(protocol);
		}

		public void Open() { Task.Run(Run); }

		public void Send(string message)
		{
			if (!IsOpen) return;
			byte[] data = Encoding.UTF8.GetBytes(message);
			Task.Run(async () =>
			{
				await m_sendLock.WaitAsync();
				try { await m_socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, m_cts.Token); }
				catch (Exception e) { Fail(e); }
				finally { m_sendLock.Release(); }
			});
		}

		public void Close()
		{
			if (m_closing) return;
			m_closing = true;
			if (m_socket.State != WebSocketState.Open) { m_cts.Cancel(); return; }
			Task.Run(async () =>
			{
				await m_sendLock.WaitAsync();
				try { await m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None); }
				catch (Exception) { m_cts.Cancel(); }
				finally { m_sendLock.Release(); }
			});
		}

		async Task Run()
		{
			try
			{
				using (var connect = CancellationTokenSource.CreateLinkedTokenSource(m_cts.Token))
				{
					connect.CancelAfter(HTTPManager.ConnectTimeout);
					await m_socket.ConnectAsync(HostMap.Apply(m_uri), connect.Token);
				}
				Engine.Post(() => OnOpen?.Invoke(this));
				var buffer = new byte[8192];
				var text = new MemoryStream();
				while (true)
				{
					WebSocketReceiveResult r = await m_socket.ReceiveAsync(new ArraySegment<byte>(buffer), m_cts.Token);
					if (r.MessageType == WebSocketMessageType.Close)
					{
						if (m_socket.State == WebSocketState.CloseReceived)
							await m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						ushort code = (ushort)(r.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
						string reason = r.CloseStatusDescription ?? string.Empty;
						Engine.Post(() => OnClosed?.Invoke(this, code, reason));
						return;
					}
					text.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) continue;
					if (r.MessageType == WebSocketMessageType.Text)
					{
						string message = Encoding.UTF8.GetString(text.ToArray());
						Engine.Post(() => OnMessage?.Invoke(this, message));
					}
					text.SetLength(0);
				}
			}
			catch (Exception e) { Fail(e); }
		}

		void Fail(Exception e)
		{
			if (m_closing || m_resets != Engine.s_resets) return;
			m_closing = true;
			m_cts.Cancel();
			// a dropped connection reads as BestHTTP reports it
			if ((e as WebSocketException)?.WebSocketErrorCode == WebSocketError.ConnectionClosedPrematurely) e = new Exception("TCP Stream closed unexpectedly by the remote server");
			Engine.Post(() => OnError?.Invoke(this, e));
		}
	}
}

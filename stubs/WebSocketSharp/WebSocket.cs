// Stand-in for websocket-sharp's client (namespace WebSocketSharp): the members that the game's PvP
// connections (Services/PvPConnection) call, handing on to System.Net.WebSockets.ClientWebSocket. The
// WebSocketSharp-netstandard package's asynchronous members start their work with a delegate's
// BeginInvoke, which .NET does not support, so its ConnectAsync and SendAsync only throw here.
// As in websocket-sharp, the events come on a worker thread: OnOpen, then OnMessage for each text or
// binary message, OnError for a failure, and OnClose once the connection is gone.
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebSocketSharp
{
	public enum WebSocketState : ushort
	{
		Connecting = 0,
		Open = 1,
		Closing = 2,
		Closed = 3,
	}

	public class MessageEventArgs : EventArgs
	{
		internal MessageEventArgs (byte[] rawData, bool isText) {
			RawData = rawData;
			IsText = isText;
		}

		public byte[] RawData { get; private set; }
		public bool IsText { get; private set; }
		public bool IsBinary { get { return !IsText; } }

		public string Data {
			get { return Encoding.UTF8.GetString(RawData); }
		}
	}

	public class ErrorEventArgs : EventArgs
	{
		internal ErrorEventArgs (string message, Exception exception) {
			Message = message;
			Exception = exception;
		}

		public string Message { get; private set; }
		public Exception Exception { get; private set; }
	}

	public class CloseEventArgs : EventArgs
	{
		internal CloseEventArgs (ushort code, string reason, bool wasClean) {
			Code = code;
			Reason = reason;
			WasClean = wasClean;
		}

		public ushort Code { get; private set; }
		public string Reason { get; private set; }
		public bool WasClean { get; private set; }
	}

	public class WebSocket : IDisposable
	{
		readonly Uri mUrl;
		readonly ClientWebSocket mSocket = new ClientWebSocket();
		readonly SemaphoreSlim mSending = new SemaphoreSlim(1, 1);
		int mClosed;

		public event EventHandler OnOpen;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler<ErrorEventArgs> OnError;
		public event EventHandler<CloseEventArgs> OnClose;

		public WebSocket (string url, params string[] protocols) {
			mUrl = new Uri(url);
			foreach (var protocol in protocols) {
				mSocket.Options.AddSubProtocol(protocol);
			}
		}

		public string Url { get { return mUrl.ToString(); } }

		public WebSocketState ReadyState {
			get {
				switch (mSocket.State) {
				case System.Net.WebSockets.WebSocketState.None:
				case System.Net.WebSockets.WebSocketState.Connecting:
					return WebSocketState.Connecting;
				case System.Net.WebSockets.WebSocketState.Open:
					return WebSocketState.Open;
				case System.Net.WebSockets.WebSocketState.CloseSent:
				case System.Net.WebSockets.WebSocketState.CloseReceived:
					return WebSocketState.Closing;
				default:
					return WebSocketState.Closed;
				}
			}
		}

		public bool IsAlive {
			get { return mSocket.State == System.Net.WebSockets.WebSocketState.Open; }
		}

		public void Connect () {
			Run().Wait();
		}

		public void ConnectAsync () {
			Task.Run(Run);
		}

		async Task Run () {
			try {
				await mSocket.ConnectAsync(mUrl, CancellationToken.None);
			} catch (Exception e) {
				Error("An error has occurred in connecting.", e);
				Closed(1006, e.Message, false);
				return;
			}
			Raise(OnOpen, EventArgs.Empty);
			_ = Task.Run(Receive);
		}

		async Task Receive () {
			var buffer = new byte[8192];
			var message = new System.IO.MemoryStream();
			try {
				while (true) {
					var result = await mSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close) {
						if (mSocket.State == System.Net.WebSockets.WebSocketState.CloseReceived) {
							await mSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						}
						Closed((ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure), result.CloseStatusDescription, true);
						return;
					}
					message.Write(buffer, 0, result.Count);
					if (result.EndOfMessage) {
						var received = new MessageEventArgs(message.ToArray(), result.MessageType == WebSocketMessageType.Text);
						message.SetLength(0);
						try {
							Raise(OnMessage, received);
						} catch (Exception e) {
							Error("An error has occurred during an OnMessage event.", e);
						}
					}
				}
			} catch (Exception e) {
				if (mClosed == 0) {
					Error("An exception has occurred while receiving.", e);
				}
				Closed(1006, e.Message, false);
			}
		}

		public void Send (string data) {
			if (!IsAlive) {
				throw new InvalidOperationException("The current state of the connection is not Open.");
			}
			Send(Encoding.UTF8.GetBytes(data), WebSocketMessageType.Text).Wait();
		}

		public void SendAsync (string data, Action<bool> completed) {
			Sent(() => Send(Encoding.UTF8.GetBytes(data), WebSocketMessageType.Text), completed);
		}

		public void SendAsync (byte[] data, Action<bool> completed) {
			Sent(() => Send(data, WebSocketMessageType.Binary), completed);
		}

		void Sent (Func<Task<bool>> send, Action<bool> completed) {
			if (!IsAlive) {
				throw new InvalidOperationException("The current state of the connection is not Open.");
			}
			var sending = send();
			if (completed != null) {
				sending.ContinueWith(sent => completed(sent.Result));
			}
		}

		async Task<bool> Send (byte[] data, WebSocketMessageType type) {
			await mSending.WaitAsync();
			try {
				await mSocket.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None);
				return true;
			} catch (Exception e) {
				Error("An exception has occurred while sending data.", e);
				return false;
			} finally {
				mSending.Release();
			}
		}

		/// <summary>
		/// This returns once the close frame is sent, so OnClose comes later from the Receive loop;
		/// websocket-sharp's Close instead waits for the server's close frame before it returns.
		/// </summary>
		public void Close () {
			CloseSocket().Wait();
		}

		public void CloseAsync () {
			Task.Run(CloseSocket);
		}

		async Task CloseSocket () {
			try {
				if (mSocket.State == System.Net.WebSockets.WebSocketState.Open) {
					await mSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
				} else if (mSocket.State == System.Net.WebSockets.WebSocketState.Connecting || mSocket.State == System.Net.WebSockets.WebSocketState.None) {
					mSocket.Abort();
					Closed(1006, "closed before it opened", false);
				}
			} catch (Exception e) {
				Closed(1006, e.Message, false);
			}
		}

		void Error (string message, Exception exception) {
			Raise(OnError, new ErrorEventArgs(message, exception));
		}

		void Closed (ushort code, string reason, bool wasClean) {
			if (Interlocked.Exchange(ref mClosed, 1) == 0) {
				Raise(OnClose, new CloseEventArgs(code, reason, wasClean));
			}
		}

		void Raise<T> (EventHandler<T> handler, T args) {
			if (handler != null) {
				handler(this, args);
			}
		}

		void Raise (EventHandler handler, EventArgs args) {
			if (handler != null) {
				handler(this, args);
			}
		}

		void IDisposable.Dispose () {
			CloseAsync();
		}
	}
}

/*
 * Base for encrypted WebSocket connections to the PvP servers. CreateSocket opens the socket and
 * waits until it reports open or an error. A watcher coroutine waits for an error flag, which
 * socket errors, failed sends and server error replies set, and passes the message to the latest
 * error callback. Outgoing JSON is wrapped with the user id and encrypted. Incoming frames are
 * decrypted and dispatched by action, and unknown actions go to ReceivedCMD for subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using pumpkin.events;
using SimpleJSON;
using WebSocketSharp;


namespace BraleZo.ReversiD.Services
{
	public abstract class PvPConnection
	{
		protected WebSocket _webSocket;
		const string RESERVED_PORT = "10080";
		/// <summary>
		/// Flipped on every Error, so successive CreateSocket calls alternate between the given URL
		/// and one using the reserved port.
		/// </summary>
		static bool tryReservedPort;
		IEnumerator errorWatcher;
		Action<string> errorCallBack;
		/// <summary>
		/// Socket and send-completion callbacks may set this off the main thread while the watcher
		/// coroutine polls it each frame.
		/// </summary>
		volatile bool haserror;

		/// <summary>
		/// Both events start with empty handlers, so they can be raised without a null check.
		/// </summary>
		public event EventHandler<DisconnectPlayerEventArgs> DisconnectPlayerHandler = (sender, args) => {};

		public event EventHandler<DisconnectOpponentEventArgs> DisconnectOpponentHandler = (sender, args) => {};

		protected PvPConnection(string name)
		{
			Name = name;
		}

		public string Name { get; protected set; }
		
		public string Server { get; protected set; }
		
		/// <summary>
		/// JsonIgnore keeps runtime status out of Json.NET output, while values such as Name,
		/// Server, UserId, Session and RoomId are still serialized.
		/// </summary>
		[JsonIgnore]
		public PvPConnectionState State { get; protected set; } //< PvP専用の状態管理。

		public ulong UserId { get; protected set; }

		public ulong OpponentId { get; protected set; }

		public string Session { get; protected set; }

		public string RoomId { get; set; }

		// WebSocket
		[JsonIgnore]
		public bool IsAlive
		{
			get { return _webSocket != null && _webSocket.IsAlive; }
		}

		[JsonIgnore]
		public bool IsOpend { get { return State == PvPConnectionState.OPENED; } }

		[JsonIgnore]
		public bool AuthSucceed { get { return State == PvPConnectionState.AUTH_SUCCEED; } }

		[JsonIgnore]
		public bool DisconnectedOpponent { get { return State == PvPConnectionState.DISCONNECTED_OPPONENT; } }

		[JsonIgnore]
		public bool IsError { get { return State == PvPConnectionState.SERVICE_ERROR || State == PvPConnectionState.SOCKET_ERROR; } }

		[JsonIgnore]
		public string ErrorMessage { get; protected set; }

		[JsonIgnore]
		public Action OnDisconnectPlayer { get; set; }

		[JsonIgnore]
		public bool Disconnected { get { return State == PvPConnectionState.DISCONNECTED || State == PvPConnectionState.UNKNOWN; } }

		[JsonIgnore]
		public string DebugMessage { get { return string.Format("{0}::State: {1}, Disconnected: {2}, ErrorMessage:{3}", Name, State, Disconnected, ErrorMessage); } }

		protected IEnumerator CreateSocket(string server, string session, ulong userId, Action<string> error = null)
		{
			StartErrorWatch();

			Server = server;
			Session = session;
			UserId = userId;
			errorCallBack = error;

			// 存在していたら一度閉じる。
			if (IsAlive)
				yield break;

			if (_webSocket != null)
			{
				Disconnect();
			}

			// -- Another Port 80 Low --
			server = tryReservedPort ? server.Replace("80", RESERVED_PORT) : server;

			_webSocket = new WebSocket(server);
			
			_webSocket.OnOpen += (sender, args) => State = PvPConnectionState.OPENED;

			_webSocket.OnMessage += (sender, args) => Receive(args.Data);

			_webSocket.OnError += (sender, args) => Error(PvPConnectionState.SOCKET_ERROR, args.Message);

			_webSocket.OnClose += (sender, args) => State = PvPConnectionState.DISCONNECTED;

			_webSocket.ConnectAsync();

			// Waiting ends on OPENED or on either error state; the watcher started above also
			// reports that error.
			while (!IsOpend)
			{
				if (IsError)
					yield break;
				
				yield return null;
			}
		}

		void StartErrorWatch()
		{
			StopErrorWatch();
			errorWatcher = _ErrorWatch();
			UnityUtils.StartCoroutine(errorWatcher);
		}
		
		void StopErrorWatch()
		{
			UnityUtils.StopCoroutine(errorWatcher);
			errorWatcher = null;
		}

		/// <summary>
		/// Runs once per error. It reports to the stored callback and drops it. A socket error then
		/// tears the connection down and ends watching, and any other error clears the flag and
		/// starts a fresh watcher.
		/// </summary>
		IEnumerator _ErrorWatch()
		{
			while (!haserror)
				yield return null;

			if (errorCallBack != null)
				errorCallBack(ErrorMessage);
			
			errorCallBack = null;

			if (State == PvPConnectionState.SOCKET_ERROR)
			{
				Disconnect();
				yield break;
			}

			AddOutputHistory("Error", ErrorMessage);
			haserror = false;
			StartErrorWatch();
		}

		protected virtual void Disconnect(string message = null)
		{
			if (_webSocket == null) return;
			
			ErrorMessage = string.Empty;
			
			StopErrorWatch();
			
			_webSocket.CloseAsync();
			_webSocket = null;

			State = PvPConnectionState.DISCONNECTED;

			// Every path that closes the socket, including the error watcher, raises the
			// disconnect notifications here after the state becomes DISCONNECTED.
			InvokeDisconnectPlayerCallBack(message);
		}
		
		/// <summary>
		/// バックグラウンドでなければ送信する。
		/// </summary>
		public void Send(JSONClass data, Action success = null, Action<string> error = null)
		{
			// バックグラウンドなら、送信しない。
			if (Battles.BattleMain.IsBackgroundApp)
			{
				if (error != null) error("application is running in background.");
				return;
			}
			
			if (_webSocket == null)
				throw new Exception("WebSocket is null.");

			var wrapper = new JSONClass();
			wrapper["memid"] = UserId.ToString();
			wrapper["data"] = data;
			if (data["action"].Value == "game") {
				AddInputHistory("Snd", data["content"].ToString());
			} else {
				AddInputHistory("Snd", wrapper.ToString());
			}

			var encrypt = AES.EncryptStringToBytes("YOUR_16CHAR_KEY!", wrapper.ToString());
			// This call's error callback replaces any earlier one, so the watcher reports a
			// failure to the most recent sender.
			errorCallBack = error;
			var isSendSucceed = false;
			_webSocket.SendAsync(encrypt, (sent) => { isSendSucceed = sent; haserror = !sent; });
			
			// Success is invoked from a main-thread coroutine once the send completion reports
			// true.
			if (success != null)
				UnityUtils.StartCoroutine(SyncCallSuccessCallback(() => isSendSucceed, success));
		}
		
		IEnumerator SyncCallSuccessCallback(Func<bool> isSendSucceed, Action success)
		{
			while (!isSendSucceed())
				yield return null;
			
			success();
		}


		// The match server answers in the key that the game sends in (Send above).
		const string NOT_PROCESS_RECEIVE_DATA = "YOUR_16CHAR_KEY!";
		
		protected void Receive(string receivedData)
		{
			receivedData = AES.DecryptStringFromBytes(NOT_PROCESS_RECEIVE_DATA, receivedData);

			var json = JSONNode.Parse(receivedData);
			var success = json["success"].AsBool;
			var data = json["data"];

			// A reply with success false becomes a SERVICE_ERROR. So does an unrecognized action
			// that carries a message.
			if (success)
			{
				var action = (string) data["action"];

				// actions
				switch (action)
				{
					case "auth":
						AddOutputHistory("Rcv", data.ToString());
						State = PvPConnectionState.AUTH_SUCCEED;
						break;
					case "disconnect":
						AddOutputHistory("Rcv", data.ToString());
						State = PvPConnectionState.DISCONNECTED_OPPONENT;
						// The state is set before the opponent event is raised, so handlers
						// already see DISCONNECTED_OPPONENT.
						DisconnectOpponentHandler(this, new DisconnectOpponentEventArgs());
						break;
					default:
						if (data["message"] == null)
							ReceivedCMD(action, data);
						else
							Error(PvPConnectionState.SERVICE_ERROR, data["message"]);
						break;
				}
			}
			else
			{
				Error(PvPConnectionState.SERVICE_ERROR, data["message"]);
			}
		}

		protected virtual void ReceivedCMD(string action, JSONNode data)
		{}

		protected virtual void Error(PvPConnectionState state, string message)
		{
			// Toggles the port for the next CreateSocket. A null or empty message is stored as the
			// text "null".
			tryReservedPort = !tryReservedPort;
			if (string.IsNullOrEmpty(message))
				message = "null";
			State = state;
			ErrorMessage = message;
			haserror = true;
		}

		public void InvokeDisconnectPlayerCallBack(string message = null)
		{
			DisconnectPlayerHandler(this, new DisconnectPlayerEventArgs(message));

			if (OnDisconnectPlayer != null)
			{
				OnDisconnectPlayer();
				// OnDisconnectPlayer runs once and is cleared, while DisconnectPlayerHandler fires
				// on every call.
				OnDisconnectPlayer = null;
			}
		}

		public void AddInputHistory(string title, string input)
		{
		}

		public void AddOutputHistory(string title, string output)
		{
		}
	}

	public class DisconnectPlayerEventArgs : EventArgs
	{
		public DisconnectPlayerEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}

	public class DisconnectOpponentEventArgs : EventArgs
	{
	}
}

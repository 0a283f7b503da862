// Stand-in for the game's PvP match server ("play server"), which can't be had: a small websocket server
// on 127.0.0.1 that keeps rooms of two players and relays their game messages, as the game's
// Services/PvPPlayConnection expects. It holds no game logic: it answers auth and ping, makes a room on
// "create", lets the rival in on "enter" (telling the owner "comein"), hands each "game" message to the
// other member, tells the other member of a "leave" and, when a socket closes, of a "disconnect".
// The game reaches it through the play server address that the game server hands out with the opponent
// (a setting of the run, e.g. ws://127.0.0.1:<port>/). It is the live server too, at <address>live (the
// session's live_server), where Services/PvPLiveConnection waits for an invitation: a "create" tells
// the rival it names, on its live connections, that it is "invited" to the room, and "set" (the
// player's matching values) is answered. Messages both ways are the JSON envelope
// {memid, data} out and {success, data} back, encrypted with the game's own Services.AES in the key
// that both sides share, as the protocol needs. It keeps each message it received and prints it to
// the log it is given.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BraleZo.ReversiD.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using SimpleJSON;

namespace Stubs
{
	/// <summary>One message as the stand-in received it: the sender's member id and its data.</summary>
	public class ReceivedMessage
	{
		public string MemId;
		public JSONNode Data;
		public string Text;

		public string Action {
			get { return Data["action"].Value; }
		}

		/// <summary>The game command of a "game" message ("cmd" of its content), else null.</summary>
		public string Command {
			get { return Action == "game" ? Data["content"]["cmd"].Value : null; }
		}

		public override string ToString () {
			return MemId + " " + Text;
		}
	}

	public sealed class MatchServerStandIn : IDisposable
	{
		class Room
		{
			public string Id;
			public string Owner;
			public readonly List<Player> Members = new List<Player>();
		}

		class Player
		{
			public MatchServerStandIn Server;
			public WebSocket Socket;
			public bool Live;
			public string MemId;
			public Room Room;
			readonly SemaphoreSlim mSending = new SemaphoreSlim(1, 1);

			public void Answer (JSONNode data, bool success = true) {
				var reply = new JSONClass();
				reply["success"].AsBool = success;
				reply["data"] = data;
				var bytes = Encoding.UTF8.GetBytes(AES.EncryptStringToBytes(Server.mKey, reply.ToString()));
				mSending.Wait();
				try {
					if (Socket.State == WebSocketState.Open) {
						Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
					}
				} catch (Exception) {
					// the socket went away: Closed tells the room
				} finally {
					mSending.Release();
				}
			}
		}

		readonly string mKey;
		readonly int mPort;
		readonly System.IO.TextWriter mLog;
		readonly object mLock = new object();
		readonly List<ReceivedMessage> mMessages = new List<ReceivedMessage>();
		readonly Dictionary<string, Room> mRooms = new Dictionary<string, Room>();
		readonly List<Player> mPlayers = new List<Player>();
		WebApplication mApp;
		int mRoomCount;

		/// <param name="key">the key the game encrypts its messages in (16, 24 or 32 characters)</param>
		/// <param name="port">0 takes a free port</param>
		/// <param name="log">where each message received is printed, or null</param>
		public MatchServerStandIn (string key, int port = 0, System.IO.TextWriter log = null) {
			mKey = key;
			mPort = port;
			mLog = log;
		}

		/// <summary>The play server address to hand the game, e.g. "ws://127.0.0.1:10080/".</summary>
		public string Url { get; private set; }

		/// <summary>The messages received so far, oldest first.</summary>
		public List<ReceivedMessage> Messages {
			get { lock (mLock) { return new List<ReceivedMessage>(mMessages); } }
		}

		public void Start () {
			var builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, mPort));
			mApp = builder.Build();
			mApp.UseWebSockets();
			mApp.Run(Accept);
			mApp.StartAsync().GetAwaiter().GetResult();
			foreach (var url in mApp.Urls) {
				Url = "ws://127.0.0.1:" + new Uri(url).Port + "/";
			}
		}

		public void Dispose () {
			lock (mLock) {
				foreach (var player in mPlayers) {
					player.Socket.Abort();
				}
			}
			if (mApp != null) {
				mApp.StopAsync().GetAwaiter().GetResult();
				mApp.DisposeAsync().AsTask().GetAwaiter().GetResult();
				mApp = null;
			}
		}

		async Task Accept (HttpContext context) {
			if (!context.WebSockets.IsWebSocketRequest) {
				context.Response.StatusCode = 400;
				return;
			}
			var player = new Player { Server = this, Live = context.Request.Path.StartsWithSegments("/live"), Socket = await context.WebSockets.AcceptWebSocketAsync() };
			lock (mLock) {
				mPlayers.Add(player);
			}
			var buffer = new byte[8192];
			var message = new System.IO.MemoryStream();
			try {
				while (player.Socket.State == WebSocketState.Open) {
					var result = await player.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close) {
						await player.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (result.EndOfMessage) {
						Received(player, Encoding.UTF8.GetString(message.ToArray()));
						message.SetLength(0);
					}
				}
			} catch (Exception) {
				// the connection broke: as a close
			}
			Closed(player);
		}

		void Received (Player player, string text) {
			JSONNode envelope;
			try {
				envelope = JSON.Parse(AES.DecryptStringFromBytes(mKey, text));
			} catch (Exception) {
				Print("(not in the key) " + text);
				player.Answer(Message("errors.play.invalid_data"), false);
				return;
			}
			var data = envelope["data"];
			lock (mLock) {
				var received = new ReceivedMessage { MemId = envelope["memid"].Value, Data = data, Text = data.ToString() };
				mMessages.Add(received);
				Print(received.ToString());
				var action = data["action"].Value;
				if (action != "auth" && player.MemId == null) {
					player.Answer(Message("errors.play.auth_nomemid"), false);
					return;
				}
				switch (action) {
				case "auth":
					if (string.IsNullOrEmpty(data["session"].Value)) {
						player.Answer(Message("errors.play.auth.no.session"), false);
						return;
					}
					player.MemId = envelope["memid"].Value;
					player.Answer(Action("auth"));
					break;
				case "ping":
					player.Answer(Action("pong"));
					break;
				case "create":
					Leave(player);
					var room = new Room { Id = (++mRoomCount).ToString(), Owner = player.MemId };
					room.Members.Add(player);
					player.Room = room;
					mRooms[room.Id] = room;
					var created = Action("create");
					created["roomid"] = room.Id;
					player.Answer(created);
					var invited = Action("invited");
					invited["roomid"] = room.Id;
					invited["server"] = Url;
					invited["owner"] = room.Owner;
					invited["pvp_type"] = data["pvp_type"];
					invited["board_type_id"] = data["board_type_id"];
					foreach (var rival in mPlayers) {
						if (rival.Live && rival.MemId == data["rival"].Value) {
							rival.Answer(invited);
						}
					}
					break;
				case "set":
					player.Answer(Action("set"));
					break;
				case "enter":
					Room entered;
					if (!mRooms.TryGetValue(data["roomid"].Value, out entered)) {
						player.Answer(Message("errors.play.invalid_roomid"), false);
						return;
					}
					if (entered.Members.Count >= 2) {
						player.Answer(Message("errors.play.overcount_room"), false);
						return;
					}
					entered.Members.Add(player);
					player.Room = entered;
					foreach (var member in entered.Members) {
						var told = Action(member == player ? "enter" : "comein");
						told["roomid"] = entered.Id;
						told["owner"] = entered.Owner;
						told["client"] = player.MemId;
						member.Answer(told);
					}
					break;
				case "game":
					if (player.Room == null || player.Room.Id != data["roomid"].Value) {
						player.Answer(Message("errors.play.invalid_roomid"), false);
						return;
					}
					var game = Action("game");
					game["roomid"] = player.Room.Id;
					game["content"] = data["content"];
					var others = Others(player);
					if (others.Count == 0) {
						player.Answer(Message("errors.play.offline.rival"), false);
					}
					foreach (var other in others) {
						other.Answer(game);
					}
					break;
				case "leave":
					Leave(player);
					break;
				default:
					player.Answer(Message("errors.play.unknown_action"), false);
					break;
				}
			}
		}

		void Closed (Player player) {
			lock (mLock) {
				foreach (var other in Others(player)) {
					other.Answer(Action("disconnect"));
				}
				Remove(player);
				mPlayers.Remove(player);
			}
		}

		void Leave (Player player) {
			foreach (var other in Others(player)) {
				var left = Action("leave");
				left["roomid"] = player.Room.Id;
				other.Answer(left);
			}
			Remove(player);
		}

		void Remove (Player player) {
			if (player.Room == null) {
				return;
			}
			player.Room.Members.Remove(player);
			if (player.Room.Members.Count == 0) {
				mRooms.Remove(player.Room.Id);
			}
			player.Room = null;
		}

		List<Player> Others (Player player) {
			var others = new List<Player>();
			if (player.Room != null) {
				foreach (var member in player.Room.Members) {
					if (member != player) {
						others.Add(member);
					}
				}
			}
			return others;
		}

		void Print (string line) {
			if (mLog != null) {
				lock (mLog) {
					mLog.WriteLine(line);
				}
			}
		}

		static JSONClass Action (string action) {
			var data = new JSONClass();
			data["action"] = action;
			return data;
		}

		static JSONClass Message (string message) {
			var data = new JSONClass();
			data["message"] = message;
			return data;
		}

		/// <summary>dotnet run --project stubs/MatchServer -- --key KEY [--port 10080]</summary>
		public static void Main (string[] args) {
			string key = null;
			int port = 10080;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
				case "--key": key = args[i + 1]; break;
				case "--port": port = int.Parse(args[i + 1]); break;
				}
			}
			if (key == null) {
				Console.Error.WriteLine("usage: MatchServer --key <the game's 16, 24 or 32 character key> [--port 10080]");
				Environment.Exit(2);
			}
			using (var server = new MatchServerStandIn(key, port, Console.Out)) {
				server.Start();
				Console.WriteLine("PvP match server stand-in on " + server.Url + "; hand this address out as the opponent's play server, and " + server.Url + "live as the session's live server.");
				var stop = new TaskCompletionSource<bool>();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.TrySetResult(true); };
				using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.TrySetResult(true); })) {
					stop.Task.Wait();
				}
			}
		}
	}
}

/*
 * Runs the in-room PvP connection. Connect opens the socket, authenticates, and only then starts
 * the heartbeat. Create, enter and leave requests go out as room actions, and the server's replies
 * move State between host, guest, opponent-arrived and opponent-left. Game commands are wrapped in
 * a "game" action that carries the room id, with the command name inside "content". Incoming game
 * commands are routed by CommandType to at most one GameCommand listener each, and GET_STATE is
 * answered automatically with the current GameStatus. Coroutines started here are tracked so that
 * Destroy can stop them, and then the heartbeat and the socket are torn down.
 */
using WebSocketSharp;
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Assertions;
using BraleZo.ReversiD.Utils;
using System.Collections.Generic;
using UniLinq;

namespace BraleZo.ReversiD.Services {

    public class PvPPlayConnection : PvPConnection {
        /// <summary>
        /// The room-state flags are derived from State, so they are left out of JSON serialization.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool EnteredRoomAsHost { get { return State == PvPConnectionState.ENTERED_ROOM_AS_HOST; } }
        [Newtonsoft.Json.JsonIgnore]
        public bool EnteredRoomAsGuest { get { return State == PvPConnectionState.ENTERED_ROOM_AS_GEUST; } }
        [Newtonsoft.Json.JsonIgnore]
        public bool ComeinOpponent { get { return State == PvPConnectionState.COMEIN_GUEST; } }
        /// <summary>
        /// Reported to the opponent by ReturnState whenever a GET_STATE command arrives.
        /// </summary>
        public GameStatus GameStatus
        {
            get { return _gamestate; }
        }


        private GameStatus _gamestate = GameStatus.NONE;
        /// <summary>
        /// Every coroutine started by Connect and PingPong; entries stay here until Destroy stops
        /// them all and clears the list.
        /// </summary>
        List<Routine2> tasks = new List<Routine2>();
        /// <summary>
        /// At most one listener per CommandType. ExecCmd removes an entry after it fires, while an
        /// expired entry stays with IsValid false until ListenOneShoot replaces it.
        /// </summary>
        Dictionary<CommandType, GameCommand> listeningCmd = new Dictionary<CommandType, GameCommand>();
        /// <summary>
        /// Either a HeartBeat or an OpponentLiveStatus; null while no liveness check is running.
        /// </summary>
        ILiveStatus liveStatus;

        public PvPPlayConnection(string name = null) :
            base(
                !string.IsNullOrEmpty(name) ? name : "PLAY"
                ) {
            UnSubscribeAll();
        }

        /// <summary>
        /// Newtonsoft uses this to rebuild a connection from saved fields. No socket work happens
        /// here, so Connect is still needed.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public PvPPlayConnection(string name, string server, ulong userId, ulong opponentId, string session, string roomId):
            base(name) {
            Server = server;
            UserId = userId;
            OpponentId = opponentId;
            Session = session;
            RoomId = roomId;
            UnSubscribeAll();
        }

        public void SetGameStatus(GameStatus gamestate) {
            if (this._gamestate == gamestate)
                return;

            this._gamestate = gamestate;
        }

        /// <summary>
        /// Stops every tracked coroutine, destroys all listeners (which stops their expiry
        /// watchers), then disconnects. The Disconnect override also stops the heartbeat.
        /// </summary>
        public void Destroy(string message = null)
        {
            if (tasks != null) {
                tasks.ForEach(task => {
                    task.Stop();
                });
            }

            tasks.Clear();

            UnSubscribeAll();
            this.Disconnect(message);
        }

        /// <summary>
        /// Unlike the live connection, this does not stop an earlier connect sequence; each call
        /// adds a new routine to tasks. The heartbeat starts only after Auth has returned.
        /// </summary>
        public void Connect(string server, string session, ulong userId, Action<String> error = null) {
            var connect = Routine2.Serial(
                CreateSocket(server, session, userId, error),
                Auth(session, error),
                Routine2.Func(()=>{
                    StartHeartBeat();
                })
                );
            tasks.Add(connect);
            UnityUtils.StartCoroutine(connect);
        }

        /// <summary>
        /// Stopping the heartbeat first keeps the liveness checker from running against a socket
        /// that is being closed.
        /// </summary>
        protected override void Disconnect(string message = null)
        {
            UnityEngine.Debug.Log("[PvP] PvPPlayConnection::Disconnect()");
            StopHeartBeat();
            base.Disconnect(message);
        }


        /// <summary>
        /// This loop does not check IsError, so it ends only when AuthSucceed is set or when
        /// Destroy stops the routine.
        /// </summary>
        System.Collections.IEnumerator Auth(string session, Action<String> error = null) {
            var data = new JSONClass();
            data["action"] = "auth";
            data["session"] = session;

            Send(data, null, error);
            while (!AuthSucceed) {
                    yield return null;
            }

            ResetHeartBeat();
        }

		/// <summary>
		/// The server's "create" reply sets RoomId and moves State to ENTERED_ROOM_AS_HOST.
		/// </summary>
		public void CreateRoom( string opponentId, string pvpType, string boardId, Action callback = null, Action<String> error = null) {
			var data = new JSONClass ();
			data ["action"] = "create";
			data ["rival"] = opponentId;
			data ["pvp_type"] = pvpType;
			data ["board_type_id"] = boardId;
			Send (data, callback, error);
            ResetHeartBeat();
        }

        /// <summary>
        /// The "enter" reply is accepted only when its client id matches this UserId, and then
        /// State becomes ENTERED_ROOM_AS_GEUST.
        /// </summary>
        public void EnterRoom( string roomId, Action callback = null, Action<String> error = null) {
			var data = new JSONClass ();
			data ["action"] = "enter";
			data ["roomid"] = roomId;
			Send (data, callback, error);
            ResetHeartBeat();
        }

		/// <summary>
		/// Each guard below logs a warning, passes the message to error and sends nothing.
		/// Exceptions thrown by Send are only logged, so error is not called for them.
		/// </summary>
		public void Leave(Action callback = null, Action<String> error = null)
		{
			UnityEngine.Debug.Log ("[PvP] PvPPlayConnection::Leave()");

			if(string.IsNullOrEmpty(RoomId))
			{
				var message = "you're not in any room";
				UnityEngine.Debug.LogWarning(message);
				if(error != null) {
					error(message);
				}
				return;
			}
			else if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				var message = "you're offline.";
				UnityEngine.Debug.LogWarning(message);
				if(error != null) {
					error(message);
				}
				return;
			}
            else if(_webSocket == null)
            {
                var message = "websocket is null.";
                UnityEngine.Debug.LogWarning(message);
                if(error != null) {
                    error(message);
                }
                return;
            }

			var data = new JSONClass();
			data["action"] = "leave";
			data["roomid"] = RoomId;
			try
			{
                Send(data, 
                    success: () => { 
                        if(callback != null) {
                            callback();
                        } 
                    },
					error: error);
			}
			catch(Exception er)
			{
				Debug.LogError(er);
			}
		}
			

        /// <summary>
        /// Replaces liveStatus with a new HeartBeat without stopping any checker that is already
        /// stored there.
        /// </summary>
        public void StartHeartBeat() {
            
            liveStatus = new HeartBeat(this);
            liveStatus.Start();
        }
        public void ResetHeartBeat() {
            if (liveStatus == null)
                return;

            liveStatus.Reset();
        }
        public void StopHeartBeat() {
            if (liveStatus == null)
                return;

            liveStatus.Stop();
            liveStatus = null;
        }


        public void Game(CommandType cmd, Action success = null, Action<String> error = null) {
            Game(cmd, new JSONClass(), success, error);
        }
        /// <summary>
        /// Adds the "cmd" key to the caller's json object, then wraps it. For example, Game(X)
        /// sends {"action":"game","roomid":RoomId,"content":{"cmd":"X"}}, and the receiver turns
        /// the name back into an enum with Enum.Parse. Each send resets the heartbeat.
        /// </summary>
        public void Game(CommandType cmd, JSONClass json, Action success2 = null, Action<String> error2 = null) {
            json["cmd"] = cmd.ToString();

            var data = new JSONClass();
            data["action"] = "game";
            data["roomid"] = RoomId;
            data["content"] = json;
            
            Send(data, success2, error2);
            ResetHeartBeat();
        }


        public void PingPong(CommandType cmd_send, CommandType cmd_receive, Action<JSONNode> success, Action<String> error, Action timeout, int tryCount = 1, int interval = 1)
        {
            PingPong(cmd_send, cmd_receive, new JSONClass(), success, error, timeout, tryCount, interval);
        }
        /// <summary>
        /// Registers a one-shot listener for cmd_receive that expires after interval*tryCount
        /// seconds, then starts Ping to resend cmd_send. With tryCount 3 and interval 1, sends go
        /// out at about 0, 1 and 2 s, and timeout fires at 3 s if no reply has come. A reply stops
        /// Ping and calls success. A send error removes the listener and forwards the message.
        /// </summary>
        public void PingPong(CommandType cmd_send, CommandType cmd_receive, JSONClass message, Action<JSONNode> success, Action<String> error, Action timeout, int tryCount = 1, int interval = 1)
        {
            var ping = Routine2.FromEnumerator(Ping(cmd_send, message, (errorStr) =>{ 
                UnSubscribe(cmd_receive);
                if(error != null) {
                    error(errorStr);
                }
            }, tryCount, interval));

            ListenOneShoot(
				cmd_receive, 
				(json) => {
                    ping.Stop();
					success(json);
                }, interval * tryCount, timeout);
            
            tasks.Add(ping);
            UnityUtils.StartCoroutine(ping);
        }

        System.Collections.IEnumerator Ping(CommandType cmd_send, JSONClass message, Action<string> error, int tryCount, int interval)
        {
            // Sending also stops early once the connection has entered an error state.
            for(var i = 0; i < tryCount && !IsError; i++)
            {
                // Dividing ticks by 10,000,000 gives whole seconds, so waits snap to second
                // boundaries. If the clock reads 12.7 s, now is 12 and timeout is 13, and the wait
                // ends 0.3 s later.
                var now = DateTime.Now.Ticks / 10000000;
                var timeout = now + interval;

                Game(cmd_send, message, null, error);

                while (DateTime.Now.Ticks / 10000000 < timeout)
                {
                    yield return null;
                }
            }
        }


        /// <summary>
        /// A new listener is refused only while the existing one for cmd is still valid. Expired or
        /// executed entries are overwritten.
        /// </summary>
        public void ListenOneShoot(CommandType cmd, Action<JSONNode> success, int timeoutSec = int.MaxValue, Action timeout = null) {

            if (listeningCmd.ContainsKey(cmd) && listeningCmd[cmd].IsValid)
            {
                UnityEngine.Debug.LogError(string.Format("{0} already registerd", cmd));
                return;
            }

            // timeoutSec * 10000000L is computed in long. With the default int.MaxValue it adds
            // about 2.1e16 ticks, which still fits in a long.
            var generator = new GameCommand(
                                cmd,
                                success,
                                DateTime.Now.Ticks + timeoutSec * 10000000L,
                                timeout,
                                this);                                

            listeningCmd[cmd] = generator;
        }
        public void UnSubscribe(CommandType cmd) {

            if (listeningCmd == null)
                return;
            if (!listeningCmd.ContainsKey(cmd))
                return;
            listeningCmd.Remove(cmd);
        }

        /// <summary>
        /// Values are copied with ToList before each command is destroyed. The constructors call
        /// this so every connection starts with no listeners.
        /// </summary>
        public void UnSubscribeAll() {

            if (listeningCmd != null) {
                listeningCmd.Values.ToList().ForEach(gcmd => {
                    gcmd.Destroy();
                });
            }
            listeningCmd.Clear();
        }

        /// <summary>
        /// PvPサーバへの存命報告メソッドを切り替える。
        /// </summary>
        public void SwitchPvPConnectionMethod()
        {
            // The heartbeat is swapped for OpponentLiveStatus only when the static-data number is
            // a defined ExistanceConfirmingVersion value equal to BySIGNAL; otherwise the current
            // checker keeps running.
            var existanceConfirmingVersion = Models.StaticData.Instance.ExistanceConfirmingVersion;
            if (Enum.IsDefined(typeof(ExistanceConfirmingVersion), existanceConfirmingVersion)
                && existanceConfirmingVersion == (int)ExistanceConfirmingVersion.BySIGNAL)
            {
                StopHeartBeat();
                liveStatus = new OpponentLiveStatus(this);
                liveStatus.Start();
            }
        }


        /// <summary>
        /// Game messages are logged by command name only, a few lines below, instead of with their
        /// full payload.
        /// </summary>
        protected override void ReceivedCMD(string action, JSONNode data) {
            if (action != "game")
                AddOutputHistory("Rcv", data.ToString());

            switch (action) {
                case "create":
                    RoomId = data["roomid"];
                    State = PvPConnectionState.ENTERED_ROOM_AS_HOST;
                    break;
                case "comein":
                    // Only the host, whose UserId matches the owner, treats this as the guest
                    // arriving; other clients ignore it.
                    if (data["owner"].Value != UserId.ToString())
                        return;
                    State = PvPConnectionState.COMEIN_GUEST;
                    break;
                case "enter":
                    // The reply is ignored unless its client id is this user. In that case UserId
                    // is reassigned the same value.
                    if (data["client"].Value != UserId.ToString())
                        return;
                    RoomId = data["roomid"];
                    OpponentId = ulong.Parse(data["owner"].Value);
                    UserId = ulong.Parse(data["client"].Value);
                    State = PvPConnectionState.ENTERED_ROOM_AS_GEUST;
                    break;
                case "leave":
                    State = PvPConnectionState.DISCONNECTED_OPPONENT;
                    break;
                case "exit":
                    break;
                case "pong":
                    // A pong reaches a BEAT_ECHO listener if one is registered, and exceptions are
                    // logged rather than passed to the socket handler.
                    try { ExecCmd(CommandType.BEAT_ECHO); } catch (Exception e) { UnityEngine.Debug.LogError(e); }
                    break;
                case "game":
                    var content = data["content"];
                    var cmd = content["cmd"].Value;
                    AddOutputHistory("Rcv", cmd);
                    try {
                        // IsDefined with a string matches enum names exactly and is
                        // case-sensitive. Unknown names are dropped here, so the Enum.Parse call
                        // below cannot fail on them.
                        if (!Enum.IsDefined(typeof(CommandType), cmd)) {
                            UnityEngine.Debug.LogError(string.Format("unknown command type:{0}" , cmd));
                            return;
                        }
                        var cmdType = (CommandType)Enum.Parse(typeof(CommandType), cmd);

                        // GET_STATE is answered even when no listener is registered.
                        if (cmdType == CommandType.GET_STATE) {
                            ReturnState();
                        } else {
                            
                            if(listeningCmd.Count > 0)
                                ExecCmd(cmdType, content);
                        }
                    } catch (Exception e) {
                        UnityEngine.Debug.LogError(e);
                    }
                    break;
                default:
                    Error(PvPConnectionState.SERVICE_ERROR, "Undefined action received.");
                    break;
            }
        }

        void ReturnState() {
            JSONClass content = new JSONClass();
            content["state"] = _gamestate.ToString();
            Game(CommandType.RETURN_STATE, content, null);
        }

        /// <summary>
        /// With no listener, the command is logged and dropped, except liveness commands, which are
        /// dropped silently. An expired listener is logged and left in place. A valid listener
        /// fires once and is then removed.
        /// </summary>
        void ExecCmd(CommandType cmdType, JSONNode content = null) {
			if (!listeningCmd.ContainsKey (cmdType)) {
                bool isNoLogLive = (cmdType == CommandType.OPPONENT_LIVE_STATUS || cmdType == CommandType.BEAT_ECHO);
                if (!isNoLogLive)
            {
                UnityEngine.Debug.Log(string.Format("[PvP] recieved command <color=cyan>{0}</color>, but no subscription", cmdType));
			}
                return;
            }

            var generator = listeningCmd[cmdType];
			if(!generator.IsValid){
				UnityEngine.Debug.LogError(string.Format("{0} seems to execed already",cmdType));
                return;
            }
            generator.Exec(content);
            listeningCmd.Remove(cmdType);
        }
    }
}

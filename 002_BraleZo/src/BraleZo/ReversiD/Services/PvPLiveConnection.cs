/*
 * Runs the lobby-side PvP connection and the one-shot command listeners that the play connection
 * uses. Connect opens the socket and then authenticates with the player's stamina flag, promotion
 * grade and strength. Set resends those three values later. An "invited" message stores the room,
 * play server, opponent, PvP type and board, and then switches the state so the guest can react.
 * GameCommand holds one success callback for a command type. If a timeout callback is given, a
 * coroutine watches an absolute tick deadline and fires the timeout only if Exec has not already
 * run.
 */
using WebSocketSharp;
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using BraleZo.ReversiD.Utils;
using UniLinq;

namespace BraleZo.ReversiD.Services
{
	public class PvPLiveConnection : PvPConnection
	{
        public string PlayServer { get; private set; }
        public string PvPType { get; private set; }
        public string BoardId { get; private set; }
        /// <summary>
        /// Becomes true only after ReceivedCMD has handled an "invited" message and filled the
        /// invitation fields.
        /// </summary>
        public bool InvitedFromHost { get { return State == PvPConnectionState.INVITED_FROM_HOST; } }

        /// <summary>
        /// Holds the running socket-plus-auth sequence so a later Connect call can stop it before
        /// starting a new one.
        /// </summary>
        private Routine2 connectRoutine;

        public PvPLiveConnection(string name = null) :
            base(
                !string.IsNullOrEmpty(name) ? name : "LIVE"
                )
		{
        }

        public void Connect(string server, string session, ulong userId, bool haveEnoughStamina, int promotionBattleGrade, int strength, Action<String> error = null)
        {
            // Stopping the earlier sequence keeps two sockets or two auth messages from being in
            // flight at the same time.
            if (connectRoutine != null)
            {
                UnityUtils.StopCoroutine(connectRoutine);
                connectRoutine = null;
            }

            // Serial makes Auth start only after CreateSocket has finished, so the auth message is
            // sent on an opened socket.
            connectRoutine = Routine2.Serial(
                                CreateSocket(server, session, userId, error),
                                Auth(session, haveEnoughStamina, promotionBattleGrade, strength, error)
                                );
            UnityUtils.StartCoroutine(connectRoutine);

        }

        /// <summary>
        /// Sends the auth message, then yields one frame at a time until the base connection
        /// reports AuthSucceed. If IsError is set first, the routine ends early and the serial
        /// sequence goes no further.
        /// </summary>
        System.Collections.IEnumerator Auth(string session, bool haveEnoughStamina, int promotionBattleGrade, int strength, Action<String> error = null)
		{
            var data = new JSONClass();
			data["action"] = "auth";
			data["session"] = session;
			data["have_enough_stamina"].AsBool = haveEnoughStamina;
			data["promotion_battle_grade"].AsInt = promotionBattleGrade;
			data["strength"].AsInt = strength;

            Send(data, null, error);
			while(!AuthSucceed){
                if(IsError) yield break;
				yield return null;
			}
        }

        /// <summary>
        /// Fire-and-forget update of the same values sent at auth, without the session and with no
        /// callbacks. The server's "set" reply is ignored in ReceivedCMD.
        /// </summary>
        public void Set(bool haveEnoughStamina, int promotionBattleGrade, int strength)
        {
            var data = new JSONClass();
            data["action"] = "set";
            data["have_enough_stamina"].AsBool = haveEnoughStamina;
            data["promotion_battle_grade"].AsInt = promotionBattleGrade;
            data["strength"].AsInt = strength;
            Send(data, null, null);
        }

		/// <summary>
		/// Disconnects at once and then reports false to the callback; this method never passes
		/// true.
		/// </summary>
		public void Leave(Action<bool> callback = null)
		{
			Disconnect(null);
			if (callback != null) {
				callback(false);
				return;
			}
		}

        /// <summary>
        /// Logs every incoming message to the output history. A "set" reply is ignored, and any
        /// action other than "set" or "invited" puts the connection into SERVICE_ERROR.
        /// </summary>
        protected override void ReceivedCMD(string action, JSONNode data)
        {
            AddOutputHistory("Rcv", data.ToString());
            switch (action)
            {
                case "set":
                    break;
                case "invited":
                    RoomId = data["roomid"];
                    PlayServer = data["server"];
                    // ulong.Parse throws if the owner value is not a valid unsigned decimal
                    // number, and then the state below is never set.
                    OpponentId = ulong.Parse(data["owner"]);
                    PvPType = data["pvp_type"];
                    BoardId = data["board_type_id"];
                    // Set last: the message comes on the socket's thread, and the guest reads these values
                    // as soon as it sees the state.
                    State = PvPConnectionState.INVITED_FROM_HOST;
                    break;
                default:
                    Error(PvPConnectionState.SERVICE_ERROR, "Undefined action received. action is "+action);
                    break;
            }
        }
    }

    public class GameCommand
    {
        public CommandType Command { get; private set; }
        /// <summary>
        /// Absolute DateTime ticks (100 ns units), compared against DateTime.Now.Ticks in
        /// CheckExpired and turned back into a DateTime in ToString.
        /// </summary>
        public long Expire { get; private set; }
        public bool IsValid { get; private set; }
        public bool IsExeced { get; private set; }

        private Action<JSONNode> callback_success;
        private Action callback_timeout;
        private readonly PvPConnection _con;

        Routine2 myTask;

        public GameCommand(CommandType cmd, Action<JSONNode> callback, long expire, Action timeoutCallback, PvPConnection con)
        {
            Command = cmd;
            Expire = expire;
            IsValid = true;
            callback_success = callback;
            callback_timeout = timeoutCallback;
            _con = con;

            // Without a timeout callback no watcher runs, so the command never expires by itself
            // and IsValid stays true until Exec.
            if (callback_timeout != null)
            {
                myTask = Routine2.FromEnumerator(CheckExpired());
                UnityUtils.StartCoroutine(myTask);
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}] expire {1}", Command, new System.DateTime(Expire));
        }

        /// <summary>
        /// IsExeced is set and the timeout is cleared before the success callback runs. This lets a
        /// watcher that is still running end without firing the timeout. Clearing callback_success
        /// afterwards makes any second Exec a no-op.
        /// </summary>
        public void Exec(JSONNode message)
        {
            IsValid = false;
            IsExeced = true;
            callback_timeout = null;

            if (callback_success == null)
                return;

            callback_success(message);

            callback_success = null;
            callback_timeout = null;
        }

        /// <summary>
        /// Stops only the expiry watcher; the callbacks and IsValid are left as they are.
        /// </summary>
        public void Destroy()
        {
            if (myTask != null)
            {
                myTask.Stop();
            }
        }

        System.Collections.IEnumerator CheckExpired()
        {

            // For example, a 3-second timeout gives Expire = now + 30,000,000 ticks, so this loop
            // yields once per frame for about 3 s unless Exec runs first.
            while (System.DateTime.Now.Ticks < Expire && !IsExeced)
            {
                yield return null;
            }
            if (IsExeced)
                yield break;

            // Records the timeout in the owning connection's output history before the command is
            // invalidated.
            _con.AddOutputHistory(string.Empty, string.Format("{0}の受付が時間切れ", Command));
            
            IsValid = false;
            callback_success = null;

            if (callback_timeout == null)
                yield break;
            
            callback_timeout();
            callback_timeout = null;
        }
    }
}

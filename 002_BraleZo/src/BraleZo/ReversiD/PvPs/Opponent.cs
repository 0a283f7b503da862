/*
 * Keeps one shared opponent-handling object for player-versus-player play and builds the turn
 * sequences that run through it. Instance creates an Online object on first use, ChangeState swaps
 * in a new Online or BUSY object, and DisconnectOpponent logs to the connection's history before
 * switching to BUSY. Game_TurnOwner and Game_Opponent first stop any routine still held in
 * _processing. They then chain the subclass's abstract send and accept steps through
 * Routine2.Serial and keep the result so StopProcess or Destroy can halt it.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using SimpleJSON;

namespace BraleZo.ReversiD.PvPs
{
    public abstract class Opponent : IPvPSequence
    {
        /// <summary>
        /// Shared by all instances; null means no state has been chosen yet, and Instance then
        /// falls back to ONLINE.
        /// </summary>
        protected static IPvPSequence _state;
        /// <summary>
        /// Routine this object is running, either a Routine2 or a plain coroutine; null when idle.
        /// </summary>
        protected IEnumerator _processing;
        protected Action _disconnectOpponentCallback;

        public static IPvPSequence Instance
        {
            get
            {
                // Destroy clears _state, so the first read after it starts again from a fresh
                // ONLINE object.
                if (_state == null)
                {
                    ChangeState(PvPOpponentState.ONLINE);
                }
                return _state;
            }
        }

        public static void ChangeState(PvPOpponentState s)
        {
            // Each call replaces the shared reference with a newly built object rather than
            // reusing the previous one.
            switch (s)
            {
                case PvPOpponentState.ONLINE:
                Debug.Log("[PvP] --------相手をオンラインとして扱う---------");
                _state = new Online();
                break;
                case PvPOpponentState.BUSY:
                Debug.Log("[PvP] --------相手を切断状態として扱う---------");
                _state = new BUSY();
                break;
            }
        }

        public static void DisconnectOpponent(PvPPlayConnection playServer)
        {
            playServer.AddOutputHistory(string.Empty, "相手が切断したのでAIに切り替える");
            ChangeState(PvPOpponentState.BUSY);
        }

        public virtual void Destroy()
        {
            // Clearing the shared reference means Instance rebuilds ONLINE on next access,
            // whichever object called Destroy.
            _state = null;
            StopProcess();
        }

        protected void StopProcess()
        {
            if (_processing == null)
            {
                return;
            }
            // Routine2 sequences are stopped through their own Stop; anything else is handed to
            // UnityUtils as a coroutine.
            var r2 = _processing as Routine2;
            if (r2 != null)
            {
                r2.Stop();
            }
            else
            {
                UnityUtils.StopCoroutine(_processing);
            }
            _processing = null;
        }

        public IEnumerator Game_TurnOwner(PvPPlayConnection playServer, IPlaceCommand cmd, Action sccess, Func<IPlaceCommand> timeout)
        {
            // Halting the previous sequence first keeps only one routine per object in
            // _processing.
            StopProcess();
            // Steps run in order: announce start of input, count down on cmd, then send the placed
            // piece or report the timeout. Each step is built inside a lambda that only Routine2
            // calls, so cmd.HasCommand is read when the third step starts, after the countdown.
            _processing = Routine2.Serial(
                Routine2.Lazy(() => LetMeStartInput(playServer, sccess)),
                Routine2.Lazy(() =>
                {
                    var countDown = new PvPCountDown();
                    return countDown.CountDown(cmd);
                }),
                Routine2.Lazy(() => cmd.HasCommand ? LetMePutPiece(playServer, cmd) : TellTimeout(playServer, timeout))
            );
            return _processing;
        }

        public IEnumerator Game_Opponent(PvPPlayConnection playServer, IPlaceCommand cmd)
        {
            StopProcess();
            // Shows the waiting indicator, then waits for the opponent's start of input and then
            // for its placement.
            _processing = Routine2.Serial(
                Routine2.Func(() => { PlayerUI.Instance.ShowWaitingOpponent(); }),
                Routine2.Lazy(() => AcceptStartInput(playServer)),
                Routine2.Lazy(() => AcceptPutPiece(playServer, cmd))
            );
            return _processing;
        }

        public abstract IEnumerator SendInitiativeMessage(PvPPlayConnection playServer, JSONClass message, Action callback);

        public abstract IEnumerator AcceptInitiativeMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent);

        public abstract IEnumerator SendPreparedBattle(PvPPlayConnection playServer, Action callback);

        public abstract IEnumerator AcceptPreparedBattle(PvPPlayConnection playServer, Action callback);

        /// <summary>
        /// Subclass hooks used by the two sequences above; sccess defaults to null when no success
        /// action is given.
        /// </summary>
        protected abstract IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null);

        protected abstract IEnumerator AcceptStartInput(PvPPlayConnection playServer);

        protected abstract IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd);

        protected abstract IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd);

        protected abstract IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout);

        public enum PvPOpponentState
        {
            ONLINE,
            BUSY
        }
        
    }
}

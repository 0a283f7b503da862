/*
 * Lazily created singleton that relays touch messages to a list of IColleague objects. Listen
 * stamps the stored GameMaster on the message and hands it to each registered colleague in the
 * order they were added, so Initialize should come before Listen for messages to carry a
 * GameMaster. Destroy broadcasts Disabled, empties the list and drops the singleton, so the next
 * Instance access builds a fresh, uninitialized mediator.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Event
{
    /// <summary>
    /// Battle end touch event mediator.
    /// </summary>
    public class BattleEndTouchEventMediator
    {
        private static BattleEndTouchEventMediator _instance;                               //Battle end touch event mediator instance

        private List<IColleague> _colleagueList;                                            //colleague list
        private GameMaster _gameMaster;                                                     //game master

        /// <summary>
        /// Only records that Initialize has run; Destroy clears it again.
        /// </summary>
        private bool _initialize;                                                           //initialized flag

        private BattleEndTouchEventMediator()
        {
            Reset();
        }

        #region public properties

        /// <summary>
        /// instance.
        /// </summary>
        public static BattleEndTouchEventMediator Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new BattleEndTouchEventMediator();
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// initialize.
        /// </summary>
        /// <param name="gameMaster">gameMaster.</param>
        public void Initialize(GameMaster gameMaster)
        {
            // The GameMaster is replaced on every call, even a repeated one; the flag check below
            // only skips setting the flag itself.
            _gameMaster = gameMaster;

            if (_initialize)
                return;
            _initialize = true;
        }

        /// <summary>
        /// add colleague.
        /// </summary>
        /// <param name="colleague">Colleague.</param>
        public void AddColleague(IColleague colleague)
        {
            // Uses reference equality: adding the same colleague twice logs a warning and leaves
            // the list unchanged, so each colleague receives each message once.
            if (_colleagueList.Any(co => co == colleague))
            {
                Debug.LogWarning("exist");
                return;
            }
            _colleagueList.Add(colleague);
        }

        /// <summary>
        /// remove colleague.
        /// </summary>
        /// <param name="colleague">Colleague.</param>
        public void RemoveColleague(IColleague colleague)
        {
            if (_colleagueList.Any(co => co == colleague))
                _colleagueList.Remove(colleague);
            else
                Debug.LogError("not found.");
        }

        /// <summary>
        /// listen.
        /// </summary>
        /// <param name="message">message.</param>
        public void Listen(ITouchMessage message)
        {
            SendMessage(message);
        }

        /// <summary>
        /// destroy.
        /// </summary>
        public void Destroy()
        {
            // Broadcast before Reset, since Reset empties the list and SendMessage does nothing
            // when it is empty.
            var msg = new TouchMessage(BattleUIEvent.Disabled);
            SendMessage(msg);
            Reset();

            _initialize = false;
            _instance = null;
        }

        /// <summary>
        /// send message.
        /// </summary>
        /// <param name="message">message.</param>
        private void SendMessage(ITouchMessage message)
        {
            // With no colleagues the message is dropped and its GameMaster is left unset.
            if (_colleagueList.Count == 0)
                return;
            message.GameMaster = _gameMaster;

            _colleagueList.ForEach(co => co.Receive(message));
        }

        /// <summary>
        /// reset.
        /// </summary>
        private void Reset()
        {
            // Later resets keep the same list object; only the constructor's call creates it.
            if (_colleagueList != null)
                _colleagueList.Clear();
            else
                _colleagueList = new List<IColleague>();
        }
    }
}

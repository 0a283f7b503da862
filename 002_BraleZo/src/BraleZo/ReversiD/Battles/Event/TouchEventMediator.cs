/*
 * Lazily created singleton that relays battle touch messages to registered IColleague objects,
 * stamping each with the stored GameMaster. The first Initialize creates a FullScreenEvent, which
 * registers itself and later sends its own touch messages back through Listen. Destroy broadcasts
 * Destroy so colleagues can unregister, then empties the list and drops the singleton.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Event
{
    /// <summary>
    /// Touch event mediator.
    /// </summary>
    public class TouchEventMediator
    {
        private static TouchEventMediator _instance;                                //instance

        private List<IColleague> _colleagueList;                                    //colleague list
        private GameMaster _gameMaster;	                                            //game master
        private bool _initialize;                                                   //initialized flag

        private TouchEventMediator()
        {
            Reset();
        }

        #region public properties

        /// <summary>
        /// instance.
        /// </summary>
        public static TouchEventMediator Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TouchEventMediator();
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// initialize.
        /// </summary>
        /// <param name="gameMaster">game master.</param>
        public void Initialize(GameMaster gameMaster)
        {
            _gameMaster = gameMaster;

            if (_initialize)
                return;
            _initialize = true;

            // The FullScreenEvent constructor already calls AddColleague on this instance, so this
            // second add finds it in the list and returns without change.
            AddColleague(new FullScreenEvent());
        }

        /// <summary>
        /// add colleague.
        /// </summary>
        /// <param name="colleague">colleague.</param>
        public void AddColleague(IColleague colleague)
        {
            // Duplicates are ignored without any log line.
            if (_colleagueList.Any(co => co == colleague))
            {
                return;
            }
            _colleagueList.Add(colleague);
        }

        /// <summary>
        /// remove colleague.
        /// </summary>
        /// <param name="colleague">colleague.</param>
        public void RemoveColleague(IColleague colleague)
        {
            // Removing a colleague that is not registered only writes a log line.
            if (_colleagueList.Any(co => co == colleague))
                _colleagueList.Remove(colleague);
            else
                Debug.Log("not found.");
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
            // Sent while _instance is still set and the list still full: FullScreenEvent answers
            // Destroy by calling Instance.RemoveColleague, which would otherwise create a new
            // mediator.
            var msg = new TouchMessage(BattleUIEvent.Destroy);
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
            if (_colleagueList.Count == 0)
                return;
            message.GameMaster = _gameMaster;

            // Walks from last to first so a colleague removing itself inside Receive, as
            // FullScreenEvent does on Destroy, does not shift entries still to visit. Example: [A,
            // F, B]: i=2 reaches B, i=1 F removes itself leaving [A, B], i=0 reaches A.
            for (int i = (_colleagueList.Count - 1); i >= 0; i--)
            {
                _colleagueList[i].Receive(message);
            }
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        private void Reset()
        {
            if (_colleagueList != null)
                _colleagueList.Clear();
            else
                _colleagueList = new List<IColleague>();
        }
    }
}

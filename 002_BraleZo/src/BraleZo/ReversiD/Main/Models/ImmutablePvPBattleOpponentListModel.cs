/*
 * List of PvP opponents plus the play server and ticket shared by the match, readable by index or
 * enumeration. Built from JSON, the top-level play_server and ticket are handed to every parsed
 * opponent. Built from an existing opponent list, the server comes from its first element.
 * ChangeIsFriends applies one friend flag to every opponent.
 */
using System.Collections.Generic;
using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPBattleOpponentListModel : AppModel, System.Collections.IEnumerable
    {
        protected List<ImmutablePvPBattleOpponentModel> mOpponents;

        public ImmutablePvPBattleOpponentListModel()
        {
            this.mOpponents = new List<ImmutablePvPBattleOpponentModel>();
        }

        /// <summary>
        /// mOpponents is created inside Parse, not here.
        /// </summary>
        public ImmutablePvPBattleOpponentListModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// The given list is stored by reference, not copied. Ticket stays null, and PlayServer
        /// also stays null when the list is empty.
        /// </summary>
        public ImmutablePvPBattleOpponentListModel(List<ImmutablePvPBattleOpponentModel> list)
        {
            this.mOpponents = list;

            if (this.mOpponents.Count > 0)
            {
                this.PlayServer = list[0].PlayServer;
            }
        }

        public int Count
        {
            get { return this.mOpponents.Count; }
        }

        public string PlayServer { get; private set; }

        public string Ticket { get; private set; }

        public ImmutablePvPBattleOpponentModel this[int index]
        {
            get { return this.mOpponents[index]; }
        }

        public void ChangeIsFriends(bool isFriend)
        {
            if (this.mOpponents == null)
            {
                return;
            }

            foreach (var opponent in this.mOpponents)
            {
                opponent.ChangeIsFriend(isFriend);
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutablePvPBattleOpponentModel>(this.mOpponents);
        }

        public override string ToString()
        {
            return string.Format("[ImmutablePvPBattleOpponentListModel: Count={0}, PlayServer={1}, Ticket={2}]", Count,
                                 PlayServer, Ticket);
        }

        /// <summary>
        /// The top-level server and ticket are read first so each opponent can receive them. A
        /// missing or invalid opponent key leaves an empty list rather than a null one.
        /// </summary>
        protected  void Parse(JSONNode node)
        {
            PlayServer = ParseJSONValue(node, "play_server", null as string);
            Ticket = ParseJSONValue(node, "ticket", null as string);

            mOpponents = new List<ImmutablePvPBattleOpponentModel>();
            if (ValidateJSONValue(node, "opponent"))
            {
                var list = node["opponent"].AsArray;
                foreach (JSONNode node_opponent in list)
                {
                    // Because PlayServer and Ticket are passed in, the opponent keeps these
                    // values. Its Parse fills play_server and ticket from its own node only when
                    // they are still null.
                    var opponent = new ImmutablePvPBattleOpponentModel(PlayServer, Ticket, node_opponent);
                    this.mOpponents.Add(opponent);
                }
            }
        }
    }
}

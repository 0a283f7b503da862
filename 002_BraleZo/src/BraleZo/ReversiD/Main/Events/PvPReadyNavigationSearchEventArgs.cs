/*
 * Carries a finished opponent search to PvPReadyViewController: the PvP type, the opponents found,
 * and an API error that is checked first; when it is non-null, the list is not used.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using System;

namespace BraleZo.ReversiD.Main.Events
{
    /// <summary>
    /// PvPReady navigation マッチング リクエスト イベント arguments
    /// </summary>
    public class PvPReadyNavigationSearchEventArgs : EventArgs
    {
        public PvPReadyNavigationSearchEventArgs(PvPReadyType type, ImmutablePvPBattleOpponentListModel list, APIError error)
        {
            Type = type;
            OpponentList = list;
            APIError = error;
        }

        public PvPReadyType Type
        {
            get;
            set;
        }

        public ImmutablePvPBattleOpponentListModel OpponentList
        {
            get;
            set;
        }

        public APIError APIError
        {
            get;
            set;
        }
    }
}

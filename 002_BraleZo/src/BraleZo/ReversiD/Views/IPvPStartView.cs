/*
 * Contract for the PvP intro screen: build it from both sides' data, play it with optional
 * callbacks, then destroy it.
 */
using System.Collections;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public interface IPvPStartView
    {
        /// <summary>
        /// Only the tribes, names, textures and boss ids are required. The PvP type defaults to
        /// UNKNOWN, the class-match ids to null, and the streak and ranking numbers to 0, so
        /// callers can leave out match details they do not have.
        /// </summary>
        IEnumerator Build(Tribe playerTribe, Tribe opponentTribe, string playerName, string opponentName, Texture2D tex_player, Texture2D tex_opposite, string bossId_player, string bossId_opponent, PvPType pvpType = PvPType.UNKNOWN, string playerClassMatchId = null, string bossClassMatchId = null, int playerContinuousWinCount = 0, int playerRanking = 0, int opponentContinuousWinCount = 0, int opponentRanking = 0);

        IEnumerator Show(System.Action callback = null, System.Action flashAction = null);

        void Destroy();
    }
}

/*
 * Implements IPvPStartView while doing no work, so callers can drive it like any other start view.
 * Build ignores all of its arguments, and both Build and Show yield a single null. A caller
 * running them as coroutines therefore resumes after one frame. Show never invokes its callback,
 * and Destroy releases nothing.
 */
using System.Collections;
using BraleZo.ReversiD.Common;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Battles.Views
{
    /// <summary>
    /// この中で何もしないクラス
    /// </summary>
    public class EmptyPvPStartView : DisplayObjectContainer, IPvPStartView
    {
        public EmptyPvPStartView()
        {

        }

        public IEnumerator Build(Tribe playerTribe, Tribe opponentTribe, string playerName,
                                        string opponentName, bool isPlayerOfficial, bool isOpponentOfficial,
                                        Texture2D tex_player, Texture2D tex_opposite, string bossId_player, string bossId_opponent,
                                        PvPType pvpType = PvPType.UNKNOWN, string playerClassMatchId = null, string bossClassMatchId = null,
                                        int playerContinuousWinCount = 0, int playerRanking = 0, int opponentContinuousWinCount = 0, int opponentRanking = 0,
                                        string playerClassRankId = null, string oppositeClassRankId = null,
                                        BWMatchTeam bwOwnerTeam = BWMatchTeam.UNKNOWN, BWMatchTeam bwOpponentTeam = BWMatchTeam.UNKNOWN
            )
        {
            yield return null;
        }

        public IEnumerator Show(System.Action callback = null)
        {
            yield return null;
        }

        public void Destroy()
        {

        }
    }
}

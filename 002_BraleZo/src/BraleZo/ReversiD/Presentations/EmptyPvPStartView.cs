using System;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Presentations
{
    public class EmptyPvPStartView : DisplayObjectContainer, IPvPStartView
	{
        public IEnumerator Build(Tribe playerTribe, Tribe opponentTribe, string playerName, string opponentName, Texture2D tex_player, Texture2D tex_opposite, string bossId_player, string bossId_opponent, PvPType pvpType = PvPType.UNKNOWN, string playerClassMatchId = null, string bossClassMatchId = null, int playerContinuousWinCount = 0, int playerRanking = 0, int opponentContinuousWinCount = 0, int opponentRanking = 0)
        {
            // Run as a Unity coroutine, this only waits one frame before the routine ends.
            yield return null;
            yield break;
        }

        public IEnumerator Show(System.Action callback = null, System.Action flashAction = null)
        {
            yield return null;
            yield break;
        }

        public void Destroy()
        { }
    }
}

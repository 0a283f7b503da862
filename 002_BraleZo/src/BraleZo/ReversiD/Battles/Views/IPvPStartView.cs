/*
 * Contract for the PvP start screen. Build is a coroutine that takes both sides' tribes, names,
 * official flags, textures and boss IDs. It also takes an optional PvP type plus class match, win
 * streak, ranking, class rank and team data.
 */
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Views {
	public interface IPvPStartView {
		/// <summary>
		/// The optional arguments default to UNKNOWN, null or 0, so a caller can pass only the
		/// leading ten.
		/// </summary>
		IEnumerator Build(
			Tribe playerTribe,
			Tribe opponentTribe,
			string playerName,
			string opponentName, 
			bool isPlayerOfficial,
			bool isOpponentOfficial,
			Texture2D tex_player, 
			Texture2D tex_opposite, 
			string bossId_player, 
			string bossId_opponent, 
			PvPType pvpType = PvPType.UNKNOWN,
			string playerClassMatchId = null,
		    string bossClassMatchId = null, 
			int playerContinuousWinCount = 0,
		    int playerRanking = 0, 
			int opponentContinuousWinCount = 0,
		    int opponentRanking = 0,
		    string playerClassRankId = null,
			string oppositeClassRankId = null,
			BWMatchTeam bwOwnerTeam = BWMatchTeam.UNKNOWN,
		    BWMatchTeam bwOpponentTeam = BWMatchTeam.UNKNOWN);

		/// <summary>
		/// The callback defaults to null, so callers may leave it out.
		/// </summary>
		IEnumerator Show(Action callback = null);

		void Destroy();
	}
}

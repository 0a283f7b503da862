/*
 * Snapshots the per-player battle status for one turn, laid out by PvP role as Host and Guest. The
 * constructor hands each side its deck, a flag telling whether that deck is the local player's,
 * and the shared deck record for index lookup. SetCardSkillLocationInfo forwards to one side only.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Battles.Models {
	public class BattleStatusRecord {
		[JsonProperty("h")]
		public BattlePlayerStatusRecord Host;
		[JsonProperty("g")]
		public BattlePlayerStatusRecord Guest;

		public BattleStatusRecord( GameMaster gameMaster, BattleDeckRecord deckRecord ) {
			MutableDeckModel playersDeck = gameMaster.PlayersDeck;
			MutableDeckModel opponentsDeck = gameMaster.OpponentsDeck;
			if ( PvP.Instance.IsHost ) {
				this.Host = new BattlePlayerStatusRecord( gameMaster, playersDeck, true, deckRecord );
				this.Guest = new BattlePlayerStatusRecord( gameMaster, opponentsDeck, false, deckRecord );
			} else {
				this.Host = new BattlePlayerStatusRecord( gameMaster, opponentsDeck, false, deckRecord );
				this.Guest = new BattlePlayerStatusRecord( gameMaster, playersDeck, true, deckRecord );
			}
		}

		/// <summary>
		/// isHostTurn, not isPlayerTurn, picks the side; isPlayerTurn is passed on unchanged.
		/// </summary>
		public void SetCardSkillLocationInfo( GameMaster gameMaster, ICard card, bool isPlayerTurn, bool isHostTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord ) {
			if ( isHostTurn ) {
				this.Host.SetCardSkillLocationInfo( gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord );
			} else {
				this.Guest.SetCardSkillLocationInfo( gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord );
			}
		}
	}
}

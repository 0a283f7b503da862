/*
 * Pairs the two sides' status snapshots under host and guest keys, and sends skill-location
 * updates to the side whose turn it is.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.PvPs;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleStatusRecord
	{
		[JsonProperty("h")]
		public BattlePlayerStatusRecord Host;
		[JsonProperty("g")]
		public BattlePlayerStatusRecord Guest;

		public BattleStatusRecord(GameMaster gameMaster, BattleDeckRecord deckRecord)
		{
			MutableDeckModel player = gameMaster.PlayersDeck;
			MutableDeckModel opponent = gameMaster.OpponentsDeck;
			// The local deck always gets isPlayer set to true, so its index lookups use the player
			// maps even when it is stored as Guest.
			if (PvP.Instance.IsHost)
			{
				this.Host = new BattlePlayerStatusRecord(gameMaster, player, true, deckRecord);
				this.Guest = new BattlePlayerStatusRecord(gameMaster, opponent, false, deckRecord);
			}
			else
			{
				this.Host = new BattlePlayerStatusRecord(gameMaster, opponent, false, deckRecord);
				this.Guest = new BattlePlayerStatusRecord(gameMaster, player, true, deckRecord);
			}
		}

		public void SetCardSkillLocationInfo(GameMaster gameMaster, ICard card, bool isPlayerTurn, bool isHostTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
		{
			// isHostTurn picks the side, and isPlayerTurn is passed on to resolve combo card
			// indices.
			if (isHostTurn)
			{
				this.Host.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);
			}
			else
			{
				this.Guest.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);
			}
		}
	}
}

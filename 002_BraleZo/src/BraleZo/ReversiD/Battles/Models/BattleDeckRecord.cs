/*
 * Builds a JSON snapshot of both battle decks, laid out as Host and Guest by PvP role rather than
 * by local player and opponent. It also keeps private tables that turn card UqIds into short index
 * strings. The constructor numbers each side's cards in deck order and each distinct summonable
 * character. AddSummonCardIndex later gives each summoned card an index of the form summon-index,
 * dash, per-character count. Every lookup first passes the UqId through ValidateUqId, and the
 * locked and confused helpers return sorted index lists for turn records.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models {
	public class BattleDeckRecord {
		/// <summary>
		/// Keyed by UqId and valued by deck position as a string; summoned cards are added later
		/// with dashed values, so a dash marks a summon.
		/// </summary>
		private Dictionary<string, string> playerCardIndexMap;
		private Dictionary<string, string> enemyCardIndexMap;
		/// <summary>
		/// Keyed by CharaId, one entry per distinct summonable character, valued by its position in
		/// the summon array.
		/// </summary>
		private Dictionary<string, string> playerSummonCardIndexMap;
		private Dictionary<string, string> enemySummonCardIndexMap;
		/// <summary>
		/// Counts summons registered so far per character, starting at 0; this count becomes the
		/// suffix after the dash.
		/// </summary>
		private Dictionary<string, int> playerSummonCardCountMap;
		private Dictionary<string, int> enemySummonCardCountMap;

		[JsonProperty("h")]
		public BattleCardRecord[] Host;
		[JsonProperty("hs")]
		public BattleCardRecord[] HostSummon;
		[JsonProperty("g")]
		public BattleCardRecord[] Guest;
		[JsonProperty("gs")]
		public BattleCardRecord[] GuestSummon;

		public BattleDeckRecord( GameMaster gameMaster ) {
			BattleCardRecord[] playerCards   = gameMaster.PlayersDeck.AllCards.Select( card => new BattleCardRecord( card ) ).ToArray();
			BattleCardRecord[] opponentCards = gameMaster.OpponentsDeck.AllCards.Select( card => new BattleCardRecord( card ) ).ToArray();
			// Summon arrays hold one record per summonable character, not per deck card.
			BattleCardRecord[] playerSummonCards = this.CollectSummonCardRecords( gameMaster.PlayersDeck.AllCards );
			BattleCardRecord[] opponentsSummonCards = this.CollectSummonCardRecords( gameMaster.OpponentsDeck.AllCards );
			// The layout follows the PvP role, so on a guest client the local deck is stored as
			// Guest.
			if ( PvP.Instance.IsHost ) {
				this.Host = playerCards;
				this.HostSummon = playerSummonCards;
				this.Guest = opponentCards;
				this.GuestSummon = opponentsSummonCards;
			} else {
				this.Host = opponentCards;
				this.HostSummon = opponentsSummonCards;
				this.Guest = playerCards;
				this.GuestSummon = playerSummonCards;
			}

			// The value selector captures and advances this counter once per card, so indices
			// follow array order: three cards get "0", "1", "2". ToDictionary throws on a repeated
			// key, so UqIds must be unique within a deck.
			var index = 0;
			this.playerCardIndexMap = playerCards.ToDictionary( ( card ) => card.UqId , card => ( index ++ ).ToString() ); 
			index = 0;
			this.enemyCardIndexMap = opponentCards.ToDictionary( ( card ) => card.UqId , card => ( index ++ ).ToString() ); 

			index = 0;
			// CollectSummonCardRecords has already made these CharaIds distinct, so this
			// ToDictionary cannot hit a duplicate key.
			this.playerSummonCardIndexMap = playerSummonCards.ToDictionary( ( card ) => card.CharaId , card => ( index ++ ).ToString() ); 
			index = 0;
			this.enemySummonCardIndexMap = opponentsSummonCards.ToDictionary( ( card ) => card.CharaId, ( card ) => ( index ++ ).ToString() );

			this.playerSummonCardCountMap = playerSummonCards.ToDictionary( ( card ) => card.CharaId, ( card ) => ( 0 ) );
			this.enemySummonCardCountMap = opponentsSummonCards.ToDictionary( ( card ) => card.CharaId, ( card ) => ( 0 ) );
		}

		/// <summary>
		/// A card's primary summon wins, and its secondary summon is checked only when the primary
		/// has none, so one card contributes at most one record. Duplicates by CharaId are skipped.
		/// </summary>
		private BattleCardRecord[] CollectSummonCardRecords( List<ICard> cards ) {
			var summonCards = new List<BattleCardRecord>();
			foreach ( var card in cards ) {
				if ( card.Skill_Primary?.Summon != null ) {
					var sameSummons = summonCards.Count( ( c ) => ( c.CharaId == card.Skill_Primary.Summon.Id ) );
					if ( sameSummons == 0 ) { 
						summonCards.Add( new BattleCardRecord( card.Skill_Primary.Summon ) );
					}
				} 
				else if ( card.Skill_Secondary?.Summon != null ) {
					var sameSummons = summonCards.Count( ( c ) => ( c.CharaId == card.Skill_Secondary.Summon.Id ) );
					if ( sameSummons == 0 ) {
						summonCards.Add( new BattleCardRecord( card.Skill_Secondary.Summon ) );
					}
				}
				// A summon skill with no Summon card summons the card itself, as in SummonsRegistory.
				else if ( ( card.Skill_Primary?.Type == SkillType.SUMMON || card.Skill_Secondary?.Type == SkillType.SUMMON )
				          && summonCards.Count( ( c ) => ( c.CharaId == card.Id ) ) == 0 ) {
					summonCards.Add( new BattleCardRecord( card ) );
				}
			}
			return summonCards.ToArray();
		}

		/// <summary>
		/// Registers a freshly summoned card's UqId under "summonIndex-count". The count is read
		/// before it is incremented, so a character at summon index "1" gets "1-0" on its first
		/// summon and "1-1" on its next. An unknown cardId throws from the dictionary indexer. A
		/// UqId already present is logged and left unchanged, but the count has still moved on.
		/// </summary>
		public void AddSummonCardIndex( string cardId, string uqId, bool isPlayersCard )
		{
			uqId = this.ValidateUqId(uqId);
			if ( isPlayersCard ) {
				var index = playerSummonCardIndexMap[ cardId ];
				var count = playerSummonCardCountMap[ cardId ];
				playerSummonCardCountMap[ cardId ]++;
			    var idx = index + "-" + count;
			    if (this.playerCardIndexMap.ContainsKey(uqId))
			    {
			        Debug.LogError($"summon {uqId} はすでにplayerCardIndexMapに登録済み");
			    } else {
			        this.playerCardIndexMap.Add(uqId, idx);    
			    }
				
		    } else {
		        var id = enemySummonCardIndexMap[cardId];
		        var cnt = enemySummonCardCountMap[cardId];
		        enemySummonCardCountMap[cardId]++;
		        var converted = id + "-" + cnt;
		        if (this.enemyCardIndexMap.ContainsKey(uqId))
		        {
		            Debug.LogError($"summon {uqId} はすでにenemyCardIndexMapに登録済み");
		        } else {
		            this.enemyCardIndexMap.Add(uqId, converted);
		        }
		    }

			
		}

		/// <summary>
		/// A UqId found in neither map throws KeyNotFoundException from the enemy lookup.
		/// </summary>
		public bool CheckIsSummonedUqId( string uqId )
		{
			uqId = this.ValidateUqId(uqId);
			string val;
			if ( this.playerCardIndexMap.ContainsKey( uqId ) ) {
				val = this.playerCardIndexMap[ uqId ];
			} else {
				val = this.enemyCardIndexMap[ uqId ];
			}
			return ( val.IndexOf( "-" ) != -1 );
		}

		public string GetCardIndex( string uqId, bool isPlayersCard ) {
			uqId = this.ValidateUqId(uqId);
			if ( isPlayersCard ) {
				return playerCardIndexMap[ uqId ];
			}
			return enemyCardIndexMap[ uqId ];
		}

        /// <summary>
        /// Tries the player map first and falls back to the enemy map, so the caller need not know
        /// who owns the card.
        /// </summary>
        public string GetCardIndex(string uqId)
        {
            uqId = this.ValidateUqId(uqId);
            if (this.playerCardIndexMap.ContainsKey(uqId))
            {
                return this.playerCardIndexMap[uqId];
            }
            return this.enemyCardIndexMap[uqId];
        }

        /// <summary>
        /// Ownership is inferred from which map holds the UqId, then turned into a host flag using
        /// this client's PvP role.
        /// </summary>
        public bool IsCardHost(string uqId)
        {
            uqId = this.ValidateUqId(uqId);
            var isHost = PvP.Instance.IsHost;
            if (this.playerCardIndexMap.ContainsKey(uqId))
            {
                return isHost;
            }
            return !isHost;
        }



		/// <summary>
		/// isHostTurn selects the Host or Guest back stage. The drawn card is appended because it
		/// is not in the status yet, and the one unlocked card is dropped. nonLockedCard must be
		/// non-null. The default string sort orders "10" before "2".
		/// </summary>
		public string[] GetLockedCardIndices(ICard nonLockedCard, ICard drawnCard, BattleStatusRecord status, bool isHostTurn)
		{
			var backStage = !(isHostTurn) ? status.Guest.BackStage : status.Host.BackStage;
			List<string> backStageIds = (from cardRecord in backStage where ( ( cardRecord != null ) )
				select cardRecord.UqId ).ToList<string>();
			// newly backstage card (not yet added to backStage)
			if (drawnCard != null)
			{
				backStageIds.Add(drawnCard.UqId);
			}
			IEnumerable<string> lockedCardsUqId = from uqId in backStageIds
			where uqId != nonLockedCard.UqId
			select uqId;
			List<string> cardIndex = ( from uqId in lockedCardsUqId 
				select this.GetCardIndex( uqId ) ).ToList<string>(); 
			cardIndex.Sort();
			return cardIndex.ToArray();
		}

		public string[] GetConfusedCardIndices( List<string> confusedUqIds ) {
			List<string> cardIndex = ( from uqId in confusedUqIds 
			                          select this.GetCardIndex( uqId ) ).ToList<string>(); 
			cardIndex.Sort();
			return cardIndex.ToArray();
		}

		/// <summary>
		/// Newtonsoft finds ShouldSerialize methods by naming convention; an empty summon array
		/// leaves out its "hs" or "gs" key.
		/// </summary>
		public bool ShouldSerializeHostSummon() {
			return HostSummon.Length > 0;
		}

		public bool ShouldSerializeGuestSummon() {
			return GuestSummon.Length > 0;
		}

		/// <summary>
		/// Maps a derived UqId back to the key stored in the maps. Every "_conv" is removed.
		/// Otherwise a "_comp" plus digit is cut off along with anything after it, so "abc_comp2"
		/// becomes "abc". The greedy first group makes the last such match the cut point.
		/// </summary>
		private string ValidateUqId( string uqId )
		{
			if (uqId.Contains("_conv"))
			{
				return uqId.Replace("_conv", string.Empty);
			}
			if (Regex.IsMatch(uqId, @"(^.+)(_comp\d)"))
			{
				var matches = Regex.Matches(uqId, @"(^.+)(_comp\d)");
				if (matches.Count > 0)
				{
					var match = matches[0];
					return match.Groups[1].Value;
				}
			}
			return uqId;
		}
	}

	/// <summary>
	/// Holds the per-card fields that are written out. UqId is excluded from JSON and serves only
	/// index lookup. Skill levels are -1 when the card lacks that skill, and the ShouldSerialize
	/// methods then omit them.
	/// </summary>
	public class BattleCardRecord {
		[JsonIgnore]
		public string UqId;
		[JsonProperty("id")]
		public string CharaId;
		[JsonProperty("l")]
		public int Level;
		[JsonProperty("atk")]
		public int ATK;
		[JsonProperty("sl")]
		public int SkillLevel;	// Skill_Primary.Level
		[JsonProperty("cl")]
		public int ComboLevel;	// Skill_Secondary.Level

		public BattleCardRecord( ICard card ) {
			this.UqId       = card.UqId;
			this.CharaId    = card.Id;
			this.Level      = card.Level;
			this.ATK        = card.ATK;
			this.SkillLevel = (card.Skill_Primary == null) ? -1 : card.Skill_Primary.Level;
			this.ComboLevel = (card.Skill_Secondary == null) ? -1 : card.Skill_Secondary.Level;
		}

		public bool ShouldSerializeSkillLevel() {
			return SkillLevel >= 0;
		}

		public bool ShouldSerializeComboLevel() {
			return ComboLevel >= 0;
		}
	}
}

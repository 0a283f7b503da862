/*
 * Builds the serialized deck lists for both sides and the maps that turn a card's UqId into the
 * short index strings used throughout the battle records. Host and Guest follow the PvP host role,
 * while the private maps are keyed by local player versus opponent. Regular cards get the indices
 * "0", "1", ... in deck order. Summoned cards are registered later through AddSummonCardIndex and
 * get "summonIndex-count" strings; CheckIsSummonedUqId looks for that dash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.PvPs;
using Newtonsoft.Json;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
	public class BattleDeckRecord
	{
		[JsonProperty("h")]
		public BattleCardRecord[] Host;
		[JsonProperty("hs")]
		public BattleCardRecord[] HostSummon;
		[JsonProperty("g")]
		public BattleCardRecord[] Guest;
		[JsonProperty("gs")]
		public BattleCardRecord[] GuestSummon;
		/// <summary>
		/// The player and enemy index maps are keyed by UqId, and the summon index and count maps
		/// are keyed by CharaId.
		/// </summary>
		private Dictionary<string, string> playerCardIndexMap;
		private Dictionary<string, string> enemyCardIndexMap;
		private Dictionary<string, string> playerSummonCardIndexMap;
		private Dictionary<string, string> enemySummonCardIndexMap;
		private Dictionary<string, int> playerSummonCardCountMap;
		private Dictionary<string, int> enemySummonCardCountMap;

		public BattleDeckRecord(GameMaster gameMaster)
		{
			BattleCardRecord[] playersCards = gameMaster.PlayersDeck.AllCards.Select(card => new BattleCardRecord(card)).ToArray();
			BattleCardRecord[] opponentsCards = gameMaster.OpponentsDeck.AllCards.Select(card => new BattleCardRecord(card)).ToArray();
			BattleCardRecord[] playersSummonCards = this.CollectSummonCardRecords(gameMaster.PlayersDeck.AllCards);
			BattleCardRecord[] enemiesSummonCards = this.CollectSummonCardRecords(gameMaster.OpponentsDeck.AllCards);
			if (PvP.Instance.IsHost)
			{
				this.Host = playersCards;
				this.HostSummon = playersSummonCards;
				this.Guest = opponentsCards;
				this.GuestSummon = enemiesSummonCards;
			}
			else
			{
				this.Host = opponentsCards;
				this.HostSummon = enemiesSummonCards;
				this.Guest = playersCards;
				this.GuestSummon = playersSummonCards;
			}

			int index = 0;
			// ToDictionary walks the array in order, so three cards get "0", "1" and "2". A
			// duplicate UqId or CharaId makes it throw ArgumentException.
			this.playerCardIndexMap = playersCards.ToDictionary(card => card.UqId, card => (index++).ToString());
			index = 0;
			this.enemyCardIndexMap = opponentsCards.ToDictionary(card => card.UqId, card => (index++).ToString());
			index = 0;
			this.playerSummonCardIndexMap = playersSummonCards.ToDictionary(card => card.CharaId, card => (index++).ToString());
			index = 0;
			this.enemySummonCardIndexMap = enemiesSummonCards.ToDictionary(card => card.CharaId, card => (index++).ToString());
			// Each summon kind starts with a counter of zero, and that counter supplies the suffix
			// in AddSummonCardIndex.
			this.playerSummonCardCountMap = playersSummonCards.ToDictionary(card => card.CharaId, card => 0);
			this.enemySummonCardCountMap = enemiesSummonCards.ToDictionary(card => card.CharaId, card => 0);
		}

		/// <summary>
		/// Keeps one record per distinct summon CharaId, in first-seen order. A card's secondary
		/// skill summon is considered only when its primary skill has no summon.
		/// </summary>
		private BattleCardRecord[] CollectSummonCardRecords(List<ICard> cards)
		{
			List<BattleCardRecord> result = new List<BattleCardRecord>();
			foreach (ICard card in cards)
			{
				if (card.Skill_Primary?.Summon != null)
				{
					if (result.Count(c => c.CharaId == card.Skill_Primary.Summon.Id) == 0)
					{
						result.Add(new BattleCardRecord(card.Skill_Primary.Summon));
					}
				}
				else if (card.Skill_Secondary?.Summon != null)
				{
					if (result.Count(c => c.CharaId == card.Skill_Secondary.Summon.Id) == 0)
					{
						result.Add(new BattleCardRecord(card.Skill_Secondary.Summon));
					}
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// cardId must be a summon CharaId collected at construction, or the lookup throws. For
		/// example, summon index "1" with two earlier summons gives "1-2", and the counter moves to
		/// 3. A UqId that is already in the map is logged as an error and not overwritten.
		/// </summary>
		public void AddSummonCardIndex(string cardId, string uqId, bool isPlayersCard)
		{
			if (isPlayersCard)
			{
				string idxStr = this.playerSummonCardIndexMap[cardId];
				var cnt = this.playerSummonCardCountMap[cardId]++;
				var cardIdx = idxStr + "-" + cnt;
				if (this.playerCardIndexMap.ContainsKey(uqId))
				{
					Debug.LogError(string.Format("summon {0} はすでにplayerCardIndexMapに登録済み", uqId));
					return;
				}
				this.playerCardIndexMap.Add(uqId, cardIdx);
			}
			else
			{
				string idxStr = this.enemySummonCardIndexMap[cardId];
				var cnt = this.enemySummonCardCountMap[cardId]++;
				var cardIdx = idxStr + "-" + cnt;
				if (this.enemyCardIndexMap.ContainsKey(uqId))
				{
					Debug.LogError(string.Format("summon {0} はすでにenemyCardIndexMapに登録済み", uqId));
					return;
				}
				this.enemyCardIndexMap.Add(uqId, cardIdx);
			}
		}

		/// <summary>
		/// Looks in the player map first and then in the enemy map. A UqId in neither map throws
		/// KeyNotFoundException.
		/// </summary>
		public bool CheckIsSummonedUqId(string uqId)
		{
			string cardIdx;
			if (this.playerCardIndexMap.ContainsKey(uqId))
			{
				cardIdx = this.playerCardIndexMap[uqId];
			}
			else
			{
				cardIdx = this.enemyCardIndexMap[uqId];
			}
			return cardIdx.IndexOf("-") != -1;
		}

		public string GetCardIndex(string uqId, bool isPlayersCard)
		{
			if (isPlayersCard)
			{
				return this.playerCardIndexMap[uqId];
			}
			else
			{
				return this.enemyCardIndexMap[uqId];
			}
		}

		/// <summary>
		/// Checks the player map first and falls back to the enemy map.
		/// </summary>
		public string GetCardIndex(string uqId)
		{
			if (this.playerCardIndexMap.ContainsKey(uqId))
			{
				return this.playerCardIndexMap[uqId];
			}
			else
			{
				return this.enemyCardIndexMap[uqId];
			}
		}

		/// <summary>
		/// Takes the acting side's back-stage UqIds from the status snapshot and skips empty slots.
		/// It then adds the drawn card and removes the non-locked card. The indices are returned
		/// sorted as strings, so "10" sorts before "2".
		/// </summary>
		public string[] GetLockedCardIndices(ICard nonLockedCard, ICard drawnCard, BattleStatusRecord status, bool isHostTurn)
		{
			List<BattleBackStageCardRecord> backStageCardRecords = isHostTurn ? status.Host.BackStage : status.Guest.BackStage;
			List<string> lockedCardUqIds = backStageCardRecords.Where(cardRecord => cardRecord != null).Select(cardRecord => cardRecord.UqId).ToList();

			if (drawnCard != null)
			{
				// ドローしたカードをロック中カードリストに加えておく
				lockedCardUqIds.Add(drawnCard.UqId);
			}

			var filtered = lockedCardUqIds.Where(uqId => uqId != nonLockedCard.UqId);
			List<string> lockedCardIndices = filtered.Select(uqId => this.GetCardIndex(uqId)).ToList();
			lockedCardIndices.Sort();
			return lockedCardIndices.ToArray();
		}

		/// <summary>
		/// Summon lists are written only when non-empty. They are never null, because the
		/// constructor always assigns arrays.
		/// </summary>
		public bool ShouldSerializeHostSummon()
		{
			return this.HostSummon.Length > 0;
		}

		public bool ShouldSerializeGuestSummon()
		{
			return this.GuestSummon.Length > 0;
		}
	}
}

/*
 * Serialized snapshot of one back-stage card within a turn: its deck index, an optional time, the
 * cells where its skill or combo became enabled, and locked card indices. The live card is kept
 * privately so that SetCardSkillLocationInfo can match incoming cards by UqId. The JSON output
 * leaves out null lists and the -1 time through Newtonsoft's ShouldSerialize convention.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleBackStageCardRecord
	{
		[JsonProperty("ci")]
		public string Chara;

		[JsonProperty("ms")]
		public int Time = -1;

		[JsonProperty("se")]
		public List<BattleBackStageCardSkillEnableRecord> SkillEnable;
		[JsonProperty("ce")]
		public List<BattleBackStageCardComboEnableRecord> ComboEnable;

		[JsonProperty("l")]
		public string[] Lock;

		private ICard card;
		[JsonIgnore]
		public string UqId
		{
			get
			{
				return this.card.UqId;
			}
		}

		/// <summary>
		/// Chara comes from the deck record's index map, so the card's UqId must already be
		/// registered for that side.
		/// </summary>
		public BattleBackStageCardRecord(ICard card, BattleDeckRecord deckRecord, bool isPlayer)
		{
			this.Chara = deckRecord.GetCardIndex(card.UqId, isPlayer);
			this.card = card;
		}

		public BattleBackStageCardRecord()
		{
		}

		public void SetTime(int time)
		{
			this.Time = time;
		}

		public void SetCardSkillLocationInfo(GameMaster gameMaster, ICard card, bool isPlayerTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
		{
			// Only the record that holds this same card accepts the update. Records built with the
			// parameterless constructor have no card and always return here.
			if (this.card == null || this.card.UqId != card.UqId)
			{
				return;
			}

			if (this.SkillEnable == null)
			{
				this.SkillEnable = new List<BattleBackStageCardSkillEnableRecord>();
			}
			BattleBackStageCardSkillEnableRecord skillEnableRecord = new BattleBackStageCardSkillEnableRecord(location);
			this.SkillEnable.Add(skillEnableRecord);

			if (comboLocations.Count > 0)
			{
				if (this.ComboEnable == null)
				{
					this.ComboEnable = new List<BattleBackStageCardComboEnableRecord>();
				}

				// Each combo location is resolved to the card on that board cell, and then to its
				// deck index on the side given by isPlayerTurn.
				string[] comboCombinationCards = comboLocations.Select(comboLocation => {
					ICell cell = gameMaster.Board.GetCellByLocation(comboLocation);
					ICard comboCard = cell.Card;
					string uqId = comboCard.UqId;
					string cardIndex = deckRecord.GetCardIndex(uqId, isPlayerTurn);
					return cardIndex;
				}).ToArray();

				BattleBackStageCardComboEnableRecord comboEnableRecord = new BattleBackStageCardComboEnableRecord(location, comboCombinationCards);
				this.ComboEnable.Add(comboEnableRecord);
			}
		}

		public bool ShouldSerializeTime()
		{
			return this.Time != -1;
		}

		public bool ShouldSerializeChara()
		{
			return this.Chara != null;
		}

		public bool ShouldSerializeSkillEnable()
		{
			return this.SkillEnable != null;
		}

		public bool ShouldSerializeComboEnable()
		{
			return this.ComboEnable != null;
		}

		public bool ShouldSerializeLock()
		{
			return this.Lock != null;
		}
	}
}

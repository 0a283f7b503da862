/*
 * Records one back-stage card's state for the battle log, serialized with Json.NET. A record is
 * built from a card plus the deck record, which supplies the card's index string. Later calls to
 * SetCardSkillLocationInfo add each board location where the card's skill became available. When
 * combo locations are given, they also add the indices of the cards sitting on those cells. The
 * ShouldSerialize methods leave unset members out of the JSON, so a record carries only what was
 * filled in.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models
{

	public class BattleBackStageCardRecord
	{

		[JsonProperty("ms")]
		public int Time = -1;

		[JsonProperty("ci")]
		public string Chara;

		[JsonProperty("se")]
		public List<BattleBackStageCardSkillEnableRecord> SkillEnable;

		[JsonProperty("ce")]
		public List<BattleBackStageCardComboEnableRecord> ComboEnable;

		[JsonProperty("l")]
		public string[] Lock;

		[JsonProperty("con")]
		public string[] Confused;

		[JsonProperty("cur")]
		public List<BattleCurseRecord> Curse;

		/// <summary>
		/// The card is kept out of the JSON. It is null for records made with the parameterless
		/// constructor, which makes UqId null and SetCardSkillLocationInfo do nothing.
		/// </summary>
		private ICard card;

		[JsonIgnore]
		public string UqId
		{
			get
			{
				if (this.card != null)
				{
					return this.card.UqId;
				}
				return null;
			}
		}

		public BattleBackStageCardRecord(ICard card, BattleDeckRecord deckRecord, bool isPlayer)
		{
			// isPlayer selects which side's index GetCardIndex returns for this card.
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
			// BattlePlayerStatusRecord forwards every skill event to all of its back-stage
			// records, so this check makes only the record for the matching card store it.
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
			// With no combo locations ComboEnable is left untouched, and a list never created
			// stays null and is omitted from the JSON.
			if (comboLocations.Count > 0)
			{
				if (this.ComboEnable == null)
				{
					this.ComboEnable = new List<BattleBackStageCardComboEnableRecord>();
				}
				string[] charaArray = comboLocations.Select((ILocation comboLocation) => {
					// Requires a card on every combo location, since its UqId is read without a
					// null check.
					ICell cell = gameMaster.Board.GetCellByLocation(comboLocation);
					ICard iCard = cell.Card;
					string charaInfo = iCard.UqId;
					// Combo partners are indexed for the side whose turn it is, not for the side
					// passed to this record's constructor.
					string charaIndex = deckRecord.GetCardIndex(charaInfo, isPlayerTurn);
					return charaIndex;
				}).ToArray<string>();
				BattleBackStageCardComboEnableRecord comboEnableRecord = new BattleBackStageCardComboEnableRecord(location, charaArray);
				this.ComboEnable.Add(comboEnableRecord);
			}
		}

		public void SetCurse(List<BattleCurseRecord> curseRecords)
		{
			this.Curse = curseRecords;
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

		public bool ShouldSerializeConfused()
		{
			return this.Confused != null;
		}

		public bool ShouldSerializeCurse()
		{
			return this.Curse != null;
		}
	}

	public class BattleBackStageCardSkillEnableRecord
	{

		[JsonProperty("x")]
		public int X;

		[JsonProperty("y")]
		public int Y;

		public BattleBackStageCardSkillEnableRecord(ILocation location)
		{
			this.X = location.Col;
			this.Y = location.Row;
		}
	}

	public class BattleBackStageCardComboEnableRecord
	{

		[JsonProperty("x")]
		public int X;

		[JsonProperty("y")]
		public int Y;

		[JsonProperty("ci")]
		public string[] Chara;

		public BattleBackStageCardComboEnableRecord(ILocation location, string[] charaIndices)
		{
			this.X = location.Col;
			this.Y = location.Row;
			this.Chara = charaIndices;
		}
	}
}

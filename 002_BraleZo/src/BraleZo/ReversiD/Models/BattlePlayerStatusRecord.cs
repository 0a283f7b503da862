/*
 * Snapshots one side's state for a turn: its back-stage card records with null at the empty slot,
 * current and max HP, and counts of that side's filled cells and their tribes.
 * SetCardSkillLocationInfo passes the update to every non-null back-stage record.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattlePlayerStatusRecord
	{
		[JsonProperty("b")]
		public List<BattleBackStageCardRecord> BackStage;
		[JsonProperty("hp")]
		public int Hp;
		[JsonProperty("mhp")]
		public int MaxHp;
		[JsonProperty("cnt")]
		public int Count;
		[JsonProperty("gcnt")]
		public int GodCount;
		[JsonProperty("ecnt")]
		public int EvilCount;
		[JsonProperty("dcnt")]
		public int DragonCount;

		public BattlePlayerStatusRecord(GameMaster gameMaster, MutableDeckModel deck, bool isPlayer, BattleDeckRecord deckRecord)
		{
			int emptySlot = deck.BackStage.EmptySlot;
			this.BackStage = deck.BackStage.AllEntries.Select(card => new BattleBackStageCardRecord(card, deckRecord, isPlayer)).ToList();
			// An EmptySlot of -1 means there is no gap. Otherwise null is inserted, so each record
			// keeps its slot position.
			if (emptySlot != -1)
			{
				this.BackStage.Insert(emptySlot, null);
			}
			this.Hp = deck.CurrentHP;
			this.MaxHp = deck.TotalHP;

			IEnumerable<ICell> cells = gameMaster.Board.FilledCells;
			Region region = isPlayer ? gameMaster.PlayersRegion : gameMaster.OpponentsRegion;

			// Count covers every filled cell in the region, while tribes are counted only for
			// cells that hold a card. For example, five cells holding two GOD cards and one DRAGON
			// card give Count 5, GodCount 2 and DragonCount 1.
			cells.ToList().ForEach(cell =>
			{
				if (cell.Region == region)
				{
					this.Count++;
					if (cell.Card != null)
					{
						var tr = cell.Card.Tribe;
						if (tr == Tribe.GOD)
						{
							this.GodCount++;
						}
						else if (tr == Tribe.DEMON)
						{
							this.EvilCount++;
						}
						else if (tr == Tribe.DRAGON)
						{
							this.DragonCount++;
						}
					}
				}
			});
		}

		public void SetCardSkillLocationInfo(GameMaster gameMaster, ICard card, bool isPlayerTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
		{
			this.BackStage.ForEach(backStageCardRecord =>
			{
				if (backStageCardRecord != null)
				{
					backStageCardRecord.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);
				}
			});
		}
	}
}

/*
 * Snapshots one side's status for the battle log: back-stage cards slot by slot, current and
 * maximum HP, and counts of occupied board cells in that side's region. isPlayer picks the
 * player's or the opponent's region and also the side used for card indices.
 * SetCardSkillLocationInfo passes a skill event on to every non-empty back-stage record; each
 * record ignores it unless its own card matches.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models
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
			// The slot loop below assumes AllEntries lists the cards of the occupied slots in slot
			// order. For example, Slots {true, false, true} with entries A and B gives BackStage
			// [A, null, B].
			List<BattleBackStageCardRecord> backStageList = deck.BackStage.AllEntries.Select<ICard, BattleBackStageCardRecord>((ICard card) => new BattleBackStageCardRecord(card, deckRecord, isPlayer)).ToList<BattleBackStageCardRecord>();
			BackStage = new List<BattleBackStageCardRecord>();
			int cardIndex = 0;
			for (int i = 0; i < deck.BackStage.Slots.Length; i++)
			{
				if (deck.BackStage.Slots[i])
				{
					BackStage.Add(backStageList[cardIndex]);
					cardIndex++;
				}
				else
				{
					// Empty slots stay as null so that list positions match slot numbers;
					// SetCardSkillLocationInfo skips them.
					BackStage.Add(null);
				}
			}
			Hp = deck.CurrentHP;
			MaxHp = deck.TotalHP;
			IEnumerable<ICell> filledCellList = gameMaster.Board.FilledCells;
			Region currentRegion;
			if (isPlayer)
			{
				currentRegion = gameMaster.PlayersRegion;
			}
			else
			{
				currentRegion = gameMaster.OpponentsRegion;
			}
			filledCellList.ToList<ICell>().ForEach(delegate(ICell cell)
			{
				if (cell.Region == currentRegion)
				{
					// Count includes every filled cell in the region, even one without a card, and
					// cards of tribes other than GOD, DEMON or DRAGON add only to Count. For
					// example, three filled cells holding one GOD card, one card of another tribe
					// and no card give Count 3 and GodCount 1.
					Count++;
					if (cell.Card != null)
					{
						Tribe tribe = cell.Card.Tribe;
						if (tribe == Tribe.GOD)
						{
							GodCount++;
						}
						else
						{
							if (tribe == Tribe.DEMON)
							{
								EvilCount++;
							}
							else
							{
								if (tribe == Tribe.DRAGON)
								{
									DragonCount++;
								}
							}
						}
					}
				}
			});
		}

		public void SetCardSkillLocationInfo(GameMaster gameMaster, ICard card, bool isPlayerTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
		{
			BackStage.ForEach(delegate(BattleBackStageCardRecord backStageCardRecord)
			{
				if (backStageCardRecord != null)
				{
					backStageCardRecord.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);
				}
			});
		}
	}
}

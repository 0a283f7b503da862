/*
 * Holds what was picked for one battle: area, stage, deck, helper and bonus list. Instances come
 * only from Create, which puts a default deck in place of a null one. The setters are protected,
 * so outside code cannot change a built model.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleModel : AppModel
	{
		private ImmutableBattleModel(
			BattleAreaModel area,
			ImmutableBattleStageModel stage,
			ICardDeck deck,
			ImmutableBattleHelperModel helper,
			List<IBonus> bonusList)
		{
			SelectedArea = area;
			SelectedStage = stage;
			SelectedHelper = helper;
			SelectedDeck = deck;
			BonusList = bonusList;
		}

		public static ImmutableBattleModel Create(
			BattleAreaModel area,
			ImmutableBattleStageModel stage,
			ICardDeck deck,
			ImmutableBattleHelperModel helper,
			List<IBonus> bonusList)
		{
			// A null deck becomes a NORMAL deck numbered 1, so SelectedDeck is never null on a
			// model built by Create.
			if (deck == null) deck = new CardDeckModel(DeckType.NORMAL, 1, null);
			return new ImmutableBattleModel(area, stage, deck, helper, bonusList);
		}

		public BattleAreaModel SelectedArea
		{
			get;
			protected set;
		}

		public ImmutableBattleStageModel SelectedStage
		{
			get;
			protected set;
		}

		public ImmutableBattleHelperModel SelectedHelper
		{
			get;
			protected set;
		}

		public ICardDeck SelectedDeck
		{
			get;
			protected set;
		}

		public List<IBonus> BonusList
		{
			get;
			protected set;
		}

		public bool RequiredUnlockAreaAchievementIfAreaCleared
		{
			get
			{
				if (SelectedArea == null || SelectedStage == null)
				{
					return false;
				}

				if (SelectedArea.AreaType != BattleAreaType.QUEST)
				{
					return false;
				}

				// True only for a QUEST area whose last stage is the one selected. For example,
				// MaxStageCount 10 with stage No 10 gives true, and stage No 9 gives false.
				return SelectedArea.MaxStageCount == SelectedStage.No;
			}
		}
	}
}

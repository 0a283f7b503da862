/*
 * Checks a card swap, or a whole deck, against an assist's limits. The deck's own rules come
 * first, then the assist cost cap, then the tribe check, which runs only when a tribe is set.
 * Subclasses only fill in Type, Name, Description and the target tribe in their constructors, so
 * every check below is shared unless a subclass overrides it. A tribe of UNKNOWN means cost is the
 * only extra limit.
 */
using System;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// デッキ作成時のアシスト選択情報を保持するモデル
	/// </summary>
	public abstract class AbstractDeckAssistModel : AppModel, IDeckAssist
	{
		/// <summary>
		/// Description is optional, so assists that only cap cost can pass just the cost and leave
		/// it null.
		/// </summary>
		public AbstractDeckAssistModel(int assistCost, string description = null)
		{
			AssistCost = assistCost;
			Description = description;
		}

		public DeckAssistType Type									{ get; protected set; }
		public string Description									{ get; protected set; }				

		public int AssistCost										{ get; protected set; }				// 設定するコスト値
		public DeckMaster AssistDecKMaster							{ get; protected set; }				// アシスト対象の種族（コストアシストの時はUNKOWN）
		public string Name											{ get; protected set; }

		/// <summary>
		/// The first failing check decides the reason. A swap the deck itself rejects returns that
		/// deck reason even if it would also break the cost cap.
		/// </summary>
		public virtual CardDisableReason SelectableCard(ICardDeck targetDeck, ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
		{
			var reason = targetDeck.SelectableCard(beforeCard, afterCard);
			if (reason != CardDisableReason.OK)
			{
				return reason;
			}

			// The same before/after pair goes to the deck's cost check together with AssistCost,
			// and any failure there is reported as MAX_COST.
			if (!targetDeck.ValidateMaxCost(beforeCard, afterCard, AssistCost))
			{
				return CardDisableReason.MAX_COST;
			}

			if (AssistDecKMaster == DeckMaster.UNKNOWN)
			{
				return CardDisableReason.OK;
			}

			var validMaster = DeckMasterHelper.ValidateTribe(AssistDecKMaster, targetDeck, beforeCard, afterCard);
			return validMaster ? CardDisableReason.OK : CardDisableReason.TRIBE;
		}
		
		/// <summary>
		/// 指定したデッキがアシスト情報に準拠しているか
		/// </summary>
		/// <returns><c>true</c> if this instance validate deck the specified targetDeck; otherwise, <c>false</c>.</returns>
		/// <param name="targetDeck">対象のデッキ</param>
		public virtual bool ValidateDeck(ICardDeck targetDeck)
		{
			if (!targetDeck.Usable())
			{
				return false;
			}

			// A total equal to the cap still passes: with AssistCost 50, a deck totalling 50 is
			// valid and one totalling 51 is not.
			if (AssistCost < targetDeck.GetCostTotal())
			{
				return false;
			}

			if (AssistDecKMaster == DeckMaster.UNKNOWN)
			{
				return true;
			}

			// The whole-deck check compares the tribe derived from all of the deck's cards, while
			// SelectableCard validates a single swap with ValidateTribe.
			var master = DeckMasterHelper.GetDeckMaster(targetDeck);
			return AssistDecKMaster == master;
		}
	}
}

/*
 * A card box view for swapping one deck card. It keeps the card being replaced and puts a
 * DeckEditCardViewStatus footer over the table, which compares that card with a candidate and
 * shows the deck totals. The footer is made in AddChildren before the base children, then moved to
 * the top, and TableRect leaves room for its height. Pressing the footer's complete button passes
 * this view to the complete callback.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.Deck
{
	// デッキでカードを編集する時に使用されるView
	public class DeckEditCardView : CardBoxView
	{
		private ImmutableCardModel mCard;
		private Action<DeckEditCardView> mCompleteCallback;
		private DeckEditCardViewStatus mStatus_mc;

		/// <summary>
		/// Initializes a new instance of the <see cref="BraleZo.ReversiD.Main.Views.Deck.DeckEditCardView"/> class.
		/// </summary>
		/// <param name="bottomMargin">Bottom margin.</param>
		/// <param name="filteredDeckCount">Filtered deck count.</param>
		/// <param name="card">Card.</param>
		/// <param name="completeCallback">Complete callback.</param>		
		public DeckEditCardView(float bottomMargin, int filteredDeckCount,  ImmutableCardModel card, Action<DeckEditCardView> completeCallback) : base(bottomMargin, filteredDeckCount)
		{
			mCard = card;
			mCompleteCallback = completeCallback;
			// Needs mStatus_mc to exist already, and it is only created in AddChildren.
			mStatus_mc.SetOriginalCard(mCard);
		}

		/// <summary>
		/// 削除.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy ();
			// The status is destroyed after the base cleanup.
			mStatus_mc.Destroy();
		}

		public void Update(ImmutableCardModel newCard, int totalHP, int totalCost, int totalATK, int maxCost) {
			mStatus_mc.Update(newCard, totalHP, totalCost, totalATK, maxCost);
		}

		protected override void AddChildren()
		{
			// TableRect reads mStatus_mc.height, so the status is created before the base
			// children.
			AddStatus();
			base.AddChildren();

			// ステータスが最前面に来るように再ディスプレイ
			removeChild(mStatus_mc);
			// Re-adding makes the status the last child, so it is drawn above the table.
			addChild(mStatus_mc);
		}

		protected override Rect TableRect
		{
			get
			{
				float footerHeight = mStatus_mc.height + mBottomMargin;
				return LayoutUtils.CalculateContentRect(TableY, footerHeight);
			}
		}

		private void AddStatus() {
			mStatus_mc = new DeckEditCardViewStatus(() => {
				// Reads mCompleteCallback only when pressed, so the field may be assigned after
				// the footer is built.
				mCompleteCallback(this);
			});
			addChild(mStatus_mc);
			Scale(mStatus_mc, LayoutUtils.SCALE_X);
			mStatus_mc.x = (LayoutUtils.STAGE_W - mStatus_mc.width) * 0.5f;
			// Centred horizontally, with its bottom mBottomMargin above the stage bottom; width
			// and height are read after scaling.
			mStatus_mc.y = LayoutUtils.STAGE_H - mBottomMargin - mStatus_mc.height;
		}
	}
}

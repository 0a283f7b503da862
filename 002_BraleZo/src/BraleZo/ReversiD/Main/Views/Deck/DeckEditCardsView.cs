/*
 * A card box view for building a whole deck. Its DeckEditCardsViewStatus footer shows the picked
 * cards, the totals, and auto, complete and clear buttons wired to the three callbacks. AddCard
 * and RemoveCard forward to the footer and turn a max-selected error message on or off by
 * comparing the footer's card count with the capacity. The footer is built before the base
 * children, re-added on top, and TableRect keeps its height plus the bottom margin free of the
 * table.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.CardBox;

namespace BraleZo.ReversiD.Main.Views.Deck
{
	// デッキ編集のカード一覧のView
	public class DeckEditCardsView : CardBoxView
	{
		private Action mAutoCallback;
		private Action mCompleteCallback;
		private Action mClearCallback;
		private DeckEditCardsViewStatus mStatus_mc;
		private int mCapacity;

		/// <summary>
		/// Initializes a new instance of the <see cref="BraleZo.ReversiD.Main.Views.Deck.DeckEditCardsView"/> class.
		/// </summary>
		/// <param name="bottomMargin">Bottom margin.</param>
		/// <param name="filteredDeckCount">Filtered deck count.</param>
		/// <param name="autoCallback">Auto callback.</param>
		/// <param name="completeCallback">Complete callback.</param>
		public DeckEditCardsView(float bottomMargin, int filteredDeckCount, int capacity, Action autoCallback, Action completeCallback, Action clearCallback) : base(bottomMargin, filteredDeckCount)
		{
			mCapacity = capacity;
			mAutoCallback = autoCallback;
			mCompleteCallback = completeCallback;
			mClearCallback = clearCallback;
		}

		/// <summary>
		/// Returns the same object as StatusView.
		/// </summary>
		public DeckEditCardsViewStatus statusView
		{
			get { return mStatus_mc; }
		}

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public override void Destroy()
		{
			mStatus_mc.Destroy();
			base.Destroy();
		}

		public void ClearAll() {
			mStatus_mc.ClearAll();
			mStatus_mc.EnableCompleteButton(true);
			// Redraws visible thumbnails so they reflect the cleared selection.
			ReloadVisibleThumbnails();
			// Clearing leaves no cards, so the error message is removed.
			IsMaxSelected = false;
		}

		public void AddCard(ImmutableCardModel card) {
			mStatus_mc.AddCard(card);
			// With capacity 16, adding the 16th card shows the error, which stays until RemoveCard
			// or ClearAll.
			IsMaxSelected = mStatus_mc.Count >= mCapacity;
		}

		public void RemoveCard(ImmutableCardModel card) {
			mStatus_mc.RemoveCard(card);
			// Any removal drops the count below capacity, so the error is removed.
			IsMaxSelected = false;
		}

		public DeckEditCardsViewStatus StatusView {
			get {
				return mStatus_mc;
			}
		}

		public Rect AutoButtonRect {
			get {
				// Bounds of the auto button in stage coordinates.
				return UniSWFUtils.GetBounds(StatusView.AutoButton, stage);
			}
		}

		protected override void AddChildren()
		{
			// TableRect reads mStatus_mc.height, so the status is created before the base
			// children.
			AddStatus();
			base.AddChildren();

			// ステータスが最前面に来るように再ディスプレイ
			removeChild(mStatus_mc);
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
			// The wrappers read the callback fields only when pressed, so those fields can be
			// assigned after the footer is built.
			mStatus_mc = new DeckEditCardsViewStatus(() => {
				mAutoCallback();
			}, () => {
				mCompleteCallback();
			}, () => {
				mClearCallback();
			});
			addChild(mStatus_mc);
			Scale(mStatus_mc, LayoutUtils.SCALE_X);
			mStatus_mc.x = (LayoutUtils.STAGE_W - mStatus_mc.width) * 0.5f;
			mStatus_mc.y = LayoutUtils.STAGE_H - mBottomMargin - mStatus_mc.height;
		}

		/// <summary>
		/// Write-only: true shows the ErrorsMaxSelected_16 message and false removes the error
		/// message.
		/// </summary>
		private bool IsMaxSelected {
			set {
				if (value) {
					AddErrorMessage("ErrorsMaxSelected_16");
				} else {
					RemoveErrorMessage();
				}
			}
		}
	}
}

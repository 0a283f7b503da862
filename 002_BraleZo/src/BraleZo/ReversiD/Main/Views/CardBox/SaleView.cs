/*
 * Card-box screen for choosing cards to sell. A SaleViewStatus board sits above the tab bar and
 * collects the chosen cards, and its sale and clear buttons call back with this view. An error
 * message appears once the selection count reaches the limit.
 */
using System;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class SaleView : CardBoxView
	{
		private Action<SaleView> mSaleCallback;
		private Action<SaleView> mClearCallback;

		private SaleViewStatus mStatus_mc;
		
		private int mMaxSelectCount;

		/// <summary>
		/// Write-only switch: true shows the max-selected message, and false removes any error
		/// message.
		/// </summary>
		private bool IsMaxSelected{
			set {
				if(value){
					AddErrorMessage("ErrorsMaxSelected_16");
				} else {
					RemoveErrorMessage();
				}
			}
		}

		public SaleView(int maxSelectCount, int filteredDeckCount, Action<SaleView> saleCallback, Action<SaleView> clearCallback)
			: base(Utils.LayoutUtils.TAB_BAR_H, filteredDeckCount)
		{
			mMaxSelectCount = maxSelectCount;

			mSaleCallback = saleCallback;
			mClearCallback = clearCallback;
		}

		public override void Destroy() {
			base.Destroy();
			mStatus_mc.Destroy();
		}

		public void AddSaleCard(ImmutableCardModel card) {
			mStatus_mc.AddCard(card);
			// With a limit of 10, adding the tenth card makes Count 10, and the message appears.
			IsMaxSelected = mMaxSelectCount <= mStatus_mc.Count;
		}

		public void RemoveSaleCard(ImmutableCardModel card) {
			mStatus_mc.RemoveCard(card);
			// Removing any card clears the message without checking the count.
			IsMaxSelected = false;
		}

		public void ClearCards() {
			mStatus_mc.ClearAll ();
			IsMaxSelected = false;
		}
		
		protected override void AddChildren()
		{
			AddStatus();
			
			base.AddChildren();
			// Removing and re-adding the status board puts it above everything that
			// base.AddChildren added.
			this.removeChild(mStatus_mc);
			this.addChild(mStatus_mc);
		}
		
		protected override Rect TableRect
		{
			get {
				// The table gets the space above both the status board and the tab bar.
				float h = mStatus_mc.height + Utils.LayoutUtils.TAB_BAR_H;
				Rect rect = Utils.LayoutUtils.CalculateContentRect(this.TableY, h);
				return rect;
			}
		}
		
		private void AddStatus()
		{
			// The sender is ignored, and callers receive this SaleView instead.
			mStatus_mc = new SaleViewStatus(sender=>mSaleCallback(this), sender=>mClearCallback(this));
			base.addChild( mStatus_mc );
			Scale(mStatus_mc, Utils.LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR);
			
			// position
			mStatus_mc.x = (Utils.LayoutUtils.STAGE_W - mStatus_mc.width) *.5f;
			mStatus_mc.y = Utils.LayoutUtils.STAGE_H - Utils.LayoutUtils.TAB_BAR_H - mStatus_mc.height;
		}
	}
}

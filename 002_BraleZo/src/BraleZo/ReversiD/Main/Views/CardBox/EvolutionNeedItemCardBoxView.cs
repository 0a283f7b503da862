/*
 * Card box variant for choosing cards needed for an evolution, with a status bar pinned above the
 * tab bar that shows a counter and carries complete and clear actions. The status bar is built
 * before the base header and table because the overridden TableRect reads its height to shrink the
 * table. A message for an empty box can be shown at the middle of the table area.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using UnityEngine;
namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class EvolutionNeedItemCardBoxView : CardBoxView
	{
		public EvolutionNeedItemCardBoxView(int filteredDeckCount, Action completeCallback, Action clearCallback)
			: base(LayoutUtils.TAB_BAR_H, filteredDeckCount)
		{
			mCompleteCallback = completeCallback;
			mClearCallback = clearCallback;
		}
		
		public override void Destroy()
		{
			base.Destroy();
			mStatus_mc.Destroy();
		}
		
		/// <summary>
		/// Passes the needed and chosen counts to the status bar.
		/// </summary>
		public void UpdateCounter(int max, int current)
		{
			mStatus_mc.UpdateCounter(max, current);
		}
		
		// カード無しメッセージの表示・非表示
		public void UpdateEmpty(bool isEmpty)
		{
			if (isEmpty)
			{
				AddEmptyMessage();
			}
			else
			{
				RemoveEmptyMessage();
			}
		}
		
		protected override void AddChildren()
		{
			// The base constructor calls this before this class's constructor body runs, so the
			// callback fields are still unset here.
			AddStatus();
			
			base.AddChildren();
			// 一番下に持ってくる
			removeChild(mStatus_mc);
			// Re-adding it puts it after the asset added by base.AddChildren.
			addChild(mStatus_mc);
		}
		protected override Rect TableRect
		{
			get
			{
				// Reserves the status bar height plus the tab bar height below the table.
				float bottomMargin = mStatus_mc.height + LayoutUtils.TAB_BAR_H;
				var rect = LayoutUtils.CalculateContentRect(TableY, bottomMargin);
				
				return rect;
			}
		}
		
		private Action mCompleteCallback;
		private Action mClearCallback;
		
		private EvolutionNeedItemCardBoxViewStatus mStatus_mc;
		// カードが一枚もないメッセージ
		private MovieClip mEmptyMessage_mc;
		
		private void AddStatus()
		{
			mStatus_mc = new EvolutionNeedItemCardBoxViewStatus(
				() => 
				{
					// The lambda reads the field when invoked, so it sees the callback assigned
					// after the base constructor finished.
					mCompleteCallback();
				},
				() =>
				{
					mClearCallback();
				}
			);
			addChild(mStatus_mc);
			Scale(mStatus_mc, LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR);
			mStatus_mc.x = (LayoutUtils.STAGE_W - mStatus_mc.width) * 0.5f;
			// Placed so its bottom edge meets the top of the tab bar.
			mStatus_mc.y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mStatus_mc.height;
		}
		
		private void AddEmptyMessage()
		{
			// The clip is created once; later calls only make it visible again.
			if (mEmptyMessage_mc == null)
			{
				mEmptyMessage_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "EmptyCardText");
				addChild(mEmptyMessage_mc);
				Scale(mEmptyMessage_mc, LayoutUtils.MIN_SCALE);
		
				// 位置計算
				mEmptyMessage_mc.x = LayoutUtils.STAGE_W * 0.5f;
				// カードエリアの縦幅ハーフ部分
				var rect = TableRect;
				// Centered horizontally on the stage and vertically in the table area.
				mEmptyMessage_mc.y = rect.yMin + rect.height * 0.5f;
			}
			mEmptyMessage_mc.visible = true;
		}
		
		private void RemoveEmptyMessage()
		{
			if (mEmptyMessage_mc != null)
			{
				// The clip is detached and dropped, so the next empty state creates it again.
				removeChild(mEmptyMessage_mc);
				mEmptyMessage_mc = null;
			}
		}
	}
}

/*
 * Colosseum reward screen. A scaled asset holding a title and one MissionRewardCell per area
 * reward sits inside a masked scroll view, above a battle start footer. The construction order
 * matters: the scroll view height uses the footer height, the centring uses the scaled asset
 * width, and the opening animation needs the cells. On open, cells before the target index are
 * marked complete and the view scrolls to the current progress reward and focuses it. When a
 * reward was just earned, a completion animation plays first.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class PvPColosseumView : AppDisplayObjectContainer
	{
		ImmutableBattleAreaModel mArea;
		float mResizedScale;

		Rect mContentRect;

		Action<ImmutableRewardModel> mCardSelectCallback;
		Action mStartCallback;

		ScrollView mScrollView_mc;

		List<MissionRewardCell> mCells;
		BattleStartFooterView mFooter_mc;

		public PvPColosseumView(Rect rect, bool didGetReward, ImmutableBattleAreaModel area,
		                         Action<ImmutableRewardModel> cardSelectCallback, Action startCallback)
		{
			mContentRect = rect;
			// The layout is designed for a 1024-wide stage; a 768-wide rect gives a scale of 0.75.
			mResizedScale = mContentRect.width / 1024f;
			mArea = area;
			mCardSelectCallback = cardSelectCallback;
			mStartCallback = startCallback;

			AddChildren();
			Layout();

			AddScrollView();

			StartAnimation(didGetReward);
		}

		public override void Destroy()
		{
			RemoveScrollView();
			RemoveCells();
			RemoveFooter();

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();

			Scale(mAsset_mc, mResizedScale);
		}

		void AddChildren()
		{
			AddAsset();

			MovieClip rewardThumbnail_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "RewardTitle");
			mAsset_mc.addChild(rewardThumbnail_mc);

			// バトル開始フッター
			AddFooter();
		}

		void AddFooter()
		{
			mFooter_mc = new BattleStartFooterView(mArea.Stamina, NavigationBarStyle.PURPLE, () =>
			{
				mStartCallback();
			});
			addChild(mFooter_mc);
		}

		void AddScrollView()
		{
			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;

			float scrollBarWidth = 20f * mResizedScale;

			// The visible height is the content rect minus the footer. The view is inserted at
			// child index 0 so the footer draws above it.
			mScrollView_mc = new ScrollView(LayoutUtils.STAGE_W, mContentRect.height - mFooter_mc.height, scrollBarWidth, scrollBarWidth, 0);
			addChildAt(mScrollView_mc, 0);

			mScrollView_mc.y = mContentRect.y;
			mScrollView_mc.MaskEnabled = true;

			AddRewardCells();
		}

		void AddRewardCells()
		{
			int index = 0;
			int rewardTitleHeight = 111;
			float heightPerCell = MissionRewardCell.CELL_RECT.height;

			mCells = new List<MissionRewardCell>();

			mArea.Rewards.ForEach((ImmutableRewardModel reward) =>
			{
				MissionRewardCell cell = new MissionRewardCell((MissionRewardCell sender) =>
				{
					if (mCardSelectCallback != null)
					{
						mCardSelectCallback(sender.Reward);
					}
				});
				cell.Index = index;
				cell.Update(reward);
				// Cells stack below the 111-unit reward title. With cell height h, the third cell
				// (index 2) sits at 2h + 111; index advances after it is used.
				cell.y = heightPerCell * index++ + rewardTitleHeight;
				mAsset_mc.addChild(cell);

				mCells.Add(cell);
			});

			mScrollView_mc.AddItem(mAsset_mc);
          
			float restHeight = mAsset_mc.height;
			// Adds 200 scaled units of space after the cells, which is 150 at scale 0.75.
			float restSpace = 200 * mAsset_mc.scaleX;
			mScrollView_mc.ContentSize = new Vector2(LayoutUtils.STAGE_W, restHeight + restSpace);

			mScrollView_mc.ScrollBarHidden = true;
		}

		void RemoveFooter()
		{
			if (mFooter_mc != null)
			{
				mFooter_mc.Destroy();
				removeChild(mFooter_mc);
				mFooter_mc = null;
			}
		}

		void RemoveScrollView()
		{
			if (mScrollView_mc != null)
			{
				mScrollView_mc.Destroy();
				removeChild(mScrollView_mc);
			}
		}

		void RemoveCells()
		{
			if (mCells != null)
			{
				mCells.ForEach((MissionRewardCell cell) =>
				{
					cell.Destroy();
				});
				mCells = null;
			}
		}

		private TweenerObj ScrollToCell(int toIndex, float time, bool withFocus)
		{
			float offset = mScrollView_mc.PaddingTop;

			// toIndex が負の時に注意
			int index = Math.Min(toIndex, mArea.Rewards.Count - 1);

			if (index > 0)
			{
				MissionRewardCell cell = mCells[index];
				// Scrolls up by the cell's scaled position, then moves 20 units back down.
				offset -= cell.y * mAsset_mc.scaleX;
				offset += 20;
			}

			// Scrolling stays disabled until FocusFrame turns it back on. A scroll without focus
			// therefore leaves it off until a later focusing scroll finishes.
			mScrollView_mc.ScrollEnabled = false;
			return mScrollView_mc.ScrollTo(offset, time).OnComplete(() =>
			{
				if (withFocus)
				{
					SlideCellsForFocusFrame(index, 0.4f);
				}
			});
		}

		private void SlideCellsForFocusFrame(int toIndex, float time)
		{
			if (mCells == null) { return; }
			
			mCells.ForEach((MissionRewardCell cell) =>
			{
				// Cells above the target stay in place, and cells below move down by
				// FocusTotalHeight. The target cell moves down by FocusTopHeight before it is
				// focused, unless the area is cleared, in which case it is focused in place.
				if (cell.Index < toIndex) { return; }
                    
				if (cell.Index > toIndex)
				{
					float dy = cell.y + cell.FocusTotalHeight;
					MoveTo(cell, cell.x, dy, time, 0, false, "easeOutExpo");
				}
				else if (cell.Index == toIndex)
				{
					if (mArea.IsCleared)
					{
						FocusFrame(cell, time);
					}
					else
					{
						float dy = cell.y + cell.FocusTopHeight;
						MoveTo(cell, cell.x, dy, time, 0, false, "easeOutExpo").OnComplete(() =>
						{
							FocusFrame(cell, time);
						});                        
					}
				}
			});
		}

		private void FocusFrame(MissionRewardCell cell, float time)
		{
			if (mScrollView_mc == null) { return; }
 
			mScrollView_mc.ScrollEnabled = true;
			mScrollView_mc.ScrollBarHidden = true;

			cell.StartFocusInAnimation(time, mArea.WinCount, mArea.RestNeedWonForProgressReward, mArea.IsCleared)
				.OnComplete(() =>
			{
			});
		}

		private void StartAnimation(bool didGetReward)
		{
			if (mCells == null) { return; }

			bool isFirstAppeared = didGetReward;
			int progressIndex = mArea.GetProgressRewardIndex();

			int toIndex = progressIndex;
			if (didGetReward)
			{
				// Having just earned a reward, the view starts one step back at the reward just
				// won; progress index 3 gives toIndex 2.
				toIndex = Math.Max(0, progressIndex - 1);
			}

			// At progress index 0 there is no earlier reward, so the completion animation is
			// skipped.
			if (progressIndex == toIndex) { isFirstAppeared = false; }

			mCells.ForEach((MissionRewardCell cell) =>
			{
				if (cell.Index < toIndex)
				{
					// Rewards before the start index show as completed at once, without animation.
					cell.CompleteReward();
				}
			});

			if (isFirstAppeared)
			{
				ScrollToCell(toIndex, 0.5f, false).OnComplete(() =>
				{
					mCells[toIndex].StartCompleteRewardAnimation(0.1f).OnComplete(() =>
					{
						// The progress index is read again after the completion animation, and
						// that cell is the one focused.
						ScrollToCell(mArea.GetProgressRewardIndex(), 0.4f, true);
					});
				});
			}
			else
			{
				ScrollToCell(toIndex, 0.5f, true);
			}
		}
	}
}

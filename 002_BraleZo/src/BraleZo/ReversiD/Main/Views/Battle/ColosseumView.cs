/*
 * Shows a colosseum reward ladder: a title, one ColosseumRewardCell per area reward stacked inside
 * a scroll view, and a start footer that shows stamina and forwards deck and start taps. The
 * constructor builds the asset, title and footer, then runs Layout to scale the asset, and only
 * then calls AddScrollView, which reads the scaled asset width and the footer height.
 * StartAnimation scrolls to the progress reward, can play that reward's completion, and slides
 * later cells down to open a focus frame. A clock tick refreshes the footer stamina once no
 * half-stamina bonus remains.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using pumpkin.tweener;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>コロセウムのView</summary>
  public class ColosseumView : AppDisplayObjectContainer
  {
    private IBattleArea mArea;
    private MovieClip mTitle_mc;
    private ScrollView mScrollView_mc;
    private BattleStartFooterView mFooter_mc;
    private float mResizedScale;
    private Rect mContentRect;
    private List<ColosseumRewardCell> mCells;
    private Action<ImmutableRewardModel> mCardSelectCallback;
    private Action mStartCallback;
    private Action mSelectDeckCallback;

    public ColosseumView
    (Rect rect,
     IBattleArea area,
     Action<ImmutableRewardModel> cardSelectCallback,
     Action selectDeckCallback,
     Action startCallback)
    {
      mContentRect        = rect;
      // The scale is relative to a width of 1024. A rect 768 wide gives 0.75, which is used for
      // the asset and the scroll bar margins.
      mResizedScale       = mContentRect.width/1024;
      mArea               = area;
      mCardSelectCallback = cardSelectCallback;
      mSelectDeckCallback = selectDeckCallback;
      mStartCallback      = startCallback;

      AddChildren();
      Layout();
      AddScrollView();

      APIClock.Instance.RegisterTickEvent(OnTick);
    }

    // ==========================================================================
    //  Projectu Method
    // ==========================================================================

    public float ScrollY { get; set; }

    public override void Destroy() {
      // The tick is unhooked first so that OnTick cannot reach the footer after RemoveFooter has
      // nulled it.
      APIClock.Instance.UnregisterTickEvent(OnTick);
      RemoveScrollView();
      RemoveCells();
      RemoveFooter();
      base.Destroy();
    }

    public void StartAnimation(bool didGetReward, bool useAnimation, float scrollYIfUnuseAnimation) {
      // The cell list exists only after AddScrollView and is null again after Destroy, so in those
      // states this call does nothing.
      if (mCells == null) { return; }
      var flagAnimation = didGetReward && useAnimation;
      var progressIndex = BattleAreaHelper.GetProgressRewardIndex(mArea);
      // When a reward was just received, the animation starts one rung earlier. A progress index
      // of 3 gives toIndex 2, while 0 stays 0, and an unchanged index turns the animation off.
      var toIndex       = progressIndex;
      if (didGetReward) {
        toIndex = Math.Max(0, progressIndex-1);
      }
      if (progressIndex == toIndex) {
        flagAnimation = false;
      }

      // Step1. 遷移前のセルを処理
      mCells.ForEach((cell) => {
        // Cells above the starting rung are marked complete at once, with no animation.
        if (cell.Index < toIndex) {
          cell.CompleteReward();
        }
      });

      // This chain runs only when a reward was received, animation is on and the index moved. Its
      // last scroll rereads the progress index instead of reusing progressIndex.
      if (flagAnimation) {
        // Step2. 達成済みセルへスクロール
        ScrollToCell(toIndex, 0.5f, false).OnComplete(() => {
          // Step3. 達成済みセルの進捗達成アニメーション
          mCells[toIndex].StartCompleteRewardAnimation(0.1f).OnComplete(() => {
            // Step4. 達成済みセルへスクロールし、フォーカスフレームへ戻る
            ScrollToCell(BattleAreaHelper.GetProgressRewardIndex(mArea), 0.4f, true);
          });
        });
      } else if (!useAnimation) {
        // Without animation, the saved scroll offset is restored and the focus slide runs with
        // time 0, so the cells jump straight into place.
        mScrollView_mc.ScrollY = scrollYIfUnuseAnimation;
        SlideCellsForFocusFrame(toIndex, 0);
      } else {
        // Step4. 達成済みセルへスクロールし、フォーカスフレームへ戻る
        ScrollToCell(toIndex, 0.5f, true);
      }
    }

    // ==========================================================================
    //  Override Method
    // ==========================================================================

    protected override void Layout() {
      base.Layout();
      Scale(mAsset_mc, mResizedScale);
    }

    private void AddChildren() {
      AddAsset();
      AddTitle();
      AddFooter();
    }

    private void AddTitle() {
      mTitle_mc = LinkageSWF.CreateMovieClip(
          LinkageSWF.COLOSSEUM, "RewardTitle"
      );
      mAsset_mc.addChild(mTitle_mc);
    }

    private void AddFooter() {
      var staminaNow = BattleAreaHelper.GetBattleStaminaNow(mArea);

      if (mArea.IsCupColosseum) {
        mFooter_mc = new BattleStartFooterView(
          DeckType.CUP,
          delegate {
            mSelectDeckCallback();
          },
          delegate {
            mStartCallback();
          }
        );
      } else {
        mFooter_mc = new BattleStartFooterView(delegate { mStartCallback(); });
      }
      mFooter_mc.UpdateStamina(staminaNow);

      if (BattleAreaHelper.IsAllRewardsReceived(mArea)) {
        mFooter_mc.ChangeDarkStartButton(true);
      }

      if (mArea.IsDairyColosseum && LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM)) {
        mFooter_mc.ShowLiliaIcon();
      }

      if (!string.IsNullOrEmpty(mArea.StageSelectClick)) {
        mFooter_mc.SeClickEnabled = mArea.StageSelectClick;
      }

      addChild(mFooter_mc);
    }

    private void AddScrollView() {
      // タイトルX座標(ColosseumAssetのRewardTitle.swf)
      mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;

      // The viewport height leaves room for the footer. The margins scale too: 20 at scale 1.0
      // becomes 15 at 0.75.
      mScrollView_mc = new ScrollView(
        LayoutUtils.STAGE_W,
        mContentRect.height - mFooter_mc.BaseHeight,
        20*mResizedScale,     // scroll bar margin top
        20*mResizedScale,     // scroll bar margin bottom
        0                   // scroll bar margin left/right
      );
      // Index 0 keeps the scroll view behind the footer, which was added earlier.
      addChildAt(mScrollView_mc, 0);
      mScrollView_mc.y = (mContentRect.y);

      // The current scroll offset is mirrored into ScrollY so callers can read it back.
      mScrollView_mc.ScrollCallback = delegate(float now) {
        ScrollY = now;
      };

      AddRewardCells();
    }

    private void AddRewardCells() {
      var i = 0;
      var rewardTitleHeight = 111 + mTitle_mc.y;    // title + margin
      var heightPerCell     = ColosseumRewardCell.CELL_RECT.height;
      mCells                = new List<ColosseumRewardCell>();
      mArea.Rewards.ForEach(delegate(ImmutableRewardModel reward) {
        var cell = new ColosseumRewardCell(
          delegate(ColosseumRewardCell sender) {
            if (mCardSelectCallback != null) {
              mCardSelectCallback(sender.Reward);
            }
          }
        );
        cell.Index  = i;

        var needWonCount = BattleAreaHelper.GetDisplayNeedWinCount(mArea, i);
        cell.Update(needWonCount, reward);

        mAsset_mc.addChild(cell);
        mCells.Add(cell);
        // Cell i is placed i cell-heights below the title, in unscaled asset coordinates. With a
        // height of 100 and a title offset of 111, cell 2 lands at 311.
        cell.y = heightPerCell * i++ + rewardTitleHeight;
      });

      mScrollView_mc.AddItem(mAsset_mc);

      // The content height is measured after every cell is in place, plus a bottom margin scaled
      // like the asset.
      var scrollContentHeight = mAsset_mc.height;
      var bottomMargin        = 200*mAsset_mc.scaleX;   // body bottom margin
      mScrollView_mc.ContentSize = new Vector2(
        LayoutUtils.STAGE_W,
        scrollContentHeight + bottomMargin
      );
      mScrollView_mc.ScrollBarHidden = true;
    }

    private void RemoveFooter() {
      if (mFooter_mc != null) {
        mFooter_mc.Destroy();
        removeChild(mFooter_mc);
        mFooter_mc = null;
      }
    }

    private void RemoveScrollView() {
      if (mScrollView_mc != null) {
        mScrollView_mc.Destroy();
        removeChild(mScrollView_mc);
      }
    }

    private void RemoveCells() {
      if (mCells != null) {
        mCells.ForEach(delegate(ColosseumRewardCell cell) {
          cell.Destroy();
        });
        mCells = null;
      }
    }

    /// <summary>指定セルまでスクロールする</summary>
    /// <param name="toIndex">cell</param>
    /// <param name="time">scrollTime</param>
    /// <param name="withFocus"> フレームのフォーカスイン処理</param>
    private TweenerObj ScrollToCell(int toIndex, float time, bool withFocus) {
      // The target offset starts at the top padding, then moves up by the cell's scaled y and adds
      // 20; index 0 keeps only the padding. For example, cell y 311 at scale 0.75 with padding 10
      // gives 10 - 233.25 + 20 = -203.25.
      var scrollY = mScrollView_mc.PaddingTop;
      // The index is clamped so that a progress index past the last reward targets the last cell.
      var index   = Math.Min(toIndex, mArea.Rewards.Count-1);
      if (index > 0) {
        var cell = mCells[index];
        scrollY  -= cell.y * mAsset_mc.scaleX;
        scrollY  += 20;                             // margin
      }

      // scroll
      mScrollView_mc.ScrollEnabled = false;
      // User scrolling stays off from here until FocusFrame turns it back on.
      return mScrollView_mc.ScrollTo(scrollY, time).OnComplete(()=> {
        if (withFocus) {
          // A zero-time scroll passes zero on, so the slide is instant.
          SlideCellsForFocusFrame(index, time != 0 ? 0.4f : 0); // Step3.
        }
      });
    }

    private void SlideCellsForFocusFrame(int toIndex, float time) {
      if (mCells == null) { return; }

      // This uses the same clamp as ScrollToCell: any index past the last reward maps to the last
      // cell.
      toIndex = Math.Min(toIndex, mArea.Rewards.Count-1);

      if (time <= 0) {
        mCells.ForEach((cell) => {
          if (cell.Index < toIndex)       { return; }
          // Cells after the target drop by the full focus height, while cells before it stay put.
          if (cell.Index > toIndex) {
            var OFFSET_Y     = cell.FocusTotalHeight;
            cell.y      += OFFSET_Y;
          } else if (cell.Index == toIndex) {
            // When every reward has been received, the target cell is focused without first
            // shifting it down by its top height.
            if (BattleAreaHelper.IsAllRewardsReceived(mArea)) {
              FocusFrame(cell, time);
            } else {
              var OFFSET_Y = cell.FocusTopHeight;
              cell.y      += OFFSET_Y;
              FocusFrame(cell, time);
            }
          }
        });
      } else {
        mCells.ForEach((cell) => {
          if (cell.Index < toIndex)       { return; }
          if (cell.Index > toIndex) {
            var OFFSET_Y = cell.FocusTotalHeight;
            MoveTo(cell, cell.x, cell.y + OFFSET_Y, time, 0, false, "easeOutExpo");
          } else if (cell.Index == toIndex) {
            if (BattleAreaHelper.IsAllRewardsReceived(mArea)) {
              FocusFrame(cell, time);
            } else {
              var OFFSET_Y = cell.FocusTopHeight;
              // The focus animation waits for the slide to finish, so the frame opens only once
              // the cell is in place.
              MoveTo(cell, cell.x, cell.y + OFFSET_Y, time, 0, false, "easeOutExpo").OnComplete(() => {
                FocusFrame(cell, time);
              });
            }
          }
        });
      }
    }

    private void FocusFrame(ColosseumRewardCell cell, float time) {
      // FocusFrame is reached from tween callbacks, so it checks the scroll view first.
      if (mScrollView_mc == null) { return; }

      mScrollView_mc.ScrollEnabled   = true;
      mScrollView_mc.ScrollBarHidden = true;

      cell
        .StartFocusInAnimation(
          time,
          mArea.WinCount,
          BattleAreaHelper.RestNeedWonForProgressReward(mArea),
          BattleAreaHelper.IsAllRewardsReceived(mArea)
        )
        .OnComplete(() => { });
    }

    private void OnTick(object sender, APIClockEventArgs args) {
      // While a half-stamina bonus is active, nothing happens. The first tick without one stops
      // all further ticks and refreshes the footer stamina once.
      var isExistHalfStaminaBonusNow = BattleAreaHelper.ExistHalfStaminaBonusNow(mArea.BonusList);

      if (!isExistHalfStaminaBonusNow) {
        APIClock.Instance.UnregisterTickEvent(OnTick);
        var staminaNow = BattleAreaHelper.GetBattleStaminaNow(mArea);
        mFooter_mc.UpdateStamina(staminaNow);
      }
    }
  }
}

/*
 * Locked battle overlay: it dims the screen, shows the locked art for the PvP type, and counts
 * down to an end time with a text label and a six-segment fade. Nothing ticks until
 * StartCountDown, which slides the art up into place and hooks the shared clock tick. Each tick
 * updates the label, replays the fade, and once the end time is reached it shows a fixed label and
 * fires the completion callback a single time. Destroy unhooks the tick before tearing down the
 * children.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using UnityEngine;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using pumpkin.events;
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>ロックされているバトルボタン</summary>
  public class LockedBattleView : AppDisplayObjectContainer
  {
    private const string LABEL_FINISHED_COUNTDOWN = "あともう少し...";

    private Action mCompleteCallback;
    private PvPType mType;
    /// <summary>
    /// This is compared with APIClock.Instance.Now; any value at or below the current time counts
    /// as finished on the first update.
    /// </summary>
    private double mEndTime = 0;

    //views
    private DropshadowTextView mRest_mc;
    private CounterView mCounter_mc;

    public LockedBattleView(PvPType type, double endTime, Action completeCallback) {
      mType = type;
      mEndTime = endTime;
      mCompleteCallback = completeCallback;

      AddChildren();
      Layout();
    }

    public override void Destroy() {
      StopTimer();
      RemoveRestTime();
      RemoveCounter();
      mCompleteCallback = null;
      base.Destroy();
    }

    public void StartCountDown() {
      var defaultY = mAsset_mc.y;
      // Layout must already have run, so that defaultY is the centered position the art tweens
      // back to.
      mAsset_mc.y += 20;
      MoveTo(mAsset_mc, mAsset_mc.x, defaultY, 0.2f, 0, false, "easeOutExpo");
      StartTimer();
    }

    protected override void Layout() {
      base.Layout();

      var rectHeaderExcluded = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER;
      var resize = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
      Scale(mAsset_mc, resize);

      mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
      // The art is centered vertically in the area below the profile header, using its scaled
      // height.
      mAsset_mc.y = rectHeaderExcluded.y + (rectHeaderExcluded.height - mAsset_mc.height) * 0.5f;
    }

    private void AddChildren() {
      addChild(new BackgroundView(0.8f, true));

      //check type
      string assetName = null;
      // CLASS_MATCH, COLOSSEUM and CUP get their own art; QUICK and every other type fall back to
      // the friend battle art.
      switch (mType) {
        case PvPType.CLASS_MATCH: {
          assetName = "LockedClassMatchView";
          break;
        }
        case PvPType.COLOSSEUM:
        case PvPType.CUP: {
          assetName = "LockedEventBattleView";
          break;
        }
        case PvPType.QUICK:       //fall through
        default: {
          assetName = "LockedFriendBattleView";
          break;
        }
      }

      AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, assetName));
      AddRestTime();
      AddCounter();
    }

    private void AddRestTime() {
      var format = ReversidText.CreateFormat(
        ReversidText.FONT_MINCYO,
        ReversidText.COLOR_YELLOW_DARK,
        48,
        TextFieldAlign.CENTER,
        false,
        1.2f
      );
      mRest_mc = new DropshadowTextView(format, 800, 100, 0, 4);
      mAsset_mc.addChild(mRest_mc);
      mRest_mc.x = 30;
      mRest_mc.y = 645;
    }

    private void RemoveRestTime() {
      if (mRest_mc != null) {
        mRest_mc.Destroy();
        mAsset_mc.removeChild(mRest_mc);
        mRest_mc = null;
      }
    }

    private void AddCounter() {
      // This wraps the counter_mc clip that already exists in the asset, rather than creating new
      // art.
      var counter = AsMovieClip(mAsset_mc, "counter_mc");
      mCounter_mc = new CounterView(counter);
      mAsset_mc.addChild(mCounter_mc);
    }

    private void RemoveCounter() {
      if (mCounter_mc != null) {
        mCounter_mc.Destroy();
        mAsset_mc.removeChild(mCounter_mc);
        mCounter_mc = null;
      }
    }

    private void StartTimer() {
      // Update runs once right away so the label appears without waiting for the first tick.
      APIClock.Instance.TickEvent += OnTick;
      Update();
    }

    private void StopTimer() {
      APIClock.Instance.TickEvent -= OnTick;
    }

    private void OnTick(object sender, APIClockEventArgs args) {
      Update();
    }

    private void Update() {
      // The counter is null after Destroy, so a late tick unhooks itself instead of touching
      // removed views.
      if (mCounter_mc == null) {
        StopTimer();
        return;
      }

      UpdateRestTime();
      mCounter_mc.Animate();

      // This stays true on every later tick; CompleteOnce stops the callback from repeating while
      // the label keeps updating.
      if (IsFinishedCountDown) {
        CompleteOnce();
      }
    }

    private void UpdateRestTime() {
      var rest = IsFinishedCountDown
        ? LABEL_FINISHED_COUNTDOWN
        : DateTimeUtils.RestTime(APIClock.Instance.Now, mEndTime, true)
        ;

      if (mRest_mc.Text != rest) {
        mRest_mc.Text = rest;
      }
    }

    private bool IsFinishedCountDown {
      get {
        return mEndTime <= APIClock.Instance.Now;
      }
    }

    /// <summary>
    /// The callback is nulled after it is called, so only the first finished tick fires it.
    /// </summary>
    private void CompleteOnce() {
      if (mCompleteCallback != null) {
        mCompleteCallback();
        mCompleteCallback = null;
      }
    }
  }

  /// <summary>
  /// Drives the six child clips c_1_mc through c_6_mc inside the given asset.
  /// </summary>
  public class CounterView : AppDisplayObjectContainer
  {
    private const int PROGRESS_TOTAL = 6;

    public CounterView(MovieClip asset) : base(asset) {
      // Each segment starts dimmed at alpha 0.2, with its tweens removed.
      Stop();
    }

    public override void Destroy() {
      base.Destroy();
    }

    public void Animate() {
      AnimateProgress();
    }

    public void Stop() {
      for (var i = 1; i <= PROGRESS_TOTAL; i++) {
        var part = GetPart(i);
        RemoveTweens(part);
        part.alpha = 0.2f;
      }
    }

    private void AddChildren() { }

    private void AnimateProgress() {
      // The fades are staggered by 0.0625 per segment: c_1 gets 0.0625 and c_6 gets 0.375.
      var delayStep = 0.0625f;
      for (var i = 1; i <= PROGRESS_TOTAL; i++) {
        var part = GetPart(i);
        FadeIn(part, 0.1f, delayStep * i, true, "linear");
      }
    }

    private MovieClip GetPart(int i) {
      return AsMovieClip(mAsset_mc, "c_" + i + "_mc");
    }
  }
}

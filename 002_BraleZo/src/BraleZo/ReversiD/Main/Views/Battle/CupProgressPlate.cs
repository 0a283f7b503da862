/*
 * Progress plate shown in the cup views. It wraps a supplied movie clip and fills its left area
 * with the ranking, points and win counts and its right area with the ranking thresholds. The left
 * area's top-100 clip becomes a button that relays to a settable callback. The plate starts fully
 * transparent; StartAnimation makes it visible and can slide the two halves in from opposite sides
 * with a short bounce. Destroy releases the button, then clears tweens on each half and destroys
 * it.
 */
using System;
using pumpkin.events;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>
  /// カップ戦で使う進捗表示プレート
  /// </summary>
  public class CupProgressPlate : AppDisplayObjectContainer
  {
    private BattleScheduleTerm mTerm;
    private CupInfoModel mCupInfo;
    private CupTitleId mCupTitleId;
    private Action mTop100Callback;
    private UIButton mTop100Button;
    private CupProgressPlateLeft mLeft_mc;
    private CupProgressPlateRight mRight_mc;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:CupProgressPlate"/> class.
    /// </summary>
    /// <param name="asset">Asset.</param>
    /// <param name="term">Term.</param>
    /// <param name="info">Info.</param>
    /// <param name="cupTitleId">Cup title identifier.</param>
    public CupProgressPlate(pumpkin.display.MovieClip asset, BattleScheduleTerm term, CupInfoModel info, CupTitleId cupTitleId) : base(asset)
    {
      mTerm = term;
      mCupInfo = info;
      mCupTitleId = cupTitleId;
      // AddChildren must run before InitTop100Button, which takes its clip from mLeft_mc.
      this.AddChildren();
      this.InitTop100Button();
      this.Layout();
    }

    /// <summary>
    /// 破棄する
    /// </summary>
    public override void Destroy()
    {
      // The button goes first, then the left half and the right half.
      this.DestroyButtons();
      this.RemoveLeft();
      this.RemoveRight();
      base.Destroy();
    }

    /// <summary>
    /// トップ100ボタンが押された際のコールバックを設定
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void SetTop100Callback(Action callback)
    {
      mTop100Callback = callback;
    }

    /// <summary>
    /// バナーのアニメーションを開始する
    /// </summary>
    /// <param name="animated">アニメーションする場合はtrue</param>
    public void StartAnimation(bool animated)
    {
      // Without animation the plate simply becomes visible in place.
      this.alpha = 1;
      if (!animated)
      {
        return;
      }

      AudioManager.PlayAudioEvent("sfx_sys065_s");
      float time = 0.4f;
      string timing = "easeInExpo";
      float leftX = mLeft_mc.x;
      float rightX = mRight_mc.x;
      // Each half is pushed out by its own width and tweened back over 0.4 s; for example, a
      // 300-wide left half resting at x 50 starts at -250.
      mLeft_mc.x -= mLeft_mc.width;
      mRight_mc.x += mRight_mc.width;
      this.MoveTo(mLeft_mc, leftX, mLeft_mc.y, time, 0, false, timing);
      // Only the right tween's completion starts the second stage; both first-stage tweens share
      // the same duration.
      this.MoveTo(mRight_mc, rightX, mRight_mc.y, time, 0, false, timing).OnComplete(() =>
      {
        // Second stage: both halves jump 10 pixels outward past their rest positions (left to x 40
        // in the example) and bounce back in 0.2 s.
        mLeft_mc.x = leftX - 10;
        mRight_mc.x = rightX + 10;
        timing = "easeOutBounce";
        time = 0.2f;
        this.MoveTo(mLeft_mc, leftX, mLeft_mc.y, time, 0, false, timing);
        this.MoveTo(mRight_mc, rightX, mRight_mc.y, time, 0, false, timing);
      });
    }

    /// <summary>
    /// Layout this instance.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();
    }

    /// <summary>
    /// Adds the children.
    /// </summary>
    private void AddChildren()
    {
      this.AddLeft();
      this.AddRight();
    }

    /// <summary>
    /// 左エリアを表示する
    /// </summary>
    private void AddLeft()
    {
      pumpkin.display.MovieClip left_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "left_mc");
      // The left area receives the term, the title id and the battle area's ranking, point, win
      // count and consecutive win count.
      mLeft_mc = new CupProgressPlateLeft(left_mc, mTerm, mCupTitleId, mCupInfo.BattleArea.Ranking, mCupInfo.BattleArea.Point, mCupInfo.BattleArea.WinCount, mCupInfo.BattleArea.ContinuousWinCount);
      mAsset_mc.addChild(mLeft_mc);

      // ムービー時にLeftが動かないので初期値を設定
      this.alpha = 0f;
    }

    /// <summary>
    /// 左エリアを破棄する
    /// </summary>
    private void RemoveLeft()
    {
      if (null != mLeft_mc)
      {
        // Tweens on the clip are cleared before it is destroyed and detached.
        mLeft_mc.RemoveTweens(null);
        mLeft_mc.Destroy();
        mAsset_mc.removeChild(mLeft_mc);
        mLeft_mc = null;
      }
    }

    /// <summary>
    /// 右エリアを表示する
    /// </summary>
    private void AddRight()
    {
      pumpkin.display.MovieClip right_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "right_mc");
      // The right area needs only the title id and the ranking thresholds.
      mRight_mc = new CupProgressPlateRight(right_mc, mCupTitleId, mCupInfo.BattleArea.RankingThresholds);
      mAsset_mc.addChild(mRight_mc);
    }

    /// <summary>
    /// 右エリアを破棄する
    /// </summary>
    private void RemoveRight()
    {
      if (null != mRight_mc)
      {
        mRight_mc.RemoveTweens(null);
        mRight_mc.Destroy();
        mAsset_mc.removeChild(mRight_mc);
        mRight_mc = null;
      }
    }

    /// <summary>
    /// Inits the top100 button.
    /// </summary>
    private void InitTop100Button()
    {
      // The handler also checks mTop100Button, so it does nothing once DestroyButtons has nulled
      // it; the callback is read at press time.
      mTop100Button = new UIButton(mLeft_mc.Top100Button, (sender) =>
      {
        if (null != mTop100Button && null != mTop100Callback)
        {
          mTop100Callback();
        }
      });
    }

    /// <summary>
    /// Destroies the buttons.
    /// </summary>
    private void DestroyButtons()
    {
      if (null != mTop100Button)
      {
        mTop100Button.Destroy();
        mTop100Button = null;
      }
    }
  }
}

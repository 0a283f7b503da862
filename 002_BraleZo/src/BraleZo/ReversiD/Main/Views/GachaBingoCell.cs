/*
 * Drives one bingo cell. The layout clip marks the position, and CreateCell, CreateRay and
 * SetReward place new clips at its coordinates in its parent. Each IEnumerator method is a
 * coroutine that writes an AnimateOperation value to a display property every frame until the
 * operation stops waiting. Blink and RotateRay keep their operation so SetLight, HideRay and
 * Destroy can stop them; the other coroutines keep none. CreateCell must run before isLightOn,
 * SetLight or the blink methods, because they use the light clip it looks up.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
  public class GachaBingoCell
  {
    public int index { get; private set; }
    private MovieClip mCellLayoutMc;
    private MovieClip mCellMc;
    private MovieClip mActiveLightMc;
    private MovieClip mRayMc;
    private RewardThumbnail mRewardThumb;
    private AnimateOperation mBlinkAnim;
    private AnimateOperation mRayAnim;

    public GachaBingoCell(int index, MovieClip cellLayout)
    {
      this.index = index;
      mCellLayoutMc = cellLayout;
    }

    public bool isLightOn { get { return mActiveLightMc.visible; } }
    public float x { get { return mCellLayoutMc.x; } }
    public float y { get { return mCellLayoutMc.y; } }

    public void CreateCell(bool isChecked)
    {
      mCellMc = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA_BINGO, isChecked ? "BingoCellChecked" : "BingoCellNormal");
      mCellMc.stopAll();
      mActiveLightMc = mCellMc.getChildByName<MovieClip>("Light");
      SetLayout(mCellMc, mCellLayoutMc);
    }

    public void CreateRay()
    {
      mRayMc = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA_BINGO, "BingoCellRay");
      mRayMc.visible = false;
      SetLayout(mRayMc, mCellLayoutMc);
    }

    public void SetReward(RewardThumbnail rewardThumb, MovieClip rewardLayout)
    {
      mRewardThumb = rewardThumb;
      SetLayout(rewardThumb, rewardLayout);
    }

    private static void SetLayout(DisplayObjectContainer mc, DisplayObjectContainer layout)
    {
      mc.x = layout.x;
      mc.y = layout.y;
      // The position is copied first, then the clip is added to the layout's parent, so it sits
      // beside the layout clip rather than inside it.
      layout.parent.addChild(mc);
    }

    /// <summary>
    /// Takes the field by ref, so stopping also clears it; a null field is left alone.
    /// </summary>
    private static void StopAnim(ref AnimateOperation anim)
    {
      if (anim == null)
      {
        return;
      }
      anim.Stop();
      anim = null;
    }

    public IEnumerator Blink(AnimateOperation.Settings animSettings)
    {
      mActiveLightMc.visible = true;
      var anim = new AnimateOperation(0f, 1f, animSettings);
      mBlinkAnim = anim;
      while (anim.keepWaiting)
      {
        mActiveLightMc.alpha = anim.value;
        yield return null;
      }
    }

    public void SetLight(bool state)
    {
      StopAnim(ref mBlinkAnim);
      // Alpha is reset because a stopped blink can leave it partway.
      mActiveLightMc.alpha = 1f;
      mActiveLightMc.visible = state;
    }

    public IEnumerator PopupReward(AnimateOperation.Settings animSettings)
    {
      // The target is 20 below the current y; for example, 100 tweens to 80.
      var y = mRewardThumb.y - 20f;
      var anim = new AnimateOperation(mRewardThumb.y, y, animSettings);
      while (anim.keepWaiting)
      {
        mRewardThumb.y = anim.value;
        yield return null;
      }
    }

    public void HideReward()
    {
      if (mRewardThumb == null)
      {
        return;
      }
      mRewardThumb.visible = false;
    }

    public IEnumerator RotateRay(AnimateOperation.Settings animSettings)
    {
      mRayMc.visible = true;
      var anim = new AnimateOperation(0f, 360f, animSettings);
      mRayAnim = anim;
      while (anim.keepWaiting)
      {
        mRayMc.rotation = anim.value;
        yield return null;
      }
    }

    public void HideRay()
    {
      StopAnim(ref mRayAnim);
      mRayMc.visible = false;
    }

    public IEnumerator AddCheck(AnimateOperation.Settings animSettings)
    {
      CreateCell(true);
      SetLight(true);
      // Scales the new checked cell from 2 down to 1 while its light is on.
      var anim = new AnimateOperation(2f, 1f, animSettings);
      while (anim.keepWaiting)
      {
        float v = anim.value;
        mCellMc.scaleX = mCellMc.scaleY = v;
        yield return null;
      }
    }

    public IEnumerator BingoBlink(AnimateOperation.Settings animSettings)
    {
      var anim = new AnimateOperation(1f, 2f, animSettings);
      var bgMc = mCellMc.getChildByName<MovieClip>("Bg");
      while (anim.keepWaiting)
      {
        // Rounding the value, which runs from 1 to 2, picks frame 1 below 1.5 and frame 2 from 1.5
        // upward.
        var currentFrame = (int)Mathf.Round(anim.value);
        bgMc.gotoAndStop(currentFrame);
        mActiveLightMc.gotoAndStop(currentFrame);
        yield return null;
      }
    }

    public void Destroy()
    {
      StopAnim(ref mBlinkAnim);
      StopAnim(ref mRayAnim);
    }
  }
}

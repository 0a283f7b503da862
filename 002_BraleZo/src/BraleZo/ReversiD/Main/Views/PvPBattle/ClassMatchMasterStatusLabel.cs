/*
 * Status label for class matches, with two independent modes chosen by constructor. One mode
 * builds a current/total pair of texts around a delimiter, which SetLabel and the glow animation
 * update. The other builds a bitmap number padded to three digits, which CountUpAnimation fades
 * and rescales. Each method works only with the fields that its matching constructor creates.
 * StartAnimateIfRequired starts the glow coroutine itself, while CountUpAnimation returns a
 * routine for the caller to run.
 */
using System.Collections;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
  public class ClassMatchMasterStatusLabel : AppDisplayObjectContainer
  {
    private int mTotal;
    private int mCurrent;
    private UnityEngine.Color mColor;
    private ClassMatchStatusText mCurrent_txt;
    private ClassMatchStatusText mTotal_txt;

    /// <summary>
    /// Text mode: stores the values and color, then builds the labels.
    /// </summary>
    public ClassMatchMasterStatusLabel(int current, int total, UnityEngine.Color color)
    {
      this.mCurrent = current;
      this.mTotal = total;
      this.mColor = color;
      this.AddChildren();
      this.Layout();
    }

    /// <summary>
    /// Set only by the number-mode constructor; it stays null in text mode.
    /// </summary>
    public BitmapFontDisplay _numDisplay { get; private set; }

    public ClassMatchMasterStatusLabel(NumberStyle style, int current, float x, float y)
    {
      this._numDisplay = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.CENTER);
      this._numDisplay.Size = 100f;
      // Zero-padded to three digits: 7 shows as 007, while 1234 keeps all four digits.
      this._numDisplay.String = string.Format("{0:000}", current);
      this._numDisplay.x = x;
      this._numDisplay.y = y;
    }

    public override void Destroy()
    {
      // Only the number-mode display needs destroying here.
      if (this._numDisplay != null)
        this._numDisplay.Destroy();
      base.Destroy();
    }

    /// <summary>
    /// Text mode only; mCurrent_txt and mTotal_txt exist only after AddChildren.
    /// </summary>
    public void SetLabel(int newCurrent, int newTotal)
    {
      this.mCurrent = newCurrent;
      this.mCurrent_txt.Text = this.mCurrent.ToString();
      this.mTotal = newTotal;
      this.mTotal_txt.Text = this.mTotal.ToString();
    }

    public void StartAnimateIfRequired(bool required, int newCurrent, int newTotal)
    {
      if (!required)
        return;
      // The sound plays as the coroutine starts; nothing happens when required is false.
      UnityUtils.StartCoroutine(this.Animate(newCurrent, newTotal));
      Assets.AudioManager.PlayAudioEvent("sfx_sys052");
    }

    private void AddChildren()
    {
      // Each text is 100 wide; the delimiter sits 10 pixels after the current text, and the total
      // text follows directly after the delimiter.
      float maxWidth = 100f;
      this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassMatchStatusLabel"));
      pumpkin.display.MovieClip movieClip = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "delimiter_mc");

      this.mCurrent_txt = new ClassMatchStatusText(maxWidth, this.mColor);
      this.mCurrent_txt.Text = this.mCurrent.ToString();
      this.mAsset_mc.addChild(this.mCurrent_txt);

      movieClip.x = maxWidth + 10f;
      movieClip.y = 15f;

      this.mTotal_txt = new ClassMatchStatusText(maxWidth, this.mColor);
      this.mTotal_txt.x = movieClip.x + movieClip.width;
      this.mTotal_txt.Text = this.mTotal.ToString();
      this.mAsset_mc.addChild(this.mTotal_txt);
    }

    private IEnumerator Animate(int newCurrent, int newTotal)
    {
      // Cleared when the glow's fade-in finishes; the coroutine keeps yielding until then.
      bool animating = true;
      pumpkin.display.MovieClip glow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ImageStatusGlow");
      this.addChild(glow_mc);
      glow_mc.blendMode = 100;
      glow_mc.x = -70f;
      glow_mc.y = 30f;
      this.Scale(glow_mc, 0.8f);
      // The glow fades in over 0.15 s, then fades out over 0.3 s while shrinking to zero over 0.8
      // s.
      FadeIn(glow_mc, 0.15f).OnComplete((TweenerObj.Callback) (() =>
      {
        FadeOut(glow_mc, 0.3f);
        ScaleTo(glow_mc, 0.0f, 0.8f, 0.0f, false, "easeInOutQuart");
        animating = false;
      }));
      // The labels change 0.1 s in, while the glow is still fading in, and the new current value
      // fades in over 0.2 s.
      yield return new UnityEngine.WaitForSeconds(0.1f);
      this.SetLabel(newCurrent, newTotal);
      this.mCurrent_txt.alpha = 0f;
      FadeIn(mCurrent_txt, 0.2f);
      while (animating)
        yield return null;
    }

    /// <summary>
    /// Number mode only: fade out in 0.15 s, swap the text, then fade in and shrink from 1.5 to 1
    /// together over 0.3 s.
    /// </summary>
    public IEnumerator CountUpAnimation(int count)
    {
      return Routine2.Serial(
        Tween.Create(1, 0, 0.15f, 0, Easing.linear)
          .OnUpdate(v => {
            this._numDisplay.alpha = v;
          })
          .ToRoutine(),
        Routine2.Func(() => {
          this._numDisplay.String = string.Format("{0:000}", count);
        }),
        Routine2.Parallel(
          Tween.Create(0, 1, 0.3f, 0, Easing.linear)
            .OnUpdate(v => {
              this._numDisplay.alpha = v;
            })
            .ToRoutine(),
          Tween.Create(1.5f, 1, 0.3f, 0, Easing.linear)
            .OnUpdate(v => {
              this._numDisplay.scaleX = this._numDisplay.scaleY = v;
            })
            .ToRoutine()
        )
      );
    }
  }
}

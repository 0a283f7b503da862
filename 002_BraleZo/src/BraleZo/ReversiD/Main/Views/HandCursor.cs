using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>
  /// Hand cursor.
  /// </summary>
  public class HandCursor : AppDisplayObjectContainer
  {
    /// <summary>
    /// Coroutine of hand motion.
    /// </summary>
    private IEnumerator mHandMotion;
    /// <summary>
    /// Coroutine of light motion.
    /// </summary>
    private IEnumerator mLightMotion;
    /// <summary>
    /// y position of mHand_mc.
    /// </summary>
    private float mHandBaseY;
    /// <summary>
    /// The hand's point is different overwhelmingly when set it to a parameter. After a modification, consider to correct the offset.
    /// </summary>
    private float mOffset;
    /// <summary>
    /// Force of motion. (0 ~ 1)
    /// </summary>
    private float mForce = 1;
    /// <summary>
    /// WaitForSeconds(1).
    /// -> mHandMotion = HMotion() : waiting at the mHandMotion beginning for 1 second.
    /// -> mLightMotion = LMotion() : waiting at the mLightMotion beginning for 1 second.
    /// </summary>
    private WaitForSeconds mWaitForOneSecond = new WaitForSeconds(1);
    /// <summary>
    /// Lights graphics.
    /// -> Sparkle.
    /// </summary>
    private MovieClip mLights_mc;
    /// <summary>
    /// Hand graphics.
    /// -> Hand.
    /// </summary>
    private MovieClip mHand_mc;
    public HandCursor()
    {
      AddChildren();
      Layout();
    }
    /// <summary>
    /// Destroy this view.
    /// </summary>
    public override void Destroy()
    {
      StopMotion();
      base.Destroy();
    }
    /// <summary>
    /// Hide this view.
    /// </summary>
    public void Hide()
    {
      visible = false;
    }
    /// <summary>
    /// A method to hide a hand (mHand_mc).
    /// It is used at the end of the ExContinueView evolution.
    /// </summary>
    public void HideHand()
    {
      mHand_mc.visible = false;
    }
    /// <summary>
    /// Get resize layout.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();
    }
    /// <summary>
    /// Add child display objects.
    /// </summary>
    /// <remarks>
    /// Add at : constructor<br/>
    /// </remarks>
    private void AddChildren()
    {
      AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "HandCursor"));
      mHand_mc = AsMovieClip(mAsset_mc, "hand_mc");
      // The rest position is taken from the asset so every motion is an offset from it.
      mHandBaseY = mHand_mc.y;
      mLights_mc = AsMovieClip(mAsset_mc, "light_mc");
      // The view starts transparent and HandMotion shows it after its first one-second wait.
      alpha = 0;

      // motion on
      StartMotion();
    }
    /// <summary>
    /// Start motion.
    /// -> AddChildren
    /// </summary>
    private void StartMotion()
    {
      mHandMotion = HandMotion();
      mLightMotion = LightMotion();
      UnityUtils.StartCoroutine(mHandMotion);
      UnityUtils.StartCoroutine(mLightMotion);
    }
    /// <summary>
    /// Stop motion.
    /// -> Destroy
    /// </summary>
    private void StopMotion()
    {
      UnityUtils.StopCoroutine(mHandMotion);
      UnityUtils.StopCoroutine(mLightMotion);
    }
    /// <summary>
    /// Hand motion.
    /// -> StartMotion
    /// </summary>
    private IEnumerator HandMotion()
    {
      // One WaitForSeconds instance is shared by both coroutines and every loop.
      yield return mWaitForOneSecond;

      // Start the hand 10 units lower, scaled by mForce, which matches the tween's low point at v
      // of 1.
      mHand_mc.y = mHandBaseY + mOffset + 10 * mForce;
      alpha = 1;
      while (true)
      {
        // Each loop starts a new one-second bob, half a second down and half back, and waits a
        // second. StopMotion stops only this outer loop, not a bob already started.
        UnityUtils.StartCoroutine(
          Routine2.Serial(
            Tween.Create(2f, 0f, 0.5f, 0f, Easing.easeInExpo).OnUpdate(
              v =>
              {
                mHand_mc.y = mHandBaseY + mOffset + v * 10f * mForce;
              }
            ).ToRoutine(),
            Tween.Create(0f, 2f, 0.5f, 0f, Easing.easeOutExpo).OnUpdate(
              v =>
              {
                mHand_mc.y = mHandBaseY + mOffset + v * 10 * mForce;
              }
            ).ToRoutine()
          )
        );
        yield return mWaitForOneSecond;
      }
    }
    /// <summary>
    /// Light motion.
    /// -> StartMotion
    /// </summary>
    private IEnumerator LightMotion()
    {
      mLights_mc.alpha = 0;
      yield return mWaitForOneSecond;

      while (true)
      {
        // Each second the sparkle waits 0.6 seconds, then fades and grows together. It overlaps
        // the next cycle, because the sequence runs 1.4 seconds.
        UnityUtils.StartCoroutine(
          Routine2.Serial(
            Routine2.Wait(0.6f),
            Routine2.Func(() => { mLights_mc.scaleX = mLights_mc.scaleY = 1f; }),
            Routine2.Parallel(
              Tween.Create(1f, 0f, 0.8f, 0f, Easing.easeOutQuad).OnUpdate(
                v =>
                {
                  mLights_mc.alpha = v;
                }
              ).ToRoutine(),
              Tween.Create(1f, 1.3f, 0.4f, 0f, Easing.easeOutQuad).OnUpdate(
                v =>
                { mLights_mc.scaleX = mLights_mc.scaleY = v; }
              ).ToRoutine()
            )
          )
        );
        yield return mWaitForOneSecond;
      }
    }
  }
}

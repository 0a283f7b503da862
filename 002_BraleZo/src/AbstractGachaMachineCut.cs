/*
 * Base for a timed gacha cut scene. Setup stores the result, scene objects and completion
 * callback, then asks the subclass for the total length. Each Update advances an elapsed clock,
 * fires callbacks queued with AddTimer once their time has passed, and fires the completion
 * callback once the clock exceeds the total. Appear finishes every running DOTween tween before
 * the subclass starts its animation and audio. The protected helpers tween the light, camera and
 * fade masks held by GachaMachineMain, so they need Setup to have run. Destroy removes the cut
 * object and drops all references and pending timers.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

public abstract class AbstractGachaMachineCut : IGachaMachineCut
{
  protected ImmutableGachaResultModel mResult;
  /// <summary>
  /// Fire time for each callback, keyed by the delegate itself, so the same delegate can be pending
  /// only once.
  /// </summary>
  private Dictionary<Action, float> mActionTimes = new Dictionary<Action, float>();
  /// <summary>
  /// Pending callbacks in insertion order; callbacks that fall due in the same frame fire in this
  /// order.
  /// </summary>
  private List<Action> mActions = new List<Action>();
  private float mCurrentDuration;
  protected float mTotalDuration;
  protected Action mCompleteCallback;
  protected string mBestRarityString;
  protected GameObject mCut;
  protected GachaMachineMain mGachaMachineMain;

  protected abstract float GetTotalDuration();

  protected abstract void StartAnimation();

  protected abstract void PlayAudios();

  public void Setup(ImmutableGachaResultModel result, string bestRarityString, GachaMachineMain gachaMachineMain,
    GameObject cut, Action completeCallback)
  {
    mResult = result;
    mBestRarityString = bestRarityString;
    mGachaMachineMain = gachaMachineMain;
    mCut = cut;
    mCompleteCallback = completeCallback;
    // The fields are assigned first, so the subclass can read them while computing its length.
    mTotalDuration = GetTotalDuration();
    mCurrentDuration = 0;
  }

  public virtual void Ready()
  {
  }

  public void Update(float deltaTime)
  {
    mCurrentDuration += deltaTime;
    
    // i advances only when nothing was removed, because RemoveAt shifts the next item into slot i.
    for (var i = 0; i < mActions.Count;)
    {
      var action = mActions[i];
      var time = mActionTimes[action];

      if (time <= mCurrentDuration)
      {
        action.Invoke();
        mActionTimes.Remove(action);
        mActions.RemoveAt(i);
      }
      else
      {
        i++;
      }
    }

    // The test is strictly greater: with a total of 2, the callback fires on the first frame after
    // elapsed time passes 2. Clearing it afterwards keeps it to a single call.
    if (mCurrentDuration > mTotalDuration)
    {
      if (mCompleteCallback != null)
      {
        mCompleteCallback();
        mCompleteCallback = null;
      }
    }
  }

  public virtual void Destroy()
  {
    UnityEngine.Object.Destroy(mCut);
    mCut = null;
    mResult = null;
    mGachaMachineMain = null;
    mActionTimes.Clear();
    mActions.Clear();
    mCompleteCallback = null;
  }


  public void Appear()
  {
    // Passing true completes each tween rather than just stopping it, so earlier fades and moves
    // land at their end values.
    DOTween.KillAll(true);
    StartAnimation();
    PlayAudios();
  }

  protected void Highlight(float time, float from, float to = 0.65f)
  {
    var light = mGachaMachineMain.Light;

    DG.Tweening.DOTween
      .To(() => light.intensity, (val) => { light.intensity = val + 0.7f; }, to, time)
      .SetEase(Ease.OutExpo);
  }

  protected void Swing(float value, float time = 1f)
  {
    // Shakes only along Z with strength value, vibrato 10 and randomness 90, and the shake fades
    // out.
    mGachaMachineMain.MainCameraTf.DOShakePosition(time, new Vector3(0, 0, value), 10, 90, false, true);
  }

  protected void SetUpCamera(Vector3 position, Vector3 rotation)
  {
    mGachaMachineMain.MainCameraTf.position = position;
    mGachaMachineMain.MainCameraTf.eulerAngles = rotation;
  }

  protected void MoveAddCamera(Vector3 position, float time, DG.Tweening.Ease ease = DG.Tweening.Ease.InQuad,
    bool forceStop = true)
  {
    // A zero time applies the offset instantly. Otherwise a relative tween moves the camera by
    // position from wherever it currently is.
    if (time == 0f)
    {
      var newPos = mGachaMachineMain.MainCameraTf.position + position;
      mGachaMachineMain.MainCameraTf.position = newPos;
      return;
    }

    mGachaMachineMain.MainCameraTf.DOMove(position, time)
      .SetEase(ease)
      .SetRelative(true);
  }

  protected void FadeIn(float time, Ease ease = Ease.OutQuart)
  {
    mGachaMachineMain.SetBlackMask(true);
    Material mat = mGachaMachineMain.BlackMask.material;
    // SetUpdate(true) makes the fade ignore Time.timeScale; the mask is hidden once alpha reaches
    // 0.
    DOTween.ToAlpha(() => mat.color, (Color color) => { mat.color = color; }, 0f, time).SetUpdate(true)
      .SetEase(ease).OnComplete(() => { mGachaMachineMain.SetBlackMask(false); });
  }

  protected void FadeOut(float time, Ease ease = Ease.InQuart)
  {
    mGachaMachineMain.SetBlackMask(true);
    Material mat = mGachaMachineMain.BlackMask.material;
    DOTween.ToAlpha(() => mat.color, (Color color) => { mat.color = color; }, 1f, time).SetUpdate(true)
      .SetEase(ease);
  }

  protected void FadeInWhiteShort()
  {
    mGachaMachineMain.SetWhiteMask(true);
    Material mat = mGachaMachineMain.WhiteMask.material;
    mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 0);
    // Alpha rises from 0 to 1 in 0.05 s, holds for 0.0334 s, then falls back to 0 in 0.05 s. That
    // is about 0.133 s in total, after which the mask is hidden.
    Sequence sequence = DOTween.Sequence();
    sequence.SetUpdate(true);
    sequence.Append(DOTween.ToAlpha(() => mat.color, (Color color) => { mat.color = color; }, 1f, 0.05f));
    sequence.AppendInterval(0.0334f); /* 0.05f * 0.668 */
    sequence.Append(DOTween.ToAlpha(() => mat.color, (Color color) => { mat.color = color; }, 0f, 0.05f)
      .OnComplete(() => { mGachaMachineMain.SetWhiteMask(false); }));
  }

  protected void FadeInWhiteLong()
  {
    mGachaMachineMain.SetWhiteMask(true);
    Material mat = mGachaMachineMain.WhiteMask.material;
    mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 0);
    // Same shape as the short flash: 0.67 + 0.68 + 0.67 = 2.02 s.
    Sequence sequence = DOTween.Sequence();
    sequence.SetUpdate(true);
    sequence.Append(DOTween.ToAlpha(() => mat.color, (Color color) => { mat.color = color; }, 1f, 0.67f));
    sequence.AppendInterval(0.68f); /* 0.67f * 1.015 */
    sequence.Append(DOTween.ToAlpha(() => mat.color, (Color color) => { mat.color = color; }, 0f, 0.67f)
      .OnComplete(() => { mGachaMachineMain.SetWhiteMask(false); }));
  }

  protected void AddTimer(float keyTime, Action callback)
  {
    // Re-adding a callback overwrites its time but keeps its place in the order.
    mActionTimes[callback] = keyTime;

    if (!mActions.Contains(callback))
    {
      mActions.Add(callback);
    }
  }
}

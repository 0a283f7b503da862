/*
 * Base view for a cup-event term screen. A subclass supplies the asset through CreateAsset and
 * calls Build, which adds the children, scales and centers the asset, and then wraps it in a
 * vertical ScrollView. The base owns a CupProgressPlate that a subclass adds through AddPlate,
 * optional deck and detail buttons, and four callbacks that button presses and subclass selections
 * relay to. Every relay reads its callback field at press time, so the setters may be called after
 * construction. Destroy tears down the scroll view, the plate and the buttons and clears all
 * callbacks before destroying the base container.
 */
using System;
using UnityEngine;
using pumpkin.events;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>
  /// カップ戦タームビュー上のクラス
  /// </summary>
  public abstract class AbstractCupTermView : AppDisplayObjectContainer
  {
    protected BattleScheduleTerm mTerm;
    protected CupInfoModel mCupInfo;
    /// <summary>
    /// Title id passed to CupProgressPlate; a subclass must set it before Build, because AddPlate
    /// reads it during AddChildren.
    /// </summary>
    protected CupTitleId mDisplayCupTitlId;
    protected float mResizedScale;
    protected Rect mContentRect;
    protected Action mTop100Callback;
    private Action mDeckCallback;
    private Action mStartBattleCallback;
    private Action mDetailtCallback;
    private UIShiftDownButton mDeckButton;
    private UIShiftDownButton mDetailButton;
    private ScrollView mScrollView_mc;
    private CupProgressPlate mPlate_mc;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:AbstractCupTermView"/> class.
    /// </summary>
    /// <param name="rect">Rect.</param>
    /// <param name="term">Term.</param>
    /// <param name="info">Info.</param>
    public AbstractCupTermView(Rect rect, BattleScheduleTerm term, CupInfoModel info)
    {
      mContentRect = rect;
      // Ratio of content width to a 1024-wide layout, fixed for the view's lifetime; for example,
      // a width of 768 gives 0.75.
      mResizedScale = mContentRect.width / 1024f;
      mTerm = term;
      mCupInfo = info;
    }

    /// <summary>
    /// The scroll view goes first, then the plate and the buttons; DestroyButtons also clears the
    /// callback fields, so no relay fires afterwards.
    /// </summary>
    public override void Destroy()
    {
      this.RemoveScrollView();
      this.RemovePlate();
      this.DestroyButtons();
      base.Destroy();
    }

    /// <summary>
    /// 設定ボタンを押したときのコールバックを設定します
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void SetDeckCallback(Action callback)
    {
      mDeckCallback = callback;
    }

    /// <summary>
    /// バトル開始ボタンを押したときのコールバックを設定します
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void SetStartBattleCallback(Action callback)
    {
      mStartBattleCallback = callback;
    }

    /// <summary>
    /// 詳細ボタンを押したときのコールバックを設定します
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void SetDetailCallback(Action callback)
    {
      mDetailtCallback = callback;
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
    /// ビューのアニメーションを開始する
    /// </summary>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    public virtual void StartAnimation(bool animated)
    {
      // The plate exists only if the subclass called AddPlate and RemovePlate has not run;
      // otherwise this does nothing.
      if (null != mPlate_mc)
      {
        mPlate_mc.StartAnimation(animated);
      }
    }

    /// <summary>
    /// Shows the battle count baloon.
    /// </summary>
    /// <param name="date">Date.</param>
    /// <param name="battlecount">Battlecount.</param>
    /// <param name="term">Term.</param>
    public virtual void ShowBattleCountBaloon(int date, int battlecount, BattleScheduleTerm term)
    {
    }

    /// <summary>
    /// Layout this instance.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();
      // Scales the asset to the content width, then centers it on the stage; for example, STAGE_W
      // 1024 and a 768-wide asset give x 128.
      this.Scale(mAsset_mc, mResizedScale);
      mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
    }

    /// <summary>
    /// Adds the children.
    /// </summary>
    protected virtual void AddChildren()
    {
      // Overrides call this first, so mAsset_mc exists before AddPlate or the point badge read it.
      this.AddAsset(this.CreateAsset());
    }

    /// <summary>
    /// スクロールできる領域の高さを返す
    /// </summary>
    /// <returns>The scroll area height.</returns>
    protected virtual float GetScrollAreaHeight()
    {
      // By default the whole content rect scrolls; overrides subtract space for fixed parts.
      return mContentRect.height;
    }

    /// <summary>
    /// CupTitleIdが存在するか
    /// </summary>
    /// <returns><c>true</c>, if cup title identifier was existed, <c>false</c> otherwise.</returns>
    protected bool IsExistCupTitleId()
    {
      return mDisplayCupTitlId != CupTitleId.UNKNOWN;
    }

    /// <summary>
    /// ボタンを押した際に入る余白を返す
    /// </summary>
    /// <returns>The top margin.</returns>
    protected virtual float GetTopMargin()
    {
      // Unscaled value; AddScrollView multiplies it by mResizedScale, so 40 becomes 30 at scale
      // 0.75.
      return 40f;
    }

    /// <summary>
    /// ビューを組み立てる
    /// </summary>
    protected void Build()
    {
      // Order matters. Layout needs the asset already added. AddScrollView measures the laid-out
      // asset and calls the overridable GetScrollAreaHeight and GetTopMargin, which may depend on
      // children created in AddChildren.
      this.AddChildren();
      this.Layout();
      this.AddScrollView();
    }

    /// <summary>
    /// Inits the button.
    /// </summary>
    protected void InitDeckButton()
    {
      // Needs mAsset_mc, so it runs after Build; the handler reads mDeckCallback on each press,
      // not when the button is made.
      pumpkin.display.MovieClip btnAsset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "deck_btn");
      mDeckButton = new UIShiftDownButton(btnAsset, (sender) =>
      {
        /// 設定ボタンを押した時のコールバック
        if (null != mDeckCallback)
        {
          mDeckCallback();
        }
      });
    }

    /// <summary>
    /// Inits the button.
    /// </summary>
    protected virtual void InitDetailButton()
    {
      pumpkin.display.MovieClip btnAsset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "detail_btn");
      mDetailButton = new UIShiftDownButton(btnAsset, (sender) =>
      {
        if (null != mDetailtCallback)
        {
          mDetailtCallback();
        }
      });
    }

    /// <summary>
    /// 外から設定ボタンを押した場合
    /// </summary>
    protected void SelectDeck()
    {
      // Lets a subclass, for example from a footer press, fire the same callback as the deck
      // button without a button instance.
      if (null != mDeckCallback)
      {
        mDeckCallback();
      }
    }

    /// <summary>
    /// 外からバトル開始ボタンを押した場合
    /// </summary>
    protected void SelectStartBattle()
    {
      if (null != mStartBattleCallback)
      {
        mStartBattleCallback();
      }
    }

    /// <summary>
    /// AddPlate
    /// </summary>
    protected void AddPlate()
    {
      pumpkin.display.MovieClip plate_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "plate_mc");
      // Needs mAsset_mc and mDisplayCupTitlId already set; the plate's top-100 press is relayed to
      // mTop100Callback, which is looked up when pressed.
      mPlate_mc = new CupProgressPlate(plate_mc, this.mTerm, this.mCupInfo, this.mDisplayCupTitlId);
      mPlate_mc.SetTop100Callback(() => {
        if (null != mTop100Callback)
        {
          mTop100Callback();
        }
      });
      mAsset_mc.addChild(mPlate_mc);
    }

    /// <summary>
    /// RemovePlate
    /// </summary>
    protected void RemovePlate()
    {
      // Destroys the plate before detaching it, then nulls the field so StartAnimation becomes a
      // no-op.
      if (null != mPlate_mc)
      {
        mPlate_mc.Destroy();
        mAsset_mc.removeChild(mPlate_mc);
        mPlate_mc = null;
      }
    }

    /// <summary>
    /// スクロール処理を追加する
    /// </summary>
    private void AddScrollView()
    {
      // Despite its name, x holds the content rect's top edge and becomes the scroll view's y.
      float x = mContentRect.y;
      float width = LayoutUtils.STAGE_W;
      float height = this.GetScrollAreaHeight();
      float topMargin = this.GetTopMargin() * mResizedScale;
      mScrollView_mc = new ScrollView(width, height, topMargin, 0, 0);
      mScrollView_mc.AddItem(mAsset_mc);
      // Content height adds 20 scaled pixels below the asset; for example, 1500 tall at scale 0.75
      // gives 1515.
      Vector2 contentSize = new Vector2(width, mAsset_mc.height + 20f * mAsset_mc.scaleX);
      mScrollView_mc.ContentSize = contentSize;
      mScrollView_mc.ScrollBarHidden = true;
      // Inserted at index 0, so children added directly to this view, such as a footer, are drawn
      // above the scrolling content.
      this.addChildAt(mScrollView_mc, 0);
      // The width equals STAGE_W, so this evaluates to 0.
      mScrollView_mc.x = (LayoutUtils.STAGE_W - width) * 0.5f;
      mScrollView_mc.y = x;
    }

    /// <summary>
    /// スクロール処理を解放する
    /// </summary>
    private void RemoveScrollView()
    {
      if (null != mScrollView_mc)
      {
        mScrollView_mc.Destroy();
        this.removeChild(mScrollView_mc);
      }
    }

    /// <summary>
    /// 作成したボタンをすべて解放する
    /// </summary>
    private void DestroyButtons()
    {
      // Clears all four callbacks, including the start-battle and top-100 ones that have no button
      // of their own in this class.
      mDeckCallback = null;
      mTop100Callback = null;
      mDetailtCallback = null;
      mStartBattleCallback = null;
      if (null != mDeckButton)
      {
        mDeckButton.Destroy();
        mDeckButton = null;
      }
      if (null != mDetailButton)
      {
        mDetailButton.Destroy();
        mDetailButton = null;
      }
    }

    /// <summary>
    /// Returns the term-specific asset; it is called once, from AddChildren.
    /// </summary>
    protected abstract pumpkin.display.MovieClip CreateAsset();
  }
}

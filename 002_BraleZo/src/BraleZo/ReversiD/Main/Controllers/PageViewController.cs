/*
 * Shows a sliding page view with a page indicator and left and right arrow buttons, and moves
 * between pages when the user swipes or taps an arrow. Appear registers OnSwipeEvent with the
 * scene's swipe recognizer, and Disappear and Destroy unregister it before tearing the children
 * down. AddChildren builds the display tree. Subclasses supply the page counts; the base versions
 * return 0. A page change first places the page view one full stage width or height off screen,
 * then tweens it back to the origin, so the new content slides in. On each tween step, the page
 * control's alpha is refreshed from the vertical offset.
 */
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class PageViewController : AppViewController
  {
    /// <summary>
    /// Outer layer, inserted at index 0 of mView_mc so it sits behind the controller's other views.
    /// It holds the page view, the page control and the arrows, and RemoveChildren uses it to tell
    /// whether anything is built.
    /// </summary>
    private DisplayObjectContainer mPageContainer_mc;
    /// <summary>
    /// Sliding layer whose x/y is the current drag or transition offset; the rest position is 0,0.
    /// </summary>
    private AppDisplayObjectContainer mPageView_mc;
    private UIShiftDownButton mLeftArrowButton;
    private UIShiftDownButton mRightArrowButton;
    private PageControl mPageControl_mc;
    private MovieClip mLeftArrow_mc;
    private MovieClip mRightArrow_mc;
    
    /// <summary>
    /// When false, OnSwipeEvent ignores every gesture.
    /// </summary>
    protected bool mSwipeEnabled = true;
    
    /// <summary>
    /// Page numbers are 1-based. UpdateHorizontalArrows treats 1 as the first page, and the page
    /// control's SelectedIndex is page - 1.
    /// </summary>
    public PageViewController(DisplayObjectContainer container, int currentHorizontalPage, int currentVerticalPage): base(container)
    {
      this.CurrentHorizontalPage = currentHorizontalPage;
      this.CurrentVerticalPage = currentVerticalPage;
    }
    
    public int CurrentHorizontalPage {
      get;
      set;
    }
    
    public int CurrentVerticalPage {
      get;
      set;
    }
    
    /// <summary>
    /// Reads mPageView_mc, so it needs AddChildren to have run first.
    /// </summary>
    public Vector2 CurrentPageViewPosition {
      get {
        return new Vector2(mPageView_mc.x, mPageView_mc.y);
      }
    }
    
    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      RegisterSwipeRecognizer();
    }
    
    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
      UnregisterSwipeRecognizer();
      RemoveChildren();
    }
    
    public override void Destroy()
    {
      UnregisterSwipeRecognizer();
      RemoveChildren();
      base.Destroy();
    }
    
    /// <summary>
    /// Puts the control's bottom edge offsetY, scaled by scaleX, above toY. Example: toY 600,
    /// height 20, scaleX 0.5 gives 600 - 20 - 15 = 565.
    /// </summary>
    public void SetPageControlY(float toY, float offsetY = 30)
    {
      if (mPageControl_mc != null) {
        mPageControl_mc.y = toY - mPageControl_mc.height - offsetY * mPageControl_mc.scaleX;
      }
    }
    
    /// <summary>
    /// Returning 0 when there is no control lets callers lay out without a null check.
    /// </summary>
    public float GetPageControlHeight()
    {
      if (mPageControl_mc == null) {
        return 0;
      }
      return mPageControl_mc.height;
    }
    
    /// <summary>
    /// Rebuilds the control with the current page total and keeps its y. The page container must
    /// already exist.
    /// </summary>
    public void ReloadPageControl()
    {
      AddPageControl();
    }
    
    /// <summary>
    /// The old view's offset is read before RemoveChildren discards it, so a rebuilt view starts
    /// where the old one was and then tweens home. The first build starts at 0,0.
    /// </summary>
    protected virtual void AddChildren()
    {
      var x = mPageView_mc != null ? mPageView_mc.x : 0;
      var y = mPageView_mc != null ? mPageView_mc.y : 0;
      RemoveChildren();
      mPageContainer_mc = new DisplayObjectContainer();
      mView_mc.addChildAt(mPageContainer_mc, 0);
      mPageView_mc = new AppDisplayObjectContainer();
      mPageContainer_mc.addChild(mPageView_mc);
      mPageView_mc.x = x;
      mPageView_mc.y = y;
      AnimatePageViewToZero();
      AddPageControl();
      AddArrows();
    }
    
    protected virtual bool GetHorizontalSwipeEnabled()
    {
      // Swiping needs more than one page, so the default count of 0 disables it.
      return !MainSceneHelper.LockedFrontStage && GetTotalHorizontalPages() > 1;
    }
    
    protected virtual bool GetVerticalSwipeEnabled()
    {
      return !MainSceneHelper.LockedFrontStage && GetTotalVerticalPages() > 1;
    }
    
    protected virtual int GetTotalHorizontalPages()
    {
      return 0;
    }
    
    protected virtual int GetTotalVerticalPages()
    {
      return 0;
    }
    
    protected virtual void UpdateSwipeTransition()
    {
      // Fades the page control by vertical offset only. Example: y = 25 gives alpha 1 - 0.5 = 0.5,
      // and |y| of 50 or more gives alpha 0.
      var alpha = 1.0f - Mathf.Clamp(Mathf.Abs(mPageView_mc.y) * 0.02f, 0.0f, 1.0f);
      if (mPageControl_mc != null) {
        mPageControl_mc.alpha = alpha;
      }
    }
    
    protected virtual void UpdateHorizontalPage()
    {
      // Needs both the page control and the arrows to exist, and hides the control when there is
      // only one page.
      mPageControl_mc.SelectedIndex = CurrentHorizontalPage - 1;
      mPageControl_mc.visible = GetTotalHorizontalPages() > 1;
      UpdateHorizontalArrows();
    }
    
    /// <summary>
    /// Empty hook that OnVerticalPageChanged calls after each vertical page change.
    /// </summary>
    protected virtual void UpdateVerticalPage()
    {
    }
    
    protected void HidePageView()
    {
      if (mPageContainer_mc != null) {
        mPageContainer_mc.visible = false;
      }
    }
    
    /// <summary>
    /// Content added here moves with the page view's offset; AddChildren must have run first.
    /// </summary>
    protected void AddPageContent(DisplayObject content_mc)
    {
      mPageView_mc.addChild(content_mc);
    }
    
    protected void RemovePageContent(DisplayObject content_mc)
    {
      if (mPageView_mc != null && content_mc != null) {
        mPageView_mc.removeChild(content_mc);
      }
    }
    
    /// <summary>
    /// No range check is made here. OnSwipeEvent checks the bounds first, and
    /// UpdateHorizontalArrows hides the arrow at either end. When the page is unchanged, there is
    /// no sound and no jump, and the view just tweens back from wherever a drag left it.
    /// </summary>
    private void OnHorizontalPageChanged(int newPage)
    {
      if (CurrentHorizontalPage != newPage) {
        PlaySwapeSE();
      }
      if (CurrentHorizontalPage > newPage) {
        // Going back starts the view at -STAGE_W; going forward starts it at +STAGE_W. Example:
        // moving from page 2 to page 3 sets x = STAGE_W, so the content enters from the right
        // while x tweens to 0.
        mPageView_mc.x = -LayoutUtils.STAGE_W;
      }
      else if (CurrentHorizontalPage < newPage) {
        mPageView_mc.x = LayoutUtils.STAGE_W;
      }
      AnimatePageViewToZero();
      // UpdateHorizontalPage reads the new value, so this assignment has to come first.
      CurrentHorizontalPage = newPage;
      UpdateHorizontalPage();
    }
    
    private void OnVerticalPageChanged(int newPage)
    {
      if (CurrentVerticalPage != newPage) {
        PlaySwapeSE();
      }
      if (CurrentVerticalPage > newPage) {
        mPageView_mc.y = -LayoutUtils.STAGE_H;
      }
      else if (CurrentVerticalPage < newPage) {
        mPageView_mc.y = LayoutUtils.STAGE_H;
      }
      AnimatePageViewToZero();
      CurrentVerticalPage = newPage;
      UpdateVerticalPage();
    }
    
    /// <summary>
    /// Eases to 0,0 with easeOutExpo. The OnUpdate step refreshes the alpha, so the page control
    /// fades back in as the view returns.
    /// </summary>
    private void AnimatePageViewToZero(float duration = 0.3f)
    {
      if (mPageView_mc == null) {
        return;
      }
      mPageView_mc.MoveTo(mPageView_mc, 0, 0, duration, 0, true, "easeOutExpo").OnUpdate(delegate {
        UpdateSwipeTransition();
      });
    }
    
    private void AddPageControl()
    {
      // Keeps the previous y across a rebuild; the first build uses 0.
      var toY = 0.0f;
      if (mPageControl_mc != null) {
        toY = mPageControl_mc.y;
      }
      RemovePageControl();
      mPageControl_mc = new PageControl(GetTotalHorizontalPages());
      mPageControl_mc.scaleX = mPageControl_mc.scaleY = LayoutUtils.MIN_SCALE;
      // Index 0 puts the control beneath the page view inside the container.
      mPageContainer_mc.addChildAt(mPageControl_mc, 0);
      // Centres horizontally. Example: STAGE_W 640 and width 100 give x = 270.
      mPageControl_mc.x = (LayoutUtils.STAGE_W - mPageControl_mc.width) * 0.5f;
      mPageControl_mc.y = toY;
      mPageControl_mc.SelectedIndex = CurrentHorizontalPage - 1;
    }
    
    private void AddArrows()
    {
      var scale = LayoutUtils.MIN_SCALE;
      mLeftArrow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ArrowLeft");
      mRightArrow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ArrowRight");
      mLeftArrow_mc.scaleY = mLeftArrow_mc.scaleX = scale;
      mRightArrow_mc.scaleY = mRightArrow_mc.scaleX = scale;
      mPageContainer_mc.addChild(mLeftArrow_mc);
      mPageContainer_mc.addChild(mRightArrow_mc);
      mLeftArrow_mc.x = 0.0f * scale;
      // The right arrow is placed at Screen.width, not at LayoutUtils.STAGE_W.
      mRightArrow_mc.x = Screen.width;
      // Both arrows sit at 46% of the stage height.
      mRightArrow_mc.y = mLeftArrow_mc.y = LayoutUtils.STAGE_H * 0.46f;
      mLeftArrowButton = new UIShiftDownButton(mLeftArrow_mc, delegate {
        PrevHorizontalPage();
      }, null);
      mRightArrowButton = new UIShiftDownButton(mRightArrow_mc, delegate {
        NextHorizontalPage();
      }, null);
      UpdateHorizontalArrows();
    }
    
    /// <summary>
    /// Detaches the control from the container before destroying it. The container check covers the
    /// case where it is already gone.
    /// </summary>
    private void RemovePageControl()
    {
      if (mPageControl_mc != null) {
        if (mPageContainer_mc != null) {
          mPageContainer_mc.removeChild(mPageControl_mc);
        }
        mPageControl_mc.Destroy();
        mPageControl_mc = null;
      }
    }
    
    private void RemoveArrows()
    {
      // Both buttons are created together in AddArrows, so only the left one is checked.
      if (mLeftArrowButton != null) {
        mLeftArrowButton.Destroy();
        mRightArrowButton.Destroy();
        mLeftArrowButton = null;
        mRightArrow_mc = null;
      }
    }
    
    private void NextHorizontalPage()
    {
      OnHorizontalPageChanged(CurrentHorizontalPage + 1);
    }
    
    private void PrevHorizontalPage()
    {
      OnHorizontalPageChanged(CurrentHorizontalPage - 1);
    }
    
    private void NextVerticalPage()
    {
      OnVerticalPageChanged(CurrentVerticalPage + 1);
    }
    
    private void PrevVerticalPage()
    {
      OnVerticalPageChanged(CurrentVerticalPage - 1);
    }
    
    /// <summary>
    /// Example with 3 pages: page 1 shows only the right arrow, page 2 shows both, and page 3 shows
    /// only the left. A single page hides both arrows.
    /// </summary>
    private void UpdateHorizontalArrows()
    {
      var total = GetTotalHorizontalPages();
      if (total == 1) {
        mLeftArrow_mc.visible = mRightArrow_mc.visible = false;
        return;
      }
      else {
        if (mLeftArrow_mc != null) {
          mLeftArrow_mc.visible = mRightArrow_mc.visible = true;
        }
      }
      if (CurrentHorizontalPage == 1) {
        if (mLeftArrow_mc != null) {
          mLeftArrow_mc.visible = false;
        }
      }
      else if (CurrentHorizontalPage >= total) {
        if (mRightArrow_mc != null) {
          mRightArrow_mc.visible = false;
        }
      }
    }
    
    /// <summary>
    /// The recognizer decides the axis through IsVerticalSwipe. A page change clears animate,
    /// because OnHorizontalPageChanged and OnVerticalPageChanged start their own tween. Swiping
    /// past the first or last page, or any other gesture type, keeps animate true, so the view
    /// springs back to 0 in 0.2 s.
    /// </summary>
    private void OnSwipeEvent(object sender, SwipeGestureEventArgs args)
    {
      if (!mSwipeEnabled || mPageView_mc == null) {
        return;
      }
      var gestureType = args.Type;
      var direction = args.Direction;
      var animate = true;
      if (MainScene.Instance.SwipeRecognizer.IsVerticalSwipe) {
        if (!GetVerticalSwipeEnabled()) {
          return;
        }
        switch (gestureType) {
          // Swiping down goes to the previous vertical page, and swiping up goes to the next.
          case GestureType.SWIPE_TO_DOWN:
            if (CurrentVerticalPage > 1) {
              PrevVerticalPage();
              animate = false;
            }
            break;
          case GestureType.SWIPE_TO_UP:
            if (CurrentVerticalPage < GetTotalVerticalPages()) {
              NextVerticalPage();
              animate = false;
            }
            break;
          case GestureType.MOVING_FINGER:
            // Cancels any running tween so the view follows the finger, with the drag offset taken
            // from args.Direction.
            mPageView_mc.RemoveTweens(null);
            mPageView_mc.y = direction.y;
            UpdateSwipeTransition();
            animate = false;
            break;
        }
      }
      else {
        if (!GetHorizontalSwipeEnabled()) {
          return;
        }
        switch (gestureType) {
          // Swiping right goes to the previous horizontal page, and swiping left goes to the next.
          case GestureType.SWIPE_TO_RIGHT:
            if (CurrentHorizontalPage > 1) {
              PrevHorizontalPage();
              animate = false;
            }
            break;
          case GestureType.SWIPE_TO_LEFT:
            if (CurrentHorizontalPage < GetTotalHorizontalPages()) {
              NextHorizontalPage();
              animate = false;
            }
            break;
          case GestureType.MOVING_FINGER:
            mPageView_mc.RemoveTweens(null);
            // No alpha update is needed here, because UpdateSwipeTransition depends only on y.
            mPageView_mc.x = direction.x;
            animate = false;
            break;
        }
      }
      if (animate) {
        AnimatePageViewToZero(0.2f);
      }
    }
    
    /// <summary>
    /// Can be called more than once, because each removal is guarded. The page view's tweens are
    /// stopped before the field is cleared, because a running tween's update reads mPageView_mc.
    /// </summary>
    private void RemoveChildren()
    {
      RemovePageControl();
      RemoveArrows();
      if (mPageContainer_mc != null) {
        mPageContainer_mc.removeChild(mPageView_mc);
        mPageView_mc.RemoveTweens(null);
        mView_mc.removeChild(mPageContainer_mc);
        mPageView_mc = null;
        mPageContainer_mc = null;
      }
    }
    
    private void PlaySwapeSE()
    {
      AudioManager.PlayAudioEvent("sfx_sys006");
    }
    
    private void RegisterSwipeRecognizer()
    {
      // Registered on every Appear and unregistered in Disappear and Destroy.
      MainScene.Instance.SwipeRecognizer.Register(OnSwipeEvent);
    }
    
    private void UnregisterSwipeRecognizer()
    {
      MainScene.Instance.SwipeRecognizer.Unregister(OnSwipeEvent);
    }
  }
}

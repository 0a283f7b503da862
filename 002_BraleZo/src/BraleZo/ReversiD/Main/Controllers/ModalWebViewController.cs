/*
 * Runs a modal navigation stack whose root is a web view built by WebViewFactory. On the first
 * Appear it creates the root from the content and URL given to the constructor. The page's close
 * callback is routed into Dismiss, which invokes the owner's dismiss callback at most once. The
 * Android back key dismisses the modal at the root and pops a level otherwise, but is ignored
 * while the stage is locked or an alert is active. LoadView puts a red patterned background behind
 * the content and a fading mask behind the whole view.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Tutorial;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.utils;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class ModalWebViewController : AppNavigationController
  {
    private Content mContent;
    private string mURL;

    private BackgroundView mBg_mc;

    private System.Action<object> mDismissCallback;

    public ModalWebViewController(pumpkin.display.DisplayObjectContainer container, Content content, string url, System.Action<object> dismissCallback)
      : base(container)
    {
      mContent = content;
      mURL = url;
      mDismissCallback = dismissCallback;

      // モーダルは自分で閉じるボタンを持つようにする
      NavigationBar.HiddenBackButton = true;
    }

    /// <summary>
    /// Copied onto each web view that PresentTopWebViewController creates, so it must be set before
    /// Appear or before a later call to that method.
    /// </summary>
    public string Hash { get; set; }

    // -------------------------------------------------
    // public methods
    //
    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      // Building the root only when the stack is empty means a second Appear keeps the current
      // pages instead of replacing them.
      if (IsEmptyViewController)
      {
        PresentTopWebViewController(mContent, mURL);
      }

      EnabledBackHardKey(true);
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
    }

    public override void Destroy()
    {
      // The callback is cleared before teardown, so any later Dismiss call does nothing.
      mDismissCallback = null;

      if (mBg_mc != null)
      {
        mBg_mc.Destroy();
        mView_mc.removeChild(mBg_mc);
        mBg_mc = null;
      }

      base.Destroy();
    }

    public void PresentTopWebViewController(Content content, string url = null)
    {
      mContent = content;
      mURL = url;

      // The factory's close callback goes to Dismiss, so closing the page dismisses the modal and
      // passes the page's close parameter through.
      WebViewController webView_vc = WebViewFactory.Create(ContentView, content, (param) => Dismiss(param));

      // A null URL keeps whatever URL the factory chose for this content; a non-null URL replaces
      // it.
      if (mURL != null) {
        webView_vc.WebViewURL = mURL;
      }

      webView_vc.Hash = Hash;

      this.ChangeTopViewController(webView_vc);
    }

    public override bool BackableByAndroidBackButton()
    {
      return !ApplicationUtils.LockedStage(mContainer_mc.stage) && !Alert.IsActive;
    }


    // -------------------------------------------------
    // protected methods
    //
    override protected void LoadView()
    {
      base.LoadView();

      mBg_mc = new BackgroundView(BackgroundStyle.PATTERN_RED);
      // The clip rectangle runs from 5 above the stage to 5 below it, a height of STAGE_H + 10.
      mBg_mc.clipRect = new Rect(0f, -5f, LayoutUtils.STAGE_W, LayoutUtils.STAGE_H + 10f);
      this.ContentView.addChildAt(mBg_mc, 0);

      BackgroundView mask_mc = new BackgroundView(0.7f);
      // The mask goes in at index 0 of the outer view, so it sits beneath the content view and the
      // background added to it.
      mView_mc.addChildAt(mask_mc, 0);
      mask_mc.FadeIn(null, 0.1f, 0f);
    }

    protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
    {
      if (!BackableByAndroidBackButton())
      {
        return;
      }
      if (IsTop)
      {
        Dismiss();
      }
      else
      {
        PopViewController();
      }
    }

    /// <summary>
    /// Clearing the callback after the first call means a page close and a back-key press cannot
    /// both fire it.
    /// </summary>
    private void Dismiss(object param = null) {
      if (mDismissCallback != null) {
        mDismissCallback.Invoke(param);
      }
      mDismissCallback = null;
    }
  }
}

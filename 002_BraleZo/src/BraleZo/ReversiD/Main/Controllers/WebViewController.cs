/*
 * Serves as the base for the app's web pages. It slides the view up from below the stage on Appear
 * and loads the page only once the slide ends. While a web view is showing, the static Existed
 * flag is true and the PvP connection is dropped. Appear and Disappear raise WebViewEvent with
 * true and false, and Disappear reconnects PvP.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Tutorial;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.utils;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers {
  public class WebViewController : AbstractWebViewController {
    /// <summary>
    /// WebViewのイベントハンドラ
    /// </summary>
    public static event System.EventHandler<WebViewEventArgs> WebViewEvent = delegate { };

    /// <summary>
    /// WebViewが表示されているかどうか
    /// </summary>
    public static bool Existed { get; private set; }


    public WebViewController(pumpkin.display.DisplayObjectContainer container, string title, string url, bool requiredSession = false, System.Action<object> closeCallback = null)
      : base(container, url, closeCallback, requiredSession) {
      // The title is always set to null, whatever is passed in, so the top margin is always zero.
      this.Title = null;

      if (this.Title == null) {
        mMarginTop = 0f;
      }
    }


    // -------------------------------------------------
    // public methods
    //
    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);
      // The container starts one stage height below and moves to 0,0 over 0.5 with a 0.05 delay.
      // The view is locked while it moves, and Show runs only on completion.
      mContainer_mc.y = LayoutUtils.STAGE_H;

      mView_mc.Lock(true);
      mView_mc.MoveTo(mContainer_mc, 0, 0, 0.5f, 0.05f, false, "easeInOutExpo")
        .OnComplete(
          delegate() {
            Show();
            mView_mc.Lock(false);
          }
        );

      Existed = true;
      // 対人戦との通信を切る
      DisconnectPvP();
      WebViewEvent(this, new WebViewEventArgs(true));
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);

      Existed = false;
      ConnectPvP();
      WebViewEvent(this, new WebViewEventArgs(false));
    }

    public override void Destroy() {
      base.Destroy();

      // Destroy clears the flag too, but unlike Disappear it neither reconnects PvP nor raises
      // WebViewEvent.
      Existed = false;
    }
  }
}

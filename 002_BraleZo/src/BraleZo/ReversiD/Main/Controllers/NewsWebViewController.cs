/*
 * Shows the news page, whose URL is not known when the controller is made. The constructor marks
 * news as read and saves the display time at once. Show then fetches the page data through
 * GetNewsAPICache, takes the "news_url" value as the URL and adds the web view. A fetch failure
 * shows an error alert that closes the controller. Each step returns early if mView_mc is already
 * null.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class NewsWebViewController : WebViewController
  {
    public NewsWebViewController(pumpkin.display.DisplayObjectContainer container, System.Action<object> closeCallback = null)
      : base(container, null, null, true, closeCallback) {
      // These run when the controller is created, not when the page loads, so creating it is
      // enough to mark the news as read.
      UserManager.Instance.ReadNews();
      NewsCheckHelper.SaveDisplayUnixTime();
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    protected override void Show() {
      if (mView_mc == null) {
        return;
      }
      ShowIndicator();
      var cache = new GetNewsAPICache();
      cache.Retrieve(
        (JSONNode node) => {
          // The cache can answer after the view has been torn down, and adding a web view then
          // would act on a missing view.
          if (mView_mc == null) {
            return;
          }
          WebViewURL = node["news_url"];
          AddWebView();
        },
        (APIError apiError) => {
          if (mView_mc == null) {
            return;
          }
          AlertsFactory.CreateAPIError(mView_mc.stage, apiError, (alert, index) => {
            Close(null);
          },
            "閉じる"
          );
        }
      );
    }
  }
}

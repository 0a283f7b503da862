/*
 * Shows a web page in a WebView above a footer with close and reload buttons, and turns messages
 * sent from the page's JavaScript into app actions. Appear adds the footer, the overridable Show
 * creates the web view, and Disappear or Destroy remove it again. Page messages arrive as custom
 * URL strings. OnCallFromJS parses them into a name and a parameter dictionary, and
 * ExecuteJSCallback dispatches them; names it does not handle go to DelegateJSCallback. Indicator
 * and reload button move together: while the indicator shows, reload is disabled. The web view is
 * hidden while alerts, the clipboard notice or card details are on top.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers
{
  public abstract class AbstractWebViewController : AppViewController
  {
    /// <summary>
    /// This is the vertical space kept free above and below the page, passed to WebView.Show each
    /// time a web view is created. The defaults come from the LayoutUtils web view nav bar and
    /// footer heights.
    /// </summary>
    protected float mMarginTop;
    protected float mMarginBottom;
    /// <summary>
    /// When true, the current session string is passed to WebView.Show; otherwise null is passed.
    /// </summary>
    protected bool mRequireSession;
    protected WebView mWebView_mc;
    protected bool mIsDestroy;

    private UIShiftDownButton mCloseButton;
    private UIShiftDownButton mReloadButton;
    /// <summary>
    /// Close calls this with an optional result; the owner decides how this controller is
    /// dismissed.
    /// </summary>
    private Action<object> mCloseCallback;
    private ActivityIndicator mIndicator_mc;

    public AbstractWebViewController(DisplayObjectContainer container, string url, Action<object> closeCallback, bool requireSession = false) : base(container)
    {
      this.WebViewURL = url;
      this.mMarginTop = LayoutUtils.NAV_BAR_H_WEBVIEW;
      this.mMarginBottom = LayoutUtils.WEBVIEW_FOOTER_H_WEBVIEW;
      this.mRequireSession = requireSession;
      this.mCloseCallback = closeCallback;

      // AlertEvent is static, so this subscription keeps the controller reachable and receiving
      // alert events until Destroy removes it.
      AbstractAlert.AlertEvent += this.OnAlertEvent;
    }

    public string WebViewURL
    {
      get;
      set;
    }

    public string Hash
    {
      get;
      set;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      // Only the footer is added here. The web view itself is created by Show, which a subclass
      // must invoke.
      this.AddFooter();
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);

      this.RemoveWebView();
    }

    public override void Destroy()
    {
      this.mIsDestroy = true;
      AbstractAlert.AlertEvent -= this.OnAlertEvent;

      this.RemoveWebView();

      // AddFooter creates both buttons together, so the close button's presence stands for both.
      if (this.mCloseButton != null)
      {
        this.mCloseButton.Destroy();
        this.mCloseButton = null;

        this.mReloadButton.Destroy();
        this.mReloadButton = null;
      }

      base.Destroy();
    }

    protected bool WebViewHidden
    {
      set
      {
        // The setter is ignored while no web view exists, so callers can toggle visibility without
        // checking first.
        if (this.mWebView_mc == null) { return; }
        mWebView_mc.Hidden = value;
      }
    }

    protected void LockStage()
    {
      ApplicationUtils.LockStage(this.mContainer_mc.stage, true, true, false);
    }

    protected void UnlockStage()
    {
      ApplicationUtils.UnlockStage(this.mContainer_mc.stage);
    }

    protected bool LockedStage
    {
      get
      {
        return ApplicationUtils.LockedStage(this.mContainer_mc.stage);
      }
    }

    /// <summary>
    /// The default just loads WebViewURL with Hash. An override can set either property before
    /// calling the base.
    /// </summary>
    protected virtual void Show()
    {
      this.AddWebView();
    }

    protected void AddWebView()
    {
      // The indicator stays up, and reload stays disabled, until the page sends hideIndicator or a
      // load error arrives.
      this.ShowIndicator();

      // Any previous web view is destroyed first, so at most one exists at a time.
      this.RemoveWebView();

      // JSブリッジの関数名変更すると、WEBサーバ側の対応が必要になるので注意して
      // 対応してください（デバッグコンソールから直接JSブリッジ関数が呼ばれる可能性あり）
      this.mWebView_mc = new WebView(
        (message) => 
        {
          this.OnCallFromJS(message);
        },
        (message) =>
        {
          this.OnWebViewError(message);
        });

      this.mView_mc.addChild(this.mWebView_mc);

      string session = null;

      if (this.mRequireSession)
      {
        session = UserManager.Instance.Session.Session;
      }

      this.mWebView_mc.Show(this.WebViewURL, this.Hash, this.mMarginTop, this.mMarginBottom, session);
    }

    protected void ShowIndicator()
    {
      // When mView_mc is null, neither the indicator nor the reload button changes.
      if (this.mView_mc == null) { return; }
      ApplicationUtils.ShowIndicator();
      this.ReloadButtonEnabled = false;
    }

    protected void Close(object param = null)
    {
      // The indicator is hidden before the callback runs, so it never outlives the page that
      // showed it.
      this.HideIndicator();

      if (this.mCloseCallback != null)
      {
        this.mCloseCallback(param);
      }
    }

    /// <summary>
    /// This is the hook for page messages that ExecuteJSCallback does not handle. The returned
    /// string, which may be null, is logged as the page view together with callFrom.
    /// </summary>
    protected virtual string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams)
    {
      return null;
    }

    protected void Reload()
    {
      this.ShowIndicator();
      this.WebViewHidden = true;
      // The page reloads through its own reload() function. The indicator and the hidden state
      // last until the page reports hideIndicator again.
      this.mWebView_mc.EvaluateJS("reload()");
    }

    private void RemoveWebView()
    {
      if (this.mWebView_mc != null)
      {
        // The web view is destroyed before it leaves the display list, and the field is cleared so
        // repeated calls do nothing.
        this.mWebView_mc.Destroy();
        this.mView_mc.removeChild(this.mWebView_mc);
        this.mWebView_mc = null;
      }
    }

    private void AddFooter()
    {
      var footer = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WebViewFooter");
      this.mView_mc.addChild(footer);

      LayoutUtils.FitToStageWidth(footer);
      footer.y = LayoutUtils.STAGE_H - footer.height;

      var closeBtn = footer.AsMovieClip("close_btn");
      this.mCloseButton = new UIShiftDownButton(closeBtn, (button) =>
      {
        this.Close();
      });

      var reloadBtn= footer.AsMovieClip("reload_btn");
      this.mReloadButton = new UIShiftDownButton(reloadBtn, (button) =>
      {
        this.Reload();
      });

      // Reload starts disabled; HideIndicator enables it once the page reports it has loaded.
      this.ReloadButtonEnabled = false;
    }

    /// <summary>
    /// JSブリッジからのCallback。WEBに定義した複数の独自URLスキーム.
    /// UnityApp://callbackName?key1=value1?key2=value2
    /// </summary>
    private void OnCallFromJS(string message)
    {
      Debug.Log(string.Format("** OnCallFromJS {0}\n", message));

      // A message without '?' yields an empty dictionary, so "close" dispatches with no
      // parameters.
      var parameters = new Dictionary<string, string>();

      if (message.IndexOf("?") != -1)
      {
        // Only the first '?' splits the name from the query, and later segments are joined back
        // with '?'. For example, "moveTo?page=home&callFrom=top" gives the name "moveTo" and
        // {page: home, callFrom: top}.
        string[] strNames = message.Split('?');
        message = strNames[0];
        string all = strNames[1];

        for (var i = 2; i < strNames.Length; i++)
        {
          all = all + "?" + strNames[i];
        }

        // Pairs are separated only by '&'. So a query of "a=1?b=2" becomes one pair, with key "a"
        // and value "1?b=2".
        string[] queryStrings = all.Split('&');

        foreach (var queryString in queryStrings)
        {
          string[] tokens = queryString.Split('=');

          // Each side is URL-unescaped, and then the placeholder tokens are turned back into '?',
          // '&' and '='. This lets those characters travel inside a key or value without being
          // split on.
          string key = Uri.UnescapeDataString(tokens[0]);
          string val = Uri.UnescapeDataString(tokens[1]);

          key = key.Replace("____hatena____", "?");
          key = key.Replace("____andand____", "&");
          key = key.Replace("_____eq_____", "=");

          val = val.Replace("____hatena____", "?");
          val = val.Replace("____andand____", "&");
          val = val.Replace("_____eq_____", "=");

          // A value that holds a raw '=' is rebuilt from the remaining segments.
          for (var i = 2; i < tokens.Length; i++)
          {
            val = val + "=" + tokens[i];
          }

          // Dictionary.Add throws on a repeated key, so each key may appear only once per message.
          parameters.Add(key, val);
        }
      }

      ExecuteJSCallback(message, parameters);
    }

    private bool ReloadButtonEnabled
    {
      get
      {
        return this.mReloadButton != null && this.mReloadButton.Enabled;
      }

      set
      {
        if (this.mReloadButton != null) 
        { 
          this.mReloadButton.Enabled = value;
        }
      }
    }

    /// <summary>
    /// ブリッジからコールバックされる処理一覧
    /// </summary>
    private void ExecuteJSCallback(string message, Dictionary<string, string> messageParams)
    {
      // A message whose type parameter is friendIntroduce is first logged as an invite, using the
      // message name as the channel. It is then still handled by the switch below.
      if (messageParams.ContainsKey("type") && messageParams["type"] == "friendIntroduce")
      {
        this.SendFriendInviteLog(message);
      }

      string url = null;
      string callFrom = null;

      // callFrom identifies the calling page for page-view logging and is null when absent.
      if (messageParams != null && messageParams.ContainsKey("callFrom"))
      {
        callFrom = messageParams["callFrom"];
      }
      switch (message)
      {
        default:
          // Unknown names go to the subclass hook, and its return value is logged as the page
          // view.
          var delegateCallbackLog = this.DelegateJSCallback(callFrom, message, messageParams);
          WebPageViewLogger.SendIfPossible(callFrom, delegateCallbackLog);
          break;

        case "hideIndicator":
          this.HideIndicator();

          // The page stays hidden while an alert is up; otherwise it becomes visible now that it
          // has loaded. setSession then pushes the API host and session into it.
          if (!Alert.IsActive) { this.WebViewHidden = false; }

          // WEB側要望
          this.CallSetSessionJS();
          break;

        case "close":
          this.Close();
          break;

        // The SNS, mail, browser, copy, session and moveTo handlers index their parameters
        // directly. A missing key throws KeyNotFoundException, so the page must always send them.
        case "facebook":
          url = messageParams["url"];
          WebPageViewLogger.SendIfPossible(callFrom, url);
          this.PostMessageToSNS(SNSType.FACEBOOK, messageParams["msg"], url);
          break;

        case "twitter":
          url = messageParams["url"];
          WebPageViewLogger.SendIfPossible(callFrom, url);
          this.PostMessageToSNS(SNSType.TWITTER, messageParams["msg"], url);
          break;

        case "line":
          url = messageParams["url"];
          WebPageViewLogger.SendIfPossible(callFrom, url);
          this.PostMessageToSNS(SNSType.LINE, messageParams["msg"], url);
          break;

        case "mail":
          ApplicationUtils.OpenMail(messageParams["title"], messageParams["msg"]);
          break;

        case "extbrowser":
          url = messageParams["url"];
          WebPageViewLogger.SendIfPossible(callFrom, url);
          Application.OpenURL(Uri.EscapeUriString(url));
          break;

        case "copy":
          this.CopyToClipboard(messageParams["msg"]);
          break;

        // session reloads the page under a fresh session, while updateSession keeps the page and
        // hands the new session to it.
        case "session":
          this.OnSessionFromJS(messageParams["status"], messageParams["callbackurl"]);
          break;

        case "updateSession":
          this.OnUpdateSessionFromJS(messageParams["status"], messageParams["callbackurl"]);
          break;

        case "moveTo":
          var page = messageParams ["page"];
          WebPageViewLogger.SendIfPossible(callFrom, page);
          this.MoveTo(page);
          break;

        case "retriveData":
          UserManager.Instance.RetrieveUserData();
          break;

        case "contact":
          ApplicationUtils.OpenMailAppForContact(UserManager.Instance.User.UserId, callFrom);
          break;

        case "changeDeviceAlert":
          // Opens another web view on the navigation stack; this is ignored when there is no
          // navigation controller.
          this.PushWebViewController(Content.WEBVIEW_CHANGE_DEVICE_ALERT, null);
          break;
      }

    }

    private void SendFriendInviteLog(string invitedType)
    {
      string sendType = string.Empty;

      // Channel names map to one-letter codes; for example, "line" sends "l". An unknown name logs
      // an error and sends an empty string.
      switch (invitedType)
      {
        default:
          Debug.LogError("Invalid invitedType: " + invitedType);
          break;
        case "facebook":
          sendType = "f";
          break;
        case "line":
          sendType = "l";
          break;
        case "twitter":
          sendType = "t";
          break;
        case "mail":
          sendType = "m";
          break;
        case "copy":
          sendType = "c";
          break;
      }

      InviteLogAPI api = new InviteLogAPI(UserManager.Instance.Session);
      api.Send(sendType);
    }

    /// <summary>
    /// WEBページ表示時にセッションを注入.
    /// </summary>
    private void CallSetSessionJS()
    {
      // The script is built by concatenation in the form setSession("<api host>","<session>").
      string str = "setSession(\"" + ApplicationSettings.APIMode.Host + "\",\"" + UserManager.Instance.Session.Session + "\")";
      this.mWebView_mc.EvaluateJS(str);
    }

    private void CallUpdateSessionJS(string url)
    {
      if (this.mWebView_mc != null)
      {
        this.WebViewHidden = false;
        // Only the callback URL goes through EscapeJSString before being placed inside its
        // double-quoted literal.
        string str = "updateSession(\"" + ApplicationSettings.APIMode.Host + "\",\"" + UserManager.Instance.Session.Session + "\",\"" + EscapeJSString(url) + "\")";
        this.mWebView_mc.EvaluateJS(str);
      }
      else
      {
        // If the web view was removed while the new session was being fetched, the controller
        // closes instead.
        Close();
      }
    }

    private static string EscapeJSString(string value)
    {
      if (value == null) { return string.Empty; }

      var sb = new System.Text.StringBuilder(value.Length);

      foreach (var c in value)
      {
        switch (c)
        {
          case '\\': sb.Append("\\\\"); break;
          case '"': sb.Append("\\\""); break;
          case '\'': sb.Append("\\'"); break;
          case '<': sb.Append("\\u003c"); break;
          case '>': sb.Append("\\u003e"); break;
          default:
            if (c < 0x20 || c == '\u2028' || c == '\u2029')
            {
              sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            else
            {
              sb.Append(c);
            }
            break;
        }
      }

      return sb.ToString();
    }

    private void OnWebViewError(string message)
    {
      // Reload is disabled again after HideIndicator enabled it, and the page is hidden while the
      // not-found alert shows. Dismissing the alert closes the controller.
      this.HideIndicator();
      this.ReloadButtonEnabled = false;
      this.WebViewHidden = true;

      AlertsFactory.CreateNotFoundWebPage(this.mContainer_mc.stage, this.Title, (alert, index) =>
      {
        this.Close();
      });
    }

    private void OnSessionFromJS(string statusStr, string newUrl)
    {
      // The current web view is discarded first. On session expiry a new session is fetched and
      // callbackurl is loaded as the new WebViewURL; any other status is shown as an error.
      this.RemoveWebView();
      var status = APIStatusHelper.ConvertStatus(statusStr);

      if (APIStatusHelper.IsSessionExpire(status))
      {
        this.RetrieveNewSession(() =>
        {
          this.WebViewURL = newUrl;
          this.AddWebView();
        });
      }
      else
      {
        this.OnWebPageStatusErrorFromJS(statusStr);
      }
    }

    private void OnUpdateSessionFromJS(string statusStr, string url)
    {
      this.HideIndicator();
      // Unlike the session message, the page is kept, only hidden, and receives the new session
      // through updateSession.
      this.WebViewHidden = true;
      var status = APIStatusHelper.ConvertStatus(statusStr);

      if (APIStatusHelper.IsSessionExpire(status))
      {
        this.RetrieveNewSession(() =>
        {
          CallUpdateSessionJS(url);
        });
      }
      else
      {
        this.OnWebPageStatusErrorFromJS(statusStr);
      }
    }

    private void OnWebPageStatusErrorFromJS(string status)
    {
      // Unlocks the stage, removes the page and shows the raw status in an error alert; dismissing
      // the alert closes the controller.
      this.UnlockStage();
      this.RemoveWebView();
      this.HideIndicator();

      Alert.Create(this.mContainer_mc.stage, "エラー", "ページを表示できません。\n\n[" + status + "]", (alert, index) =>
      {
        this.Close();
      }, "閉じる", "sfx_sys005");
    }

    private void RetrieveNewSession(Action callback)
    {
      // The stage stays locked for the whole request and is unlocked before callback runs.
      this.LockStage();
      UserManager.Instance.RetrieveNewSession(null, () =>
      {
        this.UnlockStage();
        if (callback != null) { callback(); }
      });
    }

    private void MoveTo(string page)
    {
      // Any page name containing charaDetail opens a card detail; every other name is a content
      // jump.
      if (page.IndexOf("charaDetail") != -1)
      {
        this.PresentCharaDetail(page);
      }
      else
      {
        this.MoveToContent(page);
      }
    }

    /// <summary>
    /// Ｗｅｂ側でRecordTypeが専用のEnumクラスが持たないのでマジック文字列が多い。
    /// </summary>
    private void MoveToContent(string page)
    {
      // The stage is captured before Close runs the close callback, so the jump does not depend on
      // mView_mc afterwards.
      var stage = this.mView_mc.stage;

      // For the page "twitter", the web view stays open while the jump happens.
      if (page != "twitter")
      {
        this.Close();
      }

      MainSceneHelper.JumpToContent(stage, page);
    }

    private void ChangeTopWebViewController(Content content, string url = null)
    {
      if (this.NavigationController == null)
      {
        this.Close();
        return;
      }

      var controller = this.NavigationController as ModalWebViewController;
      controller.PresentTopWebViewController(content, url);
    }

    private void PushWebViewController(Content content, Action<object> closeCallback = null)
    {
      if (this.NavigationController == null) { return; }

      // The child's close callback runs the caller's callback first, then pops the child off the
      // navigation stack.
      var controller = WebViewFactory.Create(this.mContainer_mc, content, (param) =>
      {
        if (closeCallback != null)
        {
          closeCallback(param);
        }

        this.NavigationController.PopViewController();
      });

      this.NavigationController.PushViewController(controller);
    }

    private void PostMessageToSNS(SNSType type, string message, string url)
    {
      PostMessageService.Post(type, "逆転オセロニア", message, url, "YOUR_FACEBOOK_APP_ID");
    }

    /// <summary>
    /// Share a url link via clipboard
    /// </summary>
    protected void CopyToClipboard(string message)
    {
      ClipboardPlugin.Copy(message);
      // The page is hidden while the copy confirmation shows, and shown again when the
      // confirmation is dismissed.
      this.WebViewHidden = true;

      AlertsFactory.CreateClipboardCopy(this.mContainer_mc.stage, (alert, index) =>
      {
        this.WebViewHidden = false;
      });
    }

    /// <summary>
    /// インジケータを非表示
    /// </summary>
    protected void HideIndicator()
    {
      ApplicationUtils.HideIndicator();
      this.ReloadButtonEnabled = true;
    }

    private void OnAlertEvent(object sender, AlertEventArgs args)
    {
      // Any alert appearing anywhere hides the indicator and this web view. Only the alert paths
      // in this class that reset WebViewHidden bring the page back.
      if (args.IsAppear)
      {
        this.HideIndicator();
        this.WebViewHidden = true;
      }
    }

    private void PresentCharaDetail(string page)
    {
      var splitPages = page.Split('/');
      // Exactly two '/'-separated parts are required. "charaDetail/1234" yields the id "1234",
      // while "charaDetail" or "charaDetail/1/2" shows an error alert and leaves the page visible.
      var id = splitPages.Length != 2 ? null : splitPages[1];

      if (splitPages.Length != 2 || string.IsNullOrEmpty(id))
      {
        Alert.Create(CameraHelper.AlertLayer, "エラー", "指定の画面には移動できません\n" + page, (alert, index) =>
        {
          this.WebViewHidden = false;
        }, "閉じる", "sfx_sys005");
      }
      else
      {
        // The page is hidden while the card detail shows, and made visible again when the detail
        // closes.
        this.WebViewHidden = true;

        this.PresentReferenceCardDetail(id, () =>
        {
          this.WebViewHidden = false;
        });
      }
    }
  }
}

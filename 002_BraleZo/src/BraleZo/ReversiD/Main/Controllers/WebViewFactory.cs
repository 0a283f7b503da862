/*
 * Turns a Content value into a ready-made web view controller. Most pages use the plain
 * WebViewController with a URL from StaticData and a flag for whether a session is needed. News,
 * problem report and the device-change title and menu pages use their own subclasses, which handle
 * messages from the page. An unknown Content is logged and gives null.
 */
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers {
  public static class WebViewFactory {
    /// <summary>
    /// WEBVIEW_RULE and WEBVIEW_TERMS both open the terms page. The two change-device alert values
    /// differ only in the back-button flag. Any other value falls to default, which logs and leaves
    /// ret as null.
    /// </summary>
    public static WebViewController Create(pumpkin.display.DisplayObjectContainer container, Content content, System.Action<object> dismissCallback) {
      WebViewController ret = null;

      switch (content) {
        case Content.WEBVIEW_PROBLEM_REPORT:
          ret = CreateProblemReport(container, dismissCallback);
          break;
        case Content.WEBVIEW_LAW:
          ret = CreateLaw(container, dismissCallback);
          break;
        case Content.WEBVIEW_PURCHASE_LAW:
          ret = CreatePurchaseLaw(container, dismissCallback);
          break;
        case Content.WEBVIEW_RULE:
        case Content.WEBVIEW_TERMS:
          ret = CreateTerms(container, dismissCallback);
          break;
        case Content.WEBVIEW_NEWS:
          ret = CreateNews(container, dismissCallback);
          break;
        case Content.WEBVIEW_HELP:
          ret = CreateHelp(container, dismissCallback);
          break;
        case Content.WEBVIEW_INTRODUCE_CAMPAIGN:
          ret = CreateFriendIntroduce(container, dismissCallback);
          break;
        case Content.WEBVIEW_PRIVACY_POLICY:
          ret = CreatePrivacyPolicy(container, dismissCallback);
          break;
        case Content.WEBVIEW_COPYRIGHTS:
          ret = CreateCopyrights(container, dismissCallback);
          break;
        case Content.WEBVIEW_ABOUT_CLASSMATCH:
          ret = CreateAboutClassMatch(container, dismissCallback);
          break;
        case Content.WEBVIEW_ABOUT_PVP_INCENTIVE:
          ret = CreateAboutFriendBattle(container, dismissCallback);
          break;
        case Content.WEBVIEW_GACHA_DETAIL:
          ret = CreateGachaDetail(container, dismissCallback);
          break;
        case Content.WEBVIEW_CHANGE_DEVICE_TITLE:
          ret = CreateChangeDeviceTitle(container, dismissCallback);
          break;
        case Content.WEBVIEW_CHANGE_DEVICE_MENU:
          ret = CreateChangeDeviceMenu(container, dismissCallback);
          break;
        case Content.WEBVIEW_CHANGE_DEVICE_ALERT:
          ret = CreateChangeDeviceAlert(container, true, dismissCallback);
          break;
        case Content.WEBVIEW_CHANGE_DEVICE_ALERT_NO_BACK_BUTTON:
          ret = CreateChangeDeviceAlert(container, false, dismissCallback);
          break;

        case Content.WEBVIEW:
          // The generic WEBVIEW entry has an empty title and no URL, so the caller must supply the
          // URL. ModalWebViewController does this when it is given a non-null URL.
          ret = Create(container, string.Empty, null, true, dismissCallback);
          break;


        default:
          Debug.LogError(content + "is invalid.\n");
          break;
      }

      return ret;
    }

    /// <summary>
    /// requiredSession is passed through to the base controller. The title argument reaches the
    /// constructor, but the constructor sets Title to null.
    /// </summary>
    public static WebViewController Create(pumpkin.display.DisplayObjectContainer container_mc, string title, string url, bool requiredSession, System.Action<object> closeCallback) {
      WebViewController ret = null;
      ret = new WebViewController(container_mc, title, url, requiredSession, closeCallback);
      return ret;
    }

    /// <summary>
    /// 特定商取引法に基づく表記
    /// </summary>
    public static WebViewController CreateLaw(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      // No session is needed for this legal notice. Of the plain pages here, only class match,
      // friend battle and friend introduce pass true.
      return Create(container_mc, "特定商取引法に基づく表記", StaticData.Instance.LawURL, false, closeCallback);
    }

    /// <summary>
    /// 資金決済法の表示
    /// </summary>
    public static WebViewController CreatePurchaseLaw(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "資金決済法の表示", StaticData.Instance.PurchaseLawURL, false, closeCallback);
    }

    /// <summary>
    /// クラスマッチについて
    /// </summary>
    public static WebViewController CreateAboutClassMatch(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "クラスマッチについて", StaticData.Instance.ClassMatchURL, true, closeCallback);
    }

    /// <summary>
    /// 友達対戦キャンペーン
    /// </summary>
    public static WebViewController CreateAboutFriendBattle(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "練習バトル キャンペーン", StaticData.Instance.TrainingMatchIncentiveURL, true, closeCallback);
    }

    /// <summary>
    /// 利用規約
    /// </summary>
    public static WebViewController CreateTerms(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "利用規約", StaticData.Instance.TermsURL, false, closeCallback);
    }

    /// <summary>
    /// お知らせ
    /// </summary>
    public static WebViewController CreateNews(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      // Creating this controller already marks news as read and saves the display time, so calling
      // this method has those effects even if the page never shows.
      return new NewsWebViewController(container_mc, closeCallback);
    }

    // 不具合報告ページ
    public static WebViewController CreateProblemReport(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      // The returned controller has no PvPBattleNo yet. The caller has to set it on the
      // ProblemReportWebViewController before the page reports.
      return new ProblemReportWebViewController(container_mc, StaticData.Instance.ProblemReportURL, closeCallback);
    }

    /// <summary>
    /// ガチャ詳細
    /// </summary>
    public static WebViewController CreateGachaDetail(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      // Gacha detail gets a null URL, so it shows nothing until the caller sets WebViewURL.
      return Create(container_mc, "ガチャ詳細", null, false, closeCallback);
    }

    /// <summary>
    /// 操作説明
    /// </summary>
    public static WebViewController CreateHelp(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "ヘルプ", StaticData.Instance.HelpURL, false, closeCallback);
    }

    /// <summary>
    /// プライバシー ポリシー
    /// </summary>
    public static WebViewController CreatePrivacyPolicy(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "プライバシー・ポリシー", StaticData.Instance.PrivacyPolicyURL, false, closeCallback);
    }

    /// <summary>
    /// コピーライト
    /// </summary>
    public static WebViewController CreateCopyrights(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "コピーライト", StaticData.Instance.CopyrightsURL, false, closeCallback);
    }

    /// <summary>
    /// 友達紹介紹介
    /// </summary>
    public static WebViewController CreateFriendIntroduce(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return Create(container_mc, "紹介キャンペーン", StaticData.Instance.FriendIncentiveURL, true, closeCallback);
    }

    /// <summary>
    /// 機種変更 - タイトル
    /// </summary>
    public static WebViewController CreateChangeDeviceTitle(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      // The device-change subclasses always pass true for requiredSession in their constructors.
      return new ChangeDeviceTitleWebViewController(container_mc, StaticData.Instance.ChangeDeviceTitleURL, closeCallback);
    }

    /// <summary>
    /// 機種変更 - メニュー一覧 (旧 機種変更・同期トップ)
    /// </summary>
    public static WebViewController CreateChangeDeviceMenu(pumpkin.display.DisplayObjectContainer container_mc, System.Action<object> closeCallback) {
      return new ChangeDeviceMenuWebViewController(container_mc, StaticData.Instance.ChangeDeviceMenuURL, closeCallback);
    }

    /// <summary>
    /// 機種変更 - アラート
    /// </summary>
    public static WebViewController CreateChangeDeviceAlert(pumpkin.display.DisplayObjectContainer container_mc, bool requiredBackButton, System.Action<object> closeCallback) {
      // true selects ChangeDeviceAlertURL and false selects ChangeDeviceAlertURL_NoBackButton; the
      // title and the session flag are the same either way.
      var url = requiredBackButton ? StaticData.Instance.ChangeDeviceAlertURL : StaticData.Instance.ChangeDeviceAlertURL_NoBackButton;
      return Create(container_mc, "機種変更をする方への注意事項", url, false, closeCallback);
    }
  }
}

/*
 * Handles the messages sent by the device-change menu page: passcode issue, and SNS link and
 * unlink for Facebook, Twitter and LINE. Each action first sets WebViewHidden so that only the
 * close button stays usable. The result is then shown in an alert. A successful link or passcode
 * goes through CompleteSNSLink, and a successful unlink goes straight to Reload. A declined
 * confirmation or a closed error alert sets WebViewHidden back to false. Link errors branch in
 * ErrorSNSLink. A login-required error retries with loginAfterLogout, an already-linked error
 * retries with forceUpdate, and anything else gets a plain error alert. The SNS callbacks check
 * mIsDestroy so that late results are ignored.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class ChangeDeviceMenuWebViewController : WebViewController
  {
    public ChangeDeviceMenuWebViewController(pumpkin.display.DisplayObjectContainer container, string url, System.Action<object> closeCallback = null)
      : base(container, null, url, true, closeCallback) { }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    /// <summary>
    /// Maps each page message to one action and returns null in every case. An unrecognised message
    /// is only logged, so the web view stays as it is.
    /// </summary>
    protected override string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams) {
      switch (message) {
        case "changeDevicePublishPasscord":
          RetrievePasscode();
          break;
        case "changeDeviceConnectFacebook":
          StartSNSLink(SNSType.FACEBOOK);
          break;
        case "changeDeviceConnectTwitter":
          StartSNSLink(SNSType.TWITTER);
          break;
        case "changeDeviceConnectLine":
          StartSNSLink(SNSType.LINE);
          break;
        case "changeDeviceDisconnectFacebook":
          ConfirmSNSUnlink(SNSType.FACEBOOK);
          break;
        case "changeDeviceDisconnectTwitter":
          ConfirmSNSUnlink(SNSType.TWITTER);
          break;
        case "changeDeviceDisconnectLine":
          ConfirmSNSUnlink(SNSType.LINE);
          break;
        default:
          Debug.LogError("Invalid message: " + message);
          break;
      }
      return null;
    }

    private void RetrievePasscode() {
      // クローズボタンのみタップできるようにする
      WebViewHidden = true;
      // The passcode flow locks the whole stage rather than showing the indicator. Both API
      // callbacks unlock it before they open their alert.
      LockStage();
      var api = new PasscodeAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, ImmutableDeviceLinkModel result) => {
          UnlockStage();
          AlertsFactory.CreateDisplayPasscode(
            CameraHelper.AlertLayer,
            result.UserId,
            result.Passcode,
            result.PasscodeExpire,
            (alert, index) => {
              // A passcode result goes through the same completion as an SNS link, so the tutorial
              // status and any result messages from the server are applied before the page
              // reloads.
              CompleteSNSLink(result);
            }
          );
        },
        (AppAPI sender, APIError apiError) => {
          UnlockStage();
          AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
            WebViewHidden = false;
          },
            "閉じる"
          );
        }
      );
      api.Send();
    }

    /// <summary>
    /// loginAfterLogout and forceUpdate are passed straight to SNSLinkHelper.Link. They are only
    /// set to true by the retries that ErrorSNSLink starts.
    /// </summary>
    private void StartSNSLink(SNSType snsType, bool loginAfterLogout = false, bool forceUpdate = false) {
      Debug.Log(snsType + " ログイン開始");
      // クローズボタンのみタップできるようにする
      WebViewHidden = true;
      ShowIndicator();
      SNSLinkHelper.Link(snsType, loginAfterLogout, forceUpdate, (result, apiError) => {
        Debug.Log("SNS ログイン結果取得\n" + apiError);
        // The link request can finish after the screen has been torn down. Returning here skips
        // HideIndicator and every alert for a controller that is gone.
        if (mIsDestroy) {
          Debug.Log("すでに画面遷移されているので無視する\n");
          return;
        }
        HideIndicator();
        if (apiError == null) {
          SuccessSNSLink(snsType, result);
        }
        else {
          ErrorSNSLink(snsType, apiError);
        }
      });
    }

    private void SuccessSNSLink(SNSType type, ImmutableDeviceLinkModel result) {
      AlertsFactory.CreateSNSLinkCompleted(CameraHelper.AlertLayer, type, (alert, index) => {
        CompleteSNSLink(result);
      });
    }

    /// <summary>
    /// Applies the tutorial status from the result first. If the result carries messages, the
    /// reload waits until ResultMessagesViewController calls back; otherwise the page reloads at
    /// once.
    /// </summary>
    private void CompleteSNSLink(ImmutableDeviceLinkModel result) {
      UserManager.Instance.ChangeTutorialStatus(result.TutorialStatus);
      if (!result.ResultMessageList.IsEmptyMessage) {
        ResultMessagesViewController.Create(result.ResultMessageList, (Content newContent) => {
          Reload();
        });
      }
      else {
        Reload();
      }
    }

    private void FailureSNSLink(APIError apiError) {
      AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
        HideIndicator();
        // Closing the error alert makes the web view usable again without reloading it, so the
        // page keeps its current state.
        WebViewHidden = false;
      },
        "閉じる"
      );
    }

    private void ErrorSNSLink(SNSType type, APIError apiError) {
      // Checks are made in order. Login-required wins over already-linked, and any other status
      // falls through to the generic failure alert.
      if (APIStatusHelper.IsRequireSNSLogin(type, apiError.Status)) {
        AlertsFactory.CreateConfirmSNSLink(CameraHelper.AlertLayer, type, (alert, index) => {
          if (alert.IsSelectPositive) {
            // The retry passes loginAfterLogout as true and leaves forceUpdate false.
            StartSNSLink(type, true);
          }
          else {
            WebViewHidden = false;
          }
        });
      }
      else if (APIStatusHelper.IsSNSAlreadyLinked(type, apiError.Status)) {
        AlertsFactory.CreateCantSNSLinkForAlready(CameraHelper.AlertLayer, type, (alert, index) => {
          if (alert.IsSelectPositive) {
            // The retry passes forceUpdate as true and leaves loginAfterLogout false.
            StartSNSLink(type, false, true);
          }
          else {
            WebViewHidden = false;
          }
        });
      }
      else {
        FailureSNSLink(apiError);
      }
    }

    private void ConfirmSNSUnlink(SNSType snsType) {
      // クローズボタンのみタップできるようにする
      WebViewHidden = true;
      // The web view stays hidden while the confirmation is open. A positive answer starts the
      // unlink, which sets it hidden again and shows the indicator.
      AlertsFactory.CreateConfirmSNSUnlink(CameraHelper.AlertLayer, snsType, (alert, index) => {
        if (alert.IsSelectPositive) {
          StartSNSUnlink(snsType);
        }
        else {
          WebViewHidden = false;
        }
      });
    }

    private void StartSNSUnlink(SNSType snsType) {
      // クローズボタンのみタップできるようにする
      WebViewHidden = true;
      ShowIndicator();
      SNSLinkHelper.Unlink(snsType, (apiError) => {
        // This is the same guard as in StartSNSLink, so an unlink that finishes after the screen
        // closed is dropped.
        if (mIsDestroy) {
          Debug.Log("すでに画面遷移されているので無視する\n");
          return;
        }
        HideIndicator();
        if (apiError == null) {
          SuccessSNSUnlink(snsType);
        }
        else {
          FailureSNSUnlink(apiError);
        }
      });
    }

    private void SuccessSNSUnlink(SNSType snsType) {
      // After an unlink, the page only reloads. Unlike a link, there is no tutorial-status update
      // and no result-message step.
      AlertsFactory.CreateSNSUnlinkCompleted(CameraHelper.AlertLayer, snsType, (alert, index) => {
        Reload();
      });
    }

    private void FailureSNSUnlink(APIError apiError) {
      AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
        HideIndicator();
        WebViewHidden = false;
      },
        "閉じる"
      );
    }
  }
}

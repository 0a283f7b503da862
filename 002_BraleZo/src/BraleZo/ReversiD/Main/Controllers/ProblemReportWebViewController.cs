/*
 * Sends a problem report for one PvP battle from a web page. The page sends "problemReport" with a
 * problemId. The controller then hides the web view, locks the stage and posts
 * PvPBattleProblemReportAPI with PvPBattleNo and that id. Success sets Reported and closes with
 * "yes"; an API failure, or any other message, closes with null.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class ProblemReportWebViewController : WebViewController
  {
    /// <summary>
    /// This value is sent with the report as it is, so the caller must set it before the page can
    /// send its message.
    /// </summary>
    public string PvPBattleNo;

    public ProblemReportWebViewController(pumpkin.display.DisplayObjectContainer container, string url, System.Action<object> closeCallback = null)
      : base(container, null, url, true, closeCallback) { }

    public bool Reported { get; private set; }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    protected override string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams) {
      // Both the message name and a problemId entry are required. A "problemReport" without
      // problemId closes the view just like an unknown message.
      if (message == "problemReport" && messageParams.ContainsKey("problemId")) {
        WebViewHidden = true;
        LockStage();
        Report(messageParams["problemId"]);
      }
      else {
        Close(null);
      }
      return null;
    }

    private void Report(string problemId) {
      var api = new PvPBattleProblemReportAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender) => {
          Success();
        },
        (AppAPI sender, APIError apiError) => {
          Failure(apiError);
        }
      );
      api.Send(PvPBattleNo, problemId);
    }

    private void Success() {
      // Both outcomes undo the LockStage from DelegateJSCallback before they open their alert.
      UnlockStage();
      Reported = true;
      AlertsFactory.CreateProblemReportSuccess(mContainer_mc.stage, (sender, index) => {
        Close("yes");
      });
    }

    private void Failure(APIError apiError) {
      UnlockStage();
      AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (sender, index) => {
        Close(null);
      },
        "閉じる"
      );
    }
  }
}

/*
 * Shows the player's PvP battle history. The first appearance fetches the history from the server
 * with input locked, and later appearances reuse the stored list. An empty history shows an alert
 * that pops this screen off the navigation stack. Disappear removes only the view; Destroy also
 * drops the cached list.
 */
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Menu {
  public class HistoryViewController : AppViewController {
    private ImmutablePvPBattleHistoryListModel mHistoryList;
    private Views.Menu.HistoryView mHistoryView_mc;

    public HistoryViewController(AppDisplayObjectContainer container) : base(container) {
      Content = Content.HISTORY;
      Title = "戦歴";
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent);

      // A null list means nothing has been fetched yet, whether because this is the first
      // appearance or because Destroy ran.
      if (mHistoryList == null) {
        RetrieveHistory();
      }
      else {
        AddHistoryView();
      }
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
      RemoveHistoryView();
    }

    public override void Destroy() {
      RemoveHistoryView();

      mHistoryList = null;

      base.Destroy();
    }

    /* 戦歴取得 */
    private void RetrieveHistory() {
      var session = UserManager.Instance.Session;
      var historyAPI = new PvPBattleHistoryAPI(session);
      historyAPI.RegisterCallback(delegate(AppAPI sender, ImmutablePvPBattleHistoryListModel history) {
        MainScene.Instance.Unlock();

        mHistoryList = history;
        // With no battles, closing the alert returns to the previous screen instead of showing an
        // empty view.
        if (mHistoryList.Count == 0) {
          Alerts.AlertsFactory.CreateHistoryEmpty(Main.Helpers.CameraHelper.AlertLayer, delegate(IAlert alert, int index) {
            NavigationController.PopViewController();
          });
        } else {
          AddHistoryView();
        }
      }, delegate(AppAPI sender, APIError apiError) {
        MainScene.Instance.Unlock();
        Alerts.AlertsFactory.CreateAPIError(Main.Helpers.CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
        }, "閉じる");
      });

      /* API通信中はタッチを無効化する */
      MainScene.Instance.Lock(true);
      historyAPI.Send();
    }

    private void AddHistoryView() {
      // Removing any existing view first means repeated calls never stack two views.
      RemoveHistoryView();

      /* ビュー追加 */
      mHistoryView_mc = new Views.Menu.HistoryView();
      mView_mc.addChild(mHistoryView_mc);
    }

    private void RemoveHistoryView() {
      if (mHistoryView_mc != null) {
        mHistoryView_mc.Destroy();
        mView_mc.removeChild(mHistoryView_mc);
        mHistoryView_mc = null;
      }
    }
  }
}

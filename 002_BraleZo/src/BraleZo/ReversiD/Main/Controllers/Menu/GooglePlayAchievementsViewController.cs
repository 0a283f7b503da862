/*
 * Shows the player's Google Play achievements. The screen locks input, subscribes once to the
 * achievements-loaded event, and asks the plugin to load them. On success, the achievements are
 * sorted by their configured order and trimmed using the battle list's maximum area count. The
 * trimmed list is then shown in a GooglePlayAchievementsView. If the load fails or returns
 * nothing, the screen is just unlocked and no list appears.
 */
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Main.Views;
using io = System.IO;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Controllers.Menu {
  public class GooglePlayAchievementsViewController : AppViewController {
    /* ---------------------------
     * private variable - For view
     * ***************************/
    private GooglePlayAchievementsView mAchievementListView_mc;

    /* ---------------------------
     * constructor
     * ***************************/
    public GooglePlayAchievementsViewController(DisplayObjectContainer container) : base(container) {
      Content = Content.GOOGLEPLAY_ACHIEVEMENT;
      Title = "Google Play 実績";
    }

    /* ---------------------------
     * override function
     * ***************************/
    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent);

      // Every appearance reloads the achievements from the plugin.
      LoadAchievements();
    }

    public override void Disappear(bool animated) {
      RemoveAchievementListView();
      base.Disappear(animated);
    }

    public override void Destroy() {
      RemoveAchievementListView();

      LinkageSWF.UnloadSwf(LinkageSWF.FRIEND, true);

      base.Destroy();
    }


    /* ---------------------------
     * private function
     * ***************************/
    private void LoadAchievements() {
      MainScene.Instance.Lock(true);
      GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
      GooglePlayManager.instance.LoadAchievements();
    }

    private void OnAchievementsLoaded(GooglePlayResult result) {
      // The handler unsubscribes first, so each LoadAchievements call is answered exactly once.
      GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;

      // Fail safe.
      if (result.isSuccess && GooglePlayManager.instance.achievements.Count > 0) {
        List < GPAchievement> achievements = new List<GPAchievement>(GooglePlayManager.instance.achievements.Values);
        AddAchievementListView(achievements);
      } else {
        MainScene.Instance.Unlock();
      }
    }

    private void AddAchievementListView(List<GPAchievement> achievementList) {
      RemoveAchievementListView();
      GooglePlayServiceAchievementIds achievementIds = GooglePlayServiceAchievementIds.Instance;
      // Sorts in ascending GetOrder; for example, orders 3 and 1 give Sign(2) = 1, so the
      // achievement with order 1 comes first.
      achievementList.Sort((GPAchievement a,GPAchievement b) => (int)Mathf.Sign(achievementIds.GetOrder(a.id) - achievementIds.GetOrder(b.id)));
      BattleListAPICache cache = new BattleListAPICache();
      // The screen stays locked until the battle list arrives, because its MaxAreaCount decides
      // how many achievements are shown.
      cache.Retrieve(delegate(MutableBattleListModel battles) {
        MainScene.Instance.Unlock();
        int maxCount = Mathf.Min(battles.QuestList.MaxAreaCount, achievementList.Count);
        // The area count is capped at the number of loaded achievements.
        List<GPAchievement> subAchievementList = achievementList.GetRange(0, maxCount);
        mAchievementListView_mc = new GooglePlayAchievementsView(subAchievementList);
        mAchievementListView_mc.Delegate = this;
        mView_mc.addChild(mAchievementListView_mc);
      }, delegate(APIError apiError) {
        MainScene.Instance.Unlock();
        Alerts.AlertsFactory.CreateAPIError(Main.Helpers.CameraHelper.AlertLayer,
          apiError, delegate(IAlert alert, int index) {
          // Closing the error alert runs the whole load again, starting from locking the screen.
          LoadAchievements();
        }, "閉じる");
      });
    }

    private void RemoveAchievementListView() {
      if (mAchievementListView_mc != null) {
        mAchievementListView_mc.Destroy();
        mView_mc.removeChild(mAchievementListView_mc);
        mAchievementListView_mc = null;
      }
    }
  }
}

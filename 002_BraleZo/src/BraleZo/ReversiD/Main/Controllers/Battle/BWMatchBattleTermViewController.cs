/*
 * Shows the battle term of a BW match, where the player can start battles. On Appear, a serial
 * routine loads the BWMATCH and custom SWF bundles, refreshes the battle area model, unlocks and
 * rebuilds the views. The content is a BattleTermView clip that holds the team gauge and the
 * player's result panel, which shows today's wins and rewards and the total wins. A footer shows
 * the current stamina, and its button runs CheckCanPlayBattle. That method checks, in order, for a
 * current schedule, for the BATTLE term and then for stamina, before battle preparation starts.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
  public class BWMatchBattleTermViewController :
  AbstractBWMatchTermViewController
  {
    BWMatchVSGaugeView mGaugeView_mc;
    BWMatchYourResultViewBattleTerm mYourResultView_mc;
    BattleStartFooterView mFooter_mc;

    // == constructor ==

    public BWMatchBattleTermViewController(DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo)
    : base(container, BattleScheduleTerm.BATTLE, bwMatchInfo)
    {
    }

    // == IViewController implementation ==

    public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      StartAppearTask();
    }

    // == AppViewController for override ==

    protected void StartAppearTask()
    {
      MainScene.Instance.Lock(true);

      mAppearTask = Routine.Serial(
        LoadSwfBundles(new [] {LinkageSWF.BWMATCH, mCustomSwfName}),
        Routine.Func(()=>{
          // The model is refreshed before the views are rebuilt, so the new views read current
          // area data.
          UpdateBattleAreaModel();

          MainScene.Instance.Unlock();

          // Existing views are removed first, so a repeated Appear replaces them instead of adding
          // duplicates.
          RemoveViews();
          AddViews();
        })
      );

      UnityUtils.StartCoroutine(mAppearTask);
    }

    protected override void AddViews ()
    {
      // The footer is added before base.AddViews because GetScrollAreaHeight subtracts
      // mFooter_mc.height and needs the footer to exist.
      AddFooter();

      base.AddViews();
    }

    protected override void RemoveViews ()
    {
      RemoveFooter();

      // The result panel lives inside the term view clip, so it is destroyed here before the base
      // views go.
      RemoveYourResultView();

      base.RemoveViews();
    }

    protected override float GetScrollAreaHeight ()
    {
      return mContentRect.height - mFooter_mc.height;
    }

    protected override AppDisplayObjectContainer CreateContent ()
    {
      AppDisplayObjectContainer contentView = base.CreateContent();

      var termView_mc = LinkageSWF.CreateMovieClip(
        LinkageSWF.BWMATCH, "BattleTermView"
      );

      AddGaugeView(termView_mc);
      AddYourResultView(termView_mc);

      contentView.addChild(termView_mc);

      return contentView;
    }

    // == private for BWMatchBattleTermViewController ==

    void AddFooter()
    {
      // The footer's starting stamina value is read from mArea.
      int battleStaminaNow = BattleAreaHelper.GetBattleStaminaNow(mArea);

      // Every tap re-runs the checks, so nothing starts until they pass at that moment.
      mFooter_mc = new BattleStartFooterView(() => CheckCanPlayBattle());
      mFooter_mc.UpdateStamina(battleStaminaNow);
      mView_mc.addChild(mFooter_mc);
    }

    void RemoveFooter()
    {
      if (mFooter_mc != null) {
        mFooter_mc.Destroy();
        mView_mc.removeChild(mFooter_mc);
        mFooter_mc = null;
      }
    }

    void AddYourResultView(MovieClip termView_mc)
    {
      var yourResultView_mc = termView_mc.getChildByName("your_result") as MovieClip;

      BWMatchTeam myTeam = mBWMatchInfo.BattleArea.Team;
      // Any team other than B, including UNKNOWN, is shown with the white team's name.
      string teamName = (myTeam == BWMatchTeam.B) ?
        mBWMatchInfo.BlackTeamName : mBWMatchInfo.WhiteTeamName;

      mYourResultView_mc = new BWMatchYourResultViewBattleTerm(yourResultView_mc, myTeam, teamName);

      termView_mc.addChild(mYourResultView_mc);

      // 結果
      mYourResultView_mc.SetToday(
        mBWMatchInfo.TodayWinCount,
        mBWMatchInfo.BattleArea.Rewards,
        (RewardThumbnail thumb) =>
        {
          var card = thumb.Reward.Card;
          // Reward thumbnails that carry no card ignore the tap.
          if (card != null) {
            //カードを表示
            PresentOthersCardDetail(card.CopyAsMutableCardModel());
          }
        });

      // カード
      mYourResultView_mc.SetTotal(mBWMatchInfo.BattleArea.WinCount, mBWMatchInfo.ResultRewardNeedWinCounts);
    }

    void RemoveYourResultView()
    {
      if (mYourResultView_mc != null) {
        mYourResultView_mc.Destroy();
        // The panel was added to termView_mc rather than mView_mc, so it is detached through its
        // own parent.
        mYourResultView_mc.parent.removeChild(mYourResultView_mc);
        mYourResultView_mc = null;
      }
    }
    
    // == private methods :: 挑戦の有無 ==

    void CheckCanPlayBattle()
    {
      ImmutableBattleScheduleModel schedule = BattleAreaHelper.GetScheduleNow(mBWMatchInfo.BattleArea);

      // 開催終了
      if (schedule == null) {
        // There is no current schedule entry, so the event is treated as ended and the player is
        // told with an alert.
        AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mBWMatchInfo.BattleArea.Name);
        return;
      }
      // 対戦時間ではない
      if (schedule.Term != BattleScheduleTerm.BATTLE) {
        // The end time shown in the alert is schedule.ToTime minus 1000, formatted by
        // DateTimeUtils.
        string toTimeStr = DateTimeUtils.Format24LongFromUnixTime(schedule.ToTime - 1000, true);
        AlertsFactory.CreateOutOfBattleScheduleTerm(CameraHelper.AlertLayer, mBWMatchInfo.BattleArea.Name, schedule.Term, toTimeStr);
        return;
      }

      // 体力の有無チェック
      int battleStaminaNow = BattleAreaHelper.GetBattleStaminaNow(mBWMatchInfo.BattleArea);
      CheckCanPlayBattle(battleStaminaNow, (BattleDisableReason newReason) => {

        // Only NONE starts battle preparation, and every other reason goes to ConnectPvP.
        if (newReason == BattleDisableReason.NONE) {
          StartReady();
          return;
        }

        // 体力不足は、PvP接続へ
        ConnectPvP();
      });
    }

    void StartReady()
    {
      // The ready info is built from the player's current team and battle area and handed to
      // PvPReadyHelper to begin the match.
      var readyInfo = new BWMatchReadyInfoModel(mBWMatchInfo.BattleArea.Team, mBWMatchInfo.BattleArea);
      PvPReadyHelper.StartBWMatch(readyInfo);
    }
  }
}

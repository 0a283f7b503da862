/*
 * Shows the result term of a BW match. On Appear, a serial routine loads the BWMATCH and custom
 * bundles, then plays any pending result message display and waits for it to close. After that it
 * refreshes the battle area model, unlocks and rebuilds the views. The content shows the winning
 * team's banner, the team gauge and the player's total-wins panel, and the panel is hidden when
 * the player's team is UNKNOWN.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
  public class BWMatchResultTermViewController :
  AbstractBWMatchTermViewController
  {
    BWMatchYourResultViewResultTerm mYourResultView_mc;

    // == constructor ==

    public BWMatchResultTermViewController(DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo)
    : base(container, BattleScheduleTerm.RESULT, bwMatchInfo)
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
        LoadSwfBundles(new []{LinkageSWF.BWMATCH, mCustomSwfName}),
        PresentBWMatchResultDisplayIfExists(),
        Routine.Func(()=>{
          UpdateBattleAreaModel();

          MainScene.Instance.Unlock();

          RemoveViews();
          AddViews();
        })
      );

      UnityUtils.StartCoroutine(mAppearTask);
    }

    protected override void AddViews ()
    {
      base.AddViews();
    }

    protected override void RemoveViews ()
    {
      RemoveYourResultView();

      base.RemoveViews();
    }

    protected override AppDisplayObjectContainer CreateContent ()
    {
      AppDisplayObjectContainer contentView = base.CreateContent();

      var termView_mc = LinkageSWF.CreateMovieClip(
        LinkageSWF.BWMATCH, "ResultTermView"
      );

      // 勝負がついた場合は、勝利チームを背景中央に表示
      MovieClip banner_mc = LinkageSWF.CreateMovieClip(
        mCustomSwfName, "Banner_" + mBWMatchInfo.WinTeam);
      // If the custom SWF has no "Banner_" clip for WinTeam, a fully transparent WhiteRectangle 10
      // high is added instead, so termView_mc always gets a banner child.
      if (banner_mc == null) {
        banner_mc = LinkageSWF.CreateMovieClip(
          LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
        banner_mc.height = 10;
        banner_mc.alpha = 0;
      }
      termView_mc.addChild(banner_mc);

      AddGaugeView(termView_mc);
      AddYourResultView(termView_mc);

      contentView.addChild(termView_mc);

      return contentView;
    }

    void AddYourResultView(MovieClip termView_mc)
    {
      var yourResultView_mc = termView_mc.getChildByName("your_result") as MovieClip;
      BWMatchTeam myTeam = mBWMatchInfo.BattleArea.Team;

      // 不正なチームは素通り
      if (myTeam == BWMatchTeam.UNKNOWN) {
        // The panel is hidden and mYourResultView_mc stays null, so RemoveYourResultView has
        // nothing to remove.
        yourResultView_mc.visible = false;
        return;
      }

      string teamName = (myTeam == BWMatchTeam.B) ?
        mBWMatchInfo.BlackTeamName : mBWMatchInfo.WhiteTeamName;

      mYourResultView_mc = new BWMatchYourResultViewResultTerm(yourResultView_mc, myTeam, teamName);

      // The panel is added to termView_mc, so its removal goes through its parent.
      termView_mc.addChild(mYourResultView_mc);

      // カード
      mYourResultView_mc.SetTotal(mBWMatchInfo.BattleArea.WinCount, mBWMatchInfo.ResultRewardNeedWinCounts);
    }

    void RemoveYourResultView()
    {
      if (mYourResultView_mc != null) {
        mYourResultView_mc.Destroy();
        mYourResultView_mc.parent.removeChild(mYourResultView_mc);
        mYourResultView_mc = null;
      }
    }

    // == private ==

    IEnumerator PresentBWMatchResultDisplayIfExists()
    {
      ResultMessageListModel messageList = mBWMatchInfo.ResultMessageList;
      // With no messages, the routine goes straight on to setting up the views.
      if (messageList == null || messageList.IsEmptyMessage) {
        // 受け取っていないので素通り
        yield break;
      }

      bool wating = true;

      //結果演出表示
      ResultMessagesViewController.Create(
        messageList, (Content toContent)=>{

          // メッセージをクリア
          mBWMatchInfo.ClearResultMessageList();

          // The scene is locked again here, and the routine's final step unlocks it once the views
          // are rebuilt.
          MainScene.Instance.Lock(true);
          wating = false;
        });

      // かわるまで待機
      while(wating) {
        yield return null;
      }
    }
  }
}

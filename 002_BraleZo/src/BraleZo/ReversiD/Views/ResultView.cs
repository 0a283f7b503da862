/*
 * Abstract battle result screen: the constructor lays out the header, navigation bar, opponent
 * panel, back button and optional report button from asset clips, and Create picks the concrete
 * subclass from the current PvP type, centres it and adds it to the content layer. Show fades the
 * container and the report button in together, and subclasses chain the protected routines
 * (ShowBackBtn, WaitTap, ExpAndRankUp, HideOpponent) into their own sequences. Background and
 * report clicks are sent as touch messages to BattleEndTouchEventMediator, which calls back into
 * Receive. A StartStageEffect message clears the waiting flag that WaitTap polls.
 */
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using System;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
  public abstract class ResultView : DisplayObjectContainer, IColleague, IDisplay
  {
    /// <summary>
    /// Set from the header clip's height in the constructor, and read by GetContentScale, so it
    /// must be assigned before that call.
    /// </summary>
    protected float HEADER_HEIGHT;
    /// <summary>
    /// Unscaled heights; GetContentScale multiplies them by fluidScale, and REPORT_HEIGHT lifts the
    /// report button above the screen bottom.
    /// </summary>
    protected static int FOOTER_HEIGHT = 235;
    protected static int CONTENT_RANGE_HEIGHT = 820;
    protected static int REPORT_HEIGHT = 60;

    /// <summary>
    /// These four are computed together once in GetContentScale and reused by the layout helpers.
    /// </summary>
    protected float _contentScale;
    protected Vector2 _globalContentCenter;
    protected Vector2 _globalContentTop;
    protected float _globalContentMargin;

    protected MovieClip Asset;
    protected BattleResult Result;

    private MovieClip backBtn;
    private MovieClip reportBtn;
    protected readonly MovieClip opponent;
    private readonly DisplayObjectContainer bg;
    private ExpView expView;
    protected Rankup rankupView;
    private float btnY;
    protected DisplayObjectContainer nav;
    protected MovieClip header;

    protected RewardRegistry rewardRegistry;

    /// <summary>
    /// Stays true until StartStageEffects clears it; WaitTap sets it back to true, so each
    /// background tap releases one wait.
    /// </summary>
    protected bool waiting = true;


    public ResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool IsRecovering)
    {
      Asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "battleClear");
      asset.mouseEnabled = false;
      addChild(asset);

      Result = result;
      string resultStr = result.ToString().ToLower();
      this.rewardRegistry = rewardRegistry;

      // Frame choice for the back button, for example: recovering gives 1 whatever the type,
      // CLASS_MATCH gives 2, COLOSSEUM/CUP/BW give 3, QUICK/VS_FRIEND give 4, and anything else
      // gives 1. labelType follows the same mapping without the recovering and QUICK cases.
      int backType   = (IsRecovering) ? 1 : (PvP.Instance.PvPType == PvPType.CLASS_MATCH) ? 2 : (PvP.Instance.PvPType == PvPType.COLOSSEUM || PvP.Instance.PvPType == PvPType.CUP || PvP.Instance.PvPType == PvPType.BW) ? 3 : (PvP.Instance.PvPType == PvPType.QUICK || PvP.Instance.PvPType == PvPType.VS_FRIEND) ? 4 : 1;
      int labelType  = (PvP.Instance.PvPType == PvPType.CLASS_MATCH) ? 2 : (PvP.Instance.PvPType == PvPType.COLOSSEUM || PvP.Instance.PvPType == PvPType.CUP || PvP.Instance.PvPType == PvPType.BW) ? 3 : 1;

      bg = MainBattleBridge.CreateCommonBG(true);
      // Background clicks are routed to the mediator from the start; ShowReportWebView suspends
      // them while the web view is open.
      AddBGEvent();

			
      header = asset.getChildByName<MovieClip>("header");
      header.gotoAndStop(resultStr);
      // Must happen before GetContentScale, which reads HEADER_HEIGHT.
      HEADER_HEIGHT = header.height;

      _contentScale = GetContentScale();

      // Virtual call made before opponent and the buttons are assigned, so an override sees them
      // unset.
      SetNavigation();
			
      opponent = asset.getChildByName<MovieClip>("opponent");
      opponent.scaleX = opponent.scaleY = _contentScale;
      opponent.gotoAndStop(resultStr);

      var playerCenter = opponent.getChildByName<MovieClip>("container");
      playerCenter.addChild(opponentView);
			
      var playerLabel = opponent.getChildByName<MovieClip>("opponent_label");
      playerLabel.gotoAndStop(labelType);
			
      backBtn = asset.getChildByName<MovieClip>("btn_top");
      backBtn.gotoAndStop(backType);
      addChild(backBtn);

      reportBtn = asset.getChildByName<MovieClip>("report");
      // The report clip is optional; it starts transparent and unclickable until ShowReportBtn
      // finishes.
      if (reportBtn != null)
      {
        reportBtn.addEventListener(MouseEvent.CLICK, SendCheatReport);
        reportBtn.alpha = 0;
        reportBtn.mouseEnabled = false;
        addChild(reportBtn);

        // With stage effects the button sits REPORT_HEIGHT above the bottom, otherwise also above
        // the back button's height; e.g. height 1920, fluidScale 2 gives 960 - 60 = 900 before
        // globalToLocal.
        float y = (HasStageEffects) ? Screen.height / UniSWFUtils.fluidScale - REPORT_HEIGHT : (Screen.height / UniSWFUtils.fluidScale) - backBtn.height - REPORT_HEIGHT;
        var screenXY = new Vector2(Screen.width / 2, y);
        reportBtn.y = globalToLocal(screenXY).y;
      }

      // globalToLocal needs the view on stage, so screen-based positions are set here; removing
      // the listener makes this run once.
      addEventListener(CEvent.ADDED_TO_STAGE, (e) =>
      {
        removeAllEventListeners(CEvent.ADDED_TO_STAGE);

        // ボタンを画面外下部へ
        var btnScreenXY = new Vector2(Screen.width / 2, Screen.height);
        btnScreenXY = globalToLocal(btnScreenXY);
        // btnY is the resting position at the screen bottom; the button is then pushed one height
        // lower, and ShowBackBtn tweens it back up to btnY.
        backBtn.y = btnY = btnScreenXY.y;
        var sb = new UIShiftDownButton(backBtn, (b) =>
        {
          // Disabling child clicks on press keeps the button from firing twice.
          backBtn.mouseChildrenEnabled = false;
        });
        backBtn.mouseChildrenEnabled = false;
        backBtn.y = btnY + backBtn.height;
        sb.SeClickEnabled = null;

        // オポネント
        var opponentScreenXY = new Vector2(Screen.width / 2, Screen.height / 2);
        opponentScreenXY = globalToLocal(opponentScreenXY);
        opponent.y = opponentScreenXY.y;
      });

      // Stays hidden until ShowContainer's OnStart.
      visible = false;

      // After a class-up in a class match, tutorial flags are checked for the new class ID.
      if ((PvP.Instance.PvPType == PvPType.CLASS_MATCH) && (PvP.Instance.ClassMatchRegistProxy != null) && (PvP.Instance.ClassMatchRegistProxy.IsClassUp))
      {
        MainBattleBridge.CheckTutorialFlags(PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassMatchRegistAfter.ClassID);
      }
    }

    /// <summary>
    /// COLOSSEUM maps to MissionResultView, CUP to Cup, BW to BW. CLASS_MATCH maps to PvPResultView
    /// with no proxy, otherwise Promotion, Ranking or ClassMatch views. Any other type maps to
    /// PvPResultView. Setting x to half the screen width makes local x 0 the screen centre.
    /// </summary>
    public static IDisplay Create(DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
    {
      var _list =
        (PvP.Instance.PvPType == PvPType.COLOSSEUM) ? MissionResultView.Create(opponentView, result, rewardRegistry, isRecovering) :
          (PvP.Instance.PvPType == PvPType.CUP) ? CupResultView.Create(opponentView, result, rewardRegistry, isRecovering) :
            (PvP.Instance.PvPType == PvPType.BW) ? BWResultView.Create(opponentView, result, rewardRegistry, isRecovering) :
              (PvP.Instance.PvPType == PvPType.CLASS_MATCH) ? ((PvP.Instance.ClassMatchRegistProxy == null) ? PvPResultView.Create(opponentView, result, rewardRegistry, isRecovering) : ((PvP.Instance.ClassMatchRegistProxy.IsPromotionalMatch) ? Views.ClassMatch.PromotionMatchResultView.Create(opponentView, result, rewardRegistry, isRecovering) : (PvP.Instance.ClassMatchRegistProxy.IsRankingBattle ? Views.ClassMatch.RankingMatchResultView.Create(opponentView, result, rewardRegistry, isRecovering) : Views.ClassMatch.ClassMatchResultView.Create(opponentView, result, rewardRegistry, isRecovering)))) :
                PvPResultView.Create(opponentView, result, rewardRegistry, isRecovering);

      ((DisplayObjectContainer) _list).x = Screen.width / 2;
      UniSWFUtils.AddToDisplayList((DisplayObjectContainer) _list, true, Layer.CONTENT);

      return _list;
    }

    protected virtual void SetNavigation()
    {
      nav = MainBattleBridge.CreateNavigationBar("対戦結果", PvPType.VS_FRIEND);
      // Dividing out fluidScale keeps the bar at its unscaled size; it is then centred by shifting
      // left half its width.
      nav.scaleX = nav.scaleY = 1 / UniSWFUtils.fluidScale;

      header.addChildAt(nav, Asset.numChildren - 1);
      nav.x = (nav.width / 2) * -1;
    }

    /// <summary>
    /// Releases the navigation bar, the background and report click listeners, and the view itself.
    /// </summary>
    public void Destroy()
    {
      if (nav != null)
      {
        MainBattleBridge.DestroyAppDisplayObjectContainer(nav);
      }

      RemoveBGEvent();
      RemoveEventHandler();
      UniSWFUtils.RemoveFromDisplayList(this);
    }


    /// <summary>
    /// Same condition under which ExpAndRankUp does any work.
    /// </summary>
    protected bool HasRankUpStageEffects
    {
      get
      {
        return rewardRegistry.RankUpInfo != null && !rewardRegistry.RankUpInfo.IsMaxRank;
      }
    }
    /// <summary>
    /// True for wins and losses in class match and cup, for colosseum wins or losses with rank-up
    /// effects, and for BW wins that have a reward; it decides where the report button sits.
    /// </summary>
    protected bool HasStageEffects
    {
      get
      {
        if (PvP.Instance.PvPType == PvPType.CLASS_MATCH && (Result == BattleResult.WIN || Result == BattleResult.LOSE))
          return true;
        if (PvP.Instance.PvPType == PvPType.CUP && (Result == BattleResult.WIN || Result == BattleResult.LOSE))
          return true;

        if (PvP.Instance.PvPType == PvPType.COLOSSEUM && (Result == BattleResult.WIN || (Result == BattleResult.LOSE && HasRankUpStageEffects)))
          return true;
        if (PvP.Instance.PvPType == PvPType.BW && Result == BattleResult.WIN && MainBattleBridge.HasReward())
          return true;
        return false;
      }
    }
    /// <summary>
    /// The container fade and the report button fade run in parallel.
    /// </summary>
    public virtual IEnumerator Show()
    {
      return Routine2.Serial(
        Routine2.Parallel(
          ShowContainer(),
          ShowReportBtn()
        )
      );
    }
    protected IEnumerator ShowBackBtn()
    {
      // Lazy builds the tween only when the routine runs, so btnY and backBtn.height are read
      // after the ADDED_TO_STAGE layout.
      return Routine2.Lazy(() => Routine2.Serial(
        Tween.Create(btnY + backBtn.height, btnY, 0.6f, 0, Easing.easeOutExpo)
          .OnUpdate((v) =>
          {
          backBtn.y = v;
          })
          .ToRoutine()
      ));
    }
    protected IEnumerator ShowReportBtn()
    {
      // Fades from 0.1 to 1 over 0.1s; the button becomes clickable only once the fade completes.
      return Routine2.Serial(
        Tween.Create(0.1f, 1, 0.1f, 0, Easing.easeOutExpo)
          .OnUpdate((v) =>
          {
            if (reportBtn != null)
              reportBtn.alpha = v;
          })
          .OnComplete(() =>
          {
            if (reportBtn != null)
              reportBtn.mouseEnabled = true;
          })
          .ToRoutine()
      );
    }
    protected IEnumerator HideReportBtn()
    {
      // After fading out, the button is also made unclickable and invisible, so it cannot be
      // tapped while transparent.
      yield return Routine2.Serial(
        Tween.Create(0.5f, 0, 0.1f, 0, Easing.easeInExpo)
          .OnUpdate((v) =>
          {
            if (reportBtn != null)
              reportBtn.alpha = v;
          })
          .OnComplete(() =>
          {
            if (reportBtn != null)
            {
              reportBtn.mouseEnabled = false;
              reportBtn.visible = false;
            }
          })
          .ToRoutine()
      );
    }
    public IEnumerator Hide()
    {
      // Yields a single frame and does nothing else.
      yield return null;
    }
    protected IEnumerator ShowContainer()
    {
      // OnStart sets alpha to 0 together with visible, so the view never shows a fully opaque
      // first frame.
      return Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeInOutExpo)
        .OnStart(() =>
        {
          visible = true;
          alpha = 0;
        })
        .OnUpdate((v) =>
        {
          alpha = v;
        })
        .ToRoutine();
    }

    protected IEnumerator HideOpponent()
    {
      // Shrinks the opponent panel from its content scale to zero over 0.2s.
      yield return Tween.Create(_contentScale, 0f, 0.2f, 0f, Easing.easeInExpo)
        .OnUpdate((v) =>
        {
          opponent.scaleY = opponent.scaleX = v;
        })
        .ToRoutine();
    }

    protected IEnumerator WaitTap()
    {
      // Polls once per frame until StartStageEffects clears the flag.
      while (waiting)
      {
        yield return null;
      }

      waiting = true;
    }




    protected virtual IEnumerator ExpAndRankUp()
    {
      // No rank-up info, or already at max rank, means no exp or rank-up display at all.
      if (rewardRegistry.RankUpInfo == null || rewardRegistry.RankUpInfo.IsMaxRank)
      {
        yield break;
      }

      // Func runs BuildExpAndRankUp as the first step, so expView and rankupView exist only once
      // the sequence reaches it.
      yield return Routine2.Serial(
        Routine2.Func(BuildExpAndRankUp),
        ShowExp(),
        ShowRankup()
      );
    }

    private void BuildExpAndRankUp()
    {
      var _E = Asset.getChildByName<MovieClip>("exp");
      expView = new ExpView(_E);
      this.expView.visible = false;
      this.expView.scaleX = this.expView.scaleY = 0;
      // Centring waits until the view is on stage; it is then raised 100 units above the content
      // centre.
      this.expView.addEventListener(CEvent.ADDED_TO_STAGE, (e) =>
      {
        expView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);

        this.LayoutContentCenter(this.expView);
        this.expView.y -= 100f;
      });
      addChild(this.expView);



      var _RU = Asset.getChildByName<MovieClip>("rankup");
      rankupView = new Rankup(_RU);
      addChild(rankupView);

    }

    /// <summary>
    /// Example: height 1136, fluidScale 1, header 100 gives screenH = 1136-100-235 = 801 &lt; 820,
    /// so scale ≈ 0.977. The margin is max(20, -9.5) = 20, and the centre y is 100 + 1036/2 = 618.
    /// </summary>
    private float GetContentScale()
    {
      var fluidScale = UniSWFUtils.fluidScale;
      float headerHeight = HEADER_HEIGHT * fluidScale;
      var footerHeight = FOOTER_HEIGHT * fluidScale;
      var screenH = Screen.height - headerHeight - footerHeight;
      var contentHeight = CONTENT_RANGE_HEIGHT * fluidScale;

      var scale = (screenH < contentHeight) ? screenH / contentHeight : 1.0f;
      int screenCenter_X = Screen.width / 2;
      _globalContentTop = new Vector2(screenCenter_X, headerHeight);
      _globalContentCenter = new Vector2(screenCenter_X, headerHeight + (Screen.height - headerHeight) / 2.0f);
      _globalContentMargin = Mathf.Max(20, (screenH - contentHeight) / 2.0f);

      return scale;
    }

    /// <summary>
    /// Uses its own width-based factor (Screen.width / 1024) rather than fluidScale. The lift grows
    /// by 52.5 per item plus 87.5 padding; e.g. count 2 at scale 1 and width 1024 lifts by 192.5.
    /// </summary>
    private void LayoutContentRankUp(DisplayObject disp, int count)
    {
      const float MAGIC_N = 1024f;
      var fluidScale = Screen.width / MAGIC_N;

      const float PADDING = 87.5f;
      const float SPACE = 52.5f;

      disp.scaleX = disp.scaleY = _contentScale;

      float pHeight = (SPACE * (float)count + PADDING) * _contentScale * fluidScale;
      float row_ry = (Screen.height + _globalContentTop.y - disp.height * fluidScale) / (float)2 - pHeight;
      var globalPos = new Vector2(Screen.width / 2, row_ry);
      var localPos = globalToLocal(globalPos);
      disp.x = localPos.x;
      disp.y = localPos.y;
    }
    /// <summary>
    /// Places disp at the content centre computed in GetContentScale, scaled to fit.
    /// </summary>
    protected void LayoutContentCenter(DisplayObject disp)
    {
      var localPos = globalToLocal(_globalContentCenter);
      disp.x = localPos.x;
      disp.y = localPos.y;
      disp.scaleX = disp.scaleY = _contentScale;
    }

    private IEnumerator ShowExp()
    {
      // ShowExp() is evaluated as an argument to Serial before BuildExpAndRankUp runs, so Lazy
      // defers touching expView until it exists.
      yield return Routine2.Lazy(() =>
      {
        return Routine2.Serial(
          expView.Build(),
          Tween.Create(0f, _contentScale, 0.4f, 0f, Easing.easeOutBack)
            .OnStart(() =>
            {
            expView.visible = true;
            })
            .OnUpdate((v) =>
            {
            expView.scaleX = expView.scaleY = v;
            })
            .ToRoutine(),
          expView.ExpTask(rewardRegistry.RankUpInfo, false)
        );
      });
    }

    private IEnumerator HideExp()
    {
      yield return Routine2.Lazy(() =>
      {
        return Tween.Create(_contentScale, 0f, 0.2f, 0f, Easing.easeInExpo)
              .OnUpdate((v) =>
              {
              expView.scaleX = expView.scaleY = v;
              })
              .OnComplete(() =>
              {
              // The exp view leaves the display list once it has shrunk to zero.
              UniSWFUtils.RemoveFromDisplayList(expView);
              })
              .ToRoutine();
      });
    }

    private IEnumerator ShowRankup()
    {
      // Lazy again defers reading rankupView and DidRankUp until the routine actually runs; with
      // no rank-up the step is empty.
      yield return Routine2.Lazy(() =>
      {
        if (rewardRegistry.RankUpInfo == null || !rewardRegistry.RankUpInfo.DidRankUp)
        {
          return Routine2.Empty();
        }


        return Routine2.Serial(
          // hide exp
          HideExp(),


          // 昇格演出前セットアップ
          rankupView.Build(rewardRegistry.RankUpInfo),

          Routine2.Lazy(() =>
          {

            // 報酬に応じてサイズ調整
            LayoutContentRankUp(this.rankupView, rankupView.SetRankUpItemCount(rewardRegistry.RankUpInfo));

            // 昇格文字表示
            return rankupView.Show();
          }),

          // 表示終了まで待機
          rankupView.ExecTask(false));
      });
    }

    /// <summary>
    /// Only the report button's listener is removed here; background listeners are handled
    /// separately.
    /// </summary>
    private void RemoveEventHandler()
    {
      if (reportBtn != null)
        reportBtn.removeEventListener(MouseEvent.CLICK, SendCheatReport);
    }

    /// <summary>
    /// Clicks are not handled locally but sent to the mediator, which calls Receive.
    /// </summary>
    private void SendCheatReport(CEvent e)
    {
      SendMessage(new UniSWFTouchMessage(BattleUIEvent.SendCheatReport, this, e));
    }
    private void SendTouchBackground(CEvent e)
    {
      SendMessage(new UniSWFTouchMessage(BattleUIEvent.StartStageEffect, this, e));
    }

    private void ShowReportWebView(ITouchMessage message)
    {
      // Background taps are suspended while the web view is open and restored whatever the
      // outcome; on done, the report button is hidden and its listener removed.
      RemoveBGEvent();

      MainBattleBridge.PresentProblemReportWebView(UniSWFUtils.StageRef, message.GameMaster.Battle.BattleNO, (done) =>
      {
        if (done && reportBtn != null)
        {
          reportBtn.visible = false;
          RemoveEventHandler();
        }
        AddBGEvent();
      });
    }

    private void AddBGEvent()
    {
      bg.addEventListener(MouseEvent.CLICK, SendTouchBackground);
    }
    private void RemoveBGEvent()
    {
      bg.removeEventListener(MouseEvent.CLICK, SendTouchBackground);
    }
    /// <summary>
    /// Adds or removes only when the current state differs, so repeated calls never stack
    /// listeners.
    /// </summary>
    protected void SetBGEventEnable(bool value)
    {
      if (bg.hasEventListener(MouseEvent.CLICK) && !value)
      {
        RemoveBGEvent();
      }
      else if (!bg.hasEventListener(MouseEvent.CLICK) && value)
      {
        AddBGEvent();
      }
    }

    /// <summary>
    /// Base behaviour only releases WaitTap; subclasses can extend it.
    /// </summary>
    protected virtual void StartStageEffects()
    {
      waiting = false;
    }


    #region BattleEndTouchEventMediator 周り
    public void SendMessage(ITouchMessage message = null)
    {
      BattleEndTouchEventMediator.Instance.Listen(message);
    }

    /// <summary>
    /// Dispatches on TouchEvent; any other event is ignored.
    /// </summary>
    public void Receive(ITouchMessage message)
    {
      if (message.TouchEvent == BattleUIEvent.SendCheatReport)
      {
        ShowReportWebView(message);
      }
      else if (message.TouchEvent == BattleUIEvent.StartStageEffect)
      {
        StartStageEffects();
      }
    }

    public bool Receivable
    {
      get { return true; }
    }

    public void DestroyColleague()
    {
      RemoveEventHandler();
    }
    #endregion
  }
}

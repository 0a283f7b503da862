/*
 * Shows an invitation prompt with an opponent preview in the header, yes and no buttons in the
 * footer, and a countdown placed on the yes button. Yes selects POSITIVE_INDEX and no selects
 * NEGATIVE_INDEX. When the countdown expires it also selects NEGATIVE_INDEX, so letting it run out
 * acts as declining. The constructor builds the view, calls Layout, and only then starts the
 * countdown. Destroy releases the buttons, countdown and preview cell before the base alert.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Alerts
{
  public class PvPInviteConfirmAlert : AbstractAlert
  {
    private ImmutablePvPBattleOpponentModel mOpponent;

    private UIShiftDownButton mNoButton;

    private UIShiftDownButton mYesButton;

    private MovieClip mHeader_mc;

    private OpponentPreviewCell mOpponent_mc;

    private CountDownView mCountDown_mc;

    private MovieClip mFooter_mc;

    public PvPInviteConfirmAlert(ImmutablePvPBattleOpponentModel opponent, PvPReadyType type, int timeoutSeconds, Action<IAlert, int> callback = null)
        : base(callback)
    {
      mOpponent = opponent;
      InitBody();
      Layout();
      // The countdown starts last, so it only runs once every part of the view exists.
      mCountDown_mc.StartCountDown(timeoutSeconds);
    }

    public override void Destroy()
    {
      mYesButton.Destroy();
      mNoButton.Destroy();
      // Child controls are destroyed before base.Destroy.
      mCountDown_mc.Destroy();
      mOpponent_mc.Destroy();
      base.Destroy();
    }

    protected override MovieClip CreateBody()
    {
      MovieClip movieClip = Linkage("PvPInvitedAlertView");
      return movieClip.getChildByName<MovieClip>("body_mc");
    }

    private void InitBody()
    {
      AddHeader();
      // AddFooter creates the buttons before the countdown, because AddCountDown attaches the
      // countdown to mYesButton.Asset; swapping those calls would dereference null.
      AddFooter();
      // The base paper background is hidden; this alert uses the PvPInvitedAlertView asset
      // instead.
      mPaper_mc.visible = false;
    }

    private void AddHeader()
    {
      mHeader_mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "header_mc");
      AddOpponent();
    }

    private void AddFooter()
    {
      mFooter_mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "footer_mc");
      AddButtons();
      AddCountDown();
    }

    private void AddOpponent()
    {
      mOpponent_mc = new OpponentPreviewCell();
      mOpponent_mc.x = 1f;
      mOpponent_mc.y = 105f;
      mOpponent_mc.Update(mOpponent, true);
      mHeader_mc.addChild(mOpponent_mc);
    }

    private void AddCountDown()
    {
      // The first delegate runs on expiry and declines the invitation; the second is deliberately
      // empty.
      mCountDown_mc = new CountDownView(CountDownType.NORMAL, delegate
      {
        Select(NEGATIVE_INDEX);
      }, delegate
      {
      });
      mYesButton.Asset.addChild(mCountDown_mc);
      mCountDown_mc.x = 447f;
      mCountDown_mc.y = 87f;
      // Width and height are set after the view is added and positioned, forcing it into a 130 by
      // 130 box.
      mCountDown_mc.width = mCountDown_mc.height = 130f;
    }

    private void AddButtons()
    {
      MovieClip noButton_mc = AppDisplayObjectContainer.AsMovieClip(mFooter_mc, "no_btn");
      mNoButton = new UIShiftDownButton(noButton_mc, delegate
      {
        Select(NEGATIVE_INDEX);
      });
      MovieClip yesButton_mc = AppDisplayObjectContainer.AsMovieClip(mFooter_mc, "yes_btn");
      mYesButton = new UIShiftDownButton(yesButton_mc, delegate
      {
        Select(POSITIVE_INDEX);
      });
    }
  }
}

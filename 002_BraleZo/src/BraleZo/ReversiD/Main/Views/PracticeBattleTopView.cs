/*
 * Practice PvP top screen: it loads the practice battle art, wraps four buttons in two framed
 * groups, and reports the chosen PvPReadyType through a single callback. The near, player id and
 * friend buttons sit in the withFriend group, and random sits in the other group. When campaign
 * messages are given, a rotating balloon is added and the art moves down to y 84.
 * CheckMenuHighlights maps each button to its own scheduler flag.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>PvP対戦の準備画面</summary>
  public class PracticeBattleTopView : AbstractVsTopView
  {
    // ========================================================================
    //  Member
    // ========================================================================
    private Action<PvPReadyType> mSelectedCallback;
    private UIShiftDownButton mNearButton;
    private UIShiftDownButton mPlayerIdButton;
    private UIShiftDownButton mFriendButton;
    private UIShiftDownButton mRandomButton;
    private MovieClip mWithFriend_mc;
    private MovieClip mOther_mc;
    private RotationMessageListView mPvPCampaignBalloon_mc;
    private BannerFooterView mBannerFooter_mc;

    public PracticeBattleTopView
    (List<string> pvpCampaignMessageList,
     Action<PvPReadyType> selectedCallback)
    {
      mSelectedCallback   = selectedCallback;
      AddChildren(pvpCampaignMessageList);
      // All four buttons exist before highlight handling is registered, and CheckMenuHighlights
      // reads all four fields.
      RegisterMenuHighlightEvent();
    }

    public override void Destroy() {
      // AddChildren creates the four buttons together, so checking one of them covers the rest.
      if (mNearButton != null) {
        mNearButton.Destroy();
        mPlayerIdButton.Destroy();
        mFriendButton.Destroy();
        mRandomButton.Destroy();
        mNearButton     = null;
        mPlayerIdButton = null;
        mFriendButton   = null;
        mRandomButton   = null;
      }
      if (mPvPCampaignBalloon_mc != null) {
        // The balloon exists only when campaign messages were given, hence the null check.
        mPvPCampaignBalloon_mc.Destroy();
        mPvPCampaignBalloon_mc = null;
      }
      if (mBannerFooter_mc != null) {
        mBannerFooter_mc.Destroy();
        mBannerFooter_mc = null;
      }
      base.Destroy();
    }

    protected override void CheckMenuHighlights() {
      UpdateHighlightButtonAt(mNearButton,     MenuHighlightScheduler.PvPNearEnabled);
      UpdateHighlightButtonAt(mFriendButton,   MenuHighlightScheduler.PvPFriendEnabled);
      UpdateHighlightButtonAt(mPlayerIdButton, MenuHighlightScheduler.PvPIdEnabled);
      UpdateHighlightButtonAt(mRandomButton,   MenuHighlightScheduler.PvPQuickEnabled);
    }

    private void AddChildren(List<string> pvpCampaignMessageList) {
      var PvPBattleView = LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, "PracticeBattleView");
      AddAsset(PvPBattleView);

      // PvPバトル -周辺の人々/既知の人物/キリトリカード  グループ
      mWithFriend_mc = AsMovieClip(PvPBattleView, "withFriend_mc");
      mNearButton    = CreateButton(mWithFriend_mc, "near_btn",     PvPReadyType.FN);
      mPlayerIdButton= CreateButton(mWithFriend_mc, "playerId_btn", PvPReadyType.FD);
      mFriendButton  = CreateButton(mWithFriend_mc, "friend_btn",   PvPReadyType.FL);
      // PvPバトル - その他系
      mOther_mc       = AsMovieClip(PvPBattleView, "other_mc");
      mRandomButton   = CreateButton(mOther_mc, "random_btn", PvPReadyType.QU);

      // 枠
      var frame = new StitchedFrameView(704, ColorUtils.HexToColor(0xAA1818), StitchedFrameView.WidthType.FULL);
      // Each frame is inserted at index 0, behind its group's buttons.
      mWithFriend_mc.addChildAt(frame, 0);
      frame = new StitchedFrameView(354, ColorUtils.HexToColor(0x0A4B88), StitchedFrameView.WidthType.FULL);
      mOther_mc.addChildAt(frame, 0);

      // The icon is tied to the QUICK_BATTLE status bit and goes on the random button, which
      // reports QU.
      if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE)) {
        AddLiliaIconToButton(mRandomButton.Asset, 26f);
      }

      AddPvPCampaign(pvpCampaignMessageList);
    }

    private UIShiftDownButton CreateButton(MovieClip target_mc, string btnName, PvPReadyType readyType)
    {
      var button = new UIShiftDownButton(
        AsMovieClip(target_mc, btnName),
        sender => mSelectedCallback(readyType)
      );
      return button;
    }

    private void AddPvPCampaign(List<string> pvpCampaignMessageList)
    {
      // A null or empty list adds no balloon and leaves the art where the asset placed it.
      if (pvpCampaignMessageList == null || pvpCampaignMessageList.Count == 0) { return; }

      mPvPCampaignBalloon_mc = RotationMessageListView.CreateCampaignBalloon();
      addChild(mPvPCampaignBalloon_mc);

      mPvPCampaignBalloon_mc.Update(pvpCampaignMessageList);

      mPvPCampaignBalloon_mc.StartAutoRotation();

      mAsset_mc.y = 84;
    }
  }
}

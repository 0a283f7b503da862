using System;
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.geom;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>
  /// Button to display GiftBox.
  /// </summary>
  public class GiftBoxButton : AppDisplayObjectContainer
  {
    /// <summary>
    /// Called when this button is selected (mouse down).
    /// </summary>
    private Action mSelectCallback;
    /// <summary>
    /// Shift down button.
    /// </summary>
    private UIShiftDownButton mButton;
    /// <summary>
    /// Display object of GiftBoxButton_S.fla/NewIcon.
    /// </summary>
    private NewIcon mNewIcon_mc;
    /// <summary>
    /// Display object of GiftBoxButton_S.fla/Badge.
    /// </summary>
    private BadgeNumberView mBadge_mc;

    public GiftBoxButton(Action selectCallback)
    {
      mSelectCallback = selectCallback;

      AddChildren();
      Layout();
    }
    /// <summary>
    /// Destroy this view.
    /// </summary>
    public override void Destroy()
    {
      if (mButton != null)
      {
        mButton.Destroy();
        mButton = null;
      }
      RemoveBadge();
      RemoveNewIcon();
      base.Destroy();
    }
    /// <summary>
    /// Update.
    /// </summary>
    public void Update(ImmutableTopGiftBoxInfoModel info)
    {
      // Repeated calls are harmless: AddNewIcon returns if the icon exists and RemoveNewIcon does
      // nothing if it does not.
      if (info.IsNew)
      {
        AddNewIcon();
      }
      else
      {
        RemoveNewIcon();
      }

      mBadge_mc.Update(info.Badge);
      // Offsetting by half its width keeps the badge's left edge at 122 as the number grows; a
      // 30-wide badge goes to 137.
      mBadge_mc.x = 122f + mBadge_mc.width * 0.5f;
    }

    /// <summary>
    /// Resize.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();
    }
    /// <summary>
    /// Add child display objects.
    /// </summary>
    private void AddChildren()
    {
      AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "GiftBoxButton_S"));
      InitButton();
      AddBadge();
    }
    /// <summary>
    /// name="mButton" instance of asset_mc in GiftBoxButton_S has UIShiftDownButton.
    /// </summary>
    private void InitButton()
    {
      mButton = new UIShiftDownButton(mAsset_mc, (sender) =>
      {
        // The callback is not checked for null, so a button built without one fails on press.
        mSelectCallback();
      });
    }
    /// <summary>
    /// Add NewIcon.
    /// </summary>
    private void AddNewIcon()
    {
      if (mNewIcon_mc != null)
      {
        return;
      }
      mNewIcon_mc = new NewIcon(NewIconType.TAB, true);
      mAsset_mc.addChild(mNewIcon_mc);
      mNewIcon_mc.y = 13f;
      // The icon is pinned 20 units from the asset's right edge, measured when it is added.
      mNewIcon_mc.x = mAsset_mc.width - mNewIcon_mc.width - 20f;
    }
    /// <summary>
    /// Remove NewIcon.
    /// </summary>
    private void RemoveNewIcon()
    {
      if (mNewIcon_mc != null)
      {
        mNewIcon_mc.Destroy();
        mAsset_mc.removeChild(mNewIcon_mc);
        mNewIcon_mc = null;
      }
    }
    /// <summary>
    /// Add badge.
    /// </summary>
    private void AddBadge()
    {
      mBadge_mc = new BadgeNumberView();
      mBadge_mc.x = 122f;
      mBadge_mc.y = 24;
      mAsset_mc.addChild(mBadge_mc);
    }
    /// <summary>
    /// Remove badge.
    /// </summary>
    private void RemoveBadge()
    {
      if (mBadge_mc == null)
      {
        return;
      }
      mBadge_mc.Destroy();
      mAsset_mc.removeChild(mBadge_mc);
      mBadge_mc = null;
    }
  }
}

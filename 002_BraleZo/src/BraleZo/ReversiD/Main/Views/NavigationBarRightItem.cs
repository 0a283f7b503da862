/*
 * Base for the items drawn at the right of a navigation bar: an optional icon, a right-aligned
 * number with a shadow copy, an invisible hit area with a button, and an optional new badge on the
 * icon. Subclasses call AddAsset first and then the Add helpers, since each helper adds to
 * mAsset_mc. Each instance listens to the user manager's update event from construction until
 * Destroy. Setting Text re-lays out the icon and the hit area.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using UnityEngine;

using pumpkin.swf;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItem : AppDisplayObjectContainer {
    protected MovieClip mIcon_mc;
    protected NewIcon mNewIcon;

    private BitmapFontDisplay mText_mc;
    private BitmapFontDisplay mShadow_mc;
    private MovieClip mHitArea_mc;
    private UIButton mButton;
    private string mText;

    /// <summary>
    /// The handler is removed again in Destroy.
    /// </summary>
    public NavigationBarRightItem() {
      UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;
    }

    public string Text {
      get {
        return mText;
      }

      set
      {
        mText = value;

        mText_mc.String = mText;
        mShadow_mc.String = mText;

        if (mIcon_mc != null) {
          mIcon_mc.visible = true;
          // The icon sits left of the right-aligned text with a 16 px gap; for example, text 100
          // wide and an icon 40 wide give x = -156.
          mIcon_mc.x = -mText_mc.width - mIcon_mc.width - 16F;
        }

        UpdateHitAreaButton();
      }
    }

    #region override
    public override void Destroy() {
      UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;

      if (mText_mc != null) {
        mText_mc.Destroy();
        mShadow_mc.Destroy();
      }

      RemoveButton();
      RemoveNewIcon();

      base.Destroy();
    }

    protected override void AddAsset(MovieClip asset = null) {
      base.AddAsset(asset);

      mAsset_mc.x = 994;
      mAsset_mc.y = 20;
    }
    #endregion

    #region evnet handler
    /// <summary>
    /// Empty by default; subclasses override it to refresh from user data and also call it once
    /// from their constructors.
    /// </summary>
    protected virtual void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {}
    #endregion

    #region add
    protected void AddIcon(MovieClip icon, float scale = 1F) {
      mIcon_mc = icon;
      // Kept hidden until Text is set, because the Text setter is what positions it.
      mIcon_mc.visible = false;
      Scale(mIcon_mc, scale);

      mAsset_mc.addChild(mIcon_mc);
    }

    protected void AddButton(Action callback) {
      mHitArea_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
      mHitArea_mc.height = 90;
      // The hit area is 90 high and starts 10 above the bar top, so with mAsset_mc.y at 20 its y
      // is -30.
      mHitArea_mc.y = -(mAsset_mc.y + 10);
      mHitArea_mc.alpha = 0;
      UpdateHitAreaButton();

      mAsset_mc.addChild(mHitArea_mc);

      mButton = new UIShiftDownButton(
        mAsset_mc,
        (sender) => {
          callback();
        },
        null
      );
    }

    protected void AddBitmapFontDisplay(NumberStyle style) {
      var linkages = LinkageSWF.MAIN_NUMBERS;
      var scale = 1.1F;
      var align = Align.RIGHT;

      // The shadow is added first so it draws behind the text, and it sits 4 px lower.
      mShadow_mc = BitmapFontDisplay.Create(linkages, NumberStyle.BLACK100, align, scale);
      mText_mc = BitmapFontDisplay.Create(linkages, style, align, scale);

      mShadow_mc.y = 10;
      mText_mc.y = 6;

      var size = 48;
      mShadow_mc.Size = size;
      mText_mc.Size = size;

      mAsset_mc.addChild(mShadow_mc);
      mAsset_mc.addChild(mText_mc);
    }

    protected void AddNewIconIfRequired(bool isRequired) {
      // False removes any badge, while true adds one only if none exists yet; mIcon_mc must
      // already be set by AddIcon.
      if (!isRequired) {
        RemoveNewIcon();

        return;
      }

      if (mNewIcon != null) {
        return;
      }

      mNewIcon = new NewIcon(NewIconType.TAB, true);
      mNewIcon.x = mIcon_mc.width * 0.5F;
      mIcon_mc.addChild(mNewIcon);
    }
    #endregion

    #region remove
    protected void RemoveButton() {
      if (mButton != null) {
        mButton.Destroy();
        mButton = null;
      }
    }

    protected void RemoveNewIcon() {
      if (mNewIcon != null) {
        mNewIcon.Destroy();
        mIcon_mc.removeChild(mNewIcon);
        mNewIcon = null;
      }
    }
    #endregion

    #region update
    protected void UpdateHitAreaButton() {
      if (mHitArea_mc == null) {
        return;
      }

      var buttonWidth = 50F;
      var hitAreaOffsetX = 50F;

      // The hit area starts 50 left of the icon and spans 100 plus the icon and text widths; for
      // example, icon x -156, icon width 40 and text width 100 give x -206 and width 240.
      var hitAreaX = -hitAreaOffsetX;
      var hitAreaWidth = hitAreaOffsetX + buttonWidth;

      if (mIcon_mc != null) {
        hitAreaX += mIcon_mc.x;
        hitAreaWidth += mIcon_mc.width;
      }

      if (mText_mc != null) {
        hitAreaWidth += mText_mc.width;
      }

      mHitArea_mc.x = hitAreaX;
      mHitArea_mc.width = hitAreaWidth;
    }
    #endregion
  }
}

/*
 * Shows a deck type plate at the right of the bar: a deck icon frame picked by the deck type, a
 * short name text, and an info button that stays hidden until a callback is set. The constructor
 * builds the clips, narrows and positions the plate in Layout, and then applies the deck type
 * through Update, which can be called again later. Title and info taps are wired separately by the
 * two callback setters, and each setter replaces its previous button.
 */
using pumpkin.swf;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using System;
using UnityEngine;

using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemDeckType : NavigationBarRightItem {
    private UIShiftDownButton mInfoButton;
    private UIButton mTitleButton;

    private MovieClip mPlate_mc;
    private MovieClip mContainer_mc;
    private MovieClip mInfo_btn;
    private MovieClip mDeckIcon_mc;
    private UnityTTFBitmapTextField mTitle_txt;

    public NavigationBarRightItemDeckType(DeckType deckType) {
      AddChildren();

      Layout();

      Update(deckType);
    }

    #region override
    public override void Destroy() {
      DestroyTitleButton();
      DestroyInfoButton();

      base.Destroy();
    }

    public void Update(DeckType deckType) {
      // The numeric deck type value is used as the frame number of icons_mc.
      mDeckIcon_mc.gotoAndStop((int)deckType);
      mTitle_txt.text = DeckHelper.GetDeckTypeShortName(deckType);
    }

    public void SetTitleSelectCallback(Action callback) {
      DestroyTitleButton();

      // A null callback leaves the title with no button once the old one is removed.
      if (callback != null) {
        mTitleButton = new UIButton(mContainer_mc,
          (sender) => {
            callback();
          },
          null
        );
      }
    }

    public void SetInfoSelectCallback(Action callback) {
      DestroyInfoButton();

      // The info button is visible only while a callback is set.
      mInfo_btn.visible = (callback != null);

      if (callback != null) {
        mInfoButton = new UIShiftDownButton(mInfo_btn,
          (sender) => {
            callback();
          },
          null
        );
      }
    }

    protected override void Layout() {
      base.Layout();

      // Replaces the 994, 20 position set by AddAsset.
      mAsset_mc.x = 1024;
      mAsset_mc.y = -5;

      var baseMc = AsMovieClip(mContainer_mc, "base_mc");
      // Shrinks the plate by 75: the middle piece gets narrower, and the right piece and the info
      // button move left by the same amount.
      var decreaseWidth = 75;

      var cleanNormalMc = AsMovieClip(baseMc, "m_mc");
      cleanNormalMc.width -= decreaseWidth;

      var detailNormalMc = AsMovieClip(baseMc, "r_mc");
      detailNormalMc.x -= decreaseWidth;

      var infoBtn_mc = mInfo_btn;
      infoBtn_mc.x -= decreaseWidth;

      // The plate is right-aligned to the asset origin using its width after the shrink, so this
      // step has to come last.
      mPlate_mc.x = -mPlate_mc.width;
    }

    private void AddChildren() {
      AddAsset();

      mPlate_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "DeckTypePlate");
      mAsset_mc.addChild(mPlate_mc);

      mInfo_btn = AsMovieClip(mPlate_mc, "info_btn");
      mInfo_btn.visible = false;

      mContainer_mc = AsMovieClip(mPlate_mc, "container_mc");

      mDeckIcon_mc = AsMovieClip(mContainer_mc, "icons_mc");
      mDeckIcon_mc.stop();

      AddTitle(mContainer_mc);
    }

    private void AddTitle(MovieClip container_mc) {
      var format = ReversidText.CreateFormat(
        ReversidText.FONT_MINCYO,
        ReversidText.COLOR_BROWN_ULTRA_LIGHT,
        38,
        pumpkin.text.TextFieldAlign.LEFT,
        false,
        1.2F
      );

      mTitle_txt = ReversidText.CreateField(format);
      mTitle_txt.x = 82;
      mTitle_txt.y = 25;
      mTitle_txt.width = 400;

      container_mc.addChild(mTitle_txt);
    }
    #endregion

    #region destroy
    private void DestroyInfoButton() {
      if (mInfoButton != null) {
        mInfoButton.Destroy();
        mInfoButton = null;
      }
    }

    private void DestroyTitleButton() {
      if (mTitleButton != null) {
        mTitleButton.Destroy();
        mTitleButton = null;
      }
    }
    #endregion
  }
}

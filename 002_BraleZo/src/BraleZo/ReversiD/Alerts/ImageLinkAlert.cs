/*
 * Builds a modal alert with a title, a message, an optional remote banner image and an optional
 * link button above a close button, laid out top to bottom. The constructor creates the parts in
 * InitBody and then calls Layout. AlignAssets places only the parts that exist, so a missing
 * banner or link button leaves no gap. The banner image comes from the shared ImageStore: the
 * alert subscribes to its event when a banner is added and unsubscribes in Destroy.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Alerts
{
  // 画像付きアラート　マルチの加入案内などに
  public class ImageLinkAlert : AbstractAlert
  {
    // var
    // ----
    const float BANNER_WIDTH = 630;
    const float BANNER_HEIGHT = 180;

    // UI
    AlertButton mLinkButton;
    Banner mBanner_mc;

    // Ctor
    // ----
    public ImageLinkAlert(string title, string message, 
                          string imageUrl, string linkUrl, string linkName, Action<IAlert, int> selectCallback,
                          string closeButtonLabel = "閉じる") : base(selectCallback)
    {
      InitBody(title, message, imageUrl, linkUrl, linkName, closeButtonLabel);

      Layout(); // 最後の組み立て
    }

    #region Override Methods
    public override void Destroy()
    {
      // Removing a handler that was never added does nothing in C#, so this is harmless when there
      // is no banner. Without it, the singleton store would still call OnImageStore after
      // mBanner_mc has been set to null below.
      ImageStore.Instance.ImageStoreEvent -= OnImageStore;

      if(mLinkButton != null) 
      {
        mLinkButton.Destroy();
        mLinkButton = null;
      }
      if(mBanner_mc != null)
      {
        mBanner_mc.Destroy();
        mBanner_mc = null;
      }

      base.Destroy();
    }
    protected override MovieClip CreateBody()
    {
      var view_mc = Linkage("AlertView");
      return view_mc.getChildByName<MovieClip>("body_mc");
    }
    protected override void AlignAssets()
    { 
      AlignTitleLine();

      // The banner takes a fixed band of 25 + 180 below the title line. For example, with the
      // line's bottom at 100, the banner sits at 125, nextAssetY becomes 305 and the message goes
      // to 345.
      float nextAssetY = mHLine_1_mc.y + mHLine_1_mc.height;
      if(mBanner_mc != null) 
      {
        mBanner_mc.x = 141;
        mBanner_mc.y = nextAssetY + 25;
        nextAssetY += BANNER_HEIGHT + 25;
      }

      mMessage_mc.y = nextAssetY + 40;
      nextAssetY = mMessage_mc.y + mMessage_mc.TextHeight;

      mHLine_2_mc.y = nextAssetY + 40;
      nextAssetY = mHLine_2_mc.y + mHLine_2_mc.height;

      if(mLinkButton != null) 
      {
        mLinkButton.x = 137;
        mLinkButton.y = nextAssetY + 30;
        mLinkButton.Button.SetY (mLinkButton.y);
        nextAssetY = mLinkButton.y + mLinkButton.height;

        mFooter_mc.y = nextAssetY + 20;
      } 
      else
      {
        AlignFooter(mHLine_2_mc);
      }
    }
    #endregion Override Method
        
    #region Initializer
    private void InitBody(string title, string message, 
                          string imageUrl, string linkUrl, string linkName,
                          string closeButtonLabel)
    {
      // ( ! )この初期化順は結構重要らしい
      InitLines();
      AddTitle(title, 53);
      AddMessage(message, 305f);
      if(!string.IsNullOrEmpty(imageUrl)) AddBanner(imageUrl);
      if(!string.IsNullOrEmpty(linkUrl) && !string.IsNullOrEmpty(linkName)) AddLinkButton(linkUrl, linkName);
      AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, closeButtonLabel);
    }
    #endregion Initializer

    #region Private UI Utils
    private void AddBanner(string url)
    {
      // The handler is subscribed before the request, so an image that finishes loading later
      // still reaches OnImageStore.
      ImageStore.Instance.ImageStoreEvent += OnImageStore;

      mBanner_mc = new Banner(url, BANNER_WIDTH, BANNER_HEIGHT, ColorUtils.HexToColor(0x3D362F), 0f);
      mBody_mc.addChild(mBanner_mc);

      // loading shield
      mBanner_mc.ShowIndicator();

      // request image
      Material mat = ImageStore.Instance.GetImage(mBanner_mc.BannerURL);
      mBanner_mc.SetMaterial(mat); // 画像がすでに読み込まれている場合を考えて実行しておく
    }
    private void AddLinkButton(string link, string text)
    {
      // The button is created with POSITIVE_INDEX, so choosing it passes that index on to Select.
      Action<AlertButton, int> cb = (sender, index) => this.Select (index);
      mLinkButton = new AlertButton(POSITIVE_INDEX, text, cb, AlertButtonStyle.DARK_BROWN_1, null);
      mBody_mc.addChild (mLinkButton);
    }
    #endregion Private UI Utils

    #region Callbacks
    private void OnImageStore(object sender, ImageStoreEventArgs args) 
    {
      // ImageStore is a shared singleton, so results for other URLs are ignored by comparing them
      // with this banner's own URL.
      if(args.Url == mBanner_mc.BannerURL) mBanner_mc.SetMaterial(args.Mat);
    }
    #endregion Callbacks
  }
}

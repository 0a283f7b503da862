/*
 * Shows a title and a message followed by one dark button per ButtonLinkInfo, stacked vertically
 * above the close button. Each button's index is its position in the list, and pressing it passes
 * that index to Select. AlignAssets stacks the buttons below the second line. When the list is
 * empty it falls back to AlignFooter instead.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Alerts
{
  // リンクボタン*n　付きアラート
  public class LinksAlert : AbstractAlert
  {
    // UI
    private List<AlertButton> mLinkButtonList = new List<AlertButton>();
 
    // Ctor
    public LinksAlert (string title, string message, List<ButtonLinkInfo> buttonLinkInfo, Action<IAlert, int> selectCallback) : base(selectCallback)
    {
      InitBody (title, message, buttonLinkInfo);
      Layout ();
    }
 
    #region Override Methods
    public override void Destroy ()
    {
      if (mLinkButtonList != null) {
        mLinkButtonList.ForEach((btn) => {
          btn.Destroy();
        });
        mLinkButtonList.Clear();
      }
      base.Destroy ();
    }
    protected override MovieClip CreateBody ()
    {
      var view_mc = Linkage("AlertView");
      return view_mc.getChildByName<MovieClip>("body_mc");
    }
    protected override void AlignAssets ()
    { 
      // 左揃えでタイトル 真ん中まで伸びる罫線
      AlignTitleLine ();
      // 第一メッセージ
      float nextAssetY = mHLine_1_mc.y + mHLine_1_mc.height;
      mMessage_mc.y = nextAssetY + 40;
      nextAssetY = mMessage_mc.y + mMessage_mc.TextHeight;
      //  罫線２
      mHLine_2_mc.y = nextAssetY + 40;
 
      // リンク
      if( mLinkButtonList.Count > 0 ) {
        nextAssetY = mHLine_2_mc.y + mHLine_2_mc.height + 10;
        int count = 0;
        mLinkButtonList.ForEach ((btn) => {
          btn.x = 137;
          // Each y is built from nextAssetY, which the previous step moved to the bottom of the
          // last button, so the buttons stack 20 apart. For example, with the line's bottom at 400
          // the first button lands at 430, and if it is 60 tall the next lands at 510.
          btn.y = nextAssetY + 20 + (count * btn.height);
          btn.Button.SetY (btn.y);
          nextAssetY = btn.y + btn.height;
        });
        
        mFooter_mc.y = nextAssetY + 25;
      } else {
        // フッターを底に埋める
        AlignFooter (mHLine_2_mc);
      }
    } 
    #endregion Override Method
    
    #region Initializer
    private void InitBody (string title, string message, List<ButtonLinkInfo> infoList)
    {
      // ( ! )この初期化順は結構重要らしい
      InitLines ();
      AddTitle (title, 53);
      AddMessage (message, 305f);
      AddLinkButtons (infoList);
      AddCloseButton (AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
    } 
    #endregion Initializer
    
    #region Private UI Utils
    private void AddLinkButtons (List<ButtonLinkInfo> infoList)
    {
      int count = 0;
      // infoList must not be null because ForEach is called on it; an empty list adds no buttons.
      // count++ gives out indexes 0, 1, 2 and so on in list order.
      infoList.ForEach ((info) => {
        Action<AlertButton, int> selectedCallback = (sender, index) => {
          Select(index);  // index is 0 or 1...
        };
        var link = new AlertButton (count++, info.Name, selectedCallback, AlertButtonStyle.DARK_BROWN_1, null);
        mBody_mc.addChild (link);
        mLinkButtonList.Add (link);
      });
    }
    #endregion Private UI Utils
  }
}

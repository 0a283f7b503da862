/*
 * Lists one button per Content value under the support title, centred and evenly spaced, above a
 * close button. Each button's index is its enum value's ordinal. Pressing a button passes that
 * index to Select, so callers can cast it back to Content. AlignAssets spaces the buttons down
 * from the first line, then places the second line and the footer under the last button.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Alerts
{
  public class SupportAlert : AbstractAlert
  {
    // Contents
    // --------
    public enum Content {
      /// <summary>
      /// The members take the values 0 to 5 in declaration order. That is also the button order and
      /// the index reported on selection, and any new member needs a case in GetContentName.
      /// </summary>
      CONTACT,
      REQUEST,
      RULE,
      CLEAR_ALL_CACHE,
      CLEAR_UNUSED_CACHE,
      PURCHASE_COMPLETE,
    }

    // UI
    private List<AlertButton> mContentButtons = new List<AlertButton>();
 
    // Ctor
    public SupportAlert (Action<IAlert, int> selectCallback) : base(selectCallback)
    {
      InitLines ();
      AddTitle (AlertDefinition.EnumToTitle (AlertDefinition.Title.SUPPORT), 53);
      AddSupportButtons();
      AddCloseButton (AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
      
      Layout ();
    }
 
    #region Override Methods
    public override void Destroy ()
    {
      mContentButtons.ForEach((btn) => { btn.Destroy (); });
      mContentButtons = null;

      base.Destroy();
    }
    protected override void Layout ()
    {
      base.Layout ();
    }
    protected override MovieClip CreateBody ()
    {
      var view_mc = Linkage("AlertView");
      return view_mc.getChildByName<MovieClip>("body_mc");
    }
    protected override void AlignAssets ()
    { 
      // title and horizon line
      AlignTitleLine ();
  
      float nextAssetY = 37.5f;
      int indexCount = 0;
      foreach (AlertButton btn in mContentButtons) {
        float space = indexCount * (btn.height + 12.5f);
        //x = (マスクエリアの幅 - オブジェクトの幅) / 2
        btn.x = (mBody_mc.width - btn.width) * 0.5f;
        // Each button sits 37.5 below the first line's top, plus index × (height + 12.5). With a
        // height of 80, the third button sits 222.5 below.
        btn.y = mHLine_1_mc.y + nextAssetY + space;
        btn.Button.SetY (btn.y);
        // This is rewritten on each pass, so it ends up 17.5 below the last button.
        mHLine_2_mc.y = btn.y + btn.height + nextAssetY - 20; // 同じ余白
        indexCount++;
      }
      AlignFooter(mHLine_2_mc);
    } 
    #endregion Override Methods
        
    #region Controller
    private void AddSupportButtons() 
    {
      int contentCount = Enum.GetValues (typeof(Content)).Length;
      for (int i = 0; i < contentCount; i++) {
        var btn = new AlertButton(i, GetContentName(i), (sender, index) => {
          Select(index);
        }, AlertButtonStyle.DARK_BROWN_1, null);
        mContentButtons.Add(btn);
        mBody_mc.addChild(btn);
      }
    }
    private string GetContentName(int index)
    {
      Content content = (Content) index;
      switch (content) {
      case Content.CONTACT: 
        return "お問い合わせ";
      case Content.REQUEST:
        return "ご意見・ご要望";
      case Content.RULE:
        return "利用規約";
      case Content.CLEAR_ALL_CACHE:
        return "全てのキャッシュ削除";
      case Content.CLEAR_UNUSED_CACHE:
        return "不要なキャッシュ削除";
      case Content.PURCHASE_COMPLETE:
        return "購入処理の完了";

      // Not reached from AddSupportButtons, which passes only 0 up to the member count minus one.
      default:
        Debug.LogError ("undefined index from support alert");
        return " ? ";
      }
    }
    #endregion Controller
  }
}

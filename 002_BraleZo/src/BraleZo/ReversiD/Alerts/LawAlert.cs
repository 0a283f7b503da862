/*
 * Extends the standard yes/no or single-button Alert with an extra law button between the message
 * and the second line. The button is added after the base body in InitBody. It is positioned after
 * the base layout in AlignAssets, which then moves the second line and the footer below it.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Alerts
{
  public class LawAlert : Alert
  {
    // UI
    private UIButton mLawButton;
    private MovieClip mLaw_btn;
    
    // Ctor
    public LawAlert (string title, string message, Action<IAlert, int> callback = null, string closeButtonLabel = "閉じる")
      : base (title, message, callback, closeButtonLabel)
    {
    }
    public LawAlert (string title, string message, string positiveLabel = "は い", string negativeLabel = "いいえ", Action<IAlert, int> selectedCallback = null)
      : base (title, message, positiveLabel, negativeLabel, selectedCallback)
    {

    }
    /// <summary>
    /// Builds the two-label variant and shows it on the given parent at once, passing se through to
    /// ShowAt.
    /// </summary>
    public static LawAlert Create (DisplayObjectContainer parent_mc, string title, string message, string positiveLabel, string negativeLabel, Action<IAlert, int> callback = null, string se = "sfx_sys005")
    {
      var alert = new LawAlert (title, message, positiveLabel, negativeLabel, callback);
      alert.ShowAt (parent_mc, se);
      return alert;
    }
 
    public override void Destroy ()
    {
      if (mLawButton != null) {
        mLawButton.Destroy ();
        mLawButton = null;
      }
      base.Destroy ();
    }
 
    protected override void InitBody (string title, string message)
    {
      base.InitBody (title, message);
      AddLawButton ();
    }
 
    protected override void AlignAssets ()
    { 
      // 左揃えでタイトル 真ん中まで伸びる罫線
      base.AlignAssets ();
      // 第一メッセージ
      mLaw_btn.x = (mBody_mc.width - mLaw_btn.width) * 0.5f;
      // The button is centred horizontally, so a 900-wide body and a 300-wide button give x = 300.
      // It sits 65 below the message text, and the second line then goes 50 below the button.
      mLaw_btn.y = mMessage_mc.y + mMessage_mc.TextHeight + 65; // 罫線1と２の間隔
 
      // 罫線２
      mHLine_2_mc.y = mLaw_btn.y + mLaw_btn.height + 50;
      // フッターを底に埋める
      AlignFooter (mHLine_2_mc);
    }
    private void AddLawButton ()
    {
      mLaw_btn = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "LawButton");
      mBody_mc.addChild(mLaw_btn);
      // Choosing this button sets SelectedIndex to LAW_BUTTON_INDEX directly and closes, instead
      // of going through Select.
      mLawButton = new UIButton (mLaw_btn, (sender) => {
        SelectedIndex = LAW_BUTTON_INDEX;
        Close ();
      }, null);
    }
  }
}

/*
 * Collects a birth year and month through two tappable pulldown areas, with a completion button
 * and a close button. Each tap goes through Select with a fixed index, which lets the callback
 * tell the controls apart. The year area gives 0, the month area 1, completion 2, and close gives
 * CLOSE_INDEX. The alert shows no picker of its own. The Year and Month properties read and write
 * the displayed text, so the caller can write the chosen values back. Both value fields start with
 * the text "3000". Most positions come from the SakashoSetBirthdayAlertView asset, so AlignAssets
 * only aligns the title line.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;

namespace BraleZo.ReversiD.Alerts
{
  public class SakashoSetBirthdayAlert : AbstractAlert
  {
    /// <summary>
    /// The callback receives this index when the year area is tapped; AddPulldowns passes the
    /// literal 0 to match it.
    /// </summary>
    public const int YEAR_PULLDOWN_INDEX = 0;

    public const int MONTH_PULLDOWN_INDEX = 1;

    /// <summary>
    /// The callback receives this index for the completion button; AddFooterButtons passes the
    /// literal 2 to match it.
    /// </summary>
    public const int INPUT_COMPLETE_INDEX = 2;

    private UnityTTFBitmapTextField mYear_txt;

    private UnityTTFBitmapTextField mMonth_txt;

    private MovieClip mYearPulldown_mc;

    private MovieClip mMonthPulldown_mc;

    public SakashoSetBirthdayAlert(Action<IAlert, int> callback)
        : base(callback)
    {
      InitBody();
      Layout();
    }

    public string Year
    {
      get
      {
        // Returns whatever the field currently shows, including the initial "3000" until a value
        // is written.
        return mYear_txt.text;
      }
      set
      {
        mYear_txt.text = value;
      }
    }

    public string Month
    {
      get
      {
        return mMonth_txt.text;
      }
      set
      {
        mMonth_txt.text = value;
      }
    }

    public override void Destroy()
    {
      base.Destroy();
    }

    protected override void AlignAssets()
    {
      AlignTitleLine();
    }

    protected override MovieClip CreateBody()
    {
      MovieClip movieClip = Linkage("SakashoSetBirthdayAlertView");
      return movieClip.getChildByName<MovieClip>("body_mc");
    }

    private void InitBody()
    {
      InitLines();
      AddTitle("年齢確認", 53);
      AddMessage("あなたの年齢によって『星のかけら』を買える金額が決まっています。生年月を入力してください。", 305f);
      AddFooterButtons();
      AddPulldowns();
    }

    private void AddPulldowns()
    {
      mYearPulldown_mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "yearPulldown_mc");
      // The field is passed by ref so the helper can assign the created text field to mYear_txt,
      // and to mMonth_txt in the next call.
      AddPulldownDetail(0, mYearPulldown_mc, "【西暦】", ref mYear_txt);
      mMonthPulldown_mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "monthPulldown_mc");
      AddPulldownDetail(1, mMonthPulldown_mc, "【月】", ref mMonth_txt);
    }

    private void AddFooterButtons()
    {
      AddAlertButton(2, AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE), AlertButtonStyle.DARK_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "yes_btn"));
      AddAlertButton(CLOSE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE), AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "no_btn"));
    }

    /// <summary>
    /// Adds a caption 20 left of and 60 above the pulldown on the body. It then adds a value field
    /// inside the pulldown at (30, 40) and makes the whole pulldown a button.
    /// </summary>
    private void AddPulldownDetail(int btnIndex, MovieClip pulldown_mc, string label, ref UnityTTFBitmapTextField txt)
    {
      TextFormat textFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.CENTER, true, 1.2f);
      UnityTTFBitmapTextField unityTTFBitmapTextField = ReversidText.CreateField(textFormat);
      unityTTFBitmapTextField.text = label;
      unityTTFBitmapTextField.x = pulldown_mc.x - 20f;
      unityTTFBitmapTextField.y = pulldown_mc.y - 60f;
      unityTTFBitmapTextField.width = pulldown_mc.width;
      mBody_mc.addChild(unityTTFBitmapTextField);
      // The format is cloned, so switching this copy to LEFT leaves the centered caption
      // untouched.
      textFormat = textFormat.clone();
      textFormat.align = TextFieldAlign.LEFT;
      txt = ReversidText.CreateField(textFormat);
      pulldown_mc.addChild(txt);
      txt.x = 30f;
      txt.y = 40f;
      txt.width = pulldown_mc.width;
      txt.text = "3000";
      UIShiftDownButton uIShiftDownButton = UIShiftDownButton.Create(pulldown_mc, delegate
      {
        // btnIndex is captured by the closure, so each pulldown reports its own index.
        Select(btnIndex);
      });
      uIShiftDownButton.PressedColor = UnityEngine.Color.white;
    }
  }
}

/*
 * Shows a reward alert with a star-piece thumbnail and a count label, an extra separator line,
 * then left-aligned body text and a close button. Init stores the inputs, builds the title, reward
 * row and text, adds the separator, adds the close button and calls Layout. AlignAssets stacks
 * these items from the reward row downward. The alert's footer line sits below the text at no less
 * than 250 from it. ShowAt ignores the sound name passed by the caller and always plays
 * "sfx_sys067_s".
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;

namespace BraleZo.ReversiD.Alerts
{
  public class RewardLiliaNavAlert : AbstractAlert
  {
    private string mTitle;

    private string mText;

    private int mRewardVCCount;

    private AppDisplayObjectContainer mReward_mc;

    private AppDisplayObjectContainer mThumb_mc;

    private UnityTTFBitmapTextField mVCName_txt;

    private UnityTTFBitmapTextField mText_txt;

    private MovieClip mLine_mc;

    public RewardLiliaNavAlert(string title, string text, int rewardVCCount, Action<IAlert, int> callback)
        : base(callback)
    {
      Init(title, text, rewardVCCount);
    }

    public override void ShowAt(DisplayObjectContainer target_mc, string se = "sfx_sys005")
    {
      // The se argument is discarded in favor of this fixed sound.
      base.ShowAt(target_mc, "sfx_sys067_s");
    }

    protected override MovieClip CreateBody()
    {
      MovieClip movieClip = Linkage("AlertView");
      return movieClip.getChildByName<MovieClip>("body_mc");
    }

    protected override void AlignAssets()
    {
      AlignTitleLine();
      // The separator sits 15 below the reward row, and the text sits 40 below the separator.
      mLine_mc.y = mReward_mc.y + mReward_mc.height + 15f;
      mText_txt.y = mLine_mc.y + 40f;
      float paddedTextHeight = mText_txt.getTextContainer().height + 60f;
      // lineOffset is the larger of the padded text height and 250. A text height of 120 pads to
      // 180 and becomes 250; a height of 300 pads to 360 and is kept.
      float lineOffset = ((!(paddedTextHeight < 250f)) ? paddedTextHeight : 250f);
      mHLine_2_mc.y = lineOffset + mText_txt.y;
      // The format is read, changed and assigned back, switching the text from the CENTER
      // alignment set in AddText to LEFT at layout time.
      TextFormat textFormat = mText_txt.textFormat;
      textFormat.align = TextFieldAlign.LEFT;
      mText_txt.textFormat = textFormat;
      AlignFooter(mHLine_2_mc);
    }

    private void Init(string title, string text, int rewardVCCount)
    {
      mTitle = title;
      mText = text;
      mRewardVCCount = rewardVCCount;
      InitBody();
      // The separator is created after InitBody but before Layout, so it exists when AlignAssets
      // positions it.
      mLine_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "AlertViewPaperHLine2");
      mBody_mc.addChild(mLine_mc);
      AddCloseButton();
      Layout();
    }

    private void InitBody()
    {
      InitLines();
      AddTitle(mTitle, 53);
      AddStarPiece();
      AddText();
    }

    private void AddStarPiece()
    {
      mReward_mc = new AppDisplayObjectContainer();
      mBody_mc.addChild(mReward_mc);
      mReward_mc.x = 135f;
      mReward_mc.y = 310f;
      MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ThumbnailHole");
      mReward_mc.addChild(movieClip);
      mThumb_mc = new StarPieceThumbnail(false);
      // The thumbnail is offset 10 right of and 10 above the hole graphic.
      mThumb_mc.x = movieClip.x + 10f;
      mThumb_mc.y = movieClip.y - 10f;
      mReward_mc.addChild(mThumb_mc);
      TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.LEFT, true, 1.2f);
      mVCName_txt = ReversidText.CreateField(format);
      mVCName_txt.width = 390f;
      // The label is a fixed string followed by the VC count.
      mVCName_txt.text = "星のかけら×" + mRewardVCCount;
      mVCName_txt.x = 230f;
      mVCName_txt.y = 30f;
      mReward_mc.addChild(mVCName_txt);
    }

    private void AddText()
    {
      TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 40, TextFieldAlign.CENTER, true, 1.4f);
      mText_txt = ReversidText.CreateField(format);
      mText_txt.x = InnerLeft + 20f;
      mText_txt.width = InnerWidth - 40f;
      // The field is made tall. AlignAssets spaces items using the text container's height, not
      // this field height.
      mText_txt.height = 1000f;
      mText_txt.text = mText;
      mBody_mc.addChild(mText_txt);
    }
  }
}

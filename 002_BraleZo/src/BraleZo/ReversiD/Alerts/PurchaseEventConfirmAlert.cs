/*
 * Builds a two-button confirmation alert with a title, the event name as its message, and a
 * reverse-coin icon showing an amount. The constructor stores the name and amount, builds the body
 * with InitBody, then calls Layout. AlignAssets places the coin row below the message, centers it,
 * and hangs the second line and footer below it. The amount text is a child of the icon clip, so
 * the two move as one row.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;

namespace BraleZo.ReversiD.Alerts
{
  public class PurchaseEventConfirmAlert : AbstractAlert
  {
    private string mEventName;

    private long mReverseCoin;

    private UnityTTFBitmapTextField mReverseCoin_txt;

    private MovieClip mReverseCoin_mc;

    public PurchaseEventConfirmAlert(string eventName, long reverseCoin, Action<IAlert, int> callback)
        : base(callback)
    {
      // Both fields must be set before InitBody, because AddMessage and AddReverseCoin read them.
      mEventName = eventName;
      mReverseCoin = reverseCoin;
      InitBody();
      Layout();
    }

    public override void Destroy()
    {
      base.Destroy();
    }

    protected override MovieClip CreateBody()
    {
      MovieClip movieClip = Linkage("AlertView");
      return movieClip.getChildByName<MovieClip>("body_mc");
    }

    protected override void AlignAssets()
    {
      AlignForDefaultAlert(65f, 50f);
      mReverseCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60f;
      // Estimates the row width as the icon width plus 32 per character of the amount; for 1500
      // that is four characters, so the icon width plus 128.
      float rowWidth = mReverseCoin_mc.width + mReverseCoin_txt.text.Length * 32;
      // Centers the estimated row within the inner area: x = InnerLeft + (InnerWidth - rowWidth) /
      // 2.
      mReverseCoin_mc.x = InnerLeft + (InnerWidth - rowWidth) * 0.5f;
      mHLine_2_mc.y = mReverseCoin_mc.y + mReverseCoin_mc.height + 70f;
      AlignFooter(mHLine_2_mc);
    }

    private void InitBody()
    {
      InitLines();
      string content = AlertDefinition.EnumToTitle(AlertDefinition.Title.CHANGE_EVENT);
      AddTitle(content, 53);
      AddMessage(HtmlUtils.EventName(mEventName), 305f);
      AddReverseCoin();
      string labelPositive = AlertDefinition.EnumToLabel(AlertDefinition.Label.CHANGE);
      string labelNegative = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
      Add2ColumnButtons(labelPositive, labelNegative);
    }

    private void AddReverseCoin()
    {
      mReverseCoin_mc = IconFactory.ReverseCoin_S(55f);
      TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_REVERSE_COIN, 48, TextFieldAlign.LEFT, false, 1.2f);
      mReverseCoin_txt = ReversidText.CreateField(format);
      // Concatenating with an empty string turns the long into its decimal text; a negative amount
      // keeps its minus sign.
      mReverseCoin_txt.text = mReverseCoin + string.Empty;
      // The text starts 10 units right of the icon and sits inside the icon clip.
      mReverseCoin_txt.x = mReverseCoin_mc.width + 10f;
      mReverseCoin_txt.y = 4f;
      mReverseCoin_mc.addChild(mReverseCoin_txt);
      mBody_mc.addChild(mReverseCoin_mc);
    }
  }
}

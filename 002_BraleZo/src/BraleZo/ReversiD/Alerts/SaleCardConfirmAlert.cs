/*
 * Confirms selling a card. The message fills a template with the card name, followed by two
 * centered rows for the gold amount and the reverse-coin amount, then sell and suspend buttons.
 * CreateText builds the amount text for both rows, placing it just right of its icon. The caller
 * then adds that text inside the icon clip. AlignAssets places both rows at fixed offsets below
 * the message, centers each by an estimated width, then hangs the second line and footer below the
 * coin row.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Alerts
{
  public class SaleCardConfirmAlert : AbstractAlert
  {
    private string mCardName;

    private long mGold;

    private long mReverseCoin;

    private UnityTTFBitmapTextField mGoldCount_txt;

    private UnityTTFBitmapTextField mReverseCoinCount_txt;

    private MovieClip mGold_mc;

    private MovieClip mReverseCoin_mc;

    public SaleCardConfirmAlert(string cardName, long gold, long reverseCoin, Action<IAlert, int> callback)
        : base(callback)
    {
      // mCardName must be set before InitBody, because the message is built from this field rather
      // than from the parameter.
      mCardName = cardName;
      mGold = gold;
      mReverseCoin = reverseCoin;
      InitBody(cardName);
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
      // The gold row sits 70 below the message's text bottom and the coin row 140 below it, so the
      // rows are 70 apart whatever the icon heights.
      mGold_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 70f;
      // The estimate is the icon width plus 32 per character; a gold amount of 25000 adds 160. The
      // row is then centered in the inner area.
      float rowWidth = mGold_mc.width + mGoldCount_txt.text.Length * 32;
      mGold_mc.x = InnerLeft + (InnerWidth - rowWidth) * 0.5f;
      mReverseCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 140f;
      rowWidth = mReverseCoin_mc.width + mReverseCoinCount_txt.text.Length * 32;
      mReverseCoin_mc.x = InnerLeft + (InnerWidth - rowWidth) * 0.5f;
      // The second line sits 70 below the coin row's bottom, and the footer aligns to it.
      mHLine_2_mc.y = mReverseCoin_mc.y + mReverseCoin_mc.height + 70f;
      AlignFooter(mHLine_2_mc);
    }

    private void InitBody(string cardName)
    {
      InitLines();
      AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.SELL_CONFIRM), 53);
      AddMessage(string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.SALE_FROM_CARD_BOX), HtmlUtils.CardName(mCardName)), 305f);
      AddSaleCardConfirmGold();
      AddSaleCardConfirmReverseCoin();
      string labelPositive = AlertDefinition.EnumToLabel(AlertDefinition.Label.SELL);
      string labelNegative = AlertDefinition.EnumToLabel(AlertDefinition.Label.SUSPEND);
      Add2ColumnButtons(labelPositive, labelNegative);
    }

    private void AddSaleCardConfirmGold()
    {
      mGold_mc = IconFactory.Gold_S(58f);
      // The long is turned into decimal text; the 10 and 0 arguments put the text 10 right of the
      // icon, level with its top.
      mGoldCount_txt = CreateText(mGold_mc, ReversidText.COLOR_GOLD_DARK, mGold + string.Empty, 10f, 0f);
      mGold_mc.addChild(mGoldCount_txt);
      mBody_mc.addChild(mGold_mc);
    }

    private void AddSaleCardConfirmReverseCoin()
    {
      mReverseCoin_mc = IconFactory.ReverseCoin_S(55f);
      mReverseCoinCount_txt = CreateText(mReverseCoin_mc, ReversidText.COLOR_REVERSE_COIN, mReverseCoin + string.Empty, 10f, 0f);
      mReverseCoin_mc.addChild(mReverseCoinCount_txt);
      mBody_mc.addChild(mReverseCoin_mc);
    }

    /// <summary>
    /// The field's x is the clip's width plus positionX and its y is positionY. The field is not
    /// added to mc; the caller must add it.
    /// </summary>
    private UnityTTFBitmapTextField CreateText(MovieClip mc, Color color, string text, float positionX, float positionY)
    {
      TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 48, TextFieldAlign.LEFT, false, 1.2f);
      UnityTTFBitmapTextField field = ReversidText.CreateField(format);
      field.text = text;
      field.x = mc.width + positionX;
      field.y = positionY;
      return field;
    }
  }
}
